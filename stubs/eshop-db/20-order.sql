-- Stand-in for the ERP database (eshop): the order area that UnionMallBll's UMOrderBLL and
-- UMStatementBLL read and write. The ERP order itself (esordh header, esordi properties,
-- esordd lines) is shared with other areas, so it is made only when absent; the mall SKU list
-- (unskun) is the product area's (10-product.sql).

-- ERP order header: ohstat B waits for payment, V paid, H held, P/T in picking, Y shipped, I cancelled.
create table if not exists esordh (
  ohtxnt  varchar(30) primary key,
  ohstat  varchar(1) not null default 'B',
  ohfrom  varchar(50),
  ohmakt  varchar(50),
  ohcust  varchar(100),
  ohbadr  varchar(500),
  ohbtel  varchar(50),
  ohtamt  numeric(18,2) not null default 0,
  ohdamt  numeric(18,2) not null default 0,
  ohship  numeric(18,2) not null default 0,
  ohtinv  varchar(50),
  ohcdat  timestamp not null default now(),
  ohpdat  timestamp,
  ohmdat  timestamp
);
-- ERP order properties (CREFE mall order id, CFROM mall, ORCOD cash on delivery, RETUN/RORDR returns, ...).
create table if not exists esordi (
  oitxnt  varchar(30) not null,
  oiprop  varchar(20) not null,
  oivalu  varchar(4000),
  oicdat  timestamp not null default now()
);
-- ERP order lines: odtype S sold, G gift, R returned.
create table if not exists esordd (
  odtxnt  varchar(30) not null,
  odline  serial,
  odskun  varchar(50) not null,
  odquty  int not null default 1,
  odfpri  numeric(18,2) not null default 0,
  odamnt  numeric(18,2) not null default 0,
  odgtyp  varchar(10),
  odtype  varchar(1) not null default 'S'
);

-- Mall trade id -> ERP order id: status Y paid (step 1), D waiting payment (step 2), F failed.
create table um_tradeid (
  site       varchar(50) not null,
  tradeid    varchar(100) not null,
  eshopid    varchar(30),
  status     varchar(1) not null,
  step       int not null default 0,
  createtime timestamp not null default now(),
  modifytime timestamp not null default now(),
  primary key (site, tradeid)
);
-- Sub order codes of a mall order (one per item line), confirmed one by one at shipping.
create table um_suborder (
  eshopid    varchar(30) not null,
  dealcode   varchar(100) not null,
  subcode    varchar(100) not null,
  skun       varchar(50),
  site       varchar(50) not null,
  createtime timestamp not null default now()
);
-- Order status reported by the mall.
create table um_mallorderstatus (
  id          serial primary key,
  eshopid     varchar(30),
  site        varchar(50) not null,
  mallorderid varchar(100),
  status      varchar(200),
  statustime  varchar(50),
  remark      varchar(4000),
  createtime  timestamp not null default now()
);
-- Qimen push rows waiting to become orders: status N open, else the status it was closed with.
create table qimen_processorder (
  id          uuid primary key,
  channelid   int not null,
  tid         varchar(100) not null,
  orderxml    text,
  status      varchar(1) not null default 'N',
  processstat varchar(1),
  remark      varchar(4000),
  createtime  timestamp not null default now(),
  processtime timestamp
);
-- Refund requests (R) and refund logs (L) of mall orders.
create table um_refundorder (
  id         serial primary key,
  site       varchar(50) not null,
  tradeid    varchar(100) not null,
  refundid   varchar(100),
  logtype    varchar(1) not null,
  remark     varchar(4000),
  createtime timestamp not null default now()
);
-- Refunds read from the JD family of malls.
create table um_refunddata (
  id         serial primary key,
  site       varchar(50) not null,
  dealcode   varchar(100) not null,
  type       int not null default 0,
  value1     varchar(500),
  skun       varchar(100),
  value2     varchar(500),
  value3     varchar(500),
  value4     varchar(500),
  createtime timestamp not null default now()
);
-- After-sales requests of PDD and Suning (one row per request id and site).
create table um_aftersale (
  site        varchar(50) not null,
  afterid     varchar(100) not null,
  orderid     varchar(100),
  amount      numeric(18,2),
  status      varchar(100),
  type        varchar(100),
  goodsid     varchar(100),
  skuid       varchar(100),
  reason      varchar(1000),
  remark      varchar(4000),
  applytime   timestamp,
  modifytime  timestamp,
  createtime  timestamp not null default now(),
  primary key (site, afterid)
);
-- Taobao exchange orders (rdstat is the exchange status, rddptn the dispute id).
create table um_tbexchange (
  rddptn      varchar(50) not null,
  rdstat      varchar(50) not null,
  tbbill      varchar(30),
  tigersku    varchar(50),
  num         bigint,
  price       numeric(18,2),
  created     timestamp,
  modified    timestamp,
  timeout     timestamp,
  tid         varchar(100),
  oid         varchar(100),
  exchangesku varchar(50),
  broughsku   varchar(100),
  mallexsku   varchar(100),
  buyerlogno  varchar(100),
  exlogno     varchar(100),
  cfrom       varchar(50),
  createtime  timestamp not null default now()
);
-- JD exchange log: the new ERP order made for an exchange of an old mall order.
create table um_jdexchangelog (
  rtnid      varchar(100),
  dealcode   varchar(100),
  eshopid    varchar(30),
  oldid      varchar(100),
  createtime timestamp not null default now()
);
-- Raw answers of the Shopee API kept for checking.
create table um_shopeejsonlog (
  id         serial primary key,
  json       text,
  type       varchar(10),
  createtime timestamp not null default now()
);

