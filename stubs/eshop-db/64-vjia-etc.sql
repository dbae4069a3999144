-- Stand-in for the ERP database (eshop): the tables and procedures that the handlers of VJIA,
-- VJIASOP, VelreTra, JalreLor, RalvaTra, VANCL, OKBUYSOP and WEIKEDUO reach through DBClient.

-- The Vjia family's SKU list: the mall's item (vjname, vjjsku) of an own SKU (vjgsku) per shop.
create table vjskun (
  vjshop varchar(20) not null,
  vjgsku varchar(50) not null,
  vjjsku varchar(50) not null default '',
  vjname varchar(100) not null default '',
  primary key (vjshop, vjgsku)
);

-- The picture found on the mall for a style + colour (amstyl + amcolr) of a site.
create table ama_stylimg (
  amsite varchar(20) not null,
  amstyl varchar(50) not null,
  amcolr varchar(10) not null,
  amurl  varchar(1000) not null default '',
  primary key (amsite, amstyl, amcolr)
);

-- VJIAProduct.downpicfirst: keeps the picture of a 13-character SKU (style + 3-character colour).
create or replace function es_vj_insertsrcimg(p_site varchar, p_sku varchar, p_url varchar)
returns table(amsite varchar, amstyl varchar, amcolr varchar, amurl varchar) as $$
  insert into ama_stylimg as a (amsite, amstyl, amcolr, amurl)
  values (lower(p_site), left(p_sku, length(p_sku) - 3), right(p_sku, 3), p_url)
  on conflict (amsite, amstyl, amcolr) do update set amurl = excluded.amurl
  returning a.amsite, a.amstyl, a.amcolr, a.amurl
$$ language sql;

-- VelreTraProduct.GetVjSkundt: the shop's SKU rows of a style (or of one SKU); the parent ASIN,
-- when given, is the mall item.
create or replace function es_vj_getskun(p_shop varchar, p_style varchar, p_parent varchar)
returns table(vjshop varchar, vjgsku varchar, vjjsku varchar, vjname varchar) as $$
  select vjshop, vjgsku, vjjsku, vjname from vjskun
  where vjshop = p_shop and vjgsku like p_style || '%' and (p_parent = '' or vjname = p_parent)
  order by vjgsku
$$ language sql stable;

-- Returns and exchanges of the Vjia family's orders (rtype R return, C exchange, J refused);
-- stat Y once handled.
create table vjexchange (
  site       varchar(20) not null,
  oldcode    varchar(100) not null,
  acceptid   varchar(100) not null default '',
  rtype      varchar(1) not null,
  neworder   varchar(100) not null default '',
  stat       varchar(1) not null default 'N',
  createtime timestamp not null default now(),
  primary key (site, oldcode, acceptid)
);

-- Tools.SaveVJReturnOrder (VJIASOPOrder, VANCLSOPOrder): keeps a return once per accept id.
create or replace function union_vjexchange_insert(p_site varchar, p_oldcode varchar, p_acceptid varchar, p_type varchar, p_neworder varchar)
returns table(site varchar, oldcode varchar, acceptid varchar) as $$
  insert into vjexchange as v (site, oldcode, acceptid, rtype, neworder)
  values (p_site, p_oldcode, p_acceptid, p_type, p_neworder)
  on conflict on constraint vjexchange_pkey do nothing
  returning v.site, v.oldcode, v.acceptid
$$ language sql;

-- The delivery state of a mall order as the mall last gave it.
create table vjexpress (
  site       varchar(20) not null,
  dealcode   varchar(100) not null,
  stat       varchar(200) not null default '',
  expressno  varchar(100) not null default '',
  company    varchar(200) not null default '',
  modifytime timestamp not null default now(),
  primary key (site, dealcode)
);

-- VJIASOPOrder.SaveSendOrder, VANCLSOPOrder.SaveSendOrder.
create or replace function vjexpress_saveorderstat(p_site varchar, p_code varchar, p_stat varchar, p_expressno varchar, p_company varchar)
returns table(site varchar, dealcode varchar, stat varchar) as $$
  insert into vjexpress as e (site, dealcode, stat, expressno, company)
  values (p_site, p_code, p_stat, p_expressno, p_company)
  on conflict (site, dealcode) do update
    set stat = excluded.stat, expressno = excluded.expressno, company = excluded.company, modifytime = now()
  returning e.site, e.dealcode, e.stat
$$ language sql;

-- The mall orders that were saved and closed (processed): their state, result and two remarks, and when.
create table vjcloseorder (
  site       varchar(20) not null,
  dealcode   varchar(100) not null,
  stat       varchar(200) not null default '',
  result     varchar(200) not null default '',
  remark1    varchar(200) not null default '',
  remark2    varchar(200) not null default '',
  closetime  varchar(50) not null default '',
  primary key (site, dealcode)
);

-- VANCLSOPOrder.DownLoadTradeDetail (an order that needs no invoice): its state, as saved.
create or replace function vjia_savecloseorder(p_site varchar, p_code varchar, p_stat varchar, p_result varchar, p_remark1 varchar, p_remark2 varchar, p_time varchar)
returns table(stat varchar) as $$
  insert into vjcloseorder as c (site, dealcode, stat, result, remark1, remark2, closetime)
  values (p_site, p_code, p_stat, p_result, p_remark1, p_remark2, p_time)
  on conflict (site, dealcode) do update
    set stat = excluded.stat, result = excluded.result, remark1 = excluded.remark1, remark2 = excluded.remark2, closetime = excluded.closetime
  returning c.stat
$$ language sql;

-- Vjia's sale lines as VJIAOrder reads them from the mall's sale file (es_office_saveVjiaSaleDate):
-- status S sold, R returned.
create table vjiasaledata (
  saledate   date not null,
  invoice    varchar(100) not null default '',
  skun       varchar(50) not null,
  status     varchar(1) not null,
  quty       int not null default 0,
  amount     numeric(18,2) not null default 0
);

-- VJIAOrder month-end: the SKUs' quantities and amounts by status in the period (Check), the
-- returned ones only (Return). The dates come as the program prints them.
create or replace function vjiamonthendcheck(p_from varchar, p_to varchar)
returns table(skun varchar, status varchar, quty int, amount numeric) as $$
  select skun, status, sum(quty)::int, sum(amount) from vjiasaledata
  where saledate between p_from::timestamp::date and p_to::timestamp::date
  group by skun, status order by skun, status
$$ language sql stable;

create or replace function vjiamonthendreturn(p_from varchar, p_to varchar)
returns table(skun varchar, status varchar, quty int, amount numeric) as $$
  select skun, status, quty, amount from vjiamonthendcheck(p_from, p_to) where status = 'R'
$$ language sql stable;

-- OKBUYSOPOrder.GenOrder: the unit price a SKU was sold at in the mall order it comes back from
-- (the ERP order of that mall order id, CREFE), 0 when not found.
create or replace function unionmall_getreturnprice(p_dealcode varchar, p_skun varchar)
returns table(price numeric) as $$
  select coalesce((
    select d.odamnt / nullif(d.odquty, 0) from esordi i join esordd d on d.odtxnt = i.oitxnt
    where i.oiprop = 'CREFE' and i.oivalu = p_dealcode and d.odskun = p_skun and d.odtype = 'S'
    order by d.odline limit 1), 0)
$$ language sql stable;
