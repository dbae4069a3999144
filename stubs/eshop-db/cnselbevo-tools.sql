-- Stand-in for the ERP core database (cnselbevo): the style codes that src/Tools.cs looks up there
-- (Tools.tiger0) when it turns a 12-character SKU into the style and size it belongs to.

create table if not exists um_style (
  style varchar(50) primary key
);

-- The style (8-character code + 3) of an 8-character style code.
create or replace function es_photojob_getstyle(p_code varchar)
returns table(style varchar) as $$
  select style from um_style where left(style, 8) = p_code order by style limit 1
$$ language sql stable;
