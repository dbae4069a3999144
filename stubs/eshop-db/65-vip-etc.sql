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

-- VIPOrder.postOrder: Olap.Createeshopsales 'CN',from,to (DBClient keeps the schema name, so it is
-- the function createeshopsales of schema olap) fills the eshop's OLAP sales: per day (payment
-- date), mall (CFROM), order and sku the net quantity, the amount (returns negative) and the
-- weighted cost (wegtcost of company TGC for the style and day, 0 when missing). The days given
-- are made anew.
create table if not exists campaignstyle (
  campaignid int not null,
  tigerskuid varchar(50) not null
);
create table if not exists campaign (
  campaignid   int primary key,
  campaignname varchar(200) not null default '',
  startdate    timestamp not null,
  enddate      timestamp
);
-- The barcode (EAN) of a sku.
create table if not exists mfskue (
  msskun varchar(50) not null,
  mseanc varchar(50) not null
);
-- The weighted cost of a style per company and day (trandate as yyyy/mm/dd, CONVERT style 111).
create table if not exists wegtcost (
  company  varchar(10) not null,
  trandate varchar(10) not null,
  style    varchar(20) not null,
  wegtcost numeric(18,4) not null,
  primary key (company, trandate, style)
);

create schema if not exists olap;
create table olap.eshopsales (
  company  varchar(10) not null,
  trandate date not null,
  cfrom    varchar(50) not null,
  txnt     varchar(30) not null,
  skun     varchar(50) not null,
  qty      int not null,
  sales    numeric(18,2) not null,
  cost     numeric(18,2) not null
);

create or replace function olap.createeshopsales(p_company varchar, p_fdate varchar, p_tdate varchar)
returns void language sql as $$
  delete from olap.eshopsales where company = p_company and trandate between p_fdate::date and p_tdate::date;
  insert into olap.eshopsales (company, trandate, cfrom, txnt, skun, qty, sales, cost)
  select p_company, x.day, x.cfrom, x.txnt, x.skun, x.qty, x.sales,
         x.qty * coalesce((select max(w.wegtcost) from wegtcost w where w.company = 'TGC' and w.style = left(x.skun, 11)
                             and w.trandate = to_char(x.day, 'YYYY/MM/DD')), 0)
  from (select h.ohpdat::date as day,
               coalesce((select max(i.oivalu) from esordi i where i.oitxnt = h.ohtxnt and i.oiprop = 'CFROM'), '') as cfrom,
               h.ohtxnt as txnt, d.odskun as skun,
               sum(case when d.odtype = 'R' then -d.odquty else d.odquty end)::int as qty,
               sum(case when d.odtype = 'R' then -d.odquty else d.odquty end * d.odfpri) as sales
        from esordh h join esordd d on d.odtxnt = h.ohtxnt
        where h.ohpdat >= p_fdate::date and h.ohpdat < p_tdate::date + 1 and h.ohstat <> 'I'
        group by h.ohpdat::date, h.ohtxnt, d.odskun) x
$$;

-- The eshop's VIP sales of yesterday (OLAP), against which the run's postings are checked.
create or replace function vip_geteshopsales()
returns table(sales numeric) language sql as $$
  select coalesce(sum(s.sales), 0) from olap.eshopsales s where s.cfrom = 'VIP' and s.trandate = current_date - 1
$$;