-- ERP sku helpers: colour and size ids by name per style, sku splits, presale styles, sku renames.
create table um_stylecolor (
  style   varchar(50) not null,
  colrname varchar(100) not null,
  colrid  varchar(10) not null
);
create table um_stylesize (
  style   varchar(50) not null,
  sizename varchar(100) not null,
  sizeid  varchar(10) not null
);
create table um_skunsplit (
  skun    varchar(50) not null,
  subskun varchar(50) not null,
  qty     int not null default 1,
  rate    numeric(9,4) not null default 1
);
create table um_presale (
  site    varchar(50) not null,
  style   varchar(50) not null
);
create table um_newskun (
  site    varchar(50) not null,
  oldskun varchar(100) not null,
  newskun varchar(100) not null
);

-- Places: provinces, cities, districts (zipcode), per country.
create table um_province (
  provid    int primary key,
  country   varchar(2) not null default 'CN',
  provname  varchar(100) not null,
  shortname varchar(50) not null
);
create table um_city (
  cityid    int primary key,
  provid    int not null,
  cityname  varchar(100) not null,
  shortname varchar(50) not null,
  citycode  varchar(10)
);
create table um_district (
  distid   int primary key,
  cityid   int not null,
  distname varchar(100) not null,
  zipcode  int
);

-- Stock and sales lists that malls send.
create table um_mallinvy (
  site      varchar(50) not null,
  skun      varchar(100) not null,
  qty       int not null default 0,
  qty2      int not null default 0,
  qty3      int not null default 0,
  qty4      int not null default 0,
  qty5      int not null default 0,
  qty6      int not null default 0,
  qty7      int not null default 0,
  barcode   varchar(100),
  flag      varchar(10),
  createtime timestamp not null default now()
);
create table um_mallsale (
  site      varchar(50) not null,
  saledate  timestamp not null,
  dealno    varchar(100),
  skun      varchar(100),
  sizename  varchar(100),
  qty       int not null default 0,
  price     numeric(18,2),
  value1    varchar(200),
  amount    numeric(18,2),
  value2    varchar(200),
  flag      varchar(10),
  value3    varchar(200),
  qty2      int,
  amount2   numeric(18,2),
  createtime timestamp not null default now()
);
-- Stock held for a mall's restock window (site time).
create table um_holdsitetime (
  site     varchar(50) not null,
  sitetime varchar(50) not null,
  skun     varchar(50) not null,
  qty      int not null default 0
);
-- Picking lists (kp) and their lines (kd) made for malls' restock orders.
create table um_paking (
  kptxnt  varchar(50) primary key,
  kpshop  varchar(50) not null,
  kpordr  varchar(100) not null,
  kpcdat  timestamp not null default now()
);
create table um_pakingdetail (
  kdtxnt  varchar(50) not null,
  kdskun  varchar(50) not null,
  kdaqty  int not null default 0
);
-- Cash on delivery collected by the 100 carrier: online order, shipment and purchase order numbers.
create table um_codreference (
  onlineorderid varchar(100),
  shipno    varchar(100),
  ponumber  varchar(100),
  company   varchar(200),
  cod       numeric(18,2),
  remark    varchar(1000),
  createtime timestamp not null default now()
);

