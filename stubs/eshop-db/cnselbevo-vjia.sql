-- Stand-in for the ERP core database (cnselbevo): what the VelreTra and WEIKEDUO handlers read
-- there (Tools.tiger0): the SKUs with their barcodes and prices.

create table if not exists um_skun (
  skun    varchar(50) primary key,
  style   varchar(50) not null default '',
  barcode varchar(50) not null default '',
  price   numeric(18,2) not null default 0
);

-- VelreTraOrder: the own SKU of a code the mall gives (a SKU or its barcode).
create or replace function union_getstyleid(p_code varchar)
returns table(skun varchar) as $$
  select skun from um_skun where skun = p_code or barcode = p_code order by (skun = p_code) desc limit 1
$$ language sql stable;

-- WEIKEDUOProduct.SendShopItem: the SKUs (esku) of a style with the price the shop sells at.
create or replace function um_weikeduo_getskunprice(p_shop varchar, p_style varchar)
returns table(esku varchar, price numeric) as $$
  select skun, price from um_skun where style = p_style order by skun
$$ language sql stable;
