-- Stand-in for the ERP database (eshop): the stored procedures that the given SQL of src/Tools.cs
-- reaches through DBClient and that no area's file had (stock check mail, BuyQQ places, SuNingOS
-- item ids, PDD/Lazada/Amazon SKU lists, Taobao tag prices and Ju ids, JD vendor center wares and
-- prices, the Vjia SOP returns, Paipai album paths, Dangdang property numbers, pre-sale styles),
-- as PostgreSQL functions over the tables of the other files
-- (unskun, um_skun, um_style, um_styleprice, um_iteminvy, uninvy, um_presale, esordh, esordi,
-- esordd, um_tradeid, um_suborder, um_returnorder, vjexchange, vjexpress, vjskun, jdvc_ware,
-- um_property, um_propertyoption, um_province, um_city, um_district) and the tables below.

-- Stock plans of a channel (site): phiden the plan, phtxdt when it was made, phtdat from when it
-- is in force. The plan in force is the latest one whose phtdat has come.
create table um_invyplan (
  phiden varchar(50) primary key,
  phname varchar(200) not null default '',
  phchan varchar(50) not null,
  phtxdt timestamp not null default now(),
  phtdat timestamp not null default now()
);

-- Tools.SendMail_CheckInventory: the site's stock as read from the mall (uninvy) against the
-- stock the site may sell (um_iteminvy, the last quantity sent), in four result sets:
-- the SKUs whose stock differs, the same for pre-sale styles (um_presale), the SKUs listed more
-- than once whose total differs, and the plans in force. p_flag is passed on as Y.
create or replace function fn_uninvy_bk(p_site varchar, p_flag varchar) returns setof refcursor as $$
declare
  c0 refcursor := 'fn_uninvy_bk_0';
  c1 refcursor := 'fn_uninvy_bk_1';
  c2 refcursor := 'fn_uninvy_bk_2';
  c3 refcursor := 'fn_uninvy_bk_3';
  v_plan varchar := coalesce((select phiden from um_invyplan where phchan = p_site and phtdat <= now()
                              order by phtdat desc limit 1), '');
begin
  open c0 for
    select localtimestamp as exectime, coalesce(k.style, left(u.unskun, 11)) as unusty, u.unskun, v_plan as planid,
           u.unquty as unonhd, coalesce(i.qty, 0) as controllinginvy, u.unquty - coalesce(i.qty, 0) as diffqty,
           case when i.skun is null then 'no stock sent' else '' end::varchar as remark
    from uninvy u
    left join um_skun k on k.skun = u.unskun
    left join um_iteminvy i on i.site = p_site and i.skun = u.unskun
    where u.unsite = p_site and u.unquty <> coalesce(i.qty, 0)
      and not exists (select 1 from um_presale s where s.site = p_site and u.unskun like s.style || '%')
    order by u.unskun;
  return next c0;
  open c1 for
    select coalesce(k.style, left(u.unskun, 11)) as unusty, u.unskun, v_plan as plan38id,
           u.unquty as unonhd, coalesce(i.qty, 0) as channel38, u.unquty - coalesce(i.qty, 0) as diffqty,
           case when i.skun is null then 'no stock sent' else '' end::varchar as remark
    from uninvy u
    left join um_skun k on k.skun = u.unskun
    left join um_iteminvy i on i.site = p_site and i.skun = u.unskun
    where u.unsite = p_site and u.unquty <> coalesce(i.qty, 0)
      and exists (select 1 from um_presale s where s.site = p_site and u.unskun like s.style || '%')
    order by u.unskun;
  return next c1;
  open c2 for
    select u.unskun, count(*)::int as counts, v_plan as planid, sum(u.unquty)::int as unonhd,
           coalesce(max(i.qty), 0) as controllinginvy, sum(u.unquty)::int - coalesce(max(i.qty), 0) as diffqty
    from uninvy u
    left join um_iteminvy i on i.site = p_site and i.skun = u.unskun
    where u.unsite = p_site
      and not exists (select 1 from um_presale s where s.site = p_site and u.unskun like s.style || '%')
    group by u.unskun
    having count(*) > 1 and sum(u.unquty) <> coalesce(max(i.qty), 0)
    order by u.unskun;
  return next c2;
  open c3 for
    select phiden, phname, phchan, phtxdt, phtdat from um_invyplan where phiden = v_plan;
  return next c3;