-- The mall's settlement periods (期数) of returns (type N) and of promotion fees (type Y), with the
-- adjustment order made for them (txnt) and their state: N new, P adjustment order made, Y complete.
create table vip_refundseqn (
  seqn  int not null,
  type  varchar(1) not null,
  txnt  varchar(30),
  state varchar(1) not null default 'N',
  cdat  timestamp not null default now(),
  udat  timestamp not null default now(),
  primary key (seqn, type)
);
-- The mall's settled figures of a period per PO and sku: the quantity and amount finally settled
-- (after returns; after the fee for a promotion period).
create table vip_settledetail (
  seqn   int not null,
  type   varchar(1) not null,
  po     varchar(50) not null,
  skun   varchar(50) not null,
  qty    int not null,
  amount numeric(18,2) not null
);
-- The adjustments made per period, PO and sku: the figures in Tiger before (sales posted for the
-- PO plus the earlier adjustments), the settled ones, the difference (qty, amount) and the unit
-- weighted cost on the day.
create table vip_adjust (
  seqn         int not null,
  type         varchar(1) not null,
  txnt         varchar(30) not null,
  po           varchar(50) not null,
  skun         varchar(50) not null,
  tigerqty     int not null,
  tigeramount  numeric(18,2) not null,
  settleqty    int not null,
  settleamount numeric(18,2) not null,
  qty          int not null,
  amount       numeric(18,2) not null,
  cost         numeric(18,4) not null
);

create or replace function vip_getrefundseqn()
returns table(seqn int) language sql as $$
  select r.seqn from vip_refundseqn r where r.type = 'N' and r.state <> 'Y' order by r.seqn
$$;

create or replace function vip_getpromoseqn()
returns table(seqn int) language sql as $$
  select r.seqn from vip_refundseqn r where r.type = 'Y' and r.state <> 'Y' order by r.seqn
$$;

-- Makes the adjustment order of a period: for each PO and sku settled, the difference between the
-- settled figures and Tiger's (the PO's lines posted from the mall's API up to p_tdate plus every
-- earlier adjustment) becomes order lines: more units sold a sale line (S), fewer a return line (R),
-- at the difference's unit price; the same units at another amount a return at Tiger's price and a
-- sale at the settled price. The order (CFROM VIP, dated p_trandate, the remark as its bill remark)
-- is made even when nothing differs. Returns its transaction number.
create or replace function vip_gensettleorder(p_seqn int, p_type varchar, p_tdate varchar, p_remark varchar, p_trandate varchar)
returns varchar language plpgsql as $$
declare
  v_txnt varchar(30);
  r record;
begin
  v_txnt := case p_type when 'Y' then 'VP' else 'VR' end || p_seqn || '-';
  v_txnt := v_txnt || (select count(*) + 1 from esordh h where h.ohtxnt like v_txnt || '%');
  for r in
    select s.po, s.skun, s.qty as sq, s.amount as sa,
           coalesce((select sum(t.qty) from vip_salestable t where t.po = s.po and t.skun = s.skun and t.trandate <= p_tdate::date), 0)
           + coalesce((select sum(a.qty) from vip_adjust a where a.po = s.po and a.skun = s.skun), 0) as tq,
           coalesce((select sum(t.settle * t.qty) from vip_salestable t where t.po = s.po and t.skun = s.skun and t.trandate <= p_tdate::date), 0)
           + coalesce((select sum(a.amount) from vip_adjust a where a.po = s.po and a.skun = s.skun), 0) as ta
    from (select d.po, d.skun, sum(d.qty) as qty, sum(d.amount) as amount from vip_settledetail d
          where d.seqn = p_seqn and d.type = p_type group by d.po, d.skun) s
    order by s.po, s.skun
  loop
    if r.sq <> r.tq then
      insert into esordd (odtxnt, odskun, odquty, odfpri, odamnt, odtype)
      values (v_txnt, r.skun, abs(r.sq - r.tq), round((r.sa - r.ta) / (r.sq - r.tq), 2), abs(r.sa - r.ta),
              case when r.sq > r.tq then 'S' else 'R' end);
    elsif r.sa <> r.ta and r.tq <> 0 then
      insert into esordd (odtxnt, odskun, odquty, odfpri, odamnt, odtype)
      values (v_txnt, r.skun, r.tq, round(r.ta / r.tq, 2), r.ta, 'R'),
             (v_txnt, r.skun, r.tq, round(r.sa / r.tq, 2), r.sa, 'S');
    else
      continue;
    end if;
    insert into vip_adjust (seqn, type, txnt, po, skun, tigerqty, tigeramount, settleqty, settleamount, qty, amount, cost)
    values (p_seqn, p_type, v_txnt, r.po, r.skun, r.tq, r.ta, r.sq, r.sa, r.sq - r.tq, r.sa - r.ta,
            coalesce((select max(w.wegtcost) from wegtcost w where w.company = 'TGC' and w.style = left(r.skun, 11)
                      and w.trandate = to_char(p_trandate::date, 'YYYY/MM/DD')), 0));
  end loop;
  insert into esordh (ohtxnt, ohstat, ohfrom, ohtamt, ohcdat, ohpdat, ohbrmk)
  values (v_txnt, 'V', 'GIO', coalesce((select sum(a.amount) from vip_adjust a where a.txnt = v_txnt), 0),
          p_trandate::date, p_trandate::date, p_remark);
  insert into esordi (oitxnt, oiprop, oivalu) values (v_txnt, 'CFROM', 'VIP');
  return v_txnt;
