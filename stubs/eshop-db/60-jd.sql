-- Stand-in for the ERP database (eshop): the procedures and tables that the JD handlers
-- (src/_360BUY, JDSOP, JDFLASH, JDBM, JDWomen, SELVONIX) reach through DBClient. The ERP order
-- (esordh, esordi, esordd) and the mall SKU list (unskun) are the order and product areas'.

-- Exchanges and returns followed for a JD order (the mall order and the code of the item).
create table es_jdexchangefollow (
  orderid    varchar(100) not null,
  code       varchar(100) not null default '',
  createtime timestamp not null default now(),
  primary key (orderid, code)
);

-- Rejections of JD warehouse orders to be booked back: eltxnt the rejection, closed Y once done.
create table jd_storereturn (
  eltxnt     varchar(50) primary key,
  txnt       varchar(30) not null,
  crefe      varchar(100),
  closed     varchar(1) not null default 'N',
  createtime timestamp not null default now()
);

-- JD orders changed after shipping (difference orders): oitxnt the ERP order, oivalu its JD order,
-- rtordr the return order made for it, oidiff the amount of the difference, nwordn the new ERP
-- order once made ('' until then).
create table tmp_jdorder7 (
  oitxnt  varchar(30) primary key,
  oivalu  varchar(100) not null,
  rtordr  varchar(30) not null default '',
  oidiff  numeric(18,2) not null default 0,
  nwordn  varchar(30) not null default ''
);

-- JD orders whose parent order id is to be read again.
create table tmp_order (
  oivalu varchar(100) primary key
);

-- Orders posted as sales (psordn the ERP order).
create table if not exists esodps (
  psordn varchar(30) primary key,
  pscdat timestamp not null default now()
);

-- The mall order ids (CREFE) of the ERP orders that have no address yet, to be read again.
create or replace function fn_loada()
returns table(oivalu varchar) language sql as $$
  select i.oivalu::varchar from esordi i join esordh h on h.ohtxnt = i.oitxnt
  where i.oiprop = 'CREFE' and coalesce(trim(h.ohbadr), '') = '' and h.ohstat <> 'I'
  order by i.oitxnt
$$;

create or replace function es_office_order_InsertJDExchangeFollow(p_orderid varchar, p_code varchar)
returns table(orderid varchar, code varchar) language sql as $$
  insert into es_jdexchangefollow (orderid, code) values (p_orderid, coalesce(p_code, ''))
  on conflict do nothing;
  select f.orderid, f.code from es_jdexchangefollow f where f.orderid = p_orderid and f.code = coalesce(p_code, '');
$$;

-- The JD warehouse orders of the site (JDWAR set, held back by HBACK) that are neither shipped
-- nor cancelled: txnt the ERP order, crefe the JD order.
create or replace function unionmall_jingdong_getjdstoreorder(p_site varchar default 'JDSOP')
returns table(txnt varchar, crefe varchar) language sql as $$
  select h.ohtxnt, (select c.oivalu from esordi c where c.oitxnt = h.ohtxnt and c.oiprop = 'CREFE' limit 1)::varchar
  from esordh h
  where h.ohstat not in ('Y', 'I')
    and exists (select 1 from esordi w where w.oitxnt = h.ohtxnt and w.oiprop = 'JDWAR')
    and exists (select 1 from esordi b where b.oitxnt = h.ohtxnt and b.oiprop = 'HBACK' and b.oivalu = 'Y')
    and (coalesce(h.ohmakt, '') = p_site or coalesce(h.ohfrom, '') = p_site
         or exists (select 1 from esordi f where f.oitxnt = h.ohtxnt and f.oiprop in ('CFROM', 'SFROM') and f.oivalu = p_site)
         or (p_site = 'JDSOP' and not exists (select 1 from esordi f where f.oitxnt = h.ohtxnt and f.oiprop = 'CFROM')))
  order by h.ohtxnt
$$;

-- A JD warehouse order cancelled at JD: the ERP order is cancelled and no longer held.
create or replace function unionmall_jingdong_canceljdstoreware(p_txnt varchar, p_site varchar default 'JDSOP')
returns table(txnt varchar, ohstat varchar) language plpgsql as $$
begin
  update esordh set ohstat = 'I', ohmdat = now() where esordh.ohtxnt = p_txnt and esordh.ohstat <> 'Y';
  update esordi set oivalu = 'N' where oitxnt = p_txnt and oiprop = 'HBACK';
  return query select h.ohtxnt, h.ohstat from esordh h where h.ohtxnt = p_txnt;
