-- Stand-in for the ERP database (eshop): the procedures and tables that the MOMO, Yahoo, UDN,
-- SuperMall and Eshop handlers (src/MOMO, src/YahooMall, src/UDN, src/SuperMall, src/Eshop) reach
-- through DBClient. The mall SKU list (unskun) is the product area's (10-product.sql), the sub order
-- codes (um_suborder) the order area's (20-order.sql), the ERP order tables (esordh, esordd, esordp,
-- esordi, esordl, esrciv, mfcont, mfloca, eslcdi) 20-order.sql's and 40-eshop.sql's.

set client_min_messages = warning;

-- UMVGetProductPropertyBySite @styleID, @langID, @site: the property values that a style has on a
-- site, one row per value: pmid the site's property id, option_optionid the option id, propertydesc
-- the property's name, optiondesc the option's name (or the typed value of an input property); the
-- names in the language asked for where um_langvalue has them. Shopee's handlers call it too, so it
-- is made only when no other file has made it.
do $do$ begin
  if not exists (select 1 from pg_proc where proname = 'umvgetproductpropertybysite') then
    create function umvgetproductpropertybysite(styleid varchar, langid varchar, site varchar)
    returns table(pmid varchar, option_optionid varchar, propertydesc varchar, optiondesc varchar)
    language sql stable as $$
      select s.propertyid::varchar, s.optionid::varchar,
             coalesce(lp.svalue, p.propertyname, '')::varchar,
             coalesce(lo.svalue, o.name, s.value, '')::varchar
      from um_styleproperty s
      left join lateral (select p.propertyname from um_property p
                         where p.site = s.site and p.propertyid = s.propertyid limit 1) p on true
      left join lateral (select o.name from um_propertyoption o
                         where o.site = s.site and o.propertyid = s.propertyid and o.optionid = s.optionid
                           and s.optionid <> '' limit 1) o on true
      left join um_langvalue lp on lp.skey = p.propertyname and lp.lang = trim(langid)
      left join um_langvalue lo on lo.skey = o.name and lo.lang = trim(langid)
      where s.site = trim($3) and s.styleid = trim($1)
      order by s.propertyid, s.optionid
    $$;
  end if;
end $do$;

-- MOMO_GetSkuListByproid 'site','prodid': the SKU codes kept for one of the mall's products
-- (unskun.ukusty); the mall's own code where one is kept, else the ERP SKU that the mall lists.
create or replace function momo_getskulistbyproid(site varchar, prodid varchar)
returns table(ukusku varchar)
language sql stable as $$
  select coalesce(nullif(u.ukusku, ''), u.ukgsku)::varchar from unskun u
  where u.uksite = $1 and u.ukusty = trim($2) and u.ukunum <> 'X'
  order by u.ukgsku
$$;

-- es_updateSkuState 'site','state': sets the state of every SKU row of the site (the site's name
-- compared without case, as on SQL Server); D, X and CANCEL are deleted (X), a digit is kept as
-- it is, anything else is off sale (1).
create or replace function es_updateskustate(site varchar, state varchar)
returns void
language sql as $$
  update unskun set ukunum = case when upper($2) in ('D', 'X', 'CANCEL') then 'X'
                                  when $2 ~ '^[0-9]$' then $2 else '1' end,
                    modifytime = now()
  where lower(uksite) = lower($1)
$$;

-- Proposals of new items sent to Yahoo (AddYahooItem): the style, the proposal's number and its flag.
create table yahoo_itemproposal (
  style      varchar(50) not null,
  proposalid int not null,
  canx       varchar(15) not null default '',
  createtime timestamp not null default now()
);
create or replace function addyahooitem(style varchar, proposalid int, canx varchar)
returns void
language sql as $$
  insert into yahoo_itemproposal (style, proposalid, canx) values (trim($1), $2, trim($3))
$$;

-- Answers that Yahoo's export of all items sends to the callback page (GetAllItemReturn.aspx):
-- a JSON text with the FileList of the export. GetYahooExcel gives the latest one.
create table yahoo_itemexport (
  content    text not null,
  createtime timestamp not null default now()
);
create or replace function getyahooexcel()
returns text
language sql stable as $$
  select content from yahoo_itemexport order by createtime desc limit 1
$$;

-- YahooDeleteMissOrder: forgets the sub order codes of Yahoo orders whose ERP order was not saved
-- (no lines), so that the next download does not take them for done and makes them again.
create or replace function yahoodeletemissorder()
returns void
language sql as $$
  delete from um_suborder s
  where s.site = 'Yahoo' and not exists (select 1 from esordd d where d.odtxnt = s.eshopid)
$$;

-- YahooGetMissorder 'id': the mall's order codes (ogcref) of a missing order, given as an ERP order
-- id or a mall code. The codes kept for it whose ERP order was not saved are forgotten and given;
-- an id with no such codes is the missing mall code itself.
create or replace function yahoogetmissorder(orderid varchar)
returns table(ogcref varchar)
language plpgsql as $$
begin
  return query
    with gone as (
      delete from um_suborder s
      where s.site = 'Yahoo' and trim($1) in (s.eshopid, s.dealcode, s.subcode)
        and not exists (select 1 from esordd d where d.odtxnt = s.eshopid)
      returning s.dealcode)
    select distinct g.dealcode::varchar from gone g;
  if not found then
    return query select trim($1)::varchar;
  end if;
end
$$;

