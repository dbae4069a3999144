-- Stand-in for the ERP database (eshop): the procedures and tables that the Suning, Dangdang,
-- Yihaodian and PDD handlers (src/SuNing, src/SuNingOS, src/DangDang, src/Yihaodian, src/YHDSOP,
-- src/PDD) reach through DBClient. The styles, SKUs and prices (um_style, um_skun, um_styleprice,
-- unskun, um_brandmap) are the product area's (10-product.sql), the categories and properties
-- (um_stylecategory, um_styleproperty) 30-onsale-category-property.sql's, the ERP order and the
-- mall trade ids (esordd, um_tradeid) 20-order.sql's; unionmall_jingdong_GetPOSdetail, which the
-- Suning and PDD order handlers call too, is the JD area's (60-jd.sql).

set client_min_messages = warning;

-- UnionMall_SN_GetNewStyleInfo 'style': what a new Suning (SUNINGSOP) listing is built from, five
-- result sets: the style (tstyle, tdcolor its default colour, tbrandname, vjstylename and
-- vjstyledesc its name and description, ucid its Suning category, tbndcode its Suning brand
-- code); its colours (tcolor, tcsname); its sizes (tsize, tsizecode); its SKUs on sale (tsku,
-- skucolor, skusize, npric the price sold at on the site, invy the stock); its other property
-- values on the site (propcd the property, prtncd the option, or '4' for a typed-in value whose
-- text is proptn).
create or replace function unionmall_sn_getnewstyleinfo(styleid varchar)
returns setof refcursor
language plpgsql as $$
declare
  st varchar := left(trim(styleid), 11);
  c0 refcursor := 'sn_style'; c1 refcursor := 'sn_color'; c2 refcursor := 'sn_size';
  c3 refcursor := 'sn_sku'; c4 refcursor := 'sn_prop';
begin
  open c0 for
    select s.style as tstyle, s.defaultcolr as tdcolor, s.brand as tbrandname,
           coalesce(l.stylename, '') as vjstylename, coalesce(l.styledesc, '') as vjstyledesc,
           coalesce((select c.categoryid from um_stylecategory c
                     where c.site = 'SUNINGSOP' and c.styleid = s.style and c.categorytype = 0 limit 1), '') as ucid,
           coalesce((select b.mallbrand from um_brandmap b where b.site = 'SUNINGSOP' and b.brand = s.brand), '') as tbndcode
    from um_style s left join um_stylelang l on l.style = s.style and l.lang = 'SC'
    where s.style = st;
  return next c0;
  open c1 for
    select distinct k.colrid as tcolor, k.colrname as tcsname
    from um_skun k where k.style = st and k.status = 'Y' order by k.colrid;
  return next c1;
  open c2 for
    select distinct k.sizeid as tsize, k.sizename as tsizecode
    from um_skun k where k.style = st and k.status = 'Y' order by k.sizeid;
  return next c2;
  open c3 for
    select k.skun as tsku, k.colrid as skucolor, k.sizeid as skusize,
           coalesce((select p.price from um_styleprice p where p.site = 'SUNINGSOP' and p.style = k.style
                     and p.pricetype = 'CUR' and p.market = ''), nullif(k.price, 0), s.price) as npric,
           k.onhand as invy
    from um_skun k join um_style s on s.style = k.style
    where k.style = st and k.status = 'Y' order by k.colrid, k.sizeid;
  return next c3;
  open c4 for
    select sp.propertyid as propcd,
           case when sp.optionid = '' then '4' else sp.optionid end as prtncd,
           coalesce(sp.value, '') as proptn
    from um_styleproperty sp
    where sp.site = 'SUNINGSOP' and sp.styleid = st
      and not exists (select 1 from um_property p where p.site = sp.site and p.propertyid = sp.propertyid
                      and p.issalesproperty = 'Y')
    order by sp.propertyid;
  return next c4;
end $$;

