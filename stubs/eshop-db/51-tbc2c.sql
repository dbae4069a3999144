-- Stand-in for the ERP database (eshop): the stored procedures that the Taobao C2C handlers
-- (TBC2COrder, TBC2CLAZADAOrder, TBCUNOrder) reach through DBClient directly: the refunds of a
-- Taobao trade as the office sees them. The ERP orders (esordh, esordi) that Cancel reads and
-- unionmall_order_taobao_closeEOorder, jd_GettaobaoimgUrl and jd_updatetaobaoimg are the
-- Taobao area's (20-order.sql, 40-eshop.sql, 50-taobao.sql).

-- The refund statuses that were seen on a Taobao trade (WAIT_SELLER_AGREE, SUCCESS, ...).
create table es_taobaorefundmark (
  tid      varchar(50) not null,
  status   varchar(50) not null,
  markdate timestamp not null default now(),
  primary key (tid, status)
);

-- The refunds of a Taobao trade: the refunded order line (oid), amount, status, the return parcel
-- (company, waybill sid) and the quantity and item of the line.
create table es_taobaorefund (
  refundid    varchar(50) primary key,
  tid         varchar(50) not null,
  oid         varchar(50) not null default '',
  refundfee   varchar(50) not null default '',
  status      varchar(50) not null default '',
  companyname varchar(200) not null default '',
  sid         varchar(100) not null default '',
  num         int not null default 0,
  itemid      varchar(100) not null default '',
  markdate    timestamp not null default now()
);

-- Marks a trade as having a refund in the given status (once per status).
create or replace function es_office_order_taobaoAgreeMark(p_tid varchar, p_status varchar)
returns table(tid varchar, status varchar) as $$
  insert into es_taobaorefundmark (tid, status) values (p_tid, p_status)
  on conflict on constraint es_taobaorefundmark_pkey do update set markdate = now()
  returning es_taobaorefundmark.tid, es_taobaorefundmark.status
$$ language sql;

-- Keeps a refund of a trade and its return parcel; a refund read again is brought up to date.
create or replace function es_office_order_taobaoAgreeremark(p_tid varchar, p_oid varchar, p_refundid varchar,
  p_refundfee varchar, p_status varchar, p_company varchar, p_sid varchar, p_num varchar, p_itemid varchar)
returns table(refundid varchar) as $$
  insert into es_taobaorefund (refundid, tid, oid, refundfee, status, companyname, sid, num, itemid)
  values (p_refundid, p_tid, p_oid, p_refundfee, p_status, p_company, p_sid, p_num::int, p_itemid)
  on conflict on constraint es_taobaorefund_pkey do update set tid = excluded.tid, oid = excluded.oid,
    refundfee = excluded.refundfee, status = excluded.status, companyname = excluded.companyname,
    sid = excluded.sid, num = excluded.num, itemid = excluded.itemid, markdate = now()
  returning es_taobaorefund.refundid
$$ language sql;