-- The web shop's orders come from the cloud database (appSettings DataAzure), which keeps them in
-- the same ERP order tables. Local side: the markets whose orders are fetched, the orders users ask
-- to fetch again, and the sales points (绩效) of fetched orders.
create table azure_market (
  ammakt varchar(50) primary key
);
create table azure_userrequireorder (
  urtxnt     varchar(30) not null,
  urstat     varchar(1) not null default 'N',
  createtime timestamp not null default now(),
  finishtime timestamp
);
-- The cloud's point row of an order, its eight values in the cloud's column order.
create table azure_orderpoint (
  ptval1 varchar(200), ptval2 varchar(200), ptval3 varchar(200), ptval4 varchar(200),
  ptval5 varchar(200), ptval6 varchar(200), ptval7 varchar(200), ptval8 varchar(200),
  createtime timestamp not null default now()
);

create or replace function azuretolocal_downloadneworder_market()
returns table(ammakt varchar)
language sql stable as $$
  select m.ammakt from azure_market m order by m.ammakt
$$;

-- azure_getUserRequireOrder: the orders asked for and not yet fetched, oldest first.
create or replace function azure_getuserrequireorder()
returns table(urtxnt varchar)
language sql stable as $$
  select r.urtxnt from azure_userrequireorder r where r.urstat = 'N' group by r.urtxnt order by min(r.createtime)
$$;

create or replace function azure_finishuserrequireorder(orderid varchar)
returns void
language sql as $$
  update azure_userrequireorder set urstat = 'Y', finishtime = now() where urtxnt = trim($1) and urstat = 'N'
$$;

create or replace function azuretolocal_downloadneworder_point(v1 varchar, v2 varchar, v3 varchar, v4 varchar,
  v5 varchar, v6 varchar, v7 varchar, v8 varchar)
returns void
language sql as $$
  insert into azure_orderpoint (ptval1, ptval2, ptval3, ptval4, ptval5, ptval6, ptval7, ptval8)
  values ($1, $2, $3, $4, $5, $6, $7, $8)
$$;

-- Azuretolocal_downloadneworder_checkdownload 'order','status','paydate','paytype','payamount':
-- 1 when the order is already stored here, else 0.
create or replace function azuretolocal_downloadneworder_checkdownload(orderid varchar, status varchar,
  pdat varchar, ptyp varchar, pamt varchar)
returns varchar
language sql stable as $$
  select case when exists (select 1 from esordh h where h.ohtxnt = trim($1)) then '1' else '0' end::varchar
$$;

-- Cloud side: the combinations of status and payment already handed over (the log), the order heads
-- of a market not yet handed over in their present state, and the nine tables of one order.
create table azure_downloadlog (
  orderid    varchar(30) not null,
  status     varchar(10),
  ptyp       varchar(200),
  pamt       varchar(50),
  createtime timestamp not null default now()
);

create or replace function azuretolocal_downloadneworder_orderhead(makt varchar)
returns table(orderid varchar, orderstatus varchar, pdat timestamp, ptyp varchar, pamt numeric)
language sql stable as $$
  select h.ohtxnt::varchar, h.ohstat::varchar, h.ohpdat, p.oppaym::varchar, p.opamnt
  from esordh h left join esordp p on p.optxnt = h.ohtxnt
  where h.ohmakt = trim($1)
    and not exists (select 1 from azure_downloadlog l where l.orderid = h.ohtxnt
                    and l.status is not distinct from h.ohstat::varchar
                    and l.ptyp is not distinct from p.oppaym::varchar
                    and l.pamt is not distinct from p.opamnt::varchar)
  order by h.ohcdat, h.ohtxnt
$$;

create or replace function azuretolocal_downloadneworder_log(orderid varchar, status varchar, ptyp varchar, pamt varchar)
returns void
language sql as $$
  insert into azure_downloadlog (orderid, status, ptyp, pamt)
  values (trim($1), $2, nullif($3, ''), nullif($4, '')::numeric::varchar)
$$;

-- Azuretolocal_downloadneworder_detail 'order': header, lines, payments, properties, process log,
-- receiver (by the header's ohrgid), its contact (rcckey), address (rclkey) and district.
create or replace function azuretolocal_downloadneworder_detail(orderid varchar)
returns setof refcursor
language plpgsql as $$
declare
  h refcursor; d refcursor; p refcursor; i refcursor; l refcursor;
  r refcursor; c refcursor; a refcursor; x refcursor;
  id varchar := trim(orderid);
begin
  open h for select * from esordh where ohtxnt = id;
  return next h;
  open d for select * from esordd where odtxnt = id;
  return next d;
  open p for select * from esordp where optxnt = id;
  return next p;
  open i for select * from esordi where oitxnt = id;
  return next i;
  open l for select * from esordl where oltxnt = id;
  return next l;
  open r for select * from esrciv where rcguid in (select ohrgid from esordh where ohtxnt = id);
  return next r;
  open c for select * from mfcont where ctckey in (select rcckey from esrciv join esordh on ohrgid = rcguid where ohtxnt = id);
  return next c;
  open a for select lolkey, locity, lozipc, loaddr from mfloca where lolkey in (select rclkey from esrciv join esordh on ohrgid = rcguid where ohtxnt = id);
  return next a;
  open x for select * from eslcdi where ldlkey in (select rclkey from esrciv join esordh on ohrgid = rcguid where ohtxnt = id);
  return next x;
end
$$;