end $$;

-- vip_genreturnorder_autocalc seqn,from,to,remark,trandate,'N' (the callers give yesterday thrice and
-- 'N' always): the return adjustment of the period. Result sets: the adjustments made per PO and
-- sku, then the adjustment order's transaction number.
create or replace function vip_genreturnorder_autocalc(p_seqn varchar, p_fdate varchar, p_tdate varchar, p_remark varchar,
  p_trandate varchar, p_flag varchar)
returns setof refcursor language plpgsql as $$
declare
  v_txnt varchar(30) := vip_gensettleorder(p_seqn::int, 'N', p_tdate, p_remark, p_trandate);
  c1 refcursor;
  c2 refcursor;
begin
  open c1 for select a.po, a.skun, a.tigerqty, a.tigeramount, a.settleqty, a.settleamount, a.qty, a.amount
    from vip_adjust a where a.txnt = v_txnt order by a.po, a.skun;
  return next c1;
  open c2 for select v_txnt as txnt;
  return next c2;
end $$;

-- vip_genpromoorder_autocalc: the same for a promotion-fee period. Result sets: the period's
-- settled lines, the adjustments made, the totals (fee and its GP: amount / 1.16 less cost), then
-- the adjustment order's transaction number.
create or replace function vip_genpromoorder_autocalc(p_seqn varchar, p_fdate varchar, p_tdate varchar, p_remark varchar,
  p_trandate varchar, p_flag varchar)
returns setof refcursor language plpgsql as $$
declare
  v_txnt varchar(30) := vip_gensettleorder(p_seqn::int, 'Y', p_tdate, p_remark, p_trandate);
  c1 refcursor;
  c2 refcursor;
  c3 refcursor;
  c4 refcursor;
begin
  open c1 for select d.po, d.skun, d.qty, d.amount from vip_settledetail d
    where d.seqn = p_seqn::int and d.type = 'Y' order by d.po, d.skun;
  return next c1;
  open c2 for select a.po, a.skun, a.tigerqty, a.tigeramount, a.settleqty, a.settleamount, a.qty, a.amount
    from vip_adjust a where a.txnt = v_txnt order by a.po, a.skun;
  return next c2;
  open c3 for select coalesce(sum(a.amount), 0) as cash, round(coalesce(sum(a.amount / 1.16 - a.qty * a.cost), 0), 2) as gp
    from vip_adjust a where a.txnt = v_txnt;
  return next c3;
  open c4 for select v_txnt as txnt;
  return next c4;
end $$;

-- The adjustment order made for a period (type N returns, Y promotion fees).
create or replace function vip_updaterefundorder(p_seqn varchar, p_txnt varchar, p_type varchar)
returns void language sql as $$
  update vip_refundseqn set txnt = p_txnt, state = 'P', udat = now() where seqn = p_seqn::int and type = p_type