end
$$ language plpgsql;

-- Tools.GetOrderItemIDs (SuNingOS shipping): the mall's item codes of an ERP order, as its download
-- kept them in the property ITEMS ("A1,A2,").
create or replace function wepos_getOrderItemIDs(p_orderid varchar) returns table(itemids varchar) as $$
  select coalesce((select oivalu from esordi where oitxnt = p_orderid and oiprop = 'ITEMS' limit 1), '')::varchar
$$ language sql stable;

-- Tools.getbuyqqorderaddress (BuyQQ, VJIASOP, VANCLSOP): "province|city|district" of a region id
-- (a district, else a city, else a province); '' when the id is unknown.
create or replace function es_unionmall_getlocaname_buyqq(p_id varchar) returns table(loca varchar) as $$
  select coalesce(
    (select p.provname || '|' || c.cityname || '|' || d.distname
     from um_district d join um_city c on c.cityid = d.cityid join um_province p on p.provid = c.provid
     where d.distid::text = p_id limit 1),
    (select p.provname || '|' || c.cityname || '|'
     from um_city c join um_province p on p.provid = c.provid where c.cityid::text = p_id limit 1),
    (select p.provname || '||' from um_province p where p.provid::text = p_id limit 1),
    '')::varchar
$$ language sql stable;

-- Tools.getSKUPdd: the SKUs of a style that are on sale on PDD.
create or replace function getOnsaleSKUInDB_PDD(p_style varchar) returns table(ukgsku varchar, ukusku varchar, ukusty varchar) as $$
  select u.ukgsku, u.ukusku, u.ukusty from unskun u
  where u.uksite = 'PDD' and u.ukgsku like p_style || '%' and u.ukunum = '0'
  order by u.ukgsku
$$ language sql stable;

-- Tools.Lazada_IsUpload: Y when the SKU (or, with no SKU, the style) is listed on the Lazada
-- market site (LAZADA_<market>) and not deleted.
create or replace function UMProduct_Lazada_IsUpload(p_site varchar, p_sku varchar, p_style varchar) returns table(result varchar) as $$
  select case when exists (select 1 from unskun u where u.uksite = p_site and u.ukunum <> 'X'
                             and (case when p_sku <> '' then u.ukgsku = p_sku else u.ukgsku like p_style || '%' end))
         then 'Y' else 'N' end::varchar
$$ language sql stable;

-- Tools.Sync_AmazonVjskun: the Amazon SKU list (unskun of AMAZON) copied into the Vjia family's
-- list for shop CIA02: mall SKU id and product code.
create or replace function vj_syncCIA02vjskun() returns void as $$
  insert into vjskun (vjshop, vjgsku, vjjsku, vjname)
  select distinct on (ukgsku) 'CIA02', ukgsku, coalesce(ukusku, ''), left(coalesce(ukusty, ''), 100)
  from unskun where uksite = 'AMAZON' and ukgsku is not null and ukunum <> 'X'
  order by ukgsku, modifytime desc
  on conflict (vjshop, vjgsku) do update set vjjsku = excluded.vjjsku, vjname = excluded.vjname
$$ language sql;

-- Tmall Ju (group buy) ids of a style in a promotion.
create table um_tbju (
  promoid    varchar(100) not null,
  style      varchar(50) not null,
  juid       varchar(100) not null,
  createtime timestamp not null default now(),
  primary key (promoid, style, juid)
);
create or replace function umproduct_tbgetjuid(p_promoid varchar, p_style varchar) returns table(result varchar) as $$
  select juid from um_tbju where promoid = p_promoid and style = p_style order by juid
$$ language sql stable;

