-- Stand-in for the ERP database (eshop): the tables and procedures that the handlers of VIP, LEFENG,
-- YouGou, LADYGO, DORDEDOR and HiTao reach through DBClient.

-- VIPOrder.CheckSyproc1: a row here means a sales posting is held and es_active_salessyproc must
-- run (given SQL: tiger0.cnselbevo.dbo.syproc_hold, which DBClient reads as syproc_hold).
create table syproc_hold (
  prshop varchar(20) not null,
  prproc varchar(100) not null default '',
  prdate timestamp not null default now()
);

-- VIPOrder's daily flags (name, Y/N): VIP_getSetting gives the order-posting flag in its first
-- column, VIP_UpdateSetting sets one.
create table vip_setting (
  name  varchar(50) primary key,
  value varchar(10) not null
);
insert into vip_setting values ('downloadOrder', 'N'), ('returnOrder', 'N');

create or replace function vip_getsetting()
returns table(value varchar, returnorder varchar) language sql as $$
  select (select s.value from vip_setting s where s.name = 'downloadOrder'),
         (select s.value from vip_setting s where s.name = 'returnOrder')
$$;

create or replace function vip_updatesetting(p_name varchar, p_value varchar)
returns void language sql as $$
  insert into vip_setting (name, value) values (p_name, p_value)
  on conflict (name) do update set value = excluded.value
$$;

-- LEFENGCategory: the mall's colour (lftype 0) and size (lftype 1) ids and names.
create table lfcasn (
  lflfid varchar(50) not null,
  lfname varchar(200) not null,
  lftype varchar(2) not null,
  primary key (lflfid, lftype)
);

-- LADYGOOrder.GenOrder: reads back the merged statement lines that SystemFunction.SaveCacheTable
-- wrote, in their order, sales before returns; seqn 1 for sold lines, 2 for returned lines, so a
-- sale and a return never share an order.
create or replace function ladygo_getorderlist(p_cacheid varchar)
returns table(skun varchar, price numeric, qty int, dist numeric, seqn int) language sql as $$
  select c.data->>'skun', (c.data->>'price')::numeric, (c.data->>'qty')::int,
         coalesce(nullif(c.data->>'dist', ''), '0')::numeric,
         case when (c.data->>'qty')::int < 0 then 2 else 1 end
  from cachetable c
  where c.cacheid = p_cacheid::int
  order by case when (c.data->>'qty')::int < 0 then 2 else 1 end, c.rowno
$$;

-- YouGouOrder.CheckAmnt: the ERP orders from YOUGOU (ohtxnt) with the mall's order id (oivalu)
-- whose item amounts are not checked yet; yougou_insert_yougou_syx records one checked item.
create table yougou_syx (
  ohtxnt varchar(30) not null,
  oivalu varchar(200) not null,
  skun   varchar(50) not null,
  price  numeric(18,2) not null,
  qty    int not null,
  cdat   timestamp not null default now()
);

create or replace function yougou_getorder()
returns table(ohtxnt varchar, oivalu varchar) language sql as $$
  select f.oitxnt, r.oivalu
  from esordi f join esordi r on r.oitxnt = f.oitxnt and r.oiprop = 'CREFE'
  where f.oiprop = 'CFROM' and upper(f.oivalu) = 'YOUGOU'
    and not exists (select 1 from yougou_syx y where y.ohtxnt = f.oitxnt)
  order by f.oitxnt
$$;

-- The price and quantity arrive as numbers (unquoted in the given SQL).
create or replace function yougou_insert_yougou_syx(p_ohtxnt varchar, p_oivalu varchar, p_skun varchar,
  p_price numeric, p_qty int)
returns void language sql as $$
  insert into yougou_syx (ohtxnt, oivalu, skun, price, qty)
  values (p_ohtxnt, p_oivalu, p_skun, p_price, p_qty)
$$;

-- DORDEDORProduct: the source style and colour (esosku, 13 characters) of a split style's colour,
-- from the split skus (essplt); dordedor_updatemfstyi records the picture file of a style-colour.
create or replace function dordedor_getsplitstyle(p_style varchar, p_colr varchar)
returns table(esosku varchar) language sql as $$
  select distinct left(s.sporig, 13)::varchar from essplt s
  where s.spstyl = p_style and substr(s.spskun, 12, 2) = p_colr
$$;

create table mfstyi (
  stycolr  varchar(13) primary key,
  filename varchar(500) not null,
  udat     timestamp not null default now()
);

create or replace function dordedor_updatemfstyi(p_stycolr varchar, p_filename varchar)
returns table(stycolr varchar) language sql as $$
  insert into mfstyi (stycolr, filename) values (p_stycolr, p_filename)
  on conflict (stycolr) do update set filename = excluded.filename, udat = now()
  returning mfstyi.stycolr
$$;

