-- Stand-in for the ERP database (eshop): the tables behind the maker's Tiger.EShop libraries
-- (OrderManager, ProductManager, AddressLogicManager and the typed DataSets OrderDS, ProductDS,
-- SurveyDS, AddressDS, ContactDS, ReceiverDS) and DownLoadPhoto's list of watermarked styles.
-- The ERP order header (esordh), lines (esordd) and properties (esordi) are shared with the order
-- area (20-order.sql): they are made when absent and given the columns these libraries use.

set client_min_messages = warning;

-- Running number of the ERP order ids (GIO + market + 9 digits).
create sequence esordh_no;

-- OrderDS.OrderHeader
create table if not exists esordh (ohtxnt varchar(200));
alter table esordh add column if not exists ohstat varchar(200);
alter table esordh add column if not exists ohfrom varchar(200);
alter table esordh add column if not exists ohmakt varchar(200);
alter table esordh add column if not exists ohguid uuid;
alter table esordh add column if not exists ohcust varchar(200);
alter table esordh add column if not exists ohdmsg varchar(1000);
alter table esordh add column if not exists ohcdat timestamp;
alter table esordh add column if not exists ohodat timestamp;
alter table esordh add column if not exists ohpdat timestamp;
alter table esordh add column if not exists ohtdat timestamp;
alter table esordh add column if not exists ohrgid uuid;
alter table esordh add column if not exists ohbgid uuid;
alter table esordh add column if not exists ohtinv varchar(200);
alter table esordh add column if not exists ohiden varchar(200);
-- The other columns of the ERP order header that the order copy (UnionMallEntity.EsOrderDS) carries.
alter table esordh add column if not exists ohbfna varchar(100);
alter table esordh add column if not exists ohblna varchar(100);
alter table esordh add column if not exists ohbadr varchar(500);
alter table esordh add column if not exists ohbcnt varchar(50);
alter table esordh add column if not exists ohbsta varchar(50);
alter table esordh add column if not exists ohbzip varchar(20);
alter table esordh add column if not exists ohbtel varchar(50);
alter table esordh add column if not exists ohbrmk varchar(1000);
alter table esordh add column if not exists ohboxt varchar(50);
alter table esordh add column if not exists ohbran varchar(50);
alter table esordh add column if not exists ohcard varchar(50);
alter table esordh add column if not exists ohepvd varchar(50);
alter table esordh add column if not exists ohmdsc numeric(18,2);
alter table esordh add column if not exists ohsinv varchar(50);
alter table esordh add column if not exists ohsout varchar(50);
alter table esordh add column if not exists ohtran varchar(50);
alter table esordh add column if not exists ohuser varchar(100);
alter table esordh add column if not exists ohvcad varchar(50);
alter table esordh add column if not exists ohvcif uuid;
alter table esordh add column if not exists rowguid uuid;

