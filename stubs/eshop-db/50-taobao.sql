-- Stand-in for the ERP database (eshop): the tables and stored procedures that the Taobao, Tmall,
-- Paipai and BuyQQ handlers (TaobaoSetting, TaobaoCategory, TaobaoOnSale, TaobaoProduct, TmallItem,
-- QimenSync, PaipaiOrder) and the shared OrderController reach through DBClient directly.
-- The ERP orders (esordh, esordi, esordd), SKUs (esskun), split SKUs (essplt) and contacts (mfcont)
-- are the Tiger.EShop area's (40-eshop.sql); the mall keys (um_apikey) the product area's.

-- Taobao's regions, as the area list of the mall gives them.
create table taobao_areas (
  id        bigint primary key,
  name      varchar(200) not null default '',
  type      int not null default 0,
  parent_id bigint not null default 0,
  zip       varchar(20) not null default ''
);
create or replace function insert_taobao_areas(p_id varchar, p_name varchar, p_type varchar, p_parent varchar, p_zip varchar)
returns void as $$
  insert into taobao_areas (id, name, type, parent_id, zip)
  values (p_id::bigint, coalesce(p_name, ''), p_type::int, p_parent::bigint, coalesce(p_zip, ''))
  on conflict (id) do update set name = excluded.name, type = excluded.type, parent_id = excluded.parent_id, zip = excluded.zip
$$ language sql;

-- Taobao items on sale as read from the mall: type 99 a SKU of an item (property: the mall's SKU
-- id), otherwise the item's price list (property: the price).
create table if not exists tbonsale (
  styleid  varchar(100) not null,
  type     varchar(20) not null,
  property varchar(200) not null default ''
);

-- A site's stock on sale, cleared before it is read from the mall again.
create table if not exists uninvy (
  unsite varchar(50) not null,
  unskun varchar(50) not null default '',
  unquty int not null default 0,
  undate timestamp not null default now()
);

-- A key of a mall's open platform: APP_SERCET the secret, TOP_SESSION the session, APP_KEY the key.
create or replace function um_gettoken(p_site varchar, p_key varchar)
returns table(token varchar) as $$
  select case upper(p_key) when 'APP_SERCET' then apisecret when 'TOP_SESSION' then apitoken else apikey end
  from um_apikey where upper(site) = upper(p_site)
$$ language sql stable;

-- ERP order ids made from a mall order: the order's CREFE is the mall's code, CFROM the mall.
create or replace function unionmall_GetOrderByCode(p_code varchar, p_cfrom varchar)
returns table(ohtxnt varchar) as $$
  select distinct r.oitxnt::varchar from esordi r
  join esordi f on f.oitxnt = r.oitxnt and f.oiprop = 'CFROM' and f.oivalu = p_cfrom
  where r.oiprop = 'CREFE' and r.oivalu = p_code
  order by 1
$$ language sql stable;

-- Y while the Taobao orders waiting for payment hold fewer pieces of the SKU than count.
create or replace function unionmall_waitorder_taobao_check(p_sku varchar, p_count varchar)
returns table(result varchar) as $$
  select case when coalesce(sum(d.odquty), 0) < p_count::int then 'Y' else 'N' end::varchar
  from esordd d
  join esordh h on h.ohtxnt = d.odtxnt and h.ohstat = 'B'
  join esordi f on f.oitxnt = h.ohtxnt and f.oiprop = 'CFROM' and f.oivalu = 'TAOBAO'
  where d.odskun = p_sku
$$ language sql stable;

-- Closes (cancels) an ERP order whose mall order was cancelled.
create or replace function unionmall_order_taobao_closeEOorder(p_order varchar)
returns void as $$
  update esordh set ohstat = 'I' where ohtxnt = p_order
$$ language sql;

-- Y when the SKU is one of the ERP's.
create or replace function unionmall_productbll_CheckSKUN(p_skun varchar)
returns table(result varchar) as $$
  select case when exists (select 1 from esskun where skskun = p_skun) then 'Y' else 'N' end::varchar
$$ language sql stable;

-- The original SKU of a split SKU.
create or replace function UnionMall_GetSpliteProductBySplitedStyleID_Amazon(p_skun varchar)
returns table(esskun varchar) as $$
  select sporig::varchar from essplt where spskun = p_skun
$$ language sql stable;

