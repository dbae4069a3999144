-- Stand-in for the core ERP database (cnselbevo): the VAT rate and the held sales that the shared
-- OrderController (saving a mall order's sales transaction) reaches through DBClient directly.

-- VAT rate of a company, as a fraction (0.17 is 17 %).
create table um_vatrate (
  cid     varchar(20) primary key,
  vatrate numeric(6,4) not null
);
insert into um_vatrate (cid, vatrate) values ('CID26', 0.17);
create or replace function UM_GetVATRATE(p_cid varchar)
returns table(vatrate numeric) as $$
  select vatrate from um_vatrate where cid = p_cid
$$ language sql stable;

-- Sales transactions of the malls' own accounts put on hold after their details are saved.
create table crctrhold (
  hdtdat timestamp not null,
  hdshop varchar(200) not null,
  hdcrid varchar(200) not null,
  hdinvo int not null,
  hdcdat timestamp not null default now(),
  primary key (hdtdat, hdshop, hdcrid, hdinvo)
);
create or replace function Entity_SalesTransactionDS_GenSal_hold(p_date varchar, p_shop varchar, p_crid varchar, p_invoice varchar)
returns void as $$
  insert into crctrhold (hdtdat, hdshop, hdcrid, hdinvo) values (p_date::timestamp, p_shop, p_crid, p_invoice::int)
  on conflict do nothing
$$ language sql;