end $$;

-- The SKUs and quantities that the POS books for an order (returned lines left out).
create or replace function unionmall_jingdong_GetPOSdetail(p_txnt varchar)
returns table(skun varchar, qty int) language sql as $$
  select d.odskun, sum(d.odquty)::int from esordd d
  where d.odtxnt = p_txnt and d.odtype <> 'R'
  group by d.odskun order by d.odskun
$$;

create or replace function unionmall_jingdong_getjdstorereturnorder()
returns table(eltxnt varchar, txnt varchar, crefe varchar) language sql as $$
  select r.eltxnt, r.txnt, coalesce(r.crefe, (select c.oivalu from esordi c where c.oitxnt = r.txnt and c.oiprop = 'CREFE' limit 1))::varchar
  from jd_storereturn r where r.closed = 'N' order by r.createtime, r.eltxnt
$$;

create or replace function unionmall_jingdong_Closejdstorereturnorder(p_eltxnt varchar)
returns table(eltxnt varchar, closed varchar) language sql as $$
  update jd_storereturn set closed = 'Y' where jd_storereturn.eltxnt = p_eltxnt;
  select r.eltxnt, r.closed from jd_storereturn r where r.eltxnt = p_eltxnt;
$$;

-- The difference orders still without a new order.
create or replace function jd_getDiffOrder()
returns table(oitxnt varchar, oivalu varchar) language sql as $$
  select t.oitxnt, t.oivalu from tmp_jdorder7 t where t.nwordn = '' order by t.oitxnt
$$;

-- Two result sets: the return order and the JD order of the ERP order; the difference amount.
create or replace function jd_loadorder(p_orderid varchar)
returns setof refcursor language plpgsql as $$
declare
  c1 refcursor := 'jd_loadorder_order';
  c2 refcursor := 'jd_loadorder_diff';
begin
  open c1 for select t.oitxnt, t.rtordr, t.oivalu from tmp_jdorder7 t where t.oitxnt = p_orderid;
  return next c1;
  open c2 for select t.oitxnt, t.oidiff from tmp_jdorder7 t where t.oitxnt = p_orderid;
  return next c2;
end $$;

-- Records the new order made for the difference order and gives the lines of its return order.
create or replace function finishDiffOrder(p_orderid varchar, p_neworder varchar)
returns table(odskun varchar, odquty int, odamnt numeric) language plpgsql as $$
begin
  update tmp_jdorder7 set nwordn = p_neworder where tmp_jdorder7.oitxnt = p_orderid;
  return query select d.odskun, d.odquty, d.odamnt from esordd d
    join tmp_jdorder7 t on d.odtxnt = t.rtordr where t.oitxnt = p_orderid order by d.odline;
end $$;

-- A JD order cancelled at JD: its ERP orders that are not shipped are cancelled; gives how many.
create or replace function um_cancelOrder_jd(p_dealcode varchar)
returns table(result varchar) language plpgsql as $$
declare n int;
begin
  update esordh set ohstat = 'I', ohmdat = now()
  where ohtxnt in (select i.oitxnt from esordi i where i.oiprop = 'CREFE' and i.oivalu = p_dealcode)
    and ohstat not in ('Y', 'I');
  get diagnostics n = row_count;
  return query select n::varchar;
end $$;

-- The JD SKU of an ERP SKU on a site: status 0 on sale, 1 not on sale.
create or replace function JDOffice_TELDATIX_SaveUnSkun(p_outerid varchar, p_jdsku varchar, p_status varchar, p_waid varchar, p_site varchar)
returns void language plpgsql as $$
begin
  update unskun set ukgsku = p_outerid, ukgsty = left(p_outerid, 11), ukusty = p_waid, ukunum = p_status, modifytime = now()
  where uksite = p_site and ukusku = p_jdsku;
  if not found then
    insert into unskun (uksite, ukusku, ukusty, ukgsku, ukgsty, ukunum)
    values (p_site, p_jdsku, p_waid, p_outerid, left(p_outerid, 11), p_status);
  end if;
end $$;
