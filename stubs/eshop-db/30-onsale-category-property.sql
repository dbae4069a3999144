-- Stand-in for the ERP database (eshop): the malls' categories and properties, the styles' place
-- in them, and what the malls have on sale (prices, tags, stock, traces, rates), as UnionMallBll's
-- UMCategoryBLL, UMPropertyBLL, UMOnSaleBLL and UMLazadaProductBll read and write them.

-- categories of a site: type 0 the mall's tree, type 1 the shop's own categories
create table um_category (
  site            varchar(50) not null,
  categoryid      varchar(100) not null,
  categoryname    varchar(500),
  categorytype    int not null default 0,
  isparent        boolean not null default false,
  parentid        varchar(100) not null default '',
  eshopcategoryid varchar(100) not null default '',
  isroot          varchar(1) not null default 'N',
  ucvisb          varchar(1) not null default 'Y',
  createtime      timestamp not null default now(),
  primary key (site, categoryid, categorytype)
);
-- the categories of a site a style is put in
create table um_stylecategory (
  site         varchar(50) not null,
  styleid      varchar(50) not null,
  categoryid   varchar(100) not null,
  categorytype int not null default 0,
  createtime   timestamp not null default now(),
  primary key (site, styleid, categoryid, categorytype)
);
-- the product and item schemas a mall gives for a category
create table um_categoryrule (
  categoryid  varchar(100) primary key,
  productid   varchar(100),
  productrule text,
  itemrule    text,
  updatetime  timestamp not null default now()
);
-- the Amazon gender and categories chosen for a style
create table um_amazoncategory (
  styleid   varchar(50) primary key,
  sex       varchar(20),
  sexdesc   varchar(100),
  cgid      varchar(50),
  cgiddesc  varchar(200),
  scgid     varchar(50),
  scgiddesc varchar(200)
);

-- properties of a site's category; flags are 'Y' or ''
create table um_property (
  site            varchar(50) not null,
  categoryid      varchar(100) not null,
  propertyid      varchar(100) not null,
  propertyname    varchar(500) not null default '',
  propertyvalue   varchar(1000) not null default '',
  issalesproperty varchar(1) not null default '',
  iscolorproperty varchar(1) not null default '',
  iskeyproperty   varchar(1) not null default '',
  paramstype      int not null default 0,
  isinputproperty varchar(1) not null default '',
  sortorder       int not null default 0,
  allowalias      varchar(10) not null default '',
  primary key (site, categoryid, propertyid)
);
-- values (options) of a property
create table um_propertyoption (
  site       varchar(50) not null,
  categoryid varchar(100) not null,
  propertyid varchar(100) not null,
  optionid   varchar(100) not null,
  name       varchar(500) not null default '',
  alias      varchar(500) not null default '',
  isdefault  varchar(1) not null default '',
  status     varchar(10) not null default '',
  sortorder  int not null default 0,
  paramstype int not null default 0,
  primary key (site, categoryid, propertyid, optionid)
);
-- the property values of a style on a site: an option id, or the text of an input property
create table um_styleproperty (
  site       varchar(50) not null,
  styleid    varchar(50) not null,
  propertyid varchar(100) not null,
  optionid   varchar(100) not null default '',
  value      varchar(1000),
  primary key (site, styleid, propertyid, optionid)
);
create table um_area (
  province varchar(100) not null,
  city     varchar(100) not null default '',
  district varchar(100) not null default '',
  primary key (province, city, district)
);
create table um_beltlength (
  styleid varchar(50) not null,
  ccsize  varchar(10) not null,
  ccvalu  varchar(20) not null,
  primary key (styleid, ccsize)
);
create table um_stylecomponent (
  styleid   varchar(50) primary key,
  component varchar(1000) not null
);

