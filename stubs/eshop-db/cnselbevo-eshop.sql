-- Stand-in for the core ERP database (cnselbevo): the shops' sales transactions behind the maker's
-- SalesTransactionLogicManager and SalesTransactionDS (sale crctrh, details crctrd), the
-- promotions made for mall commissions (crprom) and the daily offset records (crctdr).

-- SalesTransactionDS.SalesTransaction
create table crctrh (
  thtdat timestamp,
  thshop varchar(200),
  thcrid varchar(200),
  thinvo int,
  thttim timestamp,
  thamnt numeric(18,2),
  thquty int,
  thcash varchar(200),
  thassi varchar(200),
  thwreg varchar(200),
  thcard varchar(200),
  thvoid varchar(200),
  thupdt varchar(200),
  thforw varchar(200)
);
-- SalesTransactionDS.SalesTransactionDetails
create table crctrd (
  tdtdat timestamp,
  tdshop varchar(200),
  tdcrid varchar(200),
  tdinvo int,
  tdseqn smallint,
  tdsorr varchar(200),
  tdskun varchar(200),
  tdprom varchar(200),
  tdquty int,
  tdspri numeric(18,2),
  tddisc numeric(18,2),
  tdsubt numeric(18,2),
  tdvat numeric(18,2)
);

-- Promotions made for a mall's commission rate on a style.
create table crprom (
  pmprom varchar(50) not null,
  pmshop varchar(50) not null,
  pmstyl varchar(50) not null,
  pmrate numeric(18,3) not null
);
-- Offset records: per register and day the quantity and amount sold of each sku.
create table crctdr (
  crtdat timestamp not null,
  crshop varchar(50) not null,
  crcrid varchar(50) not null,
  crskun varchar(200) not null,
  crquty int not null default 0,
  cramnt numeric(18,2) not null default 0
);
