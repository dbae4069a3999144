-- Stand-in for the ERP database (eshop): the procedures that src/M18/M18Order.cs,
-- src/VJIA/VjiaOrder.cs and src/SuNing/SuNingSOPOrder.cs call through DBClient, and
-- um_GetsuningCity (Tools.GetSuningCity), which reads the places um_savesuningcity saves. The
-- SKUs (um_skun) are the product area's (10-product.sql), Vjia's sale lines (vjiasaledata)
-- 64-vjia-etc.sql's, es_photojob_getstyle is 90-tools.sql's.

set client_min_messages = warning;

-- EXEC Entity_ProductDS_GetSkunBYColorNameSizeName @productCode, @colorName, @sizeName
-- (M18Order.GetSkunM18): the SKUs (skskun) of a style with that colour name and size name.
-- Trailing spaces don't count, as in a T-SQL comparison.
create or replace function Entity_ProductDS_GetSkunBYColorNameSizeName(p_style varchar, p_colorname varchar, p_sizename varchar)
returns table(skskun varchar) as $$
  select skun from um_skun
  where style = rtrim(p_style) and rtrim(colrname) = rtrim(p_colorname) and rtrim(sizename) = rtrim(p_sizename)
  order by skun
$$ language sql stable;

-- es_office_saveVjiaSaleDate @p0..@p16 (VjiaOrder.SaveValueToDb): one line of Vjia's sales export,
-- every value as text: date, time, invoice, 10- and 12-character codes, S/R, original price,
-- price, discount rate, discount name, discount, qty, amount, commission rule, negative ROG qty
-- (Y/N), commission, and CRCTD = Y on the first line of a date + invoice in the file, which
-- replaces the lines saved before for that date + invoice. The line is kept under its full SKU,
-- made as VjiaOrder.GetOrderItem makes it: a 15-character code as it is, else (a 10-character
-- one with 01 before it) the style of its first 8 characters, or those + 001, and characters 9-12.
create or replace function es_office_saveVjiaSaleDate(p_date varchar, p_time varchar, p_invoice varchar,
  p_skun10 varchar, p_skun12 varchar, p_sorr varchar, p_oriprice varchar, p_price varchar, p_discrate varchar,
  p_discname varchar, p_discount varchar, p_qty varchar, p_amount varchar, p_commrule varchar,
  p_rogneg varchar, p_commission varchar, p_crctd varchar)
returns void language plpgsql as $$
declare
  d date := p_date::timestamp::date;
  code varchar := case when length(p_skun12) = 10 then '01' || p_skun12 else p_skun12 end;
begin
  if p_crctd = 'Y' then
    delete from vjiasaledata where saledate = d and invoice = p_invoice;
  end if;
  if length(code) <> 15 then
    code := coalesce((select rtrim(style) from es_photojob_getstyle(left(code, 8)::varchar) limit 1), left(code, 8) || '001')
      || substr(code, 9, 4);
  end if;
  insert into vjiasaledata (saledate, invoice, skun, status, quty, amount)
  values (d, p_invoice, code, p_sorr, p_qty::int, p_amount::numeric);
end
$$;

-- Suning's provinces, cities, districts and regions by code and name, per nation, as
-- SuNingSOPOrder.Getproccitycode loads them from the mall.
create table um_suningcity (
  scnatn varchar(20) not null,
  scpcod varchar(20) not null,
  scpnam varchar(100) not null default '',
  sccode varchar(20) not null,
  sccnam varchar(100) not null default '',
  scdcod varchar(20) not null,
  scdnam varchar(100) not null default '',
  scrcod varchar(20) not null default '',
  scrnam varchar(100) not null default '',
  primary key (scnatn, scpcod, sccode, scdcod)
);

-- EXEC um_savesuningcity @p0..@p8: nation, province code and name, city code and name, district
-- code and name, region code and name; a row loaded again replaces the names.
create or replace function um_savesuningcity(p_nation varchar, p_provcode varchar, p_provname varchar,
  p_citycode varchar, p_cityname varchar, p_distcode varchar, p_distname varchar, p_regcode varchar, p_regname varchar)
returns void as $$
  insert into um_suningcity (scnatn, scpcod, scpnam, sccode, sccnam, scdcod, scdnam, scrcod, scrnam)
  values (p_nation, p_provcode, p_provname, p_citycode, p_cityname, p_distcode, p_distname, p_regcode, p_regname)
  on conflict (scnatn, scpcod, sccode, scdcod) do update
    set scpnam = excluded.scpnam, sccnam = excluded.sccnam, scdnam = excluded.scdnam,
        scrcod = excluded.scrcod, scrnam = excluded.scrnam
$$ language sql;

-- um_GetsuningCity 'market','province','city','district' (Tools.GetSuningCity): the province, city
-- and district names (scpnam, sccnam, scdnam) of a place given by codes (Suning orders) or by
-- names (Suning OS, PDD orders); an empty district matches any.
create or replace function um_GetsuningCity(p_market varchar, p_prov varchar, p_city varchar, p_dist varchar)
returns table(scpnam varchar, sccnam varchar, scdnam varchar) as $$
  select c.scpnam, c.sccnam, c.scdnam from um_suningcity c
  where c.scnatn = p_market and p_prov in (c.scpcod, c.scpnam) and p_city in (c.sccode, c.sccnam)
    and (p_dist = '' or p_dist in (c.scdcod, c.scdnam))
  order by c.scdcod limit 1
$$ language sql stable;