-- prices on sale on a site by item (style, colour or SKU) and price type ('' sale, 'promo')
create table um_onsaleprice (
  site       varchar(50) not null,
  styleid    varchar(50) not null,
  pricetype  varchar(20) not null default '',
  price      varchar(50),
  status     varchar(1) not null default 'Y',
  updatetime timestamp not null default now(),
  removetime timestamp,
  primary key (site, styleid, pricetype)
);
-- tags on items of a channel: SLTAG on sale, SPOST posted, SLENT on promotion
create table um_tagsale (
  channel varchar(20) not null,
  skuid   varchar(100) not null,
  tag     varchar(10) not null,
  tagtime timestamp not null default now(),
  primary key (channel, skuid, tag)
);
create table um_catetagsale (
  channel    varchar(20) not null,
  showdate   timestamp not null,
  styleid    varchar(50) not null,
  categoryid varchar(100) not null,
  page       int not null default 0,
  rank       int not null default 0,
  primary key (channel, showdate, styleid, categoryid)
);
-- the stock timers of the ERP: while one runs, tags are not taken off
create table um_invytimer (
  timerkind varchar(10) primary key,
  running   varchar(1) not null default 'N',
  lasttime  timestamp
);
-- stock on sale on a channel (or site); status Y once the channel's read is complete
create table um_onsaleinvy (
  channel    varchar(50) not null,
  skuid      varchar(100) not null,
  quantity   int not null default 0,
  styleid    varchar(100) not null default '',
  status     varchar(1) not null default 'N',
  updatetime timestamp not null default now(),
  primary key (channel, skuid)
);
create table um_pddonsale (
  styleid    varchar(50) not null,
  goodsno    varchar(100) not null,
  skuid      varchar(100) not null default '',
  mallskuid  varchar(100) not null,
  unitprice  numeric(18,2),
  groupprice numeric(18,2),
  stock      int,
  updatetime timestamp not null default now(),
  primary key (goodsno, mallskuid)
);
create table um_amazonstyleimage (
  styleid  varchar(50) not null,
  colorid  varchar(20) not null default '',
  imageurl varchar(1000) not null,
  primary key (styleid, colorid, imageurl)
);
-- orders whose logistics are traced: W waiting, Y delivered
create table um_logisticstrace (
  channel     int not null,
  orderid     varchar(50) not null,
  tid         varchar(50) not null,
  outsid      varchar(100) not null default '',
  companyname varchar(200) not null default '',
  delivered   varchar(100) not null default '',
  status      varchar(1) not null default 'W',
  createtime  timestamp not null default now(),
  tracetime   timestamp,
  primary key (channel, orderid, tid)
);
create table um_logisticstracelist (
  channel    int not null,
  orderid    varchar(50) not null,
  tid        varchar(50) not null,
  statustime timestamp not null,
  statusdesc varchar(1000) not null,
  primary key (channel, orderid, tid, statustime, statusdesc)
);
create table um_traderate (
  channel    int not null,
  numiid     varchar(50),
  validscore varchar(1),
  tid        varchar(50) not null,
  oid        varchar(50) not null,
  role       varchar(20) not null,
  nick       varchar(100),
  result     varchar(20),
  created    timestamp,
  ratednick  varchar(100),
  itemtitle  varchar(500),
  itemprice  numeric(18,2),
  content    text,
  reply      text,
  primary key (channel, tid, oid, role)
);

-- Lazada: the category tree by market, attributes and options by mall id (LAZADA = MY, LAZADA_xx)
create table um_lazadacategory (
  market     varchar(10) not null,
  categoryid varchar(50) not null,
  name       varchar(500) not null default '',
  isleaf     varchar(1) not null default 'N',
  isvar      varchar(1) not null default 'N',
  parentid   varchar(50) not null default '',
  isupdate   varchar(1) not null default 'N',
  updatetype int not null default 0,
  updatetime timestamp not null default now(),
  primary key (market, categoryid)
);
create table um_lazadaprimarycategory (
  market     varchar(10) not null,
  categoryid varchar(50) not null,
  name       varchar(1000) not null default '',
  flag       varchar(1) not null default 'N',
  primary key (market, categoryid)
);
create table um_lazadaproperty (
  propertyid  serial primary key,
  mallid      varchar(20) not null,
  categoryid  varchar(50) not null,
  name        varchar(500) not null,
  value       varchar(1000) not null default '',
  ismandatory varchar(1) not null default 'N',
  attrtype    int not null default 0,
  unique (mallid, categoryid, name)
);
create table um_lazadaoption (
  optionid     serial primary key,
  mallid       varchar(20) not null,
  categoryid   varchar(50) not null,
  propertyid   int not null,
  propertyname varchar(500) not null default '',
  name         varchar(500) not null,
  attrtype     int not null default 0,
  unique (mallid, categoryid, propertyid, name)
);
create table um_apptoken (
  account     varchar(50) primary key,
  token       varchar(2000) not null,
  updatetime  timestamp not null default now(),
  invaliddate timestamp
);
create table um_lazadaexceltitle (
  market    varchar(10) not null,
  position  int not null,
  titlename varchar(200) not null,
  primary key (market, position)
);
create table um_lazadaexpress (
  market      varchar(10) not null,
  ordercode   varchar(100) not null,
  expressname varchar(200) not null default '',
  expressno   varchar(200) not null default '',
  updatetime  timestamp not null default now(),
  primary key (market, ordercode)
);

-- description lines of a style by language: tllval the label (fabric, weave, ...), tlvalu the text
create table um_styledescline (
  style  varchar(50) not null,
  lang   varchar(10) not null,
  seq    int not null default 0,
  tllval varchar(100) not null,
  tlvalu varchar(2000) not null default '',
  primary key (style, lang, tllval)
);