-- Tools.GetMallTagPrice: the mall's price of a style against the price the site sells it at
-- (um_styleprice CUR, else the style's price); a difference is raised as an error, which the
-- caller counts as a price to update. p_state is Y on sale, N in store.
create or replace function es_GetTagPrice(p_mallid varchar, p_style varchar, p_state varchar, p_tagprice varchar) returns void as $$
declare
  v_price numeric := coalesce((select price from um_styleprice where site = p_mallid and style = p_style and pricetype = 'CUR' and market = ''),
                              (select price from um_style where style = p_style));
begin
  if v_price is not null and p_tagprice::numeric <> v_price then
    raise exception 'price of % on % (%) is %, not %', p_style, p_mallid, p_state, p_tagprice, v_price;
  end if;
end
$$ language plpgsql stable;

-- JD vendor center: the category of the styles' wares ('' for every style), a ware logged in
-- (the same row as UMProductBLL.jdvc_LogInUpInfo keeps), and the prices of a ware.
create or replace function jdvc_getCateByStyle(p_style varchar) returns table(style varchar, cid varchar) as $$
  select distinct left(sku, 11)::varchar, cid from jdvc_ware
  where cid <> '' and (p_style = '' or sku like p_style || '%')
  order by 1
$$ language sql stable;

create or replace function jdvc_LogInUpinfo(p_skuid varchar, p_sku varchar, p_waid varchar, p_wareid varchar, p_name varchar,
  p_cate1 varchar, p_cate2 varchar, p_cate3 varchar, p_cid varchar) returns void as $$
  insert into jdvc_ware (skuid, sku, waid, wareid, name, cate1, cate2, cate3, cid)
  values (p_skuid, p_sku, p_waid, p_wareid, p_name, p_cate1, p_cate2, p_cate3, p_cid)
  on conflict (sku) do update set skuid = excluded.skuid, waid = excluded.waid, wareid = excluded.wareid, name = excluded.name,
    cate1 = excluded.cate1, cate2 = excluded.cate2, cate3 = excluded.cate3, cid = excluded.cid
$$ language sql;

create table jdvc_price (
  mainwaid      varchar(100) not null,
  wareid        varchar(100) not null,
  giosku        varchar(50) not null,
  purchaseprice varchar(50) not null default '',
  nowprice      varchar(50) not null default '',
  updatetime    timestamp not null default now(),
  primary key (wareid, giosku)
);
create or replace function um_insJDVCPrice(p_mainwaid varchar, p_wareid varchar, p_giosku varchar, p_purchaseprice varchar, p_nowprice varchar) returns void as $$
  insert into jdvc_price (mainwaid, wareid, giosku, purchaseprice, nowprice)
  values (p_mainwaid, p_wareid, p_giosku, p_purchaseprice, p_nowprice)
  on conflict (wareid, giosku) do update
    set mainwaid = excluded.mainwaid, purchaseprice = excluded.purchaseprice, nowprice = excluded.nowprice, updatetime = now()
$$ language sql;

-- Tools.UMUpdateSiteOldSkuState: the site's SKUs on sale that were not touched since the date
-- are taken off sale.
create or replace function UM_UpOldskuIDState(p_site varchar, p_beginmodifydate timestamp) returns void as $$
  update unskun set ukunum = '1', modifytime = now()
  where uksite = p_site and ukunum = '0' and modifytime < p_beginmodifydate
$$ language sql;

-- Vjia SOP returns: the lines of a return as the mall gives them (stype S sent out in exchange,
-- R returned).
create table vjexchanged (
  site        varchar(20) not null,
  oldcode     varchar(100) not null,
  acceptid    varchar(100) not null,
  productcode varchar(100) not null default '',
  skun        varchar(50) not null,
  qty         int not null default 0,
  stype       varchar(1) not null,
  reason      varchar(1000) not null default '',
  createtime  timestamp not null default now(),
  primary key (site, oldcode, acceptid, skun, stype)
);
create or replace function union_vjexchange_savedetail(p_site varchar, p_code varchar, p_acceptid varchar, p_outid varchar,
  p_skun varchar, p_qty varchar, p_stype varchar, p_reason varchar) returns void as $$
  insert into vjexchanged (site, oldcode, acceptid, productcode, skun, qty, stype, reason)
  values (p_site, p_code, p_acceptid, p_outid, p_skun, p_qty::int, p_stype, p_reason)
  on conflict (site, oldcode, acceptid, skun, stype) do update
    set productcode = excluded.productcode, qty = excluded.qty, reason = excluded.reason
$$ language sql;

-- Tools.GetReturnMakeBillOrder: the site's open returns (vjexchange stat N) with their ERP
-- order: smtype R return (exchanges too) or J refused, smrtyp C once the ERP holds a return
-- order for it (um_returnorder), else N.
create or replace function union_VJIASOP_GetReturnOrder_MakeBill(p_site varchar)
returns table(smtxnt varchar, smtype varchar, smcode varchar, smacpid varchar, smrtyp varchar) as $$
  select t.eshopid, case when x.rtype = 'J' then 'J' else 'R' end::varchar, x.oldcode, x.acceptid,
         case when exists (select 1 from um_returnorder r where r.rhordr = t.eshopid) then 'C' else 'N' end::varchar
  from vjexchange x
  join um_tradeid t on t.site = x.site and t.tradeid = x.oldcode and coalesce(t.eshopid, '') <> ''
  where x.site = p_site and x.stat = 'N'
  order by x.createtime
$$ language sql stable;

-- Tools.GetVJSOPPayType: Y when the ERP order was paid online (no cash on delivery: neither
-- ORCOD Y nor a CODPM amount), else N.
create or replace function union_VJIASOP_GetReturnOrder_PayType(p_orderid varchar) returns table(paytype varchar) as $$
  select case when exists (select 1 from esordi where oitxnt = p_orderid
                             and ((oiprop = 'ORCOD' and oivalu = 'Y') or oiprop = 'CODPM'))
         then 'N' else 'Y' end::varchar
$$ language sql stable;

-- Tools.GetReturnExpress: the express number that the mall last gave for the ERP order's mall
-- code; '' when none.
create or replace function union_VJGetReturnExpress(p_orderid varchar) returns table(expressno varchar) as $$
  select coalesce((select e.expressno from vjexpress e join um_tradeid t on t.site = e.site and t.tradeid = e.dealcode
                   where t.eshopid = p_orderid order by e.modifytime desc limit 1), '')::varchar
$$ language sql stable;

-- Tools.GetReturnOrderDetail: the SKUs and quantities that came back in the ERP for the order:
-- the lines of its return orders and its own returned lines (odtype R).
create or replace function union_VJGetReturnOrderDetail(p_orderid varchar) returns table(odskun varchar, odquty int) as $$
  select d.odskun, sum(d.odquty)::int from esordd d
  where d.odtxnt in (select r.rhtxnt from um_returnorder r where r.rhordr = p_orderid)
     or (d.odtxnt = p_orderid and d.odtype = 'R')
  group by d.odskun
  order by d.odskun
$$ language sql stable;

-- Tools.CheckExchangeOrder: a new ERP order whose mall code is the new order of an exchange gets
-- the exchanged mall order as property CEXCH.
create or replace function union_vjcheckchangeorder(p_orderid varchar) returns void as $$
  insert into esordi (oitxnt, oiprop, oivalu)
  select p_orderid, 'CEXCH', x.oldcode
  from um_tradeid t join vjexchange x on x.site = t.site and x.neworder = t.tradeid
  where t.eshopid = p_orderid and x.neworder <> ''
    and not exists (select 1 from esordi i where i.oitxnt = p_orderid and i.oiprop = 'CEXCH')
  limit 1
$$ language sql;

-- Tools.CheckVJIACODFreeCount: Y while the buyer has had the cash on delivery fee waived (DISNT)
-- on fewer than 5 orders.
create or replace function um_checkVJIACODPM_count(p_userid varchar) returns table(result varchar) as $$
  select case when (select count(distinct h.ohtxnt) from esordh h join esordi i on i.oitxnt = h.ohtxnt and i.oiprop = 'DISNT'
                    where h.ohcust = p_userid) < 5 then 'Y' else 'N' end::varchar
$$ language sql stable;

-- Paipai album directories: a directory (name, id) under its parent directory.
create table um_paipaipath (
  ppname   varchar(200) not null,
  ppid     varchar(100) primary key,
  ppparent varchar(100) not null default '',
  createtime timestamp not null default now()
);
create or replace function Umproduct_sync_paipai_insertpath(p_name varchar, p_id varchar, p_parent varchar) returns void as $$
  insert into um_paipaipath (ppname, ppid, ppparent) values (p_name, p_id, p_parent)
  on conflict (ppid) do update set ppname = excluded.ppname, ppparent = excluded.ppparent
$$ language sql;

-- Tools.GetDangDdangPropertyNum: the number of a Dangdang property of a category by its name
-- (p_pid '') or of a value of property p_pid by its text: the number it already has, else the
-- next free one.
create or replace function um_dangdangcheckpropertynum(p_catg varchar, p_name varchar, p_pid varchar) returns integer as $$
  select case when p_pid = '' then
    coalesce((select min(propertyid::int) from um_property where site = 'DANGDANG' and categoryid = p_catg
                and propertyname = p_name and propertyid ~ '^\d+$'),
             (select coalesce(max(propertyid::int), 0) + 1 from um_property where site = 'DANGDANG' and categoryid = p_catg
                and propertyid ~ '^\d+$'))
  else
    coalesce((select min(optionid::int) from um_propertyoption where site = 'DANGDANG' and categoryid = p_catg
                and propertyid = p_pid and name = p_name and optionid ~ '^\d+$'),
             (select coalesce(max(optionid::int), 0) + 1 from um_propertyoption where site = 'DANGDANG' and categoryid = p_catg
                and propertyid = p_pid and optionid ~ '^\d+$'))
  end
$$ language sql stable;

-- Tools.getTmallPreSaleItem: the sites that sell the style as pre-sale (um_presale), comma
-- between; '' when none.
create or replace function um_getPresaleItem(p_style varchar) returns table(presale varchar) as $$
  select coalesce(string_agg(distinct site, ','), '')::varchar from um_presale where p_style like style || '%'
$$ language sql stable;

-- Tools.getTokenSetting (AliExpress): a key of a mall's open platform, saved first when a value
-- is given. TOKEN (and TOP_SESSION) is um_apikey's token, APP_KEY and APP_SERCET its key and
-- secret; other keys (REFRESHTOKEN) are kept as the site's control values. '' when unknown.
create or replace function um_getToken(p_site varchar, p_key varchar, p_value varchar) returns table(token varchar) as $$
begin
  if p_value <> '' then
    if upper(p_key) in ('TOKEN', 'TOP_SESSION', 'APP_KEY', 'APP_SERCET') then
      insert into um_apikey (site) select p_site where not exists (select 1 from um_apikey where upper(site) = upper(p_site));
      update um_apikey set apitoken = case when upper(p_key) in ('TOKEN', 'TOP_SESSION') then p_value else apitoken end,
                           apikey = case when upper(p_key) = 'APP_KEY' then p_value else apikey end,
                           apisecret = case when upper(p_key) = 'APP_SERCET' then p_value else apisecret end
      where upper(site) = upper(p_site);
    else
      insert into unionmall_control (site, ckey, cvalue) values (p_site, upper(p_key), p_value)
      on conflict (site, ckey) do update set cvalue = excluded.cvalue;
    end if;
  end if;
  return query select coalesce(
    case when upper(p_key) in ('TOKEN', 'TOP_SESSION', 'APP_KEY', 'APP_SERCET') then
      (select case upper(p_key) when 'APP_KEY' then a.apikey when 'APP_SERCET' then a.apisecret else a.apitoken end
       from um_apikey a where upper(a.site) = upper(p_site) limit 1)
    else (select c.cvalue from unionmall_control c where c.site = p_site and c.ckey = upper(p_key)) end, '')::varchar;
end
$$ language plpgsql;
