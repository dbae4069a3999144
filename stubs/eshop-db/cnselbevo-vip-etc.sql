-- Stand-in for the ERP database (cnselbevo): the sales-posting process table that VIPOrder
-- polls (CheckSyproc2): a row for a shop means its posting is still running.
create table syproc (
  prshop varchar(20) not null,
  prproc varchar(100) not null default '',
  prdate timestamp not null default now()
);

-- The warehouse's daily figures per shop (the online report's by-shop data): units and amount of
-- the sales transactions that are not void and not on hold (crctrhold), returns negative.
create table newonline_shopdata (
  trandate date not null,
  shop     varchar(50) not null,
  qty      int not null,
  sales    numeric(18,2) not null,
  primary key (trandate, shop)
);

-- VIPOrder.insertTiger7: aspx_newonline_genbyshopdata 'CNALL',from,to makes the days anew for all
-- shops.
create or replace function aspx_newonline_genbyshopdata(p_company varchar, p_fdate varchar, p_tdate varchar)
returns table(trandate date, shop varchar, qty int, sales numeric) language plpgsql as $$
begin
  delete from newonline_shopdata n where n.trandate between p_fdate::date and p_tdate::date;
  insert into newonline_shopdata (trandate, shop, qty, sales)
  select d.tdtdat::date, d.tdshop,
         sum(case when d.tdsorr = 'R' then -d.tdquty else d.tdquty end),
         sum(case when d.tdsorr = 'R' then -d.tdsubt else d.tdsubt end)
  from crctrd d join crctrh h on h.thtdat = d.tdtdat and h.thshop = d.tdshop and h.thcrid = d.tdcrid and h.thinvo = d.tdinvo
  where d.tdtdat >= p_fdate::date and d.tdtdat < p_tdate::date + 1 and coalesce(h.thvoid, '') <> 'Y'
    and not exists (select 1 from crctrhold o where o.hdtdat = h.thtdat and o.hdshop = h.thshop and o.hdcrid = h.thcrid and o.hdinvo = h.thinvo)
  group by d.tdtdat::date, d.tdshop;
  return query select n.trandate, n.shop, n.qty, n.sales from newonline_shopdata n
    where n.trandate between p_fdate::date and p_tdate::date order by n.trandate, n.shop;
end $$;

-- VIPOrder.postOrder: es_active_salessyproc runs the held sales posting: the held sales
-- transactions are released (so that the warehouse counts them) and the shops' posting processes
-- (syproc) are done.
create or replace function es_active_salessyproc()
returns void language sql as $$
  delete from crctrhold;
  delete from syproc;
$$;

-- The VIP shop's (CID26) sales: in the report (the warehouse, month to date up to yesterday; no
-- value when the month has none yet), in the sales transactions (crsal) and in the warehouse
-- (dwh) for yesterday.
create or replace function vip_getreportsales()
returns table(sales numeric) language sql as $$
  select sum(n.sales) from newonline_shopdata n
  where n.shop = 'CID26' and n.trandate between date_trunc('month', current_date - 1)::date and current_date - 1
$$;

create or replace function vip_getcrsalsales()
returns table(sales numeric) language sql as $$
  select coalesce(sum(case when d.tdsorr = 'R' then -d.tdsubt else d.tdsubt end), 0)
  from crctrd d join crctrh h on h.thtdat = d.tdtdat and h.thshop = d.tdshop and h.thcrid = d.tdcrid and h.thinvo = d.tdinvo
  where d.tdshop = 'CID26' and d.tdtdat::date = current_date - 1 and coalesce(h.thvoid, '') <> 'Y'
$$;

create or replace function vip_getdwhsales()
returns table(sales numeric) language sql as $$
  select coalesce(sum(n.sales), 0) from newonline_shopdata n where n.shop = 'CID26' and n.trandate = current_date - 1
$$;

-- The skus of a campaign, as the core keeps them (eshop's campaignstyle).
create table if not exists campaignstyle (
  campaignid int not null,
  tigerskuid varchar(50) not null
);

-- VIPOrder.filterSkunQty: the shop's sales per sku (sdskun, quty, amount; returns negative) from
-- day fdat to day tdat; an end invoice above 0 leaves out tdat's later invoices. _new2 keeps the
-- skus of the campaign alone (campaign 0: all).
create or replace function unionmall_getvipposhis_new(p_shop varchar, p_fdate varchar, p_tdate varchar, p_endinvo varchar)
returns table(sdskun varchar, quty int, amount numeric) language sql as $$
  select d.tdskun::varchar, sum(case when d.tdsorr = 'R' then -d.tdquty else d.tdquty end)::int,
         sum(case when d.tdsorr = 'R' then -d.tdsubt else d.tdsubt end)
  from crctrd d join crctrh h on h.thtdat = d.tdtdat and h.thshop = d.tdshop and h.thcrid = d.tdcrid and h.thinvo = d.tdinvo
  where d.tdshop = p_shop and d.tdtdat >= p_fdate::date and d.tdtdat < p_tdate::date + 1 and coalesce(h.thvoid, '') <> 'Y'
    and (p_endinvo::int <= 0 or d.tdtdat::date < p_tdate::date or d.tdinvo <= p_endinvo::int)
  group by d.tdskun order by d.tdskun
$$;

create or replace function unionmall_getvipposhis_new2(p_shop varchar, p_fdate varchar, p_tdate varchar, p_endinvo varchar, p_campaignid varchar)
returns table(sdskun varchar, quty int, amount numeric) language sql as $$
  select h.sdskun, h.quty, h.amount from unionmall_getvipposhis_new(p_shop, p_fdate, p_tdate, p_endinvo) h
  where p_campaignid::int = 0
     or exists (select 1 from campaignstyle c where c.campaignid = p_campaignid::int and c.tigerskuid = h.sdskun)
$$;