-- Saves the telephone numbers of a contact: mobile, home (primary) and business (secondary).
create or replace function union_escntc_save(p_guid varchar, p_mcty varchar, p_mara varchar, p_mobi varchar,
  p_hcty varchar, p_hara varchar, p_htel varchar, p_bcty varchar, p_bara varchar, p_btel varchar)
returns void as $$
  update mfcont set ctmcnt = p_mcty, ctmare = p_mara, ctmobi = p_mobi,
    ctcnt1 = p_hcty, ctare1 = p_hara, cttel1 = p_htel,
    ctcnt2 = p_bcty, ctare2 = p_bara, cttel2 = p_btel
  where ctckey = p_guid::uuid
$$ language sql;

-- The order XML that the Qimen gateway stored for a mall order.
create or replace function Qimen_GetOrderXMLByID(p_tid varchar, p_channel varchar, p_id varchar)
returns table(data text) as $$
  select orderxml from qimen_processorder
  where tid = p_tid and channelid = p_channel::int and id = p_id::uuid
$$ language sql stable;

-- How many ERP order lines the style has had: 0 marks a new style (xinpin).
create or replace function unionmall_check_xinping(p_style varchar)
returns table(cnt varchar) as $$
  select count(*)::varchar from esordd d join esskun s on s.skskun = d.odskun where s.skstyl = p_style
$$ language sql stable;

-- User-defined images of the Tmall mobile description: the default (site and style empty), a
-- site's, and a style's on a site.
create table um_tbmobileimg (
  site      varchar(50) not null default '',
  style     varchar(50) not null default '',
  parameter varchar(4000) not null,
  primary key (site, style)
);
create or replace function um_getTBmobileuserdefineIMG()
returns table(parameter varchar) as $$
  select parameter from um_tbmobileimg where site = '' and style = ''
$$ language sql stable;
create or replace function um_getTBmobileuserdefineIMG_bySite(p_site varchar)
returns table(parameter varchar) as $$
  select parameter from um_tbmobileimg where site = p_site and style = ''
$$ language sql stable;
create or replace function um_getTBmobileuserdefineIMG_byStyle(p_site varchar, p_style varchar)
returns table(parameter varchar) as $$
  select parameter from um_tbmobileimg where site = p_site and style = p_style
$$ language sql stable;

-- Local images uploaded to a channel's picture space: the remote URL and when it was uploaded.
create table um_tbimgurl (
  imgkey     varchar(1000) not null,
  imgtype    varchar(50) not null,
  channel    int not null,
  url        varchar(1000) not null,
  uploadtime timestamp not null default now(),
  primary key (imgkey, imgtype, channel)
);
create or replace function jd_GettaobaoimgUrl(p_key varchar, p_type varchar, p_channel varchar)
returns table(url varchar, uploadtime timestamp) as $$
  select url, uploadtime from um_tbimgurl where imgkey = p_key and imgtype = p_type and channel = p_channel::int
$$ language sql stable;
create or replace function jd_updatetaobaoimg(p_key varchar, p_type varchar, p_url varchar, p_channel varchar)
returns void as $$
  insert into um_tbimgurl (imgkey, imgtype, channel, url, uploadtime) values (p_key, p_type, p_channel::int, p_url, now())
  on conflict (imgkey, imgtype, channel) do update set url = excluded.url, uploadtime = excluded.uploadtime
$$ language sql;

-- The ERP's step after an order's header and lines are written (OrderHeaderTableAdapter.AfterGenOrder):
-- the header (ohtamt) and the bill take the total of the lines, a paid order waiting in B is released (V); a user e-mail and
-- a market that are not empty replace the header's. Returns the order total.
create or replace function aftergenorder(p_order varchar, p_user varchar, p_market varchar)
returns numeric as $$
declare
  v_amt numeric(18,2);
begin
  select coalesce(sum(odamnt), 0) into v_amt from esordd where odtxnt = p_order;
  update esordp set opamnt = v_amt where optxnt = p_order;
  update esordh set ohtamt = v_amt, ohmdat = now(), ohstat = case when ohstat = 'B' and ohpdat is not null then 'V' else ohstat end,
    ohcust = case when coalesce(p_user, '') <> '' then p_user else ohcust end,
    ohmakt = case when coalesce(p_market, '') <> '' then p_market else ohmakt end
  where ohtxnt = p_order;
  return v_amt;
end
$$ language plpgsql;
