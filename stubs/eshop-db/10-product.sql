-- Stand-in for the ERP database (eshop): the styles, SKUs, stock and prices, the malls' ids of the
-- SKUs (unskun) and the product settings, logs and queues, as UnionMallBll's UMProductBLL reads
-- and writes them.

-- styles: names and descriptions by language are in um_stylelang
create table um_style (
  style         varchar(50) primary key,
  brand         varchar(50) not null default '',
  gender        varchar(20) not null default '',
  fabric        varchar(500) not null default '',
  place         varchar(100) not null default '',
  category      varchar(100) not null default '',
  defaultcolr   varchar(10) not null default '',
  oriprice      numeric(18,2) not null default 0,
  price         numeric(18,2) not null default 0,
  eoprice       numeric(18,2),
  backorderdate varchar(20) not null default '',
  titlehead     varchar(200) not null default '',
  titleheaden   varchar(200) not null default '',
  sizegroup     varchar(50) not null default '',
  sizecharttype text not null default '',
  offline       varchar(1) not null default 'N',
  firstpic      varchar(1) not null default 'N',
  slength       int not null default 0,
  swidth        int not null default 0,
  sheight       int not null default 0,
  sgrossweight  numeric(18,3) not null default 0,
  createtime    timestamp not null default now()
);
create table um_stylelang (
  style     varchar(50) not null,
  lang      varchar(10) not null,
  stylename varchar(500) not null default '',
  styledesc text not null default '',
  primary key (style, lang)
);
-- texts kept by key and language (ES_STYLEDESC_<style>, ES_COLORNAME_<style>_<colour>, ...)
create table um_langvalue (
  skey   varchar(200) not null,
  lang   varchar(10) not null,
  svalue text not null default '',
  primary key (skey, lang)
);
-- SKUs (style + colour + size) with the warehouse stock; rstamp changes with each stock change
create table um_skun (
  skun       varchar(50) primary key,
  style      varchar(50) not null,
  colrid     varchar(10) not null,
  colrname   varchar(100) not null default '',
  colrseries varchar(50) not null default '',
  sizeid     varchar(10) not null,
  sizename   varchar(100) not null default '',
  sizenameen varchar(100) not null default '',
  sizenamesc varchar(100) not null default '',
  barcode    varchar(50) not null default '',
  price      numeric(18,2) not null default 0,
  onhand     int not null default 0,
  allowin    boolean not null default true,
  status     varchar(1) not null default 'Y',
  rstamp     uuid not null default gen_random_uuid()
);
create index um_skun_style on um_skun (style);
-- prices of a style (or SKU) on a site and market: ORI the tag price, CUR the price sold at,
-- or a price type number
create table um_styleprice (
  site      varchar(50) not null,
  style     varchar(50) not null,
  market    varchar(20) not null default '',
  pricetype varchar(20) not null,
  price     numeric(18,2) not null,
  primary key (site, style, market, pricetype)
);
-- settings of a style on a site (UpdateImage, Title, ShortTitle, TitleHead, Delisting, LockDetail,
-- SyncState, updateprice, FreightTemplate, CZ, Taobao11, ...)
create table um_stylesetting (
  site   varchar(50) not null,
  style  varchar(50) not null,
  skey   varchar(50) not null,
  svalue text not null default '',
  primary key (site, style, skey)
);
-- split styles: a fake style sold on a site in place of its source style
create table um_splitstyle (
  site         varchar(50) not null,
  fakestyle    varchar(50) not null,
  sourcestyle  varchar(50) not null,
  defaultcolor varchar(10) not null default '',
  title        varchar(500) not null default '',
  shorttitle   varchar(200) not null default '',
  sellpoint    varchar(500) not null default '',
  defaultprice numeric(18,2) not null default 0,
  primary key (site, fakestyle)
);
-- the colours of a split style (splitstyle = um_splitstyle.fakestyle): the source style and
-- colour each comes from, and the fake style and colour it is sold as ('' when none)
create table um_splitcolor (
  site        varchar(50) not null,
  splitstyle  varchar(50) not null,
  splitcolor  varchar(10) not null,
  sourcestyle varchar(50) not null,
  sourcecolor varchar(10) not null,
  fakestyle   varchar(50) not null default '',
  fakecolor   varchar(10) not null default '',
  primary key (site, splitstyle, splitcolor)
);
-- the malls' ids of the SKUs: uksite the site (or channel), ukgsku/ukgsty the ERP SKU and style,
-- ukusku/ukusty the mall's SKU and item ids, ukunum a one-character flag: 0 on sale, 1 not on sale,
-- X deleted (the given SQL compares it with '0' and 'X')
create table unskun (
  uksite  varchar(50) not null,
  ukusku  varchar(100),
  ukusty  varchar(100),
  ukgsku  varchar(50),
  ukgsty  varchar(50),
  ukunum  varchar(1) not null default '0',
  ukmemo  varchar(500) not null default '',
  modifytime timestamp not null default now()
);
create index unskun_site_gsku on unskun (uksite, ukgsku);
-- styles queued for a site: N waiting, Y done
create table um_styleupload (
  site       varchar(50) not null,
  style      varchar(50) not null,
  status     varchar(1) not null default 'N',
  createtime timestamp not null default now(),
  primary key (site, style)
);
-- styles in a holding plan of a channel (no colour or size is added to them)
create table um_holdplan (
  channel varchar(20) not null,
  style   varchar(50) not null,
  primary key (channel, style)
);
-- stock sent to the malls: the log of each push, the last quantity per site, the changes seen
create table um_invylog (
  id      serial primary key,
  channel int not null,
  skun    varchar(50) not null,
  rstamp  uuid,
  qty     int not null,
  status  varchar(1) not null,
  message text not null default '',
  logtime timestamp not null default now()
);
create table um_iteminvy (
  site       varchar(50) not null,
  skun       varchar(100) not null,
  qty        int not null,
  modifytime timestamp not null default now(),
  primary key (site, skun)
);
create table um_invyupdate (
  id        serial primary key,
  channel   varchar(20) not null,
  skun      varchar(50) not null,
  beforeqty varchar(20),
  changeqty varchar(20),
  wsqty     varchar(20),
  message   text,
  rstamp    varchar(50),
  logtime   timestamp not null default now()
);
-- stock to be put on a channel by SKU: status Q queued, Y done, F failed
create table um_appointsku (
  usseqn  uuid primary key default gen_random_uuid(),
  uschan  int not null,
  ustype  int not null,
  usskun  varchar(50) not null,
  usquty  int not null,
  usstat  varchar(1) not null default 'Q',
  usmsg   text not null default '',
  modifytime timestamp not null default now()
);
-- logs of the product jobs by site (PAIPAI, LAZADA, JDVC, ...)
create table um_productlog (
  id      serial primary key,
  site    varchar(50) not null,
  skey    varchar(100) not null default '',
  skey2   varchar(100) not null default '',
  status  varchar(1) not null default '',
  message text not null default '',
  logtime timestamp not null default now()
);
-- styles whose detail page is to be redone on a site
create table um_firecow (
  site       varchar(50) not null,
  style      varchar(50) not null,
  createtime timestamp not null default now()
);
-- images: uploaded copies of ERP images on a site, image ids a mall gave, a style's images and seals
create table um_imagemap (
  site   varchar(50) not null,
  srcurl varchar(1000) not null,
  newurl varchar(1000) not null,
  primary key (site, srcurl)
);
create table um_imageid (
  channel   int not null,
  imagetype varchar(50) not null,
  para      varchar(200) not null,
  imageid   varchar(200) not null
);
create table um_styleimage (
  style  varchar(50) not null,
  colr   varchar(50) not null default '',
  market varchar(20) not null default '',
  seq    int not null default 0,
  url    varchar(1000) not null
);
create table um_styleseal (
  site  varchar(50) not null,
  style varchar(50) not null,
  link  varchar(1000) not null
);
create table um_watermark (
  site    varchar(50) not null,
  picname varchar(100) not null,
  picsize varchar(20) not null
);
-- names on the malls: colours of a style, Wish's colour and size names, brands
create table um_colormap (
  site     varchar(50) not null default '',
  style    varchar(50) not null,
  colrid   varchar(10) not null,
  colrname varchar(100) not null
);
create table um_wishname (
  kind     varchar(10) not null,
  name     varchar(100) not null,
  wishname varchar(100) not null,
  primary key (kind, name)
);
create table um_brandmap (
  site      varchar(50) not null,
  brand     varchar(50) not null,
  mallbrand varchar(100) not null,
  primary key (site, brand)
);
-- a site's category chosen for an ERP category, with its keyword
create table um_categorymap (
  site    varchar(50) not null,
  cateid  varchar(100) not null,
  cagid   varchar(100) not null,
  keyword varchar(500) not null default '',
  primary key (site, cateid)
);
-- size charts: a value per size and field of a style; templates and size groups of the malls
create table um_sizechart (
  style  varchar(50) not null,
  sizeid varchar(10) not null,
  field  varchar(100) not null,
  value  varchar(200) not null default ''
);
create table um_sizetemplate (
  site       varchar(50) not null,
  templateid int not null,
  name       varchar(200) not null,
  content    text not null default '',
  primary key (site, templateid)
);
create table um_sizegroup (
  cateid     varchar(100) not null,
  sizegroup  varchar(50) not null,
  colr       varchar(10) not null default '00',
  sizekey    varchar(100) not null,
  groupvalue varchar(200) not null,
  measureimg varchar(200) not null default ''
);
-- the malls' item schemas: fields, options and values met, item rules, detail modules
create table um_schemafield (
  cateid   varchar(100) not null,
  fieldid  varchar(200) not null,
  ftype    varchar(50) not null default '',
  fname    varchar(500) not null default '',
  required varchar(10) not null default '',
  primary key (cateid, fieldid)
);
create table um_schemaoption (
  cateid  varchar(100) not null,
  fieldid varchar(200) not null,
  oname   varchar(500) not null,
  oid     varchar(200) not null,
  primary key (cateid, fieldid, oid)
);
create table um_valueconfig (
  cateid  varchar(100) not null,
  fieldid varchar(200) not null,
  vtype   varchar(50) not null default '',
  vrule   varchar(500) not null default '',
  value   varchar(1000) not null
);
create table um_itemrule (
  site       varchar(50) not null,
  style      varchar(50) not null,
  productid  varchar(100) not null default '',
  rulexml    text not null default '',
  modifytime timestamp not null default now(),
  primary key (site, style)
);
create table um_descmodule (
  cateid varchar(100) not null,
  module varchar(50) not null,
  modkey varchar(100) not null,
  primary key (cateid, module)
);
create table um_deleteprop (
  cateid varchar(100) not null,
  umppid varchar(100) not null,
  umopid varchar(100) not null default ''
);
-- keys of the malls' open platforms
create table um_apikey (
  site      varchar(50) primary key,
  apikey    varchar(200) not null default '',
  apisecret varchar(200) not null default '',
  apitoken  varchar(500) not null default ''
);
-- price lists followed on a site
create table um_followprice (
  site        varchar(50) not null,
  sku         varchar(50) not null,
  asin        varchar(50) not null default '',
  mallid      varchar(100) not null default '',
  productname varchar(500) not null default '',
  qty         int not null default 0,
  oriprice    numeric(18,2) not null default 0,
  curprice    numeric(18,2) not null default 0,
  oldwhlprice numeric(18,2) not null default 0,
  newwhlprice numeric(18,2) not null default 0,
  oldprice    numeric(18,2) not null default 0,
  newprice    numeric(18,2) not null default 0,
  -- the price list of a sale (VJIA): its dates (edate 1980-01-01 while stock lasts), the style's
  -- brand, colour and market prices, and the reason
  bdate          timestamp not null default now(),
  edate          timestamp not null default '1980-01-01',
  brand          varchar(50) not null default '',
  brandname      varchar(100) not null default '',
  styleid        varchar(50) not null default '',
  colorid        varchar(10) not null default '',
  colorname      varchar(100) not null default '',
  orimarketprice numeric(18,2) not null default 0,
  marketprice    numeric(18,2) not null default 0,
  reson          varchar(500) not null default '',
  -- the type that the mall lists the price under (SUNINGSOP's price letter)
  malltype       varchar(50) not null default ''
);
-- JD vendor center: applies for audit, the audit queue, the wares, purchase and return orders
create table jdvc_apply (
  style      varchar(50) not null,
  applyid    varchar(100) not null,
  code       varchar(20) not null default '',
  applytype  varchar(20) not null,
  mainwaid   varchar(100) not null default '',
  statue     varchar(10) not null default 'S',
  createtime timestamp not null default now()
);
create table jdvc_auditqueue (
  style      varchar(50) not null,
  auditid    varchar(100) not null,
  audittype  varchar(20) not null,
  code       varchar(20) not null default '',
  state      varchar(20) not null default '',
  done       varchar(1) not null default 'N',
  createtime timestamp not null default now(),
  modifydate timestamp not null default now()
);
create table jdvc_ware (
  skuid    varchar(100) not null,
  sku      varchar(50) not null,
  waid     varchar(100) not null,
  wareid   varchar(100) not null,
  name     varchar(500) not null default '',
  cate1    varchar(100) not null default '',
  cate2    varchar(100) not null default '',
  cate3    varchar(100) not null default '',
  cid      varchar(100) not null default '',
  primary key (sku)
);
create table jdvc_purchasehead (
  orderid varchar(100) primary key, totalprice varchar(50), createddate varchar(50), storagetime varchar(50),
  state varchar(50), status varchar(50), isexistactualnumdif varchar(50), confirmstate varchar(50),
  warevariety varchar(50), tcflag varchar(50), booktime varchar(50)
);
create table jdvc_purchasedetail (
  orderid varchar(100) not null, wareid varchar(100), giosku varchar(50), confirmnum varchar(50), memo varchar(500),
  purchaseprice varchar(50), totalprice varchar(50), memo2 varchar(500), state varchar(50), status varchar(50),
  isexistactualnumdif varchar(50), actualnum varchar(50)
);
create table jdvc_returnhead (
  returnid varchar(100) primary key, returnno varchar(100), delivercenter varchar(200), stockname varchar(200),
  address varchar(500), totalnum int, code varchar(20), statename varchar(100), provider varchar(200), createdate varchar(50)
);
create table jdvc_returndetail (
  returnid varchar(100) not null, bizcode varchar(100), wareid varchar(100), giosku varchar(50), factnum varchar(50),
  returnsnum varchar(50), returnsprice varchar(50), totalprice varchar(50), code varchar(20)
);
-- Lazada: attributes of a category and their options, prices and promotions, SKU groups
create table lazada_attribute (
  cate    varchar(100) not null,
  name    varchar(200) not null,
  sortnum varchar(10) not null default '',
  primary key (cate, name)
);
create table lazada_attributeoption (
  cate     varchar(100) not null,
  name     varchar(200) not null,
  sortnum  varchar(10) not null default '',
  attrsort varchar(10) not null default ''
);
create table lazada_price (
  style      varchar(50) not null,
  market     varchar(20) not null,
  oriprice   varchar(50) not null,
  saleprice  varchar(50) not null default '0',
  enddate    timestamp,
  modifytime timestamp not null default now(),
  primary key (style, market)
);
create table lazada_promotion (
  pguid  uuid primary key default gen_random_uuid(),
  style  varchar(50) not null,
  status varchar(1) not null default 'N'
);
create table lazada_recover (
  rguid  uuid primary key default gen_random_uuid(),
  pguid  uuid,
  style  varchar(50) not null,
  status varchar(1) not null default 'N',
  createtime timestamp not null default now()
);
create table lazada_associate (
  site  varchar(50) not null default '',
  style varchar(50) not null,
  sku   varchar(100) not null
);
create table lazada_colorgroup (
  site    varchar(50) not null,
  style   varchar(50) not null,
  colr    varchar(10) not null,
  giosku  varchar(50) not null,
  primary key (site, giosku)
);
-- settings kept by key (Lazada's rebuy address, ...)
create table um_config (
  ckey   varchar(100) not null,
  cvalue varchar(1000) not null
);