-- Lazada orders: gio order id (ERP) -> Lazada order id and market, the client address, the
-- original order of a rebuy and the order log.
create table um_lazadaorder (
  gioorderid    varchar(30) primary key,
  lazadaorderid varchar(100),
  market        varchar(50),
  clientaddress text,
  originalorder varchar(30),
  completed     varchar(10),
  createtime    timestamp not null default now()
);
create table um_lazadaorderlog (
  id         serial primary key,
  market     varchar(50),
  type       varchar(20),
  orderid    varchar(100),
  message    text,
  createtime timestamp not null default now()
);
-- Key/value settings of the order area (CNAddress, CNCity, ... of the CN warehouse).
create table um_ordersetting (
  keys   varchar(50) primary key,
  value  varchar(500)
);
-- Carriers by their code (the SLEST property of an order).
create table um_shipcompany (
  shipcode varchar(20) primary key,
  shipname varchar(100) not null
);
-- Orders whose shipping label was fetched.
create table um_unexeh (
  site       varchar(50) not null,
  orderid    varchar(100) not null,
  createtime timestamp not null default now()
);
-- Return orders made for ERP orders (rhtxnt the return, rhordr the order).
create table um_returnorder (
  rhtxnt   varchar(50) primary key,
  rhordr   varchar(30) not null,
  rhstock  varchar(100),
  rhcntry  varchar(10),
  rhcdat   timestamp not null default now()
);

-- Mall statements: a batch head and its lines (every cell kept, plus order, sku, qty, amount).
create table um_invohead (
  batchid   varchar(200) not null,
  site      varchar(50) not null,
  stype     varchar(50),
  fromdate  timestamp,
  todate    timestamp,
  status    varchar(1) not null default 'O',
  createtime timestamp not null default now(),
  closetime timestamp
);
create table um_invodetail (
  id        serial primary key,
  site      varchar(50) not null,
  batchid   varchar(200) not null,
  stype     varchar(50),
  orderid   varchar(100),
  skun      varchar(100),
  qty       int,
  amount    numeric(18,2),
  cols      text[],
  vals      text[],
  createtime timestamp not null default now()
);

-- Splits the presale lines (skus of styles on presale at the order's mall, CFROM) off an order into
-- a new order with the same header and properties; returns its id, empty when there is nothing to
-- split (no presale line, or only presale lines).
create or replace function genSplitOrder(p_id varchar) returns varchar as $$
declare
  v_site varchar;
  v_new  varchar;
  v_amt  numeric(18,2);
begin
  select oivalu into v_site from esordi where oitxnt = p_id and oiprop = 'CFROM' limit 1;
  if not exists(select 1 from esordd d where d.odtxnt = p_id and exists(select 1 from um_presale s where s.site = v_site and d.odskun like s.style || '%'))
     or not exists(select 1 from esordd d where d.odtxnt = p_id and not exists(select 1 from um_presale s where s.site = v_site and d.odskun like s.style || '%')) then
    return '';
  end if;
  v_new := p_id || '-' || (select count(*) + 1 from esordi where oiprop = 'SPLIT' and oivalu = p_id);
  insert into esordh (ohtxnt, ohstat, ohfrom, ohmakt, ohcust, ohbadr, ohbtel, ohtamt, ohdamt, ohship, ohtinv, ohpdat)
    select v_new, ohstat, ohfrom, ohmakt, ohcust, ohbadr, ohbtel, 0, 0, 0, ohtinv, ohpdat from esordh where ohtxnt = p_id;
  insert into esordi (oitxnt, oiprop, oivalu) select v_new, oiprop, oivalu from esordi where oitxnt = p_id;
  insert into esordi (oitxnt, oiprop, oivalu) values (v_new, 'SPLIT', p_id);
  update esordd d set odtxnt = v_new where d.odtxnt = p_id and exists(select 1 from um_presale s where s.site = v_site and d.odskun like s.style || '%');
  select coalesce(sum(odamnt), 0) into v_amt from esordd where odtxnt = v_new;
  update esordh set ohtamt = v_amt where ohtxnt = v_new;
  update esordh set ohtamt = ohtamt - v_amt, ohmdat = now() where ohtxnt = p_id;
  return v_new;
end $$ language plpgsql;
