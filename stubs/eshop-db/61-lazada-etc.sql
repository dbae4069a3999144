-- Stand-in for the ERP database (eshop): the procedures that the Lazada, Shopee, AliExpress,
-- Alibaba, Amazon and eBay handlers (src/Lazada, src/LazadaNew, src/Shopee, src/ShopeeTeldatix,
-- src/AliExpress, src/Alibaba, src/Amazon, src/eBay) call through DBClient. The Lazada category
-- trees and the styles' place in them are 30-onsale-category-property.sql's (um_lazadacategory,
-- um_stylecategory), the ERP order properties (esordi) 20-order.sql's.

set client_min_messages = warning;

-- Lazada categories that take the special upload (their SKUs are grouped under the parent category)
create table lazada_specialcate (
  cateid varchar(100) primary key
);

-- UMProduct_Lazada_GetCateID @style, @site: the style's mall category on the site (type 0)
create or replace function umproduct_lazada_getcateid(p_style varchar, p_site varchar)
returns table(cate varchar) language sql stable as $$
  select categoryid from um_stylecategory
   where site = p_site and styleid = left(p_style, 11) and categorytype = 0
   order by createtime limit 1
$$;

-- The market of a Lazada site: LAZADA is MY, LAZADA_xx is xx (um_lazadacategory's market)
create or replace function lazada_sitemarket(p_site varchar)
returns varchar language sql immutable as $$
  select (case when upper(p_site) = 'LAZADA' then 'MY' else upper(replace(upper(p_site), 'LAZADA_', '')) end)::varchar
$$;

-- UMProduct_lazada_GetFatherCate @cateid, @site: the category's parent in the site's tree (the
-- category itself when it has none)
create or replace function umproduct_lazada_getfathercate(p_cateid varchar, p_site varchar)
returns table("cateID" varchar) language sql stable as $$
  select coalesce((select nullif(parentid, '') from um_lazadacategory
                    where market = lazada_sitemarket(p_site) and categoryid = p_cateid), p_cateid)::varchar
$$;

-- UMProduct_Lazada_IsSpecialCate @cateid: Y for a special category, else N
create or replace function umproduct_lazada_isspecialcate(p_cateid varchar)
returns table(result varchar) language sql stable as $$
  select (case when exists (select 1 from lazada_specialcate where cateid = p_cateid) then 'Y' else 'N' end)::varchar
$$;

-- lazadaCheckIsInCate @cateid, @name: Y when the category, or one above it in the MY tree, is
-- named @name
create or replace function lazadacheckisincate(p_cateid varchar, p_name varchar)
returns table(result varchar) language sql stable as $$
  with recursive up as (
    select categoryid, name, parentid, 0 as depth from um_lazadacategory
     where market = 'MY' and categoryid = p_cateid
    union all
    select c.categoryid, c.name, c.parentid, up.depth + 1 from um_lazadacategory c
      join up on c.categoryid = up.parentid
     where c.market = 'MY' and up.depth < 20
  )
  select (case when exists (select 1 from up where name = p_name) then 'Y' else 'N' end)::varchar
$$;

-- LAZADACategoryChange @cateid, @market: the market's category for a MY category (the category of
-- the same name in the market's tree); no row when the market has none
create or replace function lazadacategorychange(p_cateid varchar, p_market varchar)
returns table(uccgid varchar) language sql stable as $$
  select m.categoryid from um_lazadacategory l
    join um_lazadacategory m on m.market = upper(p_market) and m.name = l.name
   where l.market = 'MY' and l.categoryid = p_cateid
   limit 1
$$;

-- GetProFromEsordi @orderid, @prop: the value of one property of an ERP order (no row when absent)
create or replace function getprofromesordi(p_orderid varchar, p_prop varchar)
returns table(valu varchar) language sql stable as $$
  select oivalu from esordi where oitxnt = p_orderid and oiprop = p_prop order by oicdat desc limit 1
$$;

-- Shopee: the listing made for a style + colour (InsertShopeeItem, CheckShopeeItem; both shops)
create table shopee_item (
  styleid    varchar(20) primary key,
  itemid     varchar(30) not null,
  createtime timestamp not null default now()
);

-- InsertShopeeItem @styleID, @itemID: records (or replaces) the listing of a style + colour
create or replace function insertshopeeitem(p_styleid varchar, p_itemid varchar)
returns void language sql as $$
  insert into shopee_item (styleid, itemid) values (trim(p_styleid), p_itemid)
  on conflict (styleid) do update set itemid = excluded.itemid, createtime = now()
$$;

-- CheckShopeeItem @styleID: the listing of a style + colour, '' when it has none
create or replace function checkshopeeitem(p_styleid varchar)
returns table(itemid varchar) language sql stable as $$
  select coalesce((select i.itemid from shopee_item i where i.styleid = trim(p_styleid)), '')::varchar
$$;

-- InsertShopeeUnskunNew @skun, @itemid, @site, @varid: the mall ids of one SKU (variation) on the site
create or replace function insertshopeeunskunnew(p_skun varchar, p_itemid varchar, p_site varchar, p_varid varchar)
returns void language plpgsql as $$
begin
  update unskun set ukusty = p_itemid, ukusku = p_varid, ukgsty = left(p_skun, 11), ukunum = '0', modifytime = now()
   where uksite = p_site and ukgsku = p_skun;
  if not found then
    insert into unskun (uksite, ukusku, ukusty, ukgsku, ukgsty, ukunum)
    values (p_site, p_varid, p_itemid, p_skun, left(p_skun, 11), '0');
  end if;
end $$;

-- ShopeeGetBranID @cateID[, @bran]: two result sets, the brand property of the Shopee category
-- (umppid) and the brand's option (umonam): the one named @bran, else the category's default one
create or replace function shopeegetbranid(p_cateid varchar, p_bran varchar default null)
returns setof refcursor language plpgsql as $$
declare
  c1 refcursor := 'shopeegetbranid_property';
  c2 refcursor := 'shopeegetbranid_option';
begin
  open c1 for select p.propertyid as umppid from um_property p
    where p.site = 'Shopee' and p.categoryid = trim(p_cateid) and lower(p.propertyname) = 'brand';
  return next c1;
  open c2 for select o.name as umonam from um_property p
      join um_propertyoption o on o.site = p.site and o.categoryid = p.categoryid and o.propertyid = p.propertyid
    where p.site = 'Shopee' and p.categoryid = trim(p_cateid) and lower(p.propertyname) = 'brand'
    order by (o.name = p_bran) desc, (o.isdefault = 'Y') desc, o.sortorder;
  return next c2;
end $$;

-- CancelShopeeOrder @ordersn, @updatetime: cancels the ERP order of a Shopee order cancelled at
-- Shopee when it is not shipped yet, and gives its id (a refund is made for it); '' otherwise
create or replace function cancelshopeeorder(p_ordersn varchar, p_updatetime varchar)
returns table(ohtxnt varchar) language plpgsql as $$
declare v_id varchar;
begin
  select h.ohtxnt into v_id from esordh h
    join esordi c on c.oitxnt = h.ohtxnt and c.oiprop = 'CREFE' and c.oivalu = p_ordersn
   where h.ohstat not in ('Y', 'I')
   limit 1;
  if v_id is not null then
    update esordh set ohstat = 'I', ohmdat = now() where esordh.ohtxnt = v_id;
  end if;
  return query select coalesce(v_id, '')::varchar;
end $$;

-- AliExpress: the mall's category ids, kept under their last 8 characters in um_category
create table aliexpress_category (
  cateid  varchar(50) primary key,
  nameen  varchar(500) not null default '',
  shortid varchar(20) not null
);

-- Um_ALIEXPRESS_DownLoadCategory @cateid, @nameen, @shortid: records a downloaded category
create or replace function um_aliexpress_downloadcategory(p_cateid varchar, p_nameen varchar, p_shortid varchar)
returns void language sql as $$
  insert into aliexpress_category (cateid, nameen, shortid) values (p_cateid, p_nameen, p_shortid)
  on conflict (cateid) do update set nameen = excluded.nameen, shortid = excluded.shortid
$$;

-- fn_ALIEXPRESS_ChangeCatgID(@shortid): the mall's category id of a stored (shortened) one
create or replace function fn_aliexpress_changecatgid(p_shortid varchar)
returns varchar language sql stable as $$
  select coalesce((select cateid from aliexpress_category where shortid = p_shortid limit 1), p_shortid)::varchar
$$;

-- English names of the mall's properties and options (key ALIEXPRESS_PROPERTY_NAME_<id>, ...)
create table if not exists eslres1 (
  lriden varchar(10) not null,
  lrlkey varchar(200) not null,
  lrlval varchar(1000)
);

-- AliexpressSKU: the styles on AliExpress with their product ids
create or replace function aliexpresssku()
returns table("GIOSKU" varchar, "AliSKU" varchar) language sql stable as $$
  select distinct ukgsty::varchar, ukusty::varchar from unskun
   where uksite = 'ALIEXPRESS' and ukunum <> 'X' and coalesce(ukusty, '') <> ''
$$;

-- The receiver's address of an AliExpress order (AliExpressOrder.JstSaveOrderDetailAddress) is
-- made from the cities of the receiver's country (mfcity, by market) whose country (mfcoun) has
-- the city's name as its English description; the address rows are 40-eshop.sql's (mfloca).
create table if not exists mfcity (
  mcmakt varchar(200),
  mccity int,
  mcname varchar(200)
);
create table if not exists mfcoun (
  cncoun varchar(200),
  cnedes varchar(200)
);

-- Alibaba (1688): the picture album made for a style on a site
create table um_productalbum (
  ppsite varchar(50) not null,
  ppstyl varchar(50) not null,
  pppath varchar(100) not null,
  primary key (ppsite, ppstyl)
);

create or replace function umproduct_album_getpath(p_site varchar, p_style varchar)
returns table(pppath varchar) language sql stable as $$
  select pppath from um_productalbum where ppsite = p_site and ppstyl = p_style
$$;

create or replace function umproduct_album_savepath(p_site varchar, p_style varchar, p_path varchar)
returns void language sql as $$
  insert into um_productalbum (ppsite, ppstyl, pppath) values (p_site, p_style, p_path)
  on conflict (ppsite, ppstyl) do update set pppath = excluded.pppath
$$;

-- Amazon: the vendor's sales reports (amsale a report waiting when asstat is '', amsaled its lines)
create table amsale (
  astxnt varchar(50) primary key,
  ascrid varchar(50) not null default '',
  asstat varchar(1) not null default '',
  ascdat timestamp not null default now()
);
create table amsaled (
  adtxnt varchar(50) not null,
  adskun varchar(50) not null,
  adquty int not null default 0,
  adnpri numeric(18,2) not null default 0
);

-- Amazon: the lines of the IT (invoice) files read in (nitah) and their journals (nitah_master),
-- emptied by AmazonProduct.DataBase before the next files
create table nitah (
  njline varchar(50) not null default '',
  njnumb varchar(50) not null default '',
  nprodc varchar(50) not null default '',
  namnt numeric(18,2) not null default 0,
  nunits int not null default 0
);
create table nitah_master (
  njnumb varchar(50) not null default '',
  ntdate timestamp
);

-- amazon_getsalesdata @txnt: the lines of a sales report: skun, qty, npri (net price)
create or replace function amazon_getsalesdata(p_txnt varchar)
returns table(skun varchar, qty int, npri numeric) language sql stable as $$
  select adskun, adquty, adnpri from amsaled where adtxnt = p_txnt
$$;

-- UnionMall_AMAZON_getOldSales: yesterday's amount of the ERP orders from AMAZON
create or replace function unionmall_amazon_getoldsales()
returns table(amount numeric) language sql stable as $$
  select coalesce(sum(h.ohtamt), 0) from esordh h
    join esordi f on f.oitxnt = h.ohtxnt and f.oiprop = 'CFROM' and upper(f.oivalu) = 'AMAZON'
   where h.ohcdat >= current_date - 1 and h.ohcdat < current_date and h.ohstat <> 'I'
$$;

-- unionmall_GetOnSales_amazone: the SKUs on sale at Amazon with their stock and price: casin the
-- Amazon code, invy the stock, price the style's price
create or replace function unionmall_getonsales_amazone()
returns table(casin varchar, invy int, price numeric) language sql stable as $$
  select u.ukusku::varchar, coalesce(k.onhand, 0)::int, coalesce(k.price, s.price, 0)
    from unskun u
    left join um_skun k on k.skun = u.ukgsku
    left join um_style s on s.style = u.ukgsty
   where u.uksite in ('AMAZON', 'AMAZON2') and u.ukunum = '0' and coalesce(u.ukusku, '') <> ''
$$;

-- Lazada (the first API, src/Lazada): the ERP's preset categories of a site (ucprcg Y for a
-- parent category) and the properties made for a category (upppid numbered from 1)
create table if not exists uncatg (
  ucsite varchar(50) not null,
  uccgid varchar(100) not null,
  ucname varchar(500) not null default '',
  ucprnt varchar(100) not null default '',
  ucprcg varchar(1) not null default 'N',
  primary key (ucsite, uccgid)
);
create table if not exists unprph (
  upsite varchar(50) not null,
  upcgid varchar(100) not null,
  upppid int not null,
  upname varchar(500) not null default '',
  primary key (upsite, upcgid, upppid)
);