$$;

create or replace function vip_completerefundorder(p_seqn varchar, p_type varchar)
returns void language sql as $$
  update vip_refundseqn set state = 'Y', udat = now() where seqn = p_seqn::int and type = p_type
$$;

-- VIPWriteMail: the day's (yesterday's) VIP sales mail. Result sets: the title (cut by the caller
-- after 共计:), the day's figures (date, sales, GP, GP% as shown: GP = sales / 1.16 less cost,
-- GP% = GP / (sales / 1.16)), the same per PO. The adjustment orders are left out: the caller adds
-- them from vip_writeReturnMail.
create or replace function vip_writeemail()
returns setof refcursor language plpgsql as $$
declare
  c1 refcursor;
  c2 refcursor;
  c3 refcursor;
  v_day date := current_date - 1;
  v_sales numeric;
  v_gp numeric;
begin
  select coalesce(sum(s.sales), 0), coalesce(sum(s.sales / 1.16 - s.cost), 0) into v_sales, v_gp
  from olap.eshopsales s
  where s.cfrom = 'VIP' and s.trandate = v_day and not exists (select 1 from vip_adjust a where a.txnt = s.txnt);
  open c1 for select '唯品会' || to_char(v_day, 'YYYY-MM-DD') || '销售 共计:' || to_char(v_sales, 'FM999,999,999,990.00') as title;
  return next c1;
  open c2 for select to_char(v_day, 'YYYY-MM-DD') as date, to_char(v_sales, 'FM999,999,999,990.00') as sales,
    to_char(v_gp, 'FM999,999,999,990.00') as gp,
    case when v_sales = 0 then '' else to_char(round(v_gp / (v_sales / 1.16) * 100, 2), 'FM9990.00') || '%' end as gpper;
  return next c2;
  open c3 for select to_char(v_day, 'YYYY-MM-DD') as date, p.po, sum(s.sales) as sales, round(sum(s.sales / 1.16 - s.cost), 2) as gp,
    case when sum(s.sales) = 0 then null else round(sum(s.sales / 1.16 - s.cost) / (sum(s.sales) / 1.16) * 100, 2) end as gpper
    from olap.eshopsales s join (select distinct d.po, d.orderid from vip_datad d) p on p.orderid = s.txnt
    where s.cfrom = 'VIP' and s.trandate = v_day
    group by p.po order by p.po;
  return next c3;
end $$;

-- VIPWriteMail: the adjustments not yet complete. Result sets: per return period and PO the
-- figures in Tiger, the settled ones, the adjusted sales, GP, GP% and units; per promotion-fee
-- period the fee and its GP.
create or replace function vip_writereturnmail()
returns setof refcursor language plpgsql as $$
declare
  c1 refcursor;
  c2 refcursor;
begin
  open c1 for select a.seqn, a.po, sum(a.tigeramount) as tigersales, sum(a.settleamount) as settlesales,
    sum(a.amount) as adjustsales, round(sum(a.amount / 1.16 - a.qty * a.cost), 2) as adjustgp,
    case when sum(a.amount) = 0 then null else round(sum(a.amount / 1.16 - a.qty * a.cost) / (sum(a.amount) / 1.16) * 100, 2) end as adjustgpper,
    sum(a.qty) as adjustqty
    from vip_adjust a join vip_refundseqn r on r.seqn = a.seqn and r.type = a.type and r.txnt = a.txnt
    where r.type = 'N' and r.state = 'P'
    group by a.seqn, a.po order by a.seqn, a.po;
  return next c1;
  open c2 for select a.seqn, sum(a.amount) as cash, round(sum(a.amount / 1.16 - a.qty * a.cost), 2) as gp
    from vip_adjust a join vip_refundseqn r on r.seqn = a.seqn and r.type = a.type and r.txnt = a.txnt
    where r.type = 'Y' and r.state = 'P'
    group by a.seqn order by a.seqn;
  return next c2;