-- OrderDS.OrderDetail
create table if not exists esordd (odtxnt varchar(200));
alter table esordd add column if not exists odline serial;
alter table esordd add column if not exists odbran varchar(200);
alter table esordd add column if not exists odmakt varchar(200);
alter table esordd add column if not exists odskun varchar(200);
alter table esordd add column if not exists odquty int;
alter table esordd add column if not exists odopri numeric(18,2);
alter table esordd add column if not exists odppri numeric(18,2);
alter table esordd add column if not exists odnpri numeric(18,2);
alter table esordd add column if not exists odfpri numeric(18,2);
alter table esordd add column if not exists odamnt numeric(18,2);
alter table esordd add column if not exists odship varchar(200);
alter table esordd add column if not exists odprom varchar(200);
alter table esordd add column if not exists odmdis varchar(200);
alter table esordd add column if not exists odgtyp varchar(200);
alter table esordd add column if not exists odupnt numeric(18,2);
alter table esordd add column if not exists odspnt numeric(18,2);
alter table esordd add column if not exists odtype varchar(200);
-- OrderDS.OrderProperty
create table if not exists esordi (oitxnt varchar(200));
alter table esordi add column if not exists oiprop varchar(200);
alter table esordi add column if not exists oivalu varchar(4000);
-- OrderDS.Bill
create table esordp (
  optxnt varchar(200),
  opamnt numeric(18,2),
  opship numeric(18,2),
  opcoup numeric(18,2),
  oppaym varchar(200)
);
-- OrderDS.ProcessLog
create table esordl (
  olguid uuid,
  oltxnt varchar(200),
  olbran varchar(200),
  olmakt varchar(200),
  olrmrk text,
  oluser varchar(200),
  olflag varchar(200),
  oltype int,
  olcdat timestamp
);
-- OrderDS.PayMethod
create table espaym (
  pmmakt varchar(200),
  pmpaym varchar(200),
  pmname varchar(200),
  pmseqn int
);
-- ProductDS.Skun
create table esskun (
  skskun varchar(200),
  skstyl varchar(200),
  skcolr varchar(200),
  sksize varchar(200),
  skstat varchar(200)
);
-- ProductDS.ColorsInEshop
create table escolr (
  clmakt varchar(200),
  clstyl varchar(200),
  clcolr varchar(200),
  clname varchar(200),
  clseqn int
);
-- ProductDS.SizesInEshop
create table essize (
  szstyl varchar(200),
  szsize varchar(200),
  szlang varchar(200),
  szname varchar(200),
  szseqn int
);
-- ProductDS.SplitedProduct
create table essplt (
  spstyl varchar(200),
  spskun varchar(200),
  sporig varchar(200)
);
-- ProductDS.StyleAttribute
create table esstat (
  samakt varchar(200),
  sastyl varchar(200),
  sabran varchar(200),
  sagend varchar(200),
  saplac varchar(200)
);
-- SurveyDS.OrderInvoice
create table esoinv (
  ivtxnt varchar(200),
  ivbran varchar(200),
  ivmakt varchar(200),
  ivtdat timestamp,
  ivshop varchar(200),
  ivcrid varchar(200),
  ivinvo int
);
-- AddressDS.Address
create table mfloca (
  lolkey uuid,
  locity int,
  lozipc varchar(200),
  loaddr varchar(1000),
  -- the row's own guid (the address that AliExpressOrder inserts gives it newid())
  rowguid uuid
);
-- AddressDS.AddressDistrict
create table eslcdi (
  ldlkey uuid,
  lddist int
);
-- AddressDS.Province
create table esprov (
  pvprov int,
  pvcntr varchar(200),
  pvname varchar(200)
);
-- AddressDS.City
create table escity (
  cicity int,
  ciprov int,
  ciname varchar(200)
);
-- AddressDS.District
create table esdist (
  dsdist int,
  dscity int,
  dsname varchar(200)
);
-- ContactDS.Contact
create table mfcont (
  ctckey uuid,
  ctmail varchar(200),
  ctim varchar(200),
  ctmobi varchar(200),
  ctmare varchar(200),
  ctmcnt varchar(200),
  cttel1 varchar(200),
  ctare1 varchar(200),
  ctcnt1 varchar(200),
  cttel2 varchar(200),
  ctare2 varchar(200),
  ctcnt2 varchar(200)
);
-- ReceiverDS.Receiver
create table esrciv (
  rcguid uuid,
  rcckey uuid,
  rclkey uuid,
  rcfnam varchar(200),
  rcmnam varchar(200),
  rclnam varchar(200),
  rcbtim varchar(200),
  rcltyp varchar(200),
  rcrmrk varchar(1000)
);

-- Back-order items: sold in the market between the dates before they are in stock.
create table esbkor (
  bkskun varchar(50) not null,
  bkmakt varchar(10) not null,
  bkfdat timestamp not null default now(),
  bktdat timestamp
);
-- Styles shown with the XX (watermarked) photos per mall, with the colour used for a split style.
create table esxxwm (
  wmsite varchar(50) not null,
  wmstyl varchar(50) not null,
  wmsplt varchar(10) not null default '',
  wmcolr varchar(10)
);
-- Purchase orders of the Amazon vendor shop read from EDI files (apstat N new, C confirmed, R all
-- rejected, S shipped) and their lines (adaqty the quantity accepted).
create table esamzp (
  appono varchar(50) primary key,
  apshop varchar(50) not null,
  apfile varchar(500),
  apstat varchar(1) not null default 'N',
  apcdat timestamp not null default now()
);
create table esamzd (
  adpono varchar(50) not null,
  adline int not null,
  adskun varchar(50),
  adquty int not null default 0,
  adpric numeric(18,2) not null default 0,
  adaqty int not null default 0
);