-- Pictures sent to Suning's picture space: the local file (giourl) and the address Suning gave it
-- (snurl, '' until the upload succeeded).
create table sn_uploadimage (
  giourl     varchar(1000) primary key,
  snurl      varchar(1000) not null default '',
  createtime timestamp not null default now(),
  modifytime timestamp not null default now()
);

-- SN_insertUploadIamge 'file': registers a file before its upload (once).
create or replace function sn_insertuploadiamge(giourl varchar)
returns void
language sql as $$
  insert into sn_uploadimage (giourl) values ($1) on conflict (giourl) do nothing
$$;

-- SN_updateUploadIamge 'file','url': keeps the address that Suning gave the file.
create or replace function sn_updateuploadiamge(giourl varchar, snurl varchar)
returns void
language sql as $$
  update sn_uploadimage set snurl = $2, modifytime = now() where giourl = $1
$$;

-- SN_getImagesrc 'file': the address kept for the file, '' when there is none yet.
create or replace function sn_getimagesrc(giourl varchar)
returns varchar
language sql stable as $$
  select coalesce((select u.snurl from sn_uploadimage u where u.giourl = $1), '')::varchar
$$;

-- Suning's stock of the retailer's goods in its own warehouses (suning.saleoff inventory), one
-- row per Suning commodity, as last read.
create table um_suningonhand (
  commoditycode     varchar(100) primary key,
  commodityname     varchar(500) not null default '',
  suppliercommodity varchar(100) not null default '',
  onhand            int not null default 0,
  lockqty           int not null default 0,
  inventorydate     varchar(50) not null default '',
  modifytime        timestamp not null default now()
);

-- Um_Get_OnhandSku N'name','supplier code','commodity code',onhand,lockqty,'date': keeps the row
-- that Suning reported for a commodity (replacing the one read before).
create or replace function um_get_onhandsku(commodityname varchar, suppliercommodity varchar, commoditycode varchar,
                                            onhand varchar, lockqty varchar, inventorydate varchar)
returns void
language sql as $$
  insert into um_suningonhand (commoditycode, commodityname, suppliercommodity, onhand, lockqty, inventorydate)
  values ($3, $1, $2, $4::int, $5::int, $6)
  on conflict (commoditycode) do update set commodityname = excluded.commodityname,
    suppliercommodity = excluded.suppliercommodity, onhand = excluded.onhand, lockqty = excluded.lockqty,
    inventorydate = excluded.inventorydate, modifytime = now()
$$;

-- Suning orders waiting to be posted to the till again (SuNingOSOrder.PosAdjustOrder): neworderid
-- the ERP order, tradeid Suning's order, stat N waiting, Y posted.
create table tmp_suningadjust (
  neworderid varchar(30) not null,
  tradeid    varchar(100) not null,
  stat       varchar(1) not null default 'N',
  createtime timestamp not null default now(),
  primary key (neworderid, tradeid)
);

-- unionmall_suning_getadjustorder: the Suning orders still waiting (neworderid, tradeid).
create or replace function unionmall_suning_getadjustorder()
returns table(neworderid varchar, tradeid varchar)
language sql stable as $$
  select t.neworderid, t.tradeid from tmp_suningadjust t where t.stat = 'N' order by t.createtime, t.neworderid
$$;

-- Styles that the retailer sells on Yihaodian SOP: status Y on sale, N taken off.
create table yhd_salestyle (
  style      varchar(50) primary key,
  status     varchar(1) not null default 'Y',
  modifytime timestamp not null default now()
);

-- yhd_onsalestyle: the styles on sale on Yihaodian SOP (style).
create or replace function yhd_onsalestyle()
returns table(style varchar)
language sql stable as $$
  select s.style::varchar from yhd_salestyle s where s.status = 'Y' order by s.style
$$;

-- yhd_upsalestyle 'style': marks a style taken off sale on Yihaodian SOP.
create or replace function yhd_upsalestyle(styleid varchar)
returns void
language sql as $$
  update yhd_salestyle set status = 'N', modifytime = now() where style = trim($1)
$$;