-- lazada_fixEspdcg @cate: sets the parent flag of a Lazada category from its children
create or replace function lazada_fixespdcg(p_cate varchar)
returns void language sql as $$
  update uncatg c set ucprcg = case when exists (select 1 from uncatg s where s.ucsite = c.ucsite and s.ucprnt = c.uccgid)
                                    then 'Y' else 'N' end
   where lower(c.ucsite) = 'lazada' and c.uccgid = p_cate
$$;

-- lazada_addinSpecial @cate: marks a category as special
create or replace function lazada_addinspecial(p_cate varchar)
returns void language sql as $$
  insert into lazada_specialcate (cateid) values (p_cate) on conflict do nothing
$$;

-- UMProduct_lazada_CheckIschildCate @cate: Y when the category is not a parent one; second result
-- set its id (catg)
create or replace function umproduct_lazada_checkischildcate(p_cate varchar)
returns setof refcursor language plpgsql as $$
declare
  c1 refcursor := 'lazada_checkischildcate_result';
  c2 refcursor := 'lazada_checkischildcate_catg';
begin
  open c1 for select (case when exists (select 1 from uncatg where lower(ucsite) = 'lazada' and uccgid = p_cate and ucprcg <> 'Y')
                           then 'Y' else 'N' end)::varchar as result;
  return next c1;
  open c2 for select uccgid::varchar as catg from uncatg where lower(ucsite) = 'lazada' and uccgid = p_cate;
  return next c2;