end $$;

-- sendVIPMail N'title',N'body': the mail handed to the database's mail queue.
create table vip_mail (
  seqn  serial primary key,
  title varchar(500) not null,
  body  text not null,
  cdat  timestamp not null default now()
);

create or replace function sendvipmail(p_title varchar, p_body text)
returns void language sql as $$
  insert into vip_mail (title, body) values (p_title, p_body)
$$;

-- VIPOrder.DownloadUV: the PC and mobile UV of a campaign's sku.
create table vip_uv (
  campaignid int not null,
  skun       varchar(50) not null,
  pcuv       int not null,
  mobileuv   int not null,
  udat       timestamp not null default now(),
  primary key (campaignid, skun)
);

create or replace function es_vip_updateuv(p_campaignid varchar, p_skun varchar, p_pcuv varchar, p_mobileuv varchar)
returns void language sql as $$
  insert into vip_uv (campaignid, skun, pcuv, mobileuv) values (p_campaignid::int, p_skun, p_pcuv::int, p_mobileuv::int)
  on conflict (campaignid, skun) do update set pcuv = excluded.pcuv, mobileuv = excluded.mobileuv, udat = now()
$$;

-- VIPOrder.GenOrder_true: the lines of the mall's POs not yet downloaded (skun, quantity, settlement
-- price as npri).
create or replace function vip_getsalesdata()
returns table(skun varchar, qty int, npri numeric) language sql as $$
  select s.skun, s.qty, s.settle from vip_salestable s
  where exists (select 1 from vip_po p where p.po = s.po and p.trandate = s.trandate and p.state <> 'Y')
  order by s.seqn
$$;

-- VIPOrder.insertExcelDate: the campaign's start day (yyyymmdd).
create or replace function getcampaignstarttime(p_campaignid varchar)
returns table(date varchar) language sql as $$
  select to_char(c.startdate, 'YYYYMMDD')::varchar from campaign c where c.campaignid = p_campaignid::int
$$;

-- VIPOrder.insertExcelDate: a campaign's sales per sku and day, cumulative (INS_vipsaleHistory) and
-- of the day alone (INS_vipsaleHistory_byday); writing a sku's day again replaces it.
create table vip_salehistory (
  campaignid int not null,
  skun       varchar(50) not null,
  trandate   date not null,
  qty        int not null,
  price      numeric(18,4) not null,
  primary key (campaignid, skun, trandate)
);
create table vip_salehistory_day (
  campaignid int not null,
  skun       varchar(50) not null,
  trandate   date not null,
  qty        int not null,
  price      numeric(18,4) not null,
  primary key (campaignid, skun, trandate)
);

create or replace function ins_vipsalehistory(p_campaignid varchar, p_skun varchar, p_qty varchar, p_price varchar, p_date varchar)
returns void language sql as $$
  insert into vip_salehistory (campaignid, skun, trandate, qty, price)
  values (p_campaignid::int, p_skun, p_date::date, p_qty::int, p_price::numeric)
  on conflict (campaignid, skun, trandate) do update set qty = excluded.qty, price = excluded.price
$$;

create or replace function ins_vipsalehistory_byday(p_campaignid varchar, p_skun varchar, p_qty varchar, p_price varchar, p_date varchar)
returns void language sql as $$
  insert into vip_salehistory_day (campaignid, skun, trandate, qty, price)
  values (p_campaignid::int, p_skun, p_date::date, p_qty::int, p_price::numeric)
  on conflict (campaignid, skun, trandate) do update set qty = excluded.qty, price = excluded.price
$$;

create or replace function get_vipsalebydate(p_campaignid varchar, p_date varchar)
returns table(skun varchar, qty int, price numeric) language sql as $$
  select h.skun, h.qty, h.price from vip_salehistory_day h
  where h.campaignid = p_campaignid::int and h.trandate = p_date::date order by h.skun
$$;