-- DORDEDORProduct.GenContentChat: the style's size chart as HTML, per language.
create table es_customsizechat (
  style varchar(50) not null,
  lang  varchar(10) not null,
  html  text not null,
  primary key (style, lang)
);

create or replace function esjob_gencustomsizechat_html(p_style varchar, p_lang varchar, p_html text)
returns void language sql as $$
  insert into es_customsizechat (style, lang, html) values (p_style, p_lang, p_html)
  on conflict (style, lang) do update set html = excluded.html
$$;

-- HiTaoOrder: one sales (S) or returns (R) line of the mall's daily statement; the quantity and
-- amount arrive as numbers.
create table um_hitaosales (
  saledate timestamp not null,
  skun     varchar(50) not null,
  saletype varchar(2) not null,
  qty      int not null,
  amount   numeric(18,2) not null
);

create or replace function umorder_savehitaosalesdata(p_date varchar, p_skun varchar, p_type varchar,
  p_qty int, p_amount numeric)
returns void language sql as $$
  insert into um_hitaosales (saledate, skun, saletype, qty, amount)
  values (p_date::timestamp, p_skun, p_type, p_qty, p_amount)
$$;

-- VIPOrder.DownloadOrderByProc: the mall's POs (purchase orders) with their day (trandate) and
-- download state (N new, P processing, Y downloaded), the PO's settled lines read from the mall's
-- API (vip_salestable) and the brands kept up (vip_brand).
create table vip_po (
  po       varchar(50) not null,
  brandid  varchar(50) not null default '',
  trandate date not null,
  state    varchar(2) not null default 'N',
  udat     timestamp not null default now(),
  primary key (po, trandate)
);
create table vip_brand (
  brandid varchar(50) primary key
);
create table vip_salestable (
  seqn     serial primary key,
  po       varchar(50) not null,
  trandate date not null,
  skun     varchar(50) not null,
  settle   numeric(18,4) not null,
  qty      int not null
);
-- The ERP orders posted for a PO (unionmall_SavVIPDataD_2) and the days posted per brand
-- (unionmall_SavVIPDataH_new).
create table vip_datad (
  po       varchar(50) not null,
  saledate date not null,
  orderid  varchar(30) not null,
  trandate date not null,
  cdat     timestamp not null default now()
);
create table vip_datah (
  brandid  varchar(50) not null,
  trandate date not null,
  cdat     timestamp not null default now()
);

-- 'N' while a new PO carries a brand that is not kept up; the run then stops.
create or replace function chk_vipmissbrandid()
returns table(result varchar) language sql as $$
  select (case when exists (select 1 from vip_po p where p.state = 'N' and p.brandid <> ''
                             and not exists (select 1 from vip_brand b where b.brandid = p.brandid))
          then 'N' else 'Y' end)::varchar
$$;

-- The POs still to download, oldest first.
create or replace function um_getvipproc()
returns table(po varchar, trandate varchar) language sql as $$
  select p.po, to_char(p.trandate, 'YYYY-MM-DD')::varchar from vip_po p
  where p.state <> 'Y' order by p.trandate, p.po
$$;

create or replace function vip_dodownloadorder(p_po varchar, p_brandid varchar, p_trandate varchar, p_state varchar)
returns void language sql as $$
  update vip_po set state = p_state, udat = now() where po = p_po and trandate = p_trandate::date
$$;

create or replace function vip_completedownload(p_trandate varchar, p_po varchar)
returns void language sql as $$
  update vip_po set state = 'Y', udat = now() where po = p_po and trandate = p_trandate::date
$$;

-- A PO's lines: skun, settlement price and quantity (negative for returns), in the mall's order.
create or replace function vip_getsalestablebyapi(p_po varchar, p_trandate varchar)
returns table(skun varchar, settle numeric, qty int) language sql as $$
  select s.skun, s.settle, s.qty from vip_salestable s
  where s.po = p_po and s.trandate = p_trandate::date order by s.seqn
$$;

create or replace function unionmall_savvipdatah_new(p_brandid varchar, p_trandate varchar)
returns void language sql as $$
  insert into vip_datah (brandid, trandate) values (p_brandid, p_trandate::date)
$$;

create or replace function unionmall_savvipdatad_2(p_po varchar, p_saledate varchar, p_orderid varchar, p_trandate varchar)
returns void language sql as $$
  insert into vip_datad (po, saledate, orderid, trandate) values (p_po, p_saledate::date, p_orderid, p_trandate::date)
$$;

-- The same, called with the PO once more at the end when it is not empty.
create or replace function unionmall_savvipdatad_2(p_po varchar, p_saledate varchar, p_orderid varchar, p_trandate varchar, p_po2 varchar)
returns void language sql as $$
  select unionmall_savvipdatad_2(p_po, p_saledate, p_orderid, p_trandate)
$$;