end $$;

-- UMProduct_lazada_CheckIsHadProeprty @cate: Y when properties were made for the category
create or replace function umproduct_lazada_checkishadproeprty(p_cate varchar)
returns table(result varchar) language sql stable as $$
  select (case when exists (select 1 from unprph where lower(upsite) = 'lazada' and upcgid = p_cate) then 'Y' else 'N' end)::varchar
$$;

-- UMProduct_lazada_GetExistSku @styleColor, @site: a SKU of the style + colour already on the site, '' when none
create or replace function umproduct_lazada_getexistsku(p_stylecolor varchar, p_site varchar)
returns table("existSku" varchar) language sql stable as $$
  select coalesce((select ukgsku from unskun where uksite = p_site and ukgsku like p_stylecolor || '%' and ukunum <> 'X'
                    order by ukgsku limit 1), '')::varchar
$$;

-- UMProduct_Lazada_GetSKuByColor @style: the style's colours (colorSku, style + colour) and its SKUs (sku)
create or replace function umproduct_lazada_getskubycolor(p_style varchar)
returns setof refcursor language plpgsql as $$
declare
  c1 refcursor := 'lazada_getskubycolor_color';
  c2 refcursor := 'lazada_getskubycolor_sku';
begin
  open c1 for select distinct (style || colrid)::varchar as "colorSku" from um_skun where style = left(p_style, 11) order by 1;
  return next c1;
  open c2 for select skun::varchar as sku from um_skun where style = left(p_style, 11) order by skun;
  return next c2;
end $$;

-- UMProduct_Lazada_GetEmptyWaidSku @site: the SKUs on the site still without the mall's SKU id
create or replace function umproduct_lazada_getemptywaidsku(p_site varchar)
returns table(sku varchar) language sql stable as $$
  select ukgsku from unskun where uksite = p_site and coalesce(ukusku, '') = '' and ukunum <> 'X' order by ukgsku
$$;

-- UMProduct_Lazada_GetAllLazadaMYSku: the SKUs on Lazada MY
create or replace function umproduct_lazada_getalllazadamysku()
returns table(sku varchar) language sql stable as $$
  select ukgsku from unskun where uksite in ('LAZADA', 'LAZADA_MY') and ukunum <> 'X' order by ukgsku
$$;

-- UMProduct_Lazada_GetEmptyWaidStyle @site: the SKUs (sku, style) on the site still without the mall's item id
create or replace function umproduct_lazada_getemptywaidstyle(p_site varchar)
returns table(sku varchar, style varchar) language sql stable as $$
  select ukgsku, ukgsty from unskun where uksite = p_site and coalesce(ukusty, '') = '' and ukunum <> 'X' order by ukgsku
$$;
