-- Stand-in for the ERP database (eshop): the stored procedures that src/Tools.cs calls for its
-- lookups (site prices and channel properties, control values, mail roles, the malls' SKU ids,
-- style codes and attributes, the JD key), as PostgreSQL functions over the product tables of
-- 10-product.sql (um_style, um_skun, um_styleprice, unskun, um_apikey) and the tables below.

-- properties of a sales channel (site): fship is the price from which shipping is free
create table um_channelproperty (
  site     varchar(50) not null,
  property varchar(50) not null,
  value    varchar(500) not null default '',
  primary key (site, property)
);
-- control values of a site, by key
create table unionmall_control (
  site   varchar(50) not null,
  ckey   varchar(100) not null,
  cvalue varchar(1000) not null default '',
  primary key (site, ckey)
);
-- who gets a site's mails: sendtype F the sender, T the receivers, C the copies
create table eshop_emailrole (
  site     varchar(50) not null,
  sendtype varchar(1) not null,
  email    varchar(200) not null,
  primary key (site, sendtype, email)
);

-- The price that the site sells the style at (CUR), 0 when the site has none of its own.
create or replace function UMProduct_LoadStylePrice(p_site varchar, p_style varchar) returns numeric as $$
  select coalesce((select price from um_styleprice
                   where site = p_site and style = p_style and pricetype = 'CUR' and market = ''), 0)
$$ language sql stable;

create or replace function UMProduct_LoadChannelProperty(p_site varchar)
returns table(site varchar, property varchar, value varchar) as $$
  select site, property, value from um_channelproperty where site = p_site order by property
$$ language sql stable;

create or replace function UnionMall_Control_GetValu(p_site varchar, p_key varchar)
returns table(cvalue varchar) as $$
  select cvalue from unionmall_control where site = p_site and ckey = p_key
$$ language sql stable;

create or replace function EShop_GetEmailRole(p_site varchar, p_type varchar)
returns table(site varchar, sendtype varchar, email varchar) as $$
  select site, sendtype, email from eshop_emailrole where site = p_site and sendtype = p_type order by email
$$ language sql stable;

-- The mall's SKU id of one of our SKUs on the site, the latest first.
create or replace function unionmallsync_mall_getskun(p_site varchar, p_sku varchar)
returns table(ukusku varchar) as $$
  select ukusku from unskun where uksite = p_site and ukgsku = p_sku and ukusku is not null
  order by modifytime desc limit 1
$$ language sql stable;

-- The style (8-character code + 3) of an 8-character style code.
create or replace function es_photojob_getstyle(p_code varchar)
returns table(style varchar) as $$
  select style from um_style where left(style, 8) = p_code order by style limit 1
$$ language sql stable;

-- With type B the code is a barcode and the SKU is returned.
create or replace function es_photojob_getstyle(p_code varchar, p_type varchar)
returns table(skun varchar) as $$
  select skun from um_skun where p_type = 'B' and barcode = p_code order by skun limit 1
$$ language sql stable;

-- The barcodes (mseanc) of the SKUs (msskun).
create or replace function es_check_style()
returns table(mseanc varchar, msskun varchar) as $$
  select barcode, skun from um_skun where barcode <> '' order by skun
$$ language sql stable;

create or replace function Entity_ProductDS_LoadStyleAttribute(p_style varchar)
returns table(style varchar, gender varchar, place varchar, brand varchar) as $$
  select style, gender, place, brand from um_style where style = p_style
$$ language sql stable;

-- The JD key (token) of a site, and saving it.
create or replace function es_epos_jd_getkey(p_site varchar)
returns table(apitoken varchar) as $$
  select apitoken from um_apikey where site = p_site
$$ language sql stable;

create or replace function es_epos_setjingdongkey(p_site varchar, p_key varchar) returns void as $$
  insert into um_apikey (site, apitoken) values (p_site, p_key)
  on conflict (site) do update set apitoken = excluded.apitoken
$$ language sql;

-- Removing a SKU's mall id of a site.
create or replace function unionmall_unskun_delete(p_site varchar, p_skun varchar) returns void as $$
  delete from unskun where uksite = p_site and ukgsku = p_skun
$$ language sql;

-- Queues a method of a site's handler (type Product, Order, ...) with its parameter: the row that
-- Process reads for the queue site + type.
create or replace function unionmall_insert_unexeh(p_site varchar, p_type varchar, p_method varchar, p_para varchar) returns void as $$
  insert into um_execute (sequence, serviceobject, site, object, method, para)
  values (gen_random_uuid(), p_site || p_type, p_site, p_type, p_method, p_para)
$$ language sql;
