/*
 * Publishes and updates store items on the Tmall/Taobao open platform from local style, property,
 * stock and image data, using the schema XML of the Top.Schema library. Each instance is bound to
 * one site code at construction, which fixes the brand id, postage template, session, channel
 * number and store name its calls use. Adding runs the product schema add, or a match and update
 * when the product already exists, then fetches the add-item schema, fills it through GenItemXml
 * and GenMatchField, and submits it. Full, partial and incremental updates do the same against the
 * update schemas of items found by GetSearchItem. GenItemXml shares colour, size and
 * third-property claim lists between the sku field and the later extend fields, so the sku field
 * has to be handled first. Errors are collected into errmsg strings or Response objects, logged,
 * and mailed to the site's recipients where configuration allows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnionMallBll;

using UnionMallSync.Taobao;
using System.Data;
using System.IO;
using Top.Schema;
using Top.Api;
using Top.Api.Util;
using Top.Api.Request;
using Top.Api.Response;
using Top.Schema.Rules;
using Rule = Top.Schema.Rules.Rule;
using Top.Schema.Values;
using Top.Schema.Fields;
using Top.Schema.Factory;
using Top.Schema.Options;
using Top.Schema.Enums;
using System.Collections;
using Top.Api.Domain;
using System.Configuration;
using Tiger.Common;


namespace UnionMallSync.Taobao
{
    public class TmallItem : Handler
    {
        /// <summary>
        /// Backing field for tbclient; it is created on first use of that property and then reused
        /// by GetSearchItem for its custom-query and seller-get calls.
        /// </summary>
        private tmallsync.SyncServiceClient _tbclient;
        /// <summary>
        /// Builds one Top client the first time it is read and keeps it in _tbclient1. The secret
        /// is read from the database for the TAOBAO setting id whatever site this instance serves,
        /// while the per-channel session is passed with each request. UploadImageByChannelLocal is
        /// the only caller in this class.
        /// </summary>
        private Top.Api.ITopClient TBClient
        {
            get
            {
                // A client is built only while _tbclient1 is still null, so later reads return the
                // instance created by the first read.
                if (this._tbclient1 == null)
                {
                    string url = "http://gw.api.taobao.com/router/rest"; //API server url
                    string demoAppkey = "YOUR_APP_KEY"; //app key
                    // The secret comes from a database lookup, so a failure there shows up on the
                    // first image upload rather than at construction.
                    string demoAppsecret = TaobaoSetting.GetSecretBySQL(TaobaoSetting.UNION_MALL_ID); //app secret
                    this._tbclient1 = new DefaultTopClient(url, demoAppkey, demoAppsecret);
                }
                return this._tbclient1;
            }
        }
        /// <summary>
        /// Cache behind TBClient; it stays null until the first image upload needs a client.
        /// </summary>
        private Top.Api.ITopClient _tbclient1 = null;
        
        /// <summary>
        /// The site code exactly as passed to the constructor, case kept. It keys the database
        /// lookups, mail recipients, photo paths and item rule storage.
        /// </summary>
        private string UNION_MALL_ID = "";
        /// <summary>
        /// Brand id, sent as BrandId in product adds and as the value of prop_20000. It is empty
        /// for TBC2C and for any unknown site code, and must parse as a long wherever it is not
        /// empty.
        /// </summary>
        private string Bran_Props = "";
        /// <summary>
        /// Postage template id that GenMatchField writes into postage_id; it stays 0 for an unknown
        /// site code.
        /// </summary>
        private long PostageID = 0;
        /// <summary>
        /// Written into after_sale_id by GenMatchField, so items of sites other than TAOBAO carry 0
        /// there.
        /// </summary>
        private long AfterSaleID = 0;
        /// <summary>
        /// Session for the site's store, read once in the constructor; UserSellerGet sends it with
        /// its request.
        /// </summary>
        private string TOP_SESSION = "";
        /// <summary>
        /// Channel number as text. It is passed to GetSku and checkSplitStyleState and parsed with
        /// int.Parse for image uploads, where UploadImageByChannelLocal uses it to pick the picture
        /// space and session. For an unknown site code it stays empty, so the first image upload
        /// throws FormatException.
        /// </summary>
        private string UNION_MALL_CHANNEL = "";
        /// <summary>
        /// Store name passed as the shop argument to each SyncClient call and used in log and mail
        /// subjects. For an unknown site code it is empty.
        /// </summary>
        private string UNION_MALL_NAME = "";
        /// <summary>
        /// Builds the description HTML that GenMatchField writes into the description field.
        /// </summary>
        private MALLHTML.WS _WS = new MALLHTML.WS();
        /// <summary>
        /// The site code picks brand, postage, session, channel and store name. Any other code
        /// leaves them all empty. AfterSaleID is
        /// set only for TAOBAO and stays 0 elsewhere.
        /// </summary>
        public TmallItem(string site)
        {
            // Kept as given. The comparisons below upper-case the site code, so "taobao" selects
            // the TAOBAO settings while UNION_MALL_ID stays lowercase.
            UNION_MALL_ID = site;
            if (site.ToUpper() == "TAOBAO")
            {
                Bran_Props = "29485";               
                PostageID = TaobaoSetting.PostageID;
                AfterSaleID = TaobaoSetting.AfterSaleID;
                // The session is read from the database on every construction, so each new
                // instance picks up the session stored at that moment.
                TOP_SESSION = TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID);             
                UNION_MALL_CHANNEL = "1";
                UNION_MALL_NAME = "佐丹奴官方旗舰店";
            }
            else if (site.ToUpper() == "TALRIBEX")
            {
                Bran_Props = "86875590";            
                PostageID =  UnionMallSync.TALRIBEX.TALRIBEXSetting.PostageID;
                TOP_SESSION = TaobaoSetting.GetSessoinBySQL(UnionMallSync.TALRIBEX.TALRIBEXSetting.UNION_MALL_ID);              
                UNION_MALL_CHANNEL = "48";
                UNION_MALL_NAME = "beaumonde旗舰店";
            }
            else if (site.ToUpper() == "TBUL")
            {
                Bran_Props = "658588667";            
                PostageID =  UnionMallSync.TORSALIA.TBULSetting.PostageID;
                TOP_SESSION = TaobaoSetting.GetSessoinBySQL(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID);          
                UNION_MALL_CHANNEL = "49";
                UNION_MALL_NAME = "eula官方旗舰店";
            }
            else if (site.ToUpper() == "MIBERA")
            {
                Bran_Props = "5962194";            
                PostageID =  UnionMallSync.MIBERA.MIBERASetting.PostageID;
                TOP_SESSION = TaobaoSetting.GetSessoinBySQL(UnionMallSync.MIBERA.MIBERASetting.UNION_MALL_ID);
                UNION_MALL_CHANNEL = "57";
                UNION_MALL_NAME = "bsx旗舰店";
            }
            else if (site.ToUpper() == "TBC2C")
            {
                // This site has no brand id, so TmallItemAdd sends no brand id for it.
                Bran_Props = "";
                PostageID = UnionMallSync.TBC2C.TBC2CSetting.PostageID;
                TOP_SESSION = TaobaoSetting.GetSessoinBySQL(UnionMallSync.TBC2C.TBC2CSetting.UNION_MALL_ID);
                UNION_MALL_CHANNEL = "51";
                UNION_MALL_NAME = "佐丹奴掌柜";
            }
        }
        /// <summary>
        /// Creates the sync service client on first access and reuses it afterwards; only
        /// GetSearchItem calls it.
        /// </summary>
        public UnionMallSync.tmallsync.SyncServiceClient tbclient
        {
            get
            {
                if (_tbclient == null)
                    _tbclient = new UnionMallSync.tmallsync.SyncServiceClient();
                return _tbclient;
            }
        }
        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted literal of the SQL
        /// text built in this class, e.g. a'b becomes a''b. A null value is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Rebuilds the local item and SKU id mapping for a style from the items GetSearchItem
        /// finds on the platform. It is called after a successful add or full update so that the
        /// local records point at the platform ids.
        /// </summary>
        public void GetSkus(string styleID, ref string errmsg)
        {
            // Only the first 11 characters identify a style; e.g. "ABCDEFGHIJK05" is looked up as
            // "ABCDEFGHIJK". Shorter input is used whole.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);

            List<Item> itemlist = GetSearchItem(styleID, ref errmsg);
            // When no items are found or the lookup failed, the mapping is left as it is, and the
            // reason is already in errmsg.
            if (itemlist == null) return;
            
            foreach (Item item in itemlist)
            {

                // An item without an outer id can't be tied to a local style, so it gets no
                // record.
                if (string.IsNullOrEmpty(item.OuterId))continue;

                // The last argument is the status flag: "0" for items whose status is onsale, "1"
                // for any other status, instock included.
                if (item.ApproveStatus == "onsale")
                {
                    // The item-level record is keyed by UNION_MALL_ID, while the SKU-level records
                    // below are keyed by UNION_MALL_CHANNEL.
                    UMProductBLL.Instance.GetSku(UNION_MALL_ID, item.OuterId, item.NumIid.ToString(), "0");
                }
                else
                {
                    UMProductBLL.Instance.GetSku(UNION_MALL_ID, item.OuterId, item.NumIid.ToString(), "1");
                }

                // Items returned without SKU data get only the item-level record.
                if (item.Skus == null) continue;
                foreach (var sku in item.Skus)
                {
                    if (item.ApproveStatus == "onsale")
                    {
                        UMProductBLL.Instance.GetSku(UNION_MALL_CHANNEL, item.OuterId, sku.OuterId, item.NumIid.ToString(), sku.SkuId.ToString(), "0");
                    }
                    else
                    {
                        UMProductBLL.Instance.GetSku(UNION_MALL_CHANNEL, item.OuterId, sku.OuterId, item.NumIid.ToString(), sku.SkuId.ToString(), "1");
                    }
                }
            }
        }
        /// <summary>
        /// Fetches the seller profile for this store's session through TaobaoAPI's shared client
        /// instead of SyncClient. The response is returned unchecked, so callers must test IsError
        /// themselves.
        /// </summary>
        public Top.Api.Response.UserSellerGetResponse UserSellerGet()
        {
            UserSellerGetRequest req = new UserSellerGetRequest();
            req.Fields = "user_id,nick,sex,seller_credit,type,has_more_pic,item_img_num,item_img_size,prop_img_num,prop_img_size,auto_repost,promoted_type,status,alipay_bind,consumer_protection,avatar,liangpin,sign_food_seller_promise,has_shop,is_lightning_consignment,has_sub_stock,is_golden_seller,vip_info,magazine_subscribe,vertical_market,online_gaming";
            UserSellerGetResponse rsp = TaobaoAPI.Instance.TopClient.Execute(req, TOP_SESSION);
            return rsp;
        }
        /// <summary>
        /// Publishes a new item for a style in two stages. The product stage sends
        /// GenProductAddXml's output, or matches and updates the existing product. The item stage
        /// fetches the add-item schema for the category and product, fills it with GenItemXml and
        /// submits it. A rejection for new-product rules gets one retry with isxinpin false.
        /// Failures are appended to errmsg, logged and mailed. On success GetSkus records the new
        /// item's ids.
        /// </summary>
        public void TmallItemAdd(string styleID, ref string errmsg)
        {
            Log("开始执行上款:"+styleID);
            string title = string.Empty;
            decimal price = 0.00M;
            string colrID = "0";
            string styleIDo = styleID;
            // Input shorter than 11 characters is used whole.
            styleID = styleID.Length > 11 ? styleID.Substring(0, 11) : styleID;

            string splitStyle = string.Empty;
            string sourceStyle = string.Empty;
            string fakeStyle = string.Empty;

            
            string enablestyle = string.Empty;
            string shorttitle = string.Empty;
            

            // A split-style row supplies the source style, fake style, default colour, title,
            // price and short title; without one, the truncated styleID is itself the source
            // style. The casts expect each of these columns to be present and not DBNull,
            // otherwise they throw InvalidCastException.
            IDictionary d = UMProductBLL.Instance.GetSplitStyleProperty(UNION_MALL_ID, styleID);
            if (d!=null)
            {
                //取款式基本信息
                splitStyle = styleID;
                sourceStyle = (string)d["sourcestyle"];
                fakeStyle = ((string)d["fakestyle"]).Trim();
                colrID = (string)d["defaultcolor"];
                title = (string)d["title"];
                price = (decimal)d["defaultprice"];
                

                shorttitle = (string)d["shorttitle"];
            }
            else
            {
                sourceStyle = styleID;
            }
            // A non-empty fake style takes precedence over the source style for the category and
            // property lookups; e.g. source "A" with fake "B" looks up "B", with an empty fake it
            // looks up "A".
            enablestyle = string.IsNullOrEmpty(fakeStyle) ? sourceStyle : fakeStyle;

            // An empty default category becomes "999", which the check below reads as "no category
            // chosen". A category that exists is looked up twice, and one that isn't numeric makes
            // long.Parse throw.
            long cateid = long.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(UNION_MALL_ID, enablestyle) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(UNION_MALL_ID, enablestyle));
            
            // Without a category, the reason is logged and appended to errmsg, and no request is
            // sent.
            if (cateid == 999)
            {                
                Log(styleID + "没有选择" + UNION_MALL_NAME + "Category", "F");
                errmsg = errmsg + styleID + "没有选择" + UNION_MALL_NAME + "Category";
            }
            else
            {

                
                
                // GenProductAddXml repeats the split-style and category lookups. It returns an
                // empty string when the property table, the rule or the update schema is missing,
                // and appends the reason to errmsg for the property table.
                string xml = GenProductAddXml(styleID, 0, ref errmsg);


                TmallProductSchemaAddRequest req = new TmallProductSchemaAddRequest();
                req.CategoryId = cateid;
                req.XmlData =xml;

                // Bran_Props must be numeric when it is not empty.
                if (!string.IsNullOrEmpty(Bran_Props))
                    req.BrandId = long.Parse( Bran_Props);

                // The add request is sent even when xml is empty. In that case its response is not
                // examined below and product_id stays 0.
                TmallProductSchemaAddResponse rsp = TaobaoClient.Instance.SyncClient.TmallProductSchemaAddExecute(req, UNION_MALL_NAME);
                long product_id = 0;
                if (!string.IsNullOrEmpty(xml))
                {
                    // A failed add is sorted by its text. An empty sub-message is first replaced
                    // by the main error message, so the Contains checks below never run on null.
                    if (rsp.IsError)
                    {
                        if (string.IsNullOrEmpty(rsp.SubErrMsg))
                            rsp.SubErrMsg = rsp.ErrMsg;

                        // Either of the two listed messages means the product already exists. The
                        // code then looks up that product by the same property XML and updates it
                        // instead of reporting a failure.
                        if (rsp.SubErrMsg.Contains("参数无效;本类目此关键属性的产品已存在, 不可重复添加;")|| rsp.SubErrMsg.Contains("此产品信息在系统中已存在，请勿重复提交"))
                        {

                            #region 使用原款上新


                            // The match uses the product XML as property values in the same
                            // category. MatchResult is parsed as the product id, so a non-numeric
                            // result makes long.Parse throw.
                            TmallProductSchemaMatchRequest req12 = new TmallProductSchemaMatchRequest();
                            req12.CategoryId = cateid;
                            req12.Propvalues = xml;


                            TmallProductSchemaMatchResponse rsp12 = TaobaoClient.Instance.SyncClient.TmallProductSchemaMatchExecute(req12, UNION_MALL_NAME);

                            if (!rsp12.IsError)
                            {

                                product_id = long.Parse( rsp12.MatchResult);
                                TmallProductSchemaUpdateRequest req2 = new TmallProductSchemaUpdateRequest();
                                req2.ProductId = product_id;
                                req2.XmlData = xml;


                                // The update reuses the same XML. Its failure is mailed without
                                // the SendEmailStat check, but item creation still goes on because
                                // product_id is already set.
                                TmallProductSchemaUpdateResponse rsp2 = TaobaoClient.Instance.SyncClient.TmallProductSchemaUpdateExecute(req2, UNION_MALL_NAME);
                                if (rsp2.IsError)
                                {
                                    if(rsp2.SubErrMsg==null)rsp2.SubErrMsg= rsp2.SubErrCode;
                                    StringBuilder m ;
                                    m = new StringBuilder();
                                    m.AppendLine("<span>淘宝 运行 TmallProductSchemaUpdate时出错 上款时更新product:");
                                    m.AppendLine("</br>");
                                    m.AppendLine("出错信息:" + rsp2.SubErrMsg);
                                    m.AppendLine("</br>");
                                    m.AppendLine("详细参数: StyleID=" + styleID);
                                    m.AppendLine("</br>");
                                    m.AppendLine("操作人:" + System.Environment.UserName);
                                    m.AppendLine("</br>");
                                    m.AppendLine("操作机号:" + System.Environment.MachineName);
                                    m.AppendLine("</br>");
                                    m.AppendLine("</span>");
                                    TaobaoProduct.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_NAME + " 运行TmallProductMatch方法时出错", m.ToString());
                                    
                                }

                            }
                            else
                            {
                                // A failed match leaves product_id at 0, and the item stage below
                                // still runs without a product.
                                product_id = 0;
                                if (rsp12.SubErrMsg == null) rsp12.SubErrMsg = rsp12.SubErrCode;
                                // errmsg collects each distinct sub-message once; a message
                                // already contained in errmsg is not added again.
                                if (!errmsg.Contains(rsp12.SubErrMsg)) errmsg = errmsg + rsp12.SubErrMsg + " ";
                                Log(errmsg, "F");


                                // Mail is sent only when the SendEmailStat app setting is exactly
                                // "Y"; a missing setting counts as off.
                                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {

                                    StringBuilder m = new StringBuilder();
                                    m.AppendLine("<span>淘宝 运行TmallProductMatch时出错:");
                                    m.AppendLine("</br>");
                                    m.AppendLine("出错信息:" + rsp12.SubErrMsg);
                                    m.AppendLine("</br>");
                                    m.AppendLine("详细参数: StyleID=" + styleID);
                                    m.AppendLine("</br>");
                                    m.AppendLine("操作人:" + System.Environment.UserName);
                                    m.AppendLine("</br>");
                                    m.AppendLine("操作机号:" + System.Environment.MachineName);
                                    m.AppendLine("</br>");
                                    m.AppendLine("</span>");
                                    TaobaoProduct.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_NAME + " 运行TmallProductMatch方法时出错", m.ToString());
                                }


                            }
                            #endregion
                        }
                        else
                        {
                            // Failures not in the listed duplicate cases end the product stage.
                            // The sub code is used when there is no sub-message.
                            if (rsp.SubErrMsg == null) rsp.SubErrMsg = rsp.SubErrCode;
                            if (!errmsg.Contains(rsp.SubErrMsg)) errmsg = errmsg + rsp.SubErrMsg + " ";
                            Log(errmsg, "F");


                            if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {

                                StringBuilder m = new StringBuilder();
                                m.AppendLine("<span>淘宝 运行TmallProductAdd时出错:");
                                m.AppendLine("</br>");
                                m.AppendLine("出错信息:" + rsp.SubErrMsg);
                                m.AppendLine("</br>");
                                m.AppendLine("详细参数: StyleID=" + styleID);
                                m.AppendLine("</br>");
                                m.AppendLine("操作人:" + System.Environment.UserName);
                                m.AppendLine("</br>");
                                m.AppendLine("操作机号:" + System.Environment.MachineName);
                                m.AppendLine("</br>");
                                m.AppendLine("</span>");
                                TaobaoProduct.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_NAME + " 运行TmallProductAdd方法时出错", m.ToString());
                            }
                        }

                    }
                    else
                    {
                        // On success the add result is itself schema XML, and its product_id input
                        // field holds the new product id, parsed with long.Parse.
                        IDictionary<string, Field> fieldMap = SchemaReader.ReadXmlForMap(rsp.AddProductResult);
                        InputField if_product_id = (InputField)fieldMap["product_id"];
                        product_id = long.Parse( if_product_id.Value);

                    }
                }

                // Item stage. It runs whatever the product stage's outcome, with product_id 0 when
                // no product was created or matched.
                TmallItemAddSchemaGetRequest req1 = new TmallItemAddSchemaGetRequest();
                req1.CategoryId = cateid;
                req1.ProductId = product_id;

                TmallItemAddSchemaGetResponse rsp1 = TaobaoClient.Instance.SyncClient.TmallItemAddSchemaGet(req1, UNION_MALL_NAME);
                // A failed schema fetch is logged and mailed regardless of SendEmailStat, and the
                // method ends without adding an item.
                if (rsp1.IsError)
                {
                    if (rsp1.SubErrMsg == null) rsp1.SubErrMsg = rsp1.SubErrCode;
                    Log("获取商品上款规则出错", "F");

                    StringBuilder sb=new StringBuilder();
                    sb.AppendLine( "<span>淘宝 运行TmallItemAddSchemaGet时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:" + rsp1.SubErrMsg);
                    sb.AppendLine("</br>");
                    sb.AppendLine( "详细参数: StyleID=" + styleID);
                    sb.AppendLine("</br>");
                    sb.AppendLine("获取商品上款规则出错,获取失败");
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + System.Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + System.Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    TaobaoProduct.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_NAME + " 运行TmallItemAddSchemaGet方法时出错", sb.ToString());
                }
                else
                {

                    // The fetched add rule is stored for the site and style, with the product id,
                    // before it is filled.
                    UMProductBLL.Instance.SaveItemRuleXml(UNION_MALL_ID, styleID, product_id.ToString(), rsp1.AddItemResult);

                    // First attempt with isxinpin true and isnewproduct true. Price "0" lets
                    // GenItemXml take the split-style default price when a split row exists.
                    string itemXml = GenItemXml(cateid.ToString(), styleID, rsp1.AddItemResult, "0", true, true);


                    TmallItemSchemaAddRequest req2 = new TmallItemSchemaAddRequest();
                    req2.CategoryId = cateid;
                    req2.ProductId = product_id;

                    req2.XmlData = itemXml;

                    TmallItemSchemaAddResponse rsp2 = TaobaoClient.Instance.SyncClient.TmallItemSchemaAddExecute(req2, UNION_MALL_NAME);

                    if (rsp2.IsError)
                    {
                        if (rsp2.SubErrMsg == null) rsp2.SubErrMsg = rsp2.SubErrCode;

                        // Any of the listed rejection texts triggers one retry with isxinpin
                        // false. The notice mail for it is sent without the SendEmailStat check,
                        // and its subject uses UNION_MALL_ID rather than the store name.
                        if (rsp2.SubErrMsg.Contains("没有货号规范的品牌不允许发布新品") ||
                            rsp2.SubErrMsg.Contains("不能发布新品") ||
                            rsp2.SubErrMsg.Contains("没有款号规范的品牌不允许发布新品") ||
                            rsp2.SubErrMsg.Contains("不允许发布新品"))
                        {

                            StringBuilder m = new StringBuilder();
                            m.AppendLine("<span>淘宝 运行TmallItemAdd时出错:");
                            m.AppendLine("</br>");
                            m.AppendLine("出错信息:" + rsp2.SubErrMsg);
                            m.AppendLine("</br>");
                            m.AppendLine("详细参数: StyleID=" + styleID);
                            m.AppendLine("</br>");
                            m.AppendLine("注意事项:商品将采用非新品模式上款,如需使用新品模式上款请规范该类目的货号规则并将此商品删除重新上款");
                            m.AppendLine("</br>");
                            m.AppendLine("操作人:" + System.Environment.UserName);
                            m.AppendLine("</br>");
                            m.AppendLine("操作机号:" + System.Environment.MachineName);
                            m.AppendLine("</br>");
                            m.AppendLine("</span>");
                            TaobaoProduct.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_ID + " 运行TmallItemAdd方法时出错", m.ToString());


                            // Only isxinpin changes in the retry; the request is rebuilt with the
                            // same category and product id.
                            itemXml = GenItemXml(cateid.ToString(), styleID, rsp1.AddItemResult, "0", false, true);
                            req2 = new TmallItemSchemaAddRequest();
                            req2.CategoryId = cateid;
                            req2.ProductId = product_id;

                            req2.XmlData = itemXml;

                            rsp2 = TaobaoClient.Instance.SyncClient.TmallItemSchemaAddExecute(req2, UNION_MALL_NAME);
                        }

                        // Reached both by a first failure whose text is not in the list and by a
                        // failed retry.
                        if (rsp2.IsError)
                        {
                            if (rsp2.SubErrMsg == null) rsp2.SubErrMsg = rsp2.SubErrCode;
                            // Unlike the product stage, the sub code is appended too, after a "|"
                            // separator.
                            if (!errmsg.Contains(rsp2.SubErrMsg)) errmsg = errmsg + rsp2.SubErrMsg + "|" + rsp2.SubErrCode + " ";
                            Log(errmsg, "F");


                            if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder m = new StringBuilder();
                                m.AppendLine("<span>淘宝 运行TmallItemUpdate时出错:");
                                m.AppendLine("</br>");
                                m.AppendLine("出错信息:" + rsp2.SubErrMsg);
                                m.AppendLine("</br>");
                                m.AppendLine("出错信息2:" + rsp2.SubErrCode);
                                m.AppendLine("</br>");
                                m.AppendLine("详细参数: StyleID=" + styleID);
                                m.AppendLine("</br>");
                                m.AppendLine("操作人:" + System.Environment.UserName);
                                m.AppendLine("</br>");
                                m.AppendLine("操作机号:" + System.Environment.MachineName);
                                m.AppendLine("</br>");
                                m.AppendLine("</span>");

                                TaobaoProduct.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_NAME + " 运行TmallItemUpdate方法时出错", m.ToString());
                            }
                        }
                        else
                        {
                            // After a successful add, the item and SKU ids are fetched back so
                            // that the local mapping points at the new item.
                            GetSkus(styleID, ref errmsg);
                            Log("上款成功");
                        }
                    }

                    
                }
                
            }



        }
        /// <summary>
        /// Builds the product-level schema XML for a style: brand, style code, market price, main
        /// image and the category's check and material properties, filled from the local property
        /// table. A productID above 0 fills the platform's current update schema for that product;
        /// 0 fills the stored add rule of the category. It returns an empty string when no category
        /// is chosen or no property table exists, both with a reason in errmsg, and also when the
        /// update schema can't be fetched or the rule is blank.
        /// </summary>
        public string GenProductAddXml(string styleID, long productID, ref string errmsg)
        {

            string title = string.Empty;
            
            decimal price = 0.00M;
            string marketprice = "";

            string enablestyle = string.Empty;
            string pics = string.Empty;
            string colrID = "0";
            string styleIDo = styleID;
            // Style ids are cut to their first 11 characters, the same way the other builders cut
            // them, so every lookup uses the same key.
            styleID = styleID.Length > 11 ? styleID.Substring(0, 11) : styleID;
            string splitStyle = string.Empty;
            string sourceStyle = string.Empty;
            string fakeStyle = string.Empty;

            string shorttitle = string.Empty;

            // Same split-style resolution as in TmallItemAdd: a split row overrides the source
            // style, fake style, colour, title, price and short title.
            IDictionary d = UMProductBLL.Instance.GetSplitStyleProperty(UNION_MALL_ID, styleID);
            if (d != null)
            {
                //取款式基本信息
                splitStyle = styleID;
                sourceStyle = (string)d["sourcestyle"];
                fakeStyle = ((string)d["fakestyle"]).Trim();
                colrID = (string)d["defaultcolor"];
                title = (string)d["title"];
                price = (decimal)d["defaultprice"];

                shorttitle = (string)d["shorttitle"];
            }
            else
            {
                sourceStyle = styleID;
            }
            enablestyle = string.IsNullOrEmpty(fakeStyle) ? sourceStyle : fakeStyle;

            long cateid = long.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(UNION_MALL_ID, enablestyle) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(UNION_MALL_ID, enablestyle));
            // Without a category the method stops at once and the caller receives an empty string.
            if (cateid == 999)
            {
                Log(styleID + "没有选择" + UNION_MALL_NAME + "Category", "F");
                errmsg = errmsg + styleID + "没有选择" + UNION_MALL_NAME + "Category";
                return string.Empty;
            }
            else
            {
                string cid = UMCategoryBLL.Instance.GetItemCustomerCategory(UNION_MALL_ID, enablestyle);

                // A zero price, from the split row or from having no split row, falls back to the
                // style's original price.
                if (decimal.Parse(price.ToString()) == decimal.Zero)
                {
                    price = UMProductBLL.Instance.GetstyleOriPrice(UNION_MALL_ID, enablestyle);
                }


                // The market price comes from the fake style when one exists, otherwise from the
                // source style. It is formatted with two decimals and ".00" dropped: 299.00
                // becomes "299", 299.50 stays "299.50".
                marketprice = UMProductBLL.Instance.GetstyleOriPrice(UNION_MALL_ID, fakeStyle == string.Empty ? sourceStyle : fakeStyle).ToString("f2");
                marketprice = marketprice.Replace(".00", "");

                float discount = (float)price / float.Parse(marketprice);


                string props = UMPropertyBLL.Instance.GetItemCustomerProps(UNION_MALL_ID, cateid.ToString(), enablestyle);

                // The image colour falls back in order: the split row's default colour, the
                // style's UpdateImage setting, then the style's default colour.
                if (string.IsNullOrEmpty(colrID))
                    colrID = UMProductBLL.Instance.GetStyleSetting(UNION_MALL_ID, enablestyle, "UpdateImage");
                if (string.IsNullOrEmpty(colrID))
                    colrID = UMProductBLL.Instance.GetStyleDefaultColr(enablestyle);

                string itemProps = UMPropertyBLL.Instance.GetItemCustomerProps(UNION_MALL_ID, cateid.ToString());

                string colrType = styleID.Substring(0, 8);
                string pro_props = UMPropertyBLL.Instance.GetProductMustProps(cateid.ToString());
                // Rows of this table supply the property values below, matched on their Property
                // column; without the table the method stops.
                DataTable dt = UMPropertyBLL.Instance.GetProductPropsDT(UNION_MALL_ID, enablestyle);
                if (dt == null)
                {
                    Log(styleID + "没有选择" + UNION_MALL_NAME + "商品属性", "F");
                    errmsg = errmsg + styleID + "没有选择" + UNION_MALL_NAME + "商品属性";
                    return string.Empty;
                }
                string rule = "";
                // An existing product is filled against its own update schema, fetched live, so
                // that the XML carries only fields the platform accepts for that product.
                if (productID > 0)
                {
                    TmallProductUpdateSchemaGetRequest req1 = new TmallProductUpdateSchemaGetRequest();
                    req1.ProductId = productID;

                    TmallProductUpdateSchemaGetResponse rsp1 = TaobaoClient.Instance.SyncClient.TmallProductUpdateSchemaGet(req1, UNION_MALL_NAME);
                    if (rsp1.IsError)
                    {
                        return "";
                    }
                    rule = rsp1.UpdateProductSchema;
                }
                else
                    rule = UMProductBLL.Instance.GetProductRuleXml(cateid.ToString());
                // A blank rule yields an empty XML string; TmallItemUpdate then skips the product
                // update.
                if (string.IsNullOrEmpty(rule.Trim())) return string.Empty;



                List<Field> lst = new List<Field>();

                // Both come from the same rule: the map finds and fills a field by id, the list
                // walks the fields in schema order.
                IDictionary<string, Field> rmap = SchemaReader.ReadXmlForMap(rule);
                List<Field> flist = SchemaReader.ReadXmlForList(rule);

                // The brand field is filled only here and is kept out of the generic loop below.
                if (rmap.ContainsKey("prop_20000"))
                {

                    SingleCheckField brand = (SingleCheckField)rmap["prop_20000"];

                    brand.SetValue(Bran_Props); //要设置品牌属性


                    lst.Add(brand);
                }

                bool hascolor = false;
                // When both the input and the check variant of this property exist, the input gets
                // the first 8 characters of the style, e.g. "ABCDEFGH" from "ABCDEFGH123".
                // hascolor records this so that the check variant below gets "-1". A cast failure
                // leaves hascolor false.
                if (rmap.ContainsKey("in_prop_13021751")&&rmap.ContainsKey("prop_13021751"))
                {
                    try
                    {
                        InputField common = (InputField)rmap["in_prop_13021751"];
                        common.Value = styleID.Substring(0, 8);
                        lst.Add(common);
                        hascolor = true;
                    }
                    catch (Exception)
                    {
                        
                        
                    }
                }

                // The field is tried as an input first. If that cast throws, it is handled as a
                // single check: "-1" when the input variant was filled above, otherwise the
                // 8-character code.
                if (rmap.ContainsKey("prop_13021751"))
                {
                    try
                    {
                        InputField prop_13021751 = (InputField)rmap["prop_13021751"];
                        prop_13021751.Value = styleID.Substring(0, 8);
                        lst.Add(prop_13021751);
                    }
                    catch (Exception)
                    {

                        SingleCheckField prop_13021751 = (SingleCheckField)rmap["prop_13021751"];
                        if (hascolor)
                        {
                            prop_13021751.SetValue( "-1");
                        }
                        else
                        {
                            prop_13021751.SetValue(styleID.Substring(0, 8));
                        }
                        
                        
                        lst.Add(prop_13021751);
                    }
                    
                    

                }


                // Both the single check and its input companion must be in the rule; a missing
                // in_prop_13729570 makes the dictionary lookup throw KeyNotFoundException.
                if (rmap.ContainsKey("prop_13729570"))
                {

                    SingleCheckField prop_13729570 = (SingleCheckField)rmap["prop_13729570"];
                    prop_13729570.SetValue("-1");
                    lst.Add(prop_13729570);

                    InputField prop_13729570_1 = (InputField)rmap["in_prop_13729570"];
                    prop_13729570_1.Value = styleID.Substring(0, 8);
                    lst.Add(prop_13729570_1);
                }
                // The market price is written only when the schema declares market_price as an
                // input field.
                if (rmap.ContainsKey("market_price"))
                {
                    if (rmap["market_price"].Type.ToString() == "INPUT")
                    {
                        InputField market_price = (InputField)rmap["market_price"];
                        market_price.Value = marketprice;
                        lst.Add(market_price);
                    }

                }



                // The main product image is photo index 1 of the image colour, resolved against
                // the split style when there is one. It is then uploaded to the channel's picture
                // space; a failed upload writes an empty string.
                if (rmap.ContainsKey("product_images"))  //主图
                {

                    ComplexField product_image = (ComplexField)rmap["product_images"];
                    ComplexValue pv = new ComplexValue();
                    pics = "";
                    pics = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, enablestyle, colrID, 1,
                                                                string.IsNullOrEmpty(splitStyle) ? false : true, splitStyle);
                    pics = UploadImageByChannelLocal(pics,pics,"icons",int.Parse(UNION_MALL_CHANNEL));
                    
                    pv.SetInputFieldValue("product_image_0", pics);
                    product_image.SetComplexValue(pv);
                    lst.Add(product_image);
                }





                // Generic pass in schema order. Single and multi check fields other than the brand
                // take their values from property rows whose Property equals the id without
                // "prop_", e.g. prop_123 reads rows with Property '123'.
                foreach (Field f in flist)
                {

                    // Type names are compared in upper case, so the match ignores case.
                    if ((f.Type.ToString().ToUpper() == "singleCheck".ToUpper()||f.Type.ToString().ToUpper() =="multiCheck".ToUpper()) && f.Id != "prop_20000")
                    {

                        #region

                        bool required = false;
                        // required is worked out from the field's requiredRule, but the fill below
                        // does not depend on it.
                        foreach (Rule r in f.GetRules())
                        {
                            if (r.Name.ToUpper() == "requiredRule".ToUpper() && r.Value.ToUpper() == true.ToString().ToUpper())
                            {
                                required = true;
                            }
                        }


                        // FieldTypeEnum values print in upper case, hence the "SINGLECHECK" and
                        // "MULTICHECK" comparisons below.
                        string producttype = f.Type.ToString();//产品属性类型

                        string producID = f.Id.Replace("prop_", "");

                        if (rmap.ContainsKey(f.Id))
                        {
                            // A single check takes the first matching row. A multi check takes
                            // every matching row in table order. With no matching row the field is
                            // left out.
                            DataRow[] dr = dt.Select("Property='" + producID + "'");
                            if (dr.Length != 0)
                            {
                                if (producttype == "SINGLECHECK")
                                {
                                    SingleCheckField _f = (SingleCheckField)rmap[f.Id];

                                    _f.SetValue(dr[0]["Propvalue"].ToString());
                                    lst.Add(_f);
                                }
                                else if (producttype == "MULTICHECK")
                                {

                                    MultiCheckField _mf = (MultiCheckField)rmap[f.Id];
                                    List<Value> mv = new List<Value>();
                                    foreach (DataRow d1 in dr)
                                    {
                                        mv.Add(new Value(d1["Propvalue"].ToString()));
                                    }


                                    _mf.SetValues(mv);
                                    lst.Add(_mf);

                                }

                            }


                        }


                        #endregion
                    }
                    // Material fields, whose ids contain material_prop_, get one complex value per
                    // matching property row: propvalue selects the material and valuename without
                    // "%" is the content, e.g. "60%" becomes "60". The field is added even when no
                    // row matches.
                    if (f.Type.ToString().ToUpper()=="multiComplex".ToUpper()||f.Type.ToString().ToUpper()=="singleCheck".ToUpper())
                    {
                        if (f.Id.Contains("material_prop_"))
                        {
                            string value = f.Id.Replace("material_prop_", "");

                            DataRow[] dr = dt.Select("Property='" + value + "'");



                            // The field is cast to a multi complex field whatever its declared
                            // type, so a material field must be a multi complex field in the rule.
                            MultiComplexField mf = (MultiComplexField)rmap[f.Id];
                            if (dr.Length != 0)
                            {

                                foreach (DataRow r in dr)
                                {
                                    ComplexValue me = new ComplexValue();
                                    string _v = r["valuename"].ToString();
                                    _v = _v.Replace("%", "");

                                    string _n = r["propvalue"].ToString();


                                    me.SetSingleCheckFieldValue("material_prop_name", new Value(_n));
                                    me.SetInputFieldValue("material_prop_content", _v);

                                    mf.AddComplexValue(me);


                                }}

                            lst.Add(mf);
                            
                            

                        }
                        
                    }
                    





                }


                // Only fields collected in lst are written, so rule fields not handled above are
                // left out of the XML.
                string output = SchemaWriter.WriteParamXmlString(lst);
                return output;
            }
        }
        /// <summary>
        /// For each category in the site's product rule table, fetches the add-item schema without
        /// a product and stores the definitions of its non-label fields whose ids are not numeric
        /// properties. It saves type, name and required flag, single-check defaults, multi-check
        /// defaults, the std_size_group options and the description sub-fields. Categories whose
        /// schema fetch fails are skipped without a message.
        /// </summary>
        public void SaveFields(string catg = "")
        {
            DataTable dt = UMCategoryBLL.Instance.GetTmallProductRule(UNION_MALL_ID);
            foreach (DataRow d in dt.Rows)
            {
                TmallItemAddSchemaGetRequest req = new TmallItemAddSchemaGetRequest();
                string cateid = d["CategoryID"].ToString();
                // The category id must parse as a long; a bad value throws and stops the remaining
                // categories.
                req.CategoryId = long.Parse(cateid);
                req.ProductId = 0;
                req.IsvInit = true;

                TmallItemAddSchemaGetResponse rsp = TaobaoClient.Instance.SyncClient.TmallItemAddSchemaGet(req, UNION_MALL_NAME);
                if (!rsp.IsError)
                {
                    #region 保存属性显示

                    IDictionary<string, Field> fieldMap = SchemaReader.ReadXmlForMap(rsp.AddItemResult);

                    List<Field> flist = SchemaReader.ReadXmlForList(rsp.AddItemResult);
                    foreach (Field f in flist)
                    {
                        int ex = 0;
                        // Only fields whose id, with "prop_" removed, isn't an integer are saved:
                        // "title" and "prop_extend_5" are saved, "prop_123" is not.
                        if (f.Type != FieldTypeEnum.LABEL && !int.TryParse(f.Id.Replace("prop_", ""), out ex))
                        {
                            string required = "false";
                            foreach (Rule r in f.GetRules())
                            {
                                // A field counts as required when any requiredRule has the value
                                // "true", compared without case; the first one found ends the
                                // search.
                                if (r.Name.ToUpper() == "requiredRule".ToUpper() && r.Value.ToUpper() == true.ToString().ToUpper())
                                {
                                    required = "true";
                                    break;
                                }
                            }
                            UMProductBLL.Instance.SaveField(cateid, f.Id, f.Type.ToString(), f.Name, required);

                            if (f.Type == FieldTypeEnum.SINGLECHECK)
                            {
                                SingleCheckField sf = f as SingleCheckField;

                                string dv = sf.GetDefaultValue();

                                UMProductBLL.Instance.SaveValueConfig(cateid, f.Id, dv);


                                // Options are saved only for the size-group field; other single
                                // checks save only their default value.
                                if (f.Id == "std_size_group")
                                {
                                    foreach (Option o in ((OptionsField)sf).GetOptions())
                                    {
                                        UMProductBLL.Instance.SaveOption(cateid, f.Id, o.GetDisplayName(), o.Value);
                                    }
                                }

                            }
                            if (f.Type == FieldTypeEnum.MULTICHECK)
                            {
                                MultiCheckField mf = f as MultiCheckField;
                                // Failures while reading defaults are swallowed, so one bad field
                                // does not stop the rest of the category.
                                try
                                {

                                    List<string> vlist = mf.GetDefaultValues();
                                    foreach (string v1 in vlist)
                                    {
                                        UMProductBLL.Instance.SaveValueConfig(cateid, f.Id, v1);
                                    }

                                }
                                catch
                                {

                                }


                            }
                            if (f.Type == FieldTypeEnum.MULTICOMPLEX)
                            {
                                MultiComplexField cf = f as MultiComplexField;
                                try
                                {

                                    List<ComplexValue> cv = cf.GetDefaultComplexValues();
                                    foreach (ComplexValue cv1 in cv)
                                    {
                                    }

                                }
                                catch
                                {

                                }

                            }
                            if (f.Type == FieldTypeEnum.COMPLEX)
                            {
                                ComplexField uf = f as ComplexField;
                                try
                                {
                                    ComplexValue cv = uf.GetDefaultComplexValue();
                                    // For description, each sub-field is stored as an option of
                                    // the description field, with the sub-field's name as display
                                    // and its id as value.
                                    if (f.Id == "description")
                                    {
                                        foreach (Field f1 in uf.GetFieldList())
                                        {
                                            UMProductBLL.Instance.SaveOption(cateid, uf.Id, f1.Name, f1.Id);
                                        }
                                    }

                                }
                                catch
                                {

                                }
                            }
                            if (f.Type == FieldTypeEnum.MULTIINPUT)
                            {
                                MultiInputField mif = f as MultiInputField;
                            }


                        }


                    }

                    #endregion
                }
            }
        }
        /// <summary>
        /// For each on-sale item, fetches its update schema, stores it under the item's outer id
        /// and product id, and saves the schema's short_title default as the title detail of that
        /// outer id. Schema failures are gathered in a local Response and the loop goes on with the
        /// next item.
        /// </summary>
        public void SaveFieldProd(string style = "")
        {
            string time = "";
            Response rep = new Response();
            // The listing's error text lands in time and is not checked. An empty result,
            // including one where every page failed, skips the loop.
            List<Item> items = GetOnSaleItems(ref time);

            if (items.Count > 0)
            {
                foreach (var item in items)
                {
                    string outerid = item.OuterId;
                    TmallItemUpdateSchemaGetRequest req = new TmallItemUpdateSchemaGetRequest();
                    req.ItemId = item.NumIid;
                    TmallItemUpdateSchemaGetResponse rsp = TaobaoClient.Instance.SyncClient.TmallItemUpdateSchemaGet(req, UNION_MALL_NAME);
                    if (rsp.IsError)
                    {
                        rep.IsError = true;
                        rep.ErrCode = rep.ErrCode + rsp.ErrCode + " ";
                        rep.ErrMsg = rep.ErrMsg + rsp.ErrMsg + " ";
                        rep.SubErrCode = rep.SubErrCode + rsp.SubErrCode + " ";
                        rep.SubErrMsg = rep.SubErrMsg + rsp.SubErrMsg + " ";
                    }
                    else
                    {
                        UMProductBLL.Instance.SaveItemRuleXml(UNION_MALL_ID, item.OuterId, item.ProductId.ToString(), rsp.UpdateItemResult);
                        IDictionary<string, Field> fieldMap = SchemaReader.ReadXmlForMap(rsp.UpdateItemResult);

                        // Items whose schema lacks short_title keep their stored title detail
                        // unchanged.
                        if (fieldMap.ContainsKey("short_title"))
                        {
                            InputField titleField = (InputField)fieldMap["short_title"];
                            string title = titleField.GetDefaultValue();

                            UMProductBLL.Instance.SaveProductTitledetai(UNION_MALL_ID, outerid, "", "", title);
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Lists on-sale items page by page, then fetches each item's SKUs with one extra call per
        /// item and attaches them. Errors are appended to errmsg, which must not be null since
        /// Contains is called on it.
        /// </summary>
        public List<Item> GetOnSaleItems(ref string errmsg)
        {
            ItemsOnsaleGetRequest req = new ItemsOnsaleGetRequest();
            List<Item> AllItems = new List<Item>();


            // Pages 1 to 9 of 200 items each are requested, so at most 1800 items come back. A
            // short page does not end the loop, and a failed or throwing page is recorded while
            // the next page is still tried.
            for (int p = 1; p < 10; p++)
            {
                // The fields, size, page and order are set again on each pass over the same
                // request object; only PageNo changes between passes.
                req.Fields = "approve_status,iid,num_iid,title,nick,type,cid,pic_url,num,props,valid_thru,list_time,price,has_discount,has_invoice,has_warranty,has_showcase,modified,delist_time,postage_id,seller_cids,outer_id,input_pids,input_str,props_name,skus";
                req.PageSize = 200;
                req.PageNo = p;
                req.OrderBy = "list_time:desc";

                try
                {
                    List<Item> items = new List<Item>();
                    ItemsOnsaleGetResponse rsp = TaobaoClient.Instance.SyncClient.ItemsOnsaleGetExecute2(req, UNION_MALL_NAME);
                    if (rsp.IsError)
                    {
                        Log("Taobao GetOnSaleItems error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                        if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg = errmsg + rsp.SubErrMsg + " ";

                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder m = new StringBuilder();
                            m.AppendLine("<span>淘宝 运行ItemsOnsaleGetResponse时出错:");
                            m.AppendLine("</br>");
                            m.AppendLine("出错信息:" + rsp.SubErrMsg);
                            m.AppendLine("</br>");
                            m.AppendLine("error code: " + rsp.ErrCode);
                            m.AppendLine("</br>");
                            m.AppendLine("详细参数: ");
                            m.AppendLine("</br>");
                            m.AppendLine(req.Fields);
                            m.AppendLine("</br>");
                            m.AppendLine("操作人: " + System.Environment.UserName);
                            m.AppendLine("</br>");
                            m.AppendLine("操作机号: " + System.Environment.MachineName);
                            m.AppendLine("</br>");
                            m.AppendLine("</span>");
                        }
                    }
                    else
                    {
                        // Items of a successful page are appended in the platform's order, newest
                        // list time first.
                        items = rsp.Items;
                        if (AllItems == null)
                            AllItems = items;
                        else
                            AllItems.AddRange(items);
                    }


                }
                catch (Exception e)
                {
                    if (!errmsg.Contains(e.Message)) errmsg = errmsg + e.Message + " ";
                    Log(e.Message, "F");
                }


            }
            // A failed SKU call leaves that item's Skus as the listing returned them.
            foreach (Item it in AllItems)
            {
                ItemSkusGetRequest skureq = new ItemSkusGetRequest();
                skureq.Fields = "sku_id,outer_id,num_iid,properties,status";
                skureq.NumIids = it.NumIid + "";
                ItemSkusGetResponse rsp = TaobaoClient.Instance.SyncClient.ItemSkusGetExecute2(skureq, UNION_MALL_NAME);
                if (!rsp.IsError)
                {
                    it.Skus = rsp.Skus;

                }
            }

            return AllItems;
        }

        /// <summary>
        /// Fills an item schema, either the add rule or an item's update rule, for a style and
        /// returns the parameter XML. Numeric prop_ fields are filled from the property table.
        /// Every other field goes first to GenMatchField and, when that yields nothing, to the sku,
        /// quantity, extend, size chart and size template handling here. isxinpin and isnewproduct
        /// are passed on to GenMatchField, and a price of "0" means the split-style default price
        /// when a split row exists.
        /// </summary>
        public string GenItemXml(string cateID, string styleID, string itemRule, string price, bool isxinpin = true, bool isnewproduct = false)
        {


            string output = string.Empty;

            string styleIDo = styleID;
            string colrID = string.Empty;
            string title = string.Empty;

            string styleIDt = string.Empty;

            string splitStyle = string.Empty;
            string sourceStyle = string.Empty;
            string fakeStyle = string.Empty;

            string enablestyle = string.Empty;


            // A styleID shorter than 11 characters is used whole.
            styleID = styleID.Length > 11 ? styleID.Substring(0, 11) : styleID;
            string shorttitle = string.Empty;
            IDictionary d = UMProductBLL.Instance.GetSplitStyleProperty(UNION_MALL_ID, styleID);
            if (d != null)
            {
                //取款式基本信息
                splitStyle = styleID;
                sourceStyle = (string)d["sourcestyle"];
                fakeStyle = ((string)d["fakestyle"]).Trim();
                colrID = (string)d["defaultcolor"];
                title = (string)d["title"];

                // A non-zero price from the caller wins over the split default: TmallItemUpdate
                // passes the item's current price, TmallItemAdd passes "0". The price text must
                // parse as a decimal.
                if (decimal.Parse(price) == decimal.Zero)
                    price = ((decimal)d["defaultprice"]).ToString("f2");



                shorttitle = (string)d["shorttitle"];
            }
            else
            {
                sourceStyle = styleID;
            }
            enablestyle = string.IsNullOrEmpty(fakeStyle) ? sourceStyle : fakeStyle;
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // The colour falls back from the split row's colour to the style's UpdateImage setting
            // and then to the style's default colour.
            if (string.IsNullOrEmpty(colrID))
            {

                if (string.IsNullOrEmpty(colrID))
                    colrID = UMProductBLL.Instance.GetStyleSetting(UNION_MALL_ID, enablestyle, "UpdateImage");
                if (string.IsNullOrEmpty(colrID))
                    colrID = UMProductBLL.Instance.GetStyleDefaultColr(enablestyle);
            }
            string sizeKey = "";
            string sizeBy = "";
            // The lookup returns the size-group field key and the value for it. With fewer than
            // two entries both stay empty, so no SKU sub-field matches sizeKey and sizeGroupValue
            // is empty.
            List<string> lst = UMProductBLL.Instance.GetSizeGroupKey(cateID, enablestyle, "00");
            if (lst.Count > 1)
            {
                sizeKey = lst[0];
                sizeBy = lst[1];
            }
            // The short title falls back to GetStyleTitleSpecial with 2 as its third argument;
            // GenMatchField passes 0 there for the title and 1 for sell points.
            if (string.IsNullOrEmpty(shorttitle))
            {
                shorttitle = UMProductBLL.Instance.GetStyleTitleSpecial(UNION_MALL_ID, enablestyle,2,0);
            }
            // parameters carries the resolved style data to GenMatchField. Its keys are the names
            // GenMatchField reads, so a renamed key here leaves that value empty there.
            parameters.Add("enableStyle", enablestyle);
            parameters.Add("splitStyle", splitStyle);
            parameters.Add("fakeStyle", fakeStyle);
            parameters.Add("sourceStyle", sourceStyle);
            parameters.Add("styleID", styleID);
            parameters.Add("defaultColr", colrID);
            parameters.Add("oldstyleID", styleIDo);
            parameters.Add("title", title);
            parameters.Add("price", price);
            parameters.Add("isxinpin", isxinpin.ToString());
            parameters.Add("sizeGroupValue", sizeBy);
            parameters.Add("shorttitle", shorttitle);

            #region 取产品属性

            // The property table must exist whenever the rule has a numeric prop_ field, because
            // dt.Select is called on it without a null check.
            DataTable dt = UMPropertyBLL.Instance.GetProductPropsDT(UNION_MALL_ID, enablestyle);

            // The map and the list come from the same rule; fields are filled in the map and
            // visited in list order.
            IDictionary<string, Field> rmap = SchemaReader.ReadXmlForMap(itemRule);
            List<Field> flist = SchemaReader.ReadXmlForList(itemRule);
            List<Field> lst1 = new List<Field>();

            #endregion

            #region 取SKU

            // q sums the on-hand quantity of every SKU row and is written into the quantity field,
            // so quantity reflects stock only when the sku field is handled before it.
            int q = 0;

            // Claim lists shared by the SKU loop and the later extend fields. Each entry records
            // which platform option value (ColrPID, SizePID or Prop3VID) was taken by which local
            // colour, size or third-property id.
            List<IDS> colorids = new List<IDS>();

            List<IDS> sizeids = new List<IDS>();
            List<IDS> prop3ids = new List<IDS>();

            bool has_prop3 = false;
            string prop3 = "";
            // Sale property ids of the category: type 3 gives the optional third property, type 1
            // the colour and type 2 the size. A missing row leaves the id empty, and ids such as
            // "prop_" then match no field.
            DataTable _dt = UMPropertyBLL.Instance.GetTBSaleProp(cateID, 3, "taobao");
            if (_dt.Rows.Count>0)
            {
                has_prop3 = true ; 
                prop3 = _dt.Rows[0]["upppid"].ToString();

            }
            string colorProp = "";
            string sizeProp = "";
            _dt = UMPropertyBLL.Instance.GetTBSaleProp(cateID, 1, "taobao");
            if (_dt.Rows.Count>0)
            {
                colorProp = _dt.Rows[0]["upppid"].ToString();
            }
            _dt = UMPropertyBLL.Instance.GetTBSaleProp(cateID, 2, "taobao");
            if (_dt.Rows.Count > 0)
            {
                sizeProp = _dt.Rows[0]["upppid"].ToString();
            }




            #region 颜色排序

            bool hasBelt=false;
            // Belt lengths of the style, matched later on characters 13 and 14 of each SKU outer
            // id.
            DataTable beltList = UMPropertyBLL.Instance.GetBeltLength(enablestyle);
            // Set to true once a size chart exists or a required chart input was defaulted; a true
            // value keeps size_mapping_template_id out of the XML near the end of the loop.
            bool has_equal_color = false;
            int extendIndex = 0;

            int idx2 = 0, idx3 = 0;
            foreach (Field f in flist)
            {
                if (f.Id == ("prop_extend_" + colorProp))
                    extendIndex = flist.IndexOf(f);
                else if (f.Id == "sku")
                    idx3 = flist.IndexOf(f);
                else if (f.Id == ("prop_extend_" + sizeProp))
                    idx3 = flist.IndexOf(f);

            }
            if (extendIndex < idx2)
            {
                Field f2 = flist[idx2];
                Field f3 = flist[extendIndex];
                flist[idx2] = f3;
                flist[extendIndex] = f2;
            }
            foreach (Field f in flist)
            {
                if (f.Id == ("prop_extend_" + colorProp))
                    extendIndex = flist.IndexOf(f);
                else if (f.Id == "sku")
                    idx3 = flist.IndexOf(f);
                else if (f.Id == ("prop_extend_" + sizeProp))
                    idx3 = flist.IndexOf(f);
            }
            // If the colour extend field comes before the later of the sku and size extend fields,
            // the two trade places, so colorids is filled by the SKU loop before the colour extend
            // field reads it.
            if (extendIndex < idx3)
            {
                Field f3 = flist[extendIndex];
                Field f2 = flist[idx3];
                flist[extendIndex] = f2;
                flist[idx3] = f3;
            }
            foreach (Field f in flist)
            {
                if (f.Id == ("prop_extend_" + colorProp))
                    extendIndex = flist.IndexOf(f);
                else if (f.Id == "sku")
                    idx3 = flist.IndexOf(f);
                else if (f.Id == ("prop_extend_" + sizeProp))
                    idx3 = flist.IndexOf(f);
            }
            if (idx2 < idx3)
            {
                Field f2 = flist[idx2];
                Field f3 = flist[idx3];
                flist[idx2] = f3;
                flist[idx3] = f2;
            }
            #endregion



            // Main pass, in the reordered schema order. Each field is added at most once, and
            // fields that no branch fills are left out.
            foreach (Field f in flist)
            {

                int id = 0;

                System.Diagnostics.Debug.Print(f.Id + "\n");


                
                // Numeric property fields are single check, multi check or input fields with an id
                // of the form prop_<integer>, brand excluded. prop_123 is handled here;
                // prop_extend_123 and in_prop_123 go to the else branch.
                if ((f.Type.ToString().ToUpper() == "singleCheck".ToUpper() ||
                    f.Type.ToString().ToUpper() == "multiCheck".ToUpper()||
                    f.Type.ToString().ToUpper() == "input".ToUpper()) &&
                    f.Id != "prop_20000" &&
                    
                    (f.Id.Contains("prop_") && int.TryParse(f.Id.Replace("prop_", ""), out id)))
                {


                    #region 取Xml的属性

                    // required is worked out from the field's rules, but the fill below does not
                    // depend on it.
                    bool required = false;
                    foreach (Rule r in f.GetRules())
                    {
                        if (r.Name.ToUpper() == "requiredRule".ToUpper() && r.Value.ToUpper() == true.ToString().ToUpper())
                        {
                            required = true;
                        }
                    }


                    string producttype = f.Type.ToString();//产品属性类型

                    string producID = f.Id.Replace("prop_","");

                    if (rmap.ContainsKey(f.Id))
                    {
                        // Single check and input take the first matching row, Propvalue and
                        // ValueName respectively; a multi check takes every matching row. No
                        // matching row leaves the field out.
                        DataRow[] dr = dt.Select("Property='" + producID + "'");
                        if (dr.Length != 0)
                        {
                            if (producttype == "SINGLECHECK")
                            {
                                SingleCheckField _f = (SingleCheckField)rmap[f.Id];

                                _f.SetValue(dr[0]["Propvalue"].ToString());
                                lst1.Add(_f);
                               
                            }
                            else if (producttype == "MULTICHECK")
                            {

                                MultiCheckField _mf = (MultiCheckField)rmap[f.Id];
                                List<Value> mv = new List<Value>();
                                foreach (DataRow d1 in dr)
                                {
                                    mv.Add(new Value(d1["Propvalue"].ToString()));
                                }


                                _mf.SetValues(mv);
                                lst1.Add(_mf);

                            }
                            else if (producttype == "INPUT")
                            {

                                InputField _if = (InputField)rmap[f.Id];

                                _if.Value = dr[0]["ValueName"].ToString();
                                lst1.Add(_if);

                            }

                        }


                    }

                    #endregion
                }
                else
                {
                    Field fx = null;
                    // Configured values and the generic fields (title, price, images, descriptions
                    // and so on) come from GenMatchField, and a field it returns is final for this
                    // id. For sku, quantity and prop_extend ids it returns nothing unless value
                    // rows are configured, so control reaches the handling below.
                    fx = GenMatchField(cateID, f.Id, f.Type, itemRule, parameters, isnewproduct);
                    if (fx != null)
                    {
                        lst1.Add(fx);
                        continue;
                    }
                    

                    #region

                    #region sku信息 复杂类型
                    // One complex value is built per SKU row of the stock lookup, filled sub-field
                    // by sub-field from the sku template.
                    if (f.Id.ToUpper() == "SKU")
                    {
                        MultiComplexField skuField = (MultiComplexField)rmap["sku"];

                        List<UmSkun> umsku = UMProductBLL.Instance.GetStyleWSInvy(styleID, UNION_MALL_ID, 3);
                        foreach (UmSkun su in umsku)
                        {
                            string outerid = su.SkunID;//货号规范
                            string barcode = su.Barcode;
                            string skuPrice = su.Price;
                            string onhand = su.Onhand.ToString();
                            string skuColrName = su.ColorName.Trim();
                            string colorID = su.ColorID.Trim();
                            string skuSizeID = su.SizeID.Trim();
                            string skuSizeName = su.SizeName.Trim();
                            string skuSizeNameSC = su.SizeNameSC.Trim();
                            string skusizeName = "";





                            // Size names with parentheses for size ids 00 to 07 become the text
                            // inside the parentheses plus "/" plus the English name; e.g. "M(abc)"
                            // with English name "M" gives "abc/M". Other sizes use the English
                            // name alone.
                            if (skuSizeName.Contains("(") &&
                                (skuSizeID == "00" || skuSizeID == "01"
                                || skuSizeID == "02" || skuSizeID == "03" ||
                                skuSizeID == "04" || skuSizeID == "05"
                                || skuSizeID == "06" || skuSizeID == "07"))
                            {

                                skusizeName = skuSizeName.Substring(skuSizeName.IndexOf("(") + 1).Replace(")", "") + "/" + su.SizeNameEN;

                            }
                            else
                            {
                                skusizeName = su.SizeNameEN;
                            }
                            string skuSizeName1 = skusizeName;

                            string _style = su.StyleID;
                            // Onhand must parse as an int; q then carries the total into the
                            // quantity field.
                            q += int.Parse(su.Onhand.ToString());

                            ComplexValue cv = new ComplexValue();
                            IDictionary<string, Field> skurmap = skuField.getFieldMap();
                            foreach (Field iDrule in skuField.GetFieldList())
                            {
                                // Colour options are claimed in schema order. A SKU colour takes
                                // the first option nobody has claimed, or the option its own
                                // colour id claimed earlier, and options claimed by other colours
                                // are skipped. e.g. options v1 and v2 with SKUs of colours A, A,
                                // B: the first A claims v1, the second A reuses v1, and B skips v1
                                // and claims v2. When the options run out, the colour is left
                                // unset.
                                if (iDrule.Type == FieldTypeEnum.SINGLECHECK && iDrule.Id.ToUpper() == ("prop_" + colorProp).ToUpper())
                                {
                                    SingleCheckField sf = (SingleCheckField)iDrule;

                                    #region 编号与颜色匹配

                                    foreach (Option o in ((OptionsField)sf).GetOptions())
                                    {
                                        string cname = o.GetDisplayName();
                                        string cvalue = o.Value;


                                        IDS colorIDS = new IDS();

                                        colorIDS.ColrID = colorID;
                                        colorIDS.ColrName = skuColrName;
                                        colorIDS.ColrPID = cvalue;
                                        colorIDS.StyleID = _style;
                                        IDS ids = colorids.Find(a => a.ColrPID == colorIDS.ColrPID);
                                        if (ids == null)
                                        {
                                            colorids.Add(colorIDS);
                                            cv.SetSingleCheckFieldValue(iDrule.Id, new Value(cvalue));
                                            break;
                                        }
                                        
                                        else  if (ids.ColrID == colorIDS.ColrID)
                                        {
                                            cv.SetSingleCheckFieldValue(iDrule.Id, new Value(ids.ColrPID));
                                            break;

                                        }



                                    }
                                    #endregion
                                }

                                // A colour entered as text uses the colour id plus a space plus
                                // the colour name, e.g. id "05" and name "Red" give "05 Red". It
                                // is claimed once and written for every SKU of that colour.
                                if (iDrule.Type == FieldTypeEnum.INPUT && iDrule.Id.ToUpper() == ("in_prop_" + colorProp).ToUpper())
                                {


                                    #region 编号与颜色匹配

                                    IDS colorIDS = new IDS();

                                    colorIDS.ColrID = colorID;
                                    colorIDS.ColrName = skuColrName;
                                    colorIDS.ColrPID = colorID + " " + skuColrName;
                                    colorIDS.StyleID = _style;
                                    IDS ids = colorids.Find(a => a.ColrPID == colorIDS.ColrPID);
                                    if (ids == null)
                                    {
                                        
                                        
                                        cv.SetInputFieldValue(iDrule.Id, colorIDS.ColrPID);
                                        colorids.Add(colorIDS);
                                        
                                    }


                                    else
                                        cv.SetInputFieldValue(iDrule.Id, colorIDS.ColrPID);
                                    #endregion
                                }

                                // Sizes are claimed in option order like colours, except for the
                                // one size property handled by the number lookup below.
                                if (iDrule.Id.ToUpper() == ("prop_" + sizeProp).ToUpper() && iDrule.Type == FieldTypeEnum.SINGLECHECK)
                                {
                                    SingleCheckField zdsf = (SingleCheckField)iDrule;

                                    #region 编号与尺码匹配

                                    // For this size property each local size id picks the first
                                    // option whose display name contains a fixed number, e.g. size
                                    // "10" takes the first option containing "100" and "15" the
                                    // first containing "155". Any unlisted id takes the first
                                    // option. When no option matches, the empty value is claimed
                                    // and written.
                                    if (sizeProp == "122216343")
                                    {



                                        string zdsfname = "";
                                        string zdsfid = "";
                                        IDS sizeIDS = new IDS();

                                        sizeIDS.SizeID = skuSizeID;
                                        sizeIDS.SizeName = skuSizeName;
                                        sizeIDS.StyleID = _style;
                                        foreach (Option o in ((OptionsField)zdsf).GetOptions())
                                        {

                                            // Options are visited in order, and the loop ends at
                                            // the first option that produced a value.
                                            switch (skuSizeID)
                                            {
                                                case "09":
                                                    if (o.GetDisplayName().ToUpper().Contains("90"))
                                                    {
                                                        zdsfname = o.GetDisplayName();
                                                        zdsfid = o.Value;
                                                    }
                                                    break;
                                                case "10":
                                                    if (o.GetDisplayName().ToUpper().Contains("100"))
                                                    {
                                                        zdsfname = o.GetDisplayName();
                                                        zdsfid = o.Value;
                                                    }
                                                    break;
                                                case "11":
                                                    if (o.GetDisplayName().ToUpper().Contains("110"))
                                                    {
                                                        zdsfname = o.GetDisplayName();
                                                        zdsfid = o.Value;
                                                    }
                                                    break;
                                                case "12":
                                                    if (o.GetDisplayName().ToUpper().Contains("120"))
                                                    {
                                                        zdsfname = o.GetDisplayName();
                                                        zdsfid = o.Value;
                                                    }
                                                    break;
                                                case "13":
                                                    if (o.GetDisplayName().ToUpper().Contains("130"))
                                                    {
                                                        zdsfname = o.GetDisplayName();
                                                        zdsfid = o.Value;
                                                    }
                                                    break;
                                                case "14":
                                                    if (o.GetDisplayName().ToUpper().Contains("140"))
                                                    {
                                                        zdsfname = o.GetDisplayName();
                                                        zdsfid = o.Value;
                                                    }
                                                    break;
                                                case "15":
                                                    if (o.GetDisplayName().ToUpper().Contains("155"))
                                                    {
                                                        zdsfname = o.GetDisplayName();
                                                        zdsfid = o.Value;
                                                    }
                                                    break;
                                                case "16":
                                                    if (o.GetDisplayName().ToUpper().Contains("165"))
                                                    {
                                                        zdsfname = o.GetDisplayName();
                                                        zdsfid = o.Value;
                                                    }
                                                    break;
                                                case "01":
                                                    if (o.GetDisplayName().ToUpper().Contains("110"))
                                                    {
                                                        zdsfname = o.GetDisplayName();
                                                        zdsfid = o.Value;
                                                    }
                                                    break;
                                                case "02":
                                                    if (o.GetDisplayName().ToUpper().Contains("120"))
                                                    {
                                                        zdsfname = o.GetDisplayName();
                                                        zdsfid = o.Value;
                                                    }
                                                    break;
                                                case "03":
                                                    if (o.GetDisplayName().ToUpper().Contains("140"))
                                                    {
                                                        zdsfname = o.GetDisplayName();
                                                        zdsfid = o.Value;
                                                    }
                                                    break;
                                                case "04":
                                                    if (o.GetDisplayName().ToUpper().Contains("155"))
                                                    {
                                                        zdsfname = o.GetDisplayName();
                                                        zdsfid = o.Value;
                                                    }
                                                    break;
                                                default:
                                                    zdsfname = o.GetDisplayName();
                                                    zdsfid = o.Value;
                                                    break;



                                            }
                                            if (!string.IsNullOrEmpty(zdsfid))
                                            {
                                                break;

                                            }

                                        }

                                        // A value already claimed by another size id leaves this
                                        // SKU's size unset; the same size id reuses its claim.
                                        sizeIDS.SizePID = zdsfid;
                                        IDS ids = sizeids.Find(a => a.SizePID == sizeIDS.SizePID);
                                        if (ids == null)
                                        {
                                            sizeids.Add(sizeIDS);

                                            cv.SetSingleCheckFieldValue(iDrule.Id, new Value(zdsfid));

                                        }


                                        else
                                        {
                                            if (ids.SizeID == sizeIDS.SizeID)
                                            {
                                                cv.SetSingleCheckFieldValue(iDrule.Id, new Value(ids.SizePID));

                                            }
                                        }


                                    }
                                    else
                                    {

                                        // Same order-based claiming as colour: the first unclaimed
                                        // option, or this size id's earlier claim; options claimed
                                        // by other sizes are skipped.
                                        foreach (Option o in ((OptionsField)zdsf).GetOptions())
                                        {
                                            string cname = o.GetDisplayName();

                                            string cvalue = o.Value;


                                            IDS sizeIDS = new IDS();

                                            sizeIDS.SizeID = skuSizeID;
                                            sizeIDS.SizeName = skuSizeName;
                                            sizeIDS.SizePID = cvalue;
                                            sizeIDS.StyleID = _style;
                                            IDS ids = sizeids.Find(a => a.SizePID == sizeIDS.SizePID);
                                            if (ids == null)
                                            {
                                                sizeids.Add(sizeIDS);

                                                cv.SetSingleCheckFieldValue(iDrule.Id, new Value(cvalue));
                                                break;

                                            }


                                            else
                                            {
                                                if (ids.SizeID == sizeIDS.SizeID)
                                                {
                                                    cv.SetSingleCheckFieldValue(iDrule.Id, new Value(ids.SizePID));
                                                    break;

                                                }
                                            }
                                        }

                                    }
                                    #endregion
                                }





                                // The third sale property is handled only when the category
                                // defines one.
                                if (iDrule.Id.ToUpper() == ("prop_" + prop3).ToUpper() && iDrule.Type == FieldTypeEnum.SINGLECHECK && has_prop3)
                                {
                                    // For this property each size id selects one target option
                                    // value and alias: "99", "01" and "02" share one target, while
                                    // "03", "04" and any unlisted id share another. Options with
                                    // other values are skipped, so the SKU gets the target only if
                                    // the rule offers it.
                                    if (prop3 == "20017")
                                    {


                                        #region 年龄段

                                        SingleCheckField zdsf = (SingleCheckField)iDrule;

                                        foreach (Option o in ((OptionsField)zdsf).GetOptions())
                                        {
                                            string cname = o.GetDisplayName();
                                            string cvalue = o.Value;
                                            string pidv = "38369482"; string pidn = cname;
                                            switch (skuSizeID)
                                            {
                                                case "99":
                                                    pidn = "5岁以上";
                                                    pidv = "7661002";
                                                    break;
                                                case "01":
                                                    pidn = "4-8岁";
                                                    pidv = "7661002";
                                                    break;
                                                case "02":
                                                    pidn = "4-8岁";
                                                    pidv = "7661002";
                                                    break;
                                                case "03":
                                                    pidn = "8岁以上";
                                                    pidv = "38369482";
                                                    break;
                                                case "04":
                                                    pidn = "8岁以上";
                                                    pidv = "38369482";
                                                    break;


                                            }
                                            // Only the option whose value equals the target is
                                            // considered; an unlisted size id keeps the option's
                                            // own display name as alias.
                                            if (pidv != cvalue) continue;


                                            IDS prop3IDS = new IDS();

                                            prop3IDS.Prop3PID = prop3;
                                            prop3IDS.Prop3VID = cvalue;
                                            prop3IDS.Prop3ID = skuSizeID;
                                            prop3IDS.Prop3Name = pidn;

                                            // Claims are made by option value, so the first size
                                            // id reaching a value owns it. e.g. after "01" claims
                                            // its target, a SKU of size "02" finds that value held
                                            // by "01", no other option passes the target check,
                                            // and its field stays unset.
                                            IDS ids3 = prop3ids.Find(a => a.Prop3VID == prop3IDS.Prop3VID);
                                            if (ids3 == null)
                                            {
                                                prop3ids.Add(prop3IDS);

                                                cv.SetSingleCheckFieldValue(iDrule.Id, new Value(prop3IDS.Prop3VID));
                                                break;
                                            }
                                            
                                            
                                                else if (ids3.Prop3ID == prop3IDS.Prop3ID)
                                                {
                                                    cv.SetSingleCheckFieldValue(iDrule.Id, new Value(ids3.Prop3VID));
                                                    break;
                                                }

                                        }
                                        #endregion




                                    }
                                    else
                                    {

                                        // Any other third property always takes the first option.
                                        SingleCheckField zdsf = (SingleCheckField)iDrule;

                                        foreach (Option o in ((OptionsField)zdsf).GetOptions())
                                        {
                                            string cname = o.GetDisplayName();

                                            string cvalue = o.Value;


                                            cv.SetSingleCheckFieldValue(iDrule.Id, new Value(cvalue));
                                            break;

                                        }
                                    }


                                }

                                // The size-group field is matched on the text inside an option's
                                // parentheses, which must equal the derived size name; e.g. option
                                // "X(abc/M)" matches skusizeName "abc/M". Options without both
                                // parentheses never match.
                                if (iDrule.Id==sizeKey && iDrule.Type == FieldTypeEnum.SINGLECHECK) //中英文名称
                                {
                                    SingleCheckField sf = (SingleCheckField)iDrule;
                                    bool has_size = false;
                                    foreach (Option o in ((OptionsField)sf).GetOptions())
                                    {

                                        string cname = o.GetDisplayName();

                                        string cvalue = o.Value;
                                        IDS sizeIDS = new IDS();

                                        sizeIDS.SizeID = skuSizeID;
                                        sizeIDS.SizeName = skuSizeNameSC;
                                        sizeIDS.SizePID = cvalue;
                                        sizeIDS.StyleID = _style;
                                        IDS ids = sizeids.Find(a => a.SizePID == sizeIDS.SizePID);
                                        if (ids == null)
                                        {
                                            int index1 = cname.IndexOf("(");
                                            int index2 = cname.IndexOf(")");
                                            string pcname = string.Empty;
                                            if (index1 != -1 && index2 != -1)
                                            {
                                                pcname = cname.Substring(index1 + 1, index2 - index1 - 1);
                                            }

                                            if (pcname == skusizeName)
                                            {
                                                sizeids.Add(sizeIDS);

                                                cv.SetSingleCheckFieldValue(iDrule.Id, new Value(cvalue));
                                                has_size = true;
                                                break;
                                            }

                                        }
                                        else
                                        {
                                            // A value this size id claimed earlier is reused, so
                                            // several SKUs of one size share it.
                                            if (ids.SizeID == sizeIDS.SizeID)
                                            {
                                                cv.SetSingleCheckFieldValue(iDrule.Id, new Value(ids.SizePID));
                                                has_size = true;
                                                break;
                                            }
                                        }


                                    }

                                }
                                

                                // As an input, the size-group field takes the derived size name,
                                // which is also the claimed value, e.g. "abc/M".
                                if (iDrule.Id == sizeKey && iDrule.Type == FieldTypeEnum.INPUT) //中英文名称
                                {
                                    InputField sf = (InputField)iDrule;
                                    bool has_size = false;
                                    sf.Value = skuSizeName1;
                                        IDS sizeIDS = new IDS();

                                        sizeIDS.SizeID = skuSizeID;
                                        sizeIDS.SizeName = skuSizeNameSC;
                                        sizeIDS.SizePID = skuSizeName1;
                                        sizeIDS.StyleID = _style;
                                        IDS ids = sizeids.Find(a => a.SizePID == sizeIDS.SizePID);
                                        if (ids == null)
                                        {
                                            sizeids.Add(sizeIDS);

                                            cv.SetInputFieldValue(iDrule.Id, skuSizeName1);
                                            has_size = true;

                                            
                                        }
                                        else
                                        {
                                            if (ids.SizeID == sizeIDS.SizeID)
                                            {
                                                cv.SetInputFieldValue(iDrule.Id, ids.SizePID);
                                                has_size = true;
                                            }
                                        }

                                }

                                // For this input the belt length row is picked by characters 13
                                // and 14 of the SKU outer id and written with "cm" appended, e.g.
                                // a row value of 95 gives "95cm". The outer id must be at least 15
                                // characters long.
                                if (iDrule.Id == "in_prop_148242406" && iDrule.Type == FieldTypeEnum.INPUT)
                                {

                                    DataRow[] drs = beltList.Select("ccsize='" + outerid.Substring(13, 2) + "'");
                                    if (drs.Length != 0)
                                        cv.SetInputFieldValue(iDrule.Id, drs[0]["ccvalu"].ToString() + "cm");
                                }

                                // For this shoe-size field an option is used only when its display
                                // name equals the size id exactly, e.g. size id "42" matches
                                // option "42".
                                if (iDrule.Id == "std_size_prop_20549_29148_men_shoes" && iDrule.Type == FieldTypeEnum.SINGLECHECK)
                                {
                                    SingleCheckField sf = (SingleCheckField)iDrule;
                                    bool has_size = false;
                                    foreach (Option o in ((OptionsField)sf).GetOptions())
                                    {

                                        string cname = o.GetDisplayName();

                                        string cvalue = o.Value;
                                        if (cname != skuSizeID) continue;
                                        IDS sizeIDS = new IDS();

                                        sizeIDS.SizeID = skuSizeID;
                                        sizeIDS.SizeName = skuSizeNameSC;
                                        sizeIDS.SizePID = cvalue;
                                        sizeIDS.StyleID = _style;
                                        IDS ids = sizeids.Find(a => a.SizePID == sizeIDS.SizePID);
                                        if (ids == null)
                                        {
                                            sizeids.Add(sizeIDS);

                                            cv.SetSingleCheckFieldValue(iDrule.Id, new Value(cvalue));
                                            break;
                                        }
                                        else
                                        {
                                            if (ids.SizeID == sizeIDS.SizeID)
                                            {
                                                cv.SetSingleCheckFieldValue(iDrule.Id, new Value(ids.SizePID));
                                                break;
                                            }
                                        }


                                    }

                                }


                                #region 以有共同项取值

                                // The price, quantity, outer id and barcode of the SKU row go
                                // straight into the matching sub-fields.
                                if (iDrule.Id == "sku_price")
                                {
                                    cv.SetInputFieldValue(iDrule.Id, skuPrice);
                                }
                                if (iDrule.Id == "sku_quantity")
                                {
                                    cv.SetInputFieldValue(iDrule.Id, onhand);
                                }
                                if (iDrule.Id == "sku_outerId")
                                {
                                    cv.SetInputFieldValue(iDrule.Id, outerid);
                                }
                                if (iDrule.Id == "sku_barcode")
                                {
                                    cv.SetInputFieldValue(iDrule.Id, barcode);
                                }
                                if (iDrule.Id == "sku_MarketTime")
                                {
                                    // The market time is the local date at generation, formatted
                                    // yyyy-MM-dd.
                                    cv.SetInputFieldValue(iDrule.Id, DateTime.Now.ToString("yyyy-MM-dd"));
                                }
                                #endregion




                            }
                            // Every SKU row adds one value, even when none of its sub-fields
                            // matched.
                            skuField.AddComplexValue(cv);

                        }


                        lst1.Add(skuField);

                    }

                    #endregion



                    #region 货品数量

                    if (f.Id.ToUpper() == "quantity".ToUpper())  //货品数量
                    {
                        InputField quantity = (InputField)rmap["quantity"];
                        // A zero total is raised to 1 only when the current Windows user is one of
                        // the listed accounts; for anyone else the quantity is written as 0.
                        if (q == 0 && (System.Environment.UserName.ToUpper()=="OPERATORA" || System.Environment.UserName.ToUpper()=="operatorb".ToUpper() || System.Environment.UserName.ToUpper()=="operatorc".ToUpper() || System.Environment.UserName.ToUpper()=="operatord".ToUpper() || System.Environment.UserName.ToUpper()=="operatore".ToUpper()|| System.Environment.UserName.ToUpper()=="operatorf".ToUpper()))
                            q = 1;
                        quantity.Value = q + "";
                        lst1.Add(quantity);
                    }

                    #endregion



                    #region prop_extend
                    // One value per colour claimed in the SKU loop, each carrying the colour
                    // option or text, an alias, a colour image and a base colour.
                    if (f.Id.ToUpper() == ("prop_extend_" + colorProp).ToUpper())  //副产品属性extend
                    {
                        MultiComplexField colorExtend = f as MultiComplexField;
                        foreach (IDS ids in colorids)
                        {
                            ComplexValue cv = new ComplexValue();
                            foreach (Field f1 in colorExtend.GetFieldList())
                            {
                                if (f1.Id.ToUpper() == ("prop_" + colorProp).ToUpper())
                                {
                                    cv.SetSingleCheckFieldValue(f1.Id, new Value(ids.ColrPID));
                                }
                                if (f1.Id.ToUpper() == ("in_prop_" + colorProp).ToUpper())
                                {
                                    cv.SetInputFieldValue(f1.Id, ids.ColrPID);
                                }
                                if (f1.Id.ToUpper() == "alias_name".ToUpper())
                                {
                                    // With more than 20 colours, the character 色 is removed from
                                    // each alias, e.g. "05 X色" becomes "05 X"; otherwise the alias
                                    // is the colour id, a space and the full name.
                                    if (colorids.Count > 20)
                                    {
                                        cv.SetInputFieldValue(f1.Id, ids.ColrID + " " + ids.ColrName.Replace("色", ""));
                                    }
                                    else
                                        cv.SetInputFieldValue(f1.Id, ids.ColrID + " " + ids.ColrName);
                                }
                                if (f1.Id.ToUpper() == "prop_image".ToUpper())
                                {
                                    string imgpath = "";
                                    // The colour image is photo index 6 of that colour for the
                                    // claiming style, without the split-style flag, uploaded as an
                                    // icon.
                                    imgpath = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, ids.StyleID, ids.ColrID, 6, false, "");

                                    imgpath = UploadImageByChannelLocal(imgpath, imgpath, "icons", int.Parse(UNION_MALL_CHANNEL));
                                    cv.SetInputFieldValue(f1.Id, imgpath);
                                }
                                if (f1.Id.ToUpper() == "basecolor".ToUpper())
                                {

                                    #region basecolor字段
                                    // The base colour takes the first option whose display name,
                                    // after the listed rewrites, is contained in the colour name.
                                    // If none is, the colour service's name for the colour is
                                    // tried instead.
                                    MultiCheckField mcf = (MultiCheckField)f1;
                                    List<Value> clist = new List<Value>();
                                    foreach (Option o in ((OptionsField)mcf).GetOptions())
                                    {

                                        string cn = o.GetDisplayName();
                                        cn = cn.Replace("色", "");
                                        if (cn == "粉红")
                                            cn = "粉";
                                        if (ids.ColrName.Contains(cn))
                                        {
                                            clist.Add(new Value(o.Value));
                                            break;
                                        }

                                    }
                                    if (clist.Count > 0)
                                    {
                                        cv.SetMultiCheckFieldValues(f1.Id, clist);
                                    }
                                    else
                                    {

                                        // No textual match: the colour service's name for the
                                        // style and colour is tried next.
                                        string cn = UMProductBLL.Instance.GetColorService(ids.StyleID, ids.ColrID, "");


                                        if (string.IsNullOrEmpty(cn))
                                        {

                                            // Without a service name, the first option is used; an
                                            // empty option list throws here.
                                            clist.Add(new Value(((OptionsField)mcf).GetOptions()[0].Value));


                                        }
                                        else
                                        {
                                            // An option matches when either its rewritten name
                                            // contains the service name or the service name
                                            // contains it; the first match wins.
                                            List<Option> op = ((OptionsField)mcf).GetOptions();
                                            foreach (Option o in ((OptionsField)mcf).GetOptions())
                                            {


                                                string cv1 = o.GetDisplayName();
                                                cv1 = cv1.Replace("色", "");
                                                if (cv1 == "粉红")
                                                    cv1 = "粉";
                                                if (cv1.Contains(cn))
                                                {
                                                    clist.Add(new Value(o.Value));
                                                    break;
                                                }
                                                if (cn.Contains(cv1))
                                                {
                                                    clist.Add(new Value(o.Value));
                                                    break;
                                                }

                                            }
                                        }


                                        if (clist.Count > 0)
                                        {
                                            cv.SetMultiCheckFieldValues(f1.Id, clist);
                                        }
                                    }
                                    #endregion
                                }
                            }



                            colorExtend.AddComplexValue(cv);
                        }



                        lst1.Add(colorExtend);

                    }
                    // One value per claimed size, carrying the size option and the stored size
                    // name as alias.
                    if (f.Id.ToUpper() == ("prop_extend_" + sizeProp).ToUpper())  //副产品属性extend
                    {
                        MultiComplexField sizeExtend = f as MultiComplexField;
                        foreach (IDS ids in sizeids)
                        {
                            ComplexValue cv = new ComplexValue();
                            foreach (Field f1 in sizeExtend.GetFieldList())
                            {
                                if (f1.Id.ToUpper() == ("prop_" + sizeProp).ToUpper())
                                {
                                    cv.SetSingleCheckFieldValue(f1.Id, new Value(ids.SizePID));
                                }
                                if (f1.Id.ToUpper() == "alias_name".ToUpper())
                                {
                                    cv.SetInputFieldValue(f1.Id, ids.SizeName);
                                }
                            }



                            sizeExtend.AddComplexValue(cv);
                        }



                        lst1.Add(sizeExtend);

                    }
                    // Size chart rows per claimed size. A chart for the source style sets
                    // has_equal_color, which later keeps the mapping template out.
                    if (f.Id == ("std_size_extends_" + sizeProp))  //副产品属性extend
                    {
                        MultiComplexField sizeChart = f as MultiComplexField;
                        DataTable chartValue=UMProductBLL.Instance.GenSizeChartDt(sourceStyle);
                        if (chartValue.Rows.Count > 0)
                        {
                            has_equal_color = true;
                            
                        }
                        else
                        { 
                            has_equal_color = false;


                        }
                        foreach (IDS ids in sizeids)
                        {
                            ComplexValue cv = new ComplexValue();
                            List<Field> flds=sizeChart.GetFieldList();
                            foreach (Field f1 in sizeChart.GetFieldList())
                            {

                                // A size key ending in _-1 is written as an input holding the
                                // claimed value; any other key as a single check.
                                if (f1.Id == sizeKey)
                                {
                                    if (sizeKey == "std_size_prop_" + sizeProp + "_-1")
                                    {
                                        cv.SetInputFieldValue(f1.Id, ids.SizePID);
                                    }else
                                    cv.SetSingleCheckFieldValue(f1.Id, new Value(ids.SizePID));
                                }



                                // The size tip is written only when the size name is not an
                                // integer, e.g. "M" is written and "38" is not.
                                if (f1.Id == "size_tip")
                                {
                                    int ei = 0;
                                    if(!int.TryParse(ids.SizeName,out ei))
                                    cv.SetInputFieldValue(f1.Id, ids.SizeName);
                                }
                                // Each chart sub-field takes its value from the chart row of this
                                // size id and field id.
                                string pval=UMProductBLL.Instance.GetSizeChart(chartValue,ids.SizeID,f1.Id);
                                if (f1.Type == FieldTypeEnum.INPUT)
                                {
                                    if (!string.IsNullOrEmpty(pval))
                                    {
                                        cv.SetInputFieldValue(f1.Id, pval);
                                    }else
                                    {
                                        // An input without a chart value gets "0" when any rule
                                        // named requiredRule exists, whatever its value, and that
                                        // too sets has_equal_color.
                                        List<Rule> rulelist=f1.GetRules();
                                        foreach(Rule r in rulelist)
                                        {
                                            if(r.Name=="requiredRule")
                                            {

                                                cv.SetInputFieldValue(f1.Id, "0");
                                                has_equal_color = true;
                                                break;
                                            }



                                        }


                                    }

                                    
                                }

                                #region 尺码映射

                                // The mapping entry is written only when the chart has a value
                                // under the listed mapping column for this size.
                                if (f1.Id=="size_mapping_-1")
                                {


                                    string pval1 = UMProductBLL.Instance.GetSizeChart(chartValue, ids.SizeID, "size_mapping_neichang");
                                    if (pval1 != "")
                                    {
                                        ComplexValue mc=new ComplexValue();
                                        mc.SetInputFieldValue("size_mapping_-1_name", "内长 cm");
                                        mc.SetInputFieldValue("size_mapping_-1_value", pval1);
                                        cv.SetComplexFieldValue(f1.Id, mc);

                                    }
                                }

                                #endregion

                            }



                            sizeChart.AddComplexValue(cv);
                        }
                        lst1.Add(sizeChart);

                    }
                    // Handled only when the category has a third property and the SKU loop claimed
                    // at least one of its values.
                    if (has_prop3&&f.Id.ToUpper() == ("prop_extend_" + prop3).ToUpper()  && prop3ids.Count>0)  //副产品属性extend
                    {
                       
                        MultiComplexField prop3Extend = f as MultiComplexField;
                        foreach (IDS ids in prop3ids)
                        {
                            ComplexValue cv = new ComplexValue();
                            foreach (Field f1 in prop3Extend.GetFieldList())
                            {
                                if (f1.Id.ToUpper() == ("prop_" + prop3).ToUpper())
                                {
                                    cv.SetSingleCheckFieldValue(f1.Id, new Value(ids.Prop3VID));
                                }
                                if (f1.Id.ToUpper() == "alias_name".ToUpper())
                                {
                                    cv.SetInputFieldValue(f1.Id, ids.Prop3Name);
                                }
                            }



                            prop3Extend.AddComplexValue(cv);
                        }



                        lst1.Add(prop3Extend);

                    }


                    #endregion

                    #region 尺码映射模板

                    // Reached only when GenMatchField returned no field for this id, and skipped
                    // when a size chart was written earlier in the list. A template id of "-1"
                    // leaves the field out.
                    if (f.Id == "size_mapping_template_id"&&!has_equal_color)
                    {
                        string mapping_id = UMProductBLL.Instance.GenSizeTemplateID(UNION_MALL_ID, sourceStyle);
                        if (mapping_id != "-1")
                        {


                            InputField size_mapping_template_id = f as InputField;
                            size_mapping_template_id.Value = mapping_id;
                            lst1.Add(size_mapping_template_id);
                        }
                    }
                    #endregion

                    #endregion

                }

                    

            }

            #endregion

            // Only the fields gathered in lst1 are written, in the order they were added.
            output = SchemaWriter.WriteParamXmlString(lst1);

            // The replacement is a plain text substitution over the whole XML, so any field whose
            // value is exactly that text changes too.
            output = output.Replace("<value>1627</value>", "<value>182</value>");//强制将Item的级别设置为准新品

            // A copy of the XML is stored under the fixed site key "TAOBAOADD" for the truncated
            // style; a storage failure is ignored so it never blocks the request.
            try
            {
                UMProductBLL.Instance.SaveItemRuleXml("TAOBAOADD", styleID, "", output);
            }
            catch (Exception)
            {
                
            }

            return output;
        }
        /// <summary>
        /// Fills an item update schema from caller-supplied values in lst, keyed by field id. Ids
        /// in lst with a value use it; wireless_desc, wap_desc and ids with a null value are
        /// generated by GenMatchField; every other field falls back to the schema default. Fields
        /// without a value or default are left out.
        /// </summary>
        public string GenItemXmlByKey(string cateID, string itemRule, string styleID, Dictionary<string, object> lst)
        {


            string output = string.Empty;


            IDictionary<string, Field> rmap = SchemaReader.ReadXmlForMap(itemRule);
            List<Field> flist = SchemaReader.ReadXmlForList(itemRule);
            List<Field> lst1 = new List<Field>();
            // A styleID shorter than 11 characters is used whole.
            styleID = styleID.Length > 11 ? styleID.Substring(0, 11) : styleID;

            string enablestyle = string.Empty;
            string splitStyle = string.Empty;
            string fakeStyle = string.Empty;
            string sourceStyle = string.Empty;
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            IDictionary d = UMProductBLL.Instance.GetSplitStyleProperty(UNION_MALL_ID, styleID);
            if (d != null)
            {
                //取款式基本信息
                splitStyle = styleID;
                sourceStyle = (string)d["sourcestyle"];
                fakeStyle = ((string)d["fakestyle"]).Trim();
            }
            else
            {
                sourceStyle = styleID;
            }
            enablestyle = string.IsNullOrEmpty(fakeStyle) ? sourceStyle : fakeStyle;

            parameters.Add("enableStyle", enablestyle);
            parameters.Add("splitStyle", splitStyle);
            parameters.Add("fakeStyle", fakeStyle);
            parameters.Add("sourceStyle", sourceStyle);
            parameters.Add("styleID", styleID);


            foreach (Field f in flist)
            {

                int id = 0;

                System.Diagnostics.Debug.Print(f.Id + "\n");
                Field fx = null;
                
                object obj = null;
                bool has_key = false;
                // e.g. with lst {"title": "X", "price": null}, title is written as "X", price is
                // computed by GenMatchField and any other field takes its schema default.
                if (lst.ContainsKey(f.Id))
                {
                    has_key = true;
                    // For the two description ids the value passed in lst is never used; they are
                    // always regenerated when present as keys.
                    if (f.Id == "wireless_desc")
                    {
                        fx = GenMatchField(cateID, f.Id, f.Type, itemRule, parameters, false);
                        if (fx != null)
                        {
                            lst1.Add(fx);
                            continue;
                        }

                    }
                    else if (f.Id == "wap_desc")
                    {
                        fx = GenMatchField(cateID, f.Id, f.Type, itemRule, parameters, false);
                        if (fx != null)
                        {
                            lst1.Add(fx);
                            continue;
                        }

                    }
                    else if (lst[f.Id] == null)
                    {
                        fx = GenMatchField(cateID, f.Id, f.Type, itemRule, parameters, false);
                        if (fx != null)
                        {
                            lst1.Add(fx);
                            continue;
                        }

                    }
                    else
                        obj = lst[f.Id];
                }
                // When GenMatchField returned nothing, the field comes here with obj still null
                // and falls back to its schema default.
                if (f.Type.ToString().ToUpper() == "singleCheck".ToUpper())
                {
                    SingleCheckField s1 = rmap[f.Id] as SingleCheckField;
                    if (has_key && obj != null)
                    {
                        s1.SetValue(obj.ToString());
                        fx = s1;

                    }
                    else if (s1.GetDefaultValue() != null)
                    {
                        s1.SetValue(s1.GetDefaultValue());
                        fx = s1;
                    }

                }
                else if (f.Type.ToString().ToUpper() == "multiCheck".ToUpper())
                {
                    MultiCheckField m1 = rmap[f.Id] as MultiCheckField;
                    if (has_key && obj != null)
                    {
                        // A multi check value in lst must be a List<Value>, a multi complex one a
                        // List<ComplexValue> and a complex one a ComplexValue; any other type
                        // makes the cast throw.
                        m1.SetValues((List<Value>)obj);
                        fx = m1;
                    }
                    else
                        if (m1.GetDefaultValuesDO() != null)
                        {
                            m1.SetValues(m1.GetDefaultValuesDO());
                            fx = m1;
                        }

                }
                else if (f.Type.ToString().ToUpper() == "MULTICOMPLEX".ToUpper())
                {
                    MultiComplexField m1 = rmap[f.Id] as MultiComplexField;
                    if (has_key && obj != null)
                    {
                        m1.SetComplexValues((List<ComplexValue>)obj);
                        fx = m1;
                    }
                    else
                        if (m1.GetDefaultComplexValues() != null)
                        {
                            m1.SetComplexValues(m1.GetDefaultComplexValues());
                            fx = m1;
                        }
                }
                else if (f.Type.ToString().ToUpper() == "COMPLEX".ToUpper())
                {
                    ComplexField c1 = rmap[f.Id] as ComplexField;
                    if (has_key && obj != null)
                    {
                        c1.SetComplexValue((ComplexValue)obj);
                        fx = c1;
                    }
                    else
                     if (c1.GetDefaultComplexValue() != null)
                        {
                            c1.SetComplexValue(c1.GetDefaultComplexValue());
                            fx = c1;
                        }
                }
                else if (f.Type.ToString().ToUpper() == "INPUT".ToUpper())
                {
                    InputField c1 = rmap[f.Id] as InputField;
                    if (has_key && obj != null)
                    {
                        c1.Value = obj.ToString();
                        fx = c1;
                    }
                    else
                        if (c1.GetDefaultValue() != null)
                        {
                            c1.Value = c1.GetDefaultValue();
                            fx = c1;
                        }
                }

                if(fx!=null)
                {
                    lst1.Add(fx);
                }





            }


            output = SchemaWriter.WriteParamXmlString(lst1);


            return output;
        }

        /// <summary>
        /// Builds the XML for an incremental update: only the fields named in keys are generated
        /// through GenMatchField, and update_fields lists every key so the platform knows which
        /// fields change.
        /// </summary>
        public string GenItemIncrementXml(string styleID, string cateID, string price, string itemRule, List<string> keys)
        {
            string output = string.Empty;

            string styleIDo = styleID;
            string colrID = string.Empty;
            string title = string.Empty;

            string styleIDt = string.Empty;

            string splitStyle = string.Empty;
            string sourceStyle = string.Empty;
            string fakeStyle = string.Empty;

            string enablestyle = string.Empty;


            // styleID must be at least 11 characters long, or Substring throws
            // ArgumentOutOfRangeException.
            styleID = styleID.Substring(0, 11);
            string shorttitle = string.Empty;
            IDictionary d = UMProductBLL.Instance.GetSplitStyleProperty(UNION_MALL_ID, styleID);
            if (d != null)
            {
                //取款式基本信息
                splitStyle = styleID;
                sourceStyle = (string)d["sourcestyle"];
                fakeStyle = ((string)d["fakestyle"]).Trim();
                colrID = (string)d["defaultcolor"];
                title = (string)d["title"];

                // A non-zero caller price wins; "0" takes the split default price when a split row
                // exists. The price text must parse as a decimal.
                if (decimal.Parse(price) == decimal.Zero)
                    price = ((decimal)d["defaultprice"]).ToString("f2");



                shorttitle = (string)d["shorttitle"];
            }
            else
            {
                sourceStyle = styleID;
            }
            enablestyle = string.IsNullOrEmpty(fakeStyle) ? sourceStyle : fakeStyle;
            // parameters carries no isxinpin or sizeGroupValue here, so GenMatchField writes empty
            // values for is_xinpin and std_size_group if those keys are requested.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(colrID))
            {

                if (string.IsNullOrEmpty(colrID))
                    colrID = UMProductBLL.Instance.GetStyleSetting(UNION_MALL_ID, enablestyle, "UpdateImage");
                if (string.IsNullOrEmpty(colrID))
                    colrID = UMProductBLL.Instance.GetStyleDefaultColr(enablestyle);
            }
            if (string.IsNullOrEmpty(shorttitle))
            {
                shorttitle = UMProductBLL.Instance.GetStyleTitleSpecial(UNION_MALL_ID, enablestyle, 2, 0);
            }
            parameters.Add("enableStyle", enablestyle);
            parameters.Add("splitStyle", splitStyle);
            parameters.Add("fakeStyle", fakeStyle);
            parameters.Add("sourceStyle", sourceStyle);
            parameters.Add("styleID", styleID);
            parameters.Add("defaultColr", colrID);
            parameters.Add("oldstyleID", styleIDo);
            parameters.Add("title", title);
            parameters.Add("price", price);

            parameters.Add("shorttitle", shorttitle);


            IDictionary<string, Field> rmap = SchemaReader.ReadXmlForMap(itemRule);
            List<Field> flist = SchemaReader.ReadXmlForList(itemRule);
            List<Field> lst1 = new List<Field>();
            List<Value> _with = new List<Value>();
            // Keys are matched to field ids without regard to case, and the first field that
            // yields a value is taken.
            foreach (string name in keys)
            {
                _with.Add(new Value( name.ToString()));
                foreach (Field f in flist)
                {
                    if (name.ToUpper() == f.Id.ToUpper())
                    {
                        Field fx = GenMatchField(cateID, f.Id, f.Type, itemRule, parameters, false);

                        if (fx != null)
                        {
                            lst1.Add(fx);
                            break;
                        }
                    }
                }
            }

            // update_fields lists every key in the order given, including keys for which no field
            // was generated; e.g. keys title and price give the values title and price.
            if (rmap.ContainsKey("update_fields"))
            {
                MultiCheckField desc = rmap["update_fields"] as MultiCheckField;

                desc.SetValues(_with);
                lst1.Add(desc);
            }
            output = SchemaWriter.WriteParamXmlString(lst1);
            return output;
        }

        /// <summary>
        /// Fully regenerates the product and item data of every platform item whose outer id equals
        /// styleID. The product XML from GenProductAddXml updates the product when it is not empty,
        /// then the item update schema is fetched and filled by GenItemXml. Item rejections are
        /// retried once with a text substitution and once with isxinpin false. Errors go into rep,
        /// which is mailed when set.
        /// </summary>
        public Response TmallItemUpdate(string styleID)
        {
            Response rep = new Response();

            Log("开始全量更新" + styleID);
            long numIid = 0;

            string errmsg = string.Empty;
            // styleID must be at least 11 characters long, or Substring throws
            // ArgumentOutOfRangeException before any lookup.
            List<Item> itemlist = GetSearchItem(styleID.Substring(0, 11), ref errmsg);

            // Presale styles skip items whose outer id differs from styleID, which the equality
            // check below also requires.
            bool isPresell = UMProductBLL.Instance.checkStylePreSaleState(styleID, TaobaoSetting.UNION_MALL_ID);

            if (!string.IsNullOrEmpty(styleID) && itemlist != null)
            {


                if (itemlist.Count > 0)
                {

                    foreach (Item item in itemlist)
                    {
                        if (isPresell && styleID != item.OuterId)
                            continue;

                        // Only items whose outer id equals the full styleID are updated; other
                        // items of the same 11-character style are left alone.
                        if (styleID == item.OuterId)
                        {

                            string xml = GenProductAddXml(item.OuterId, item.ProductId, ref errmsg);
                            // This matches the text GenProductAddXml appends for a missing
                            // property table only when the store name is the one set for TAOBAO;
                            // for other sites processing continues past that failure.
                            if (errmsg.Contains(@"没有选择佐丹奴官方旗舰店商品属性"))
                            {
                                rep.ErrMsg = errmsg;
                                rep.IsError = true;
                                return rep;
                            }



                            // An empty product XML skips the product update; the item update still
                            // runs.
                            if (!string.IsNullOrEmpty(xml))
                            {
                                TmallProductSchemaUpdateRequest req11 = new TmallProductSchemaUpdateRequest();
                                req11.ProductId = item.ProductId;
                                req11.XmlData = xml;


                                TmallProductSchemaUpdateResponse rsp11 = TaobaoClient.Instance.SyncClient.TmallProductSchemaUpdateExecute(req11, UNION_MALL_NAME);
                                if (rsp11.IsError)
                                {
                                    if (rsp11.SubErrMsg == null) rsp11.SubErrMsg = rsp11.SubErrCode;
                                    rep.IsError = true;
                                    rep.ErrCode = rep.ErrCode + rsp11.ErrCode + " ";
                                    rep.ErrMsg = rep.ErrMsg + rsp11.ErrMsg + " ";
                                    rep.SubErrCode = rep.SubErrCode + rsp11.SubErrCode + " ";
                                    rep.SubErrMsg = rep.SubErrMsg + rsp11.SubErrMsg + " ";
                                }


                            }





                            numIid = item.NumIid;
                            #region itemSchema


                            TmallItemUpdateSchemaGetRequest req = new TmallItemUpdateSchemaGetRequest();

                            req.ItemId = numIid;
                            TmallItemUpdateSchemaGetResponse rsp = TaobaoClient.Instance.SyncClient.TmallItemUpdateSchemaGet(req, UNION_MALL_NAME);
                            if (rsp.IsError)
                            {
                                if (rsp.SubErrMsg == null) rsp.SubErrMsg = rsp.SubErrCode;
                                rep.IsError = true;
                                rep.ErrCode = rep.ErrCode + rsp.ErrCode + " ";

                                rep.ErrMsg = rep.ErrMsg + rsp.ErrMsg + " ";
                                rep.SubErrCode = rep.SubErrCode + rsp.SubErrCode + " ";
                                rep.SubErrMsg = rep.SubErrMsg + rsp.SubErrMsg + " ";
                                Log("获取schema规则失败", "F");

                            }
                            else
                            {
                                // The fetched update rule is stored for the item's outer id and
                                // product id before it is filled.
                                UMProductBLL.Instance.SaveItemRuleXml(UNION_MALL_ID, item.OuterId, item.ProductId.ToString(), rsp.UpdateItemResult);

                                TmallItemSchemaUpdateRequest req1 = new TmallItemSchemaUpdateRequest();
                                req1.ItemId = item.NumIid;

                                // The stored procedure's scalar decides the new-product flag: "0"
                                // means isxinpin true, anything else false. A null scalar throws
                                // NullReferenceException.
                                string sql = string.Format("unionmall_check_xinping '{0}'", EscapeSql(item.OuterId));
                                bool isxinpin = (Tiger.Common.DBClient.GetScalar(sql).ToString() == "0" ? true : false);

                                // The item's current price is passed, so GenItemXml keeps it
                                // unless it is zero.
                                req1.XmlData = GenItemXml(item.Cid.ToString(), item.OuterId, rsp.UpdateItemResult, item.Price.ToString(),isxinpin,false);
                                // Rewrites the value that GenItemXml substitutes at its end into
                                // another fixed value before the update is sent; any field whose
                                // value is that same text is rewritten too.
                                req1.XmlData = req1.XmlData.Replace("<value>182</value>", "<value>325199</value>");
                                TmallItemSchemaUpdateResponse rsp1 = TaobaoClient.Instance.SyncClient.TmallItemSchemaUpdateExecute(req1, UNION_MALL_NAME);

                                if (rsp1.IsError)
                                {
                                    // One retry with the listed size-group token swapped for its
                                    // counterpart, applied to the XML already sent.
                                    req1.XmlData = req1.XmlData.Replace("-1:自定义:men_underpants", "-1:自定义:women_underpants");
                                    rsp1 = TaobaoClient.Instance.SyncClient.TmallItemSchemaUpdateExecute(req1, UNION_MALL_NAME);
                                }
                                if (rsp1.IsError)
                                {
                                    if (rsp1.SubErrMsg == null) rsp1.SubErrMsg = rsp1.SubErrCode;
                                    // The state of rep is saved so that a successful isxinpin
                                    // retry can undo the error just recorded.
                                    bool savedIsError = rep.IsError;
                                    string savedMailTitle = rep.MailTitle;
                                    string savedErrCode = rep.ErrCode;
                                    string savedErrMsg = rep.ErrMsg;
                                    string savedSubErrCode = rep.SubErrCode;
                                    string savedSubErrMsg = rep.SubErrMsg;
                                    rep.IsError = true;
                                    rep.MailTitle = "TmallItemSchemaUpdate error" + styleID;
                                    rep.ErrCode = rep.ErrCode + rsp1.ErrCode + " " + styleID;

                                    rep.ErrMsg = rep.ErrMsg + rsp1.ErrMsg + " " + styleID;
                                    rep.SubErrCode = rep.SubErrCode + rsp1.SubErrCode + " " + styleID;
                                    rep.SubErrMsg = rep.SubErrMsg + rsp1.SubErrMsg + " " + styleID;
                                    // Only this sub code leads to the isxinpin-false retry. The
                                    // regenerated XML is sent as GenItemXml returns it, without
                                    // the two substitutions applied above.
                                    if (rsp1.SubErrCode == "isv.invalid-parameter:isXinpin")
                                    {
                                        req1.XmlData = GenItemXml(item.Cid.ToString(), item.OuterId, rsp.UpdateItemResult, item.Price.ToString(), false, false);

                                        rsp1 = TaobaoClient.Instance.SyncClient.TmallItemSchemaUpdateExecute(req1, UNION_MALL_NAME);
                                        if (rsp1.IsError)
                                        {
                                            if (rsp1.SubErrMsg == null) rsp1.SubErrMsg = rsp1.SubErrCode;
                                            rep.IsError = true;
                                            rep.MailTitle = "TmallItemSchemaUpdate error" + styleID;

                                            rep.ErrCode = rep.ErrCode + rsp1.ErrCode + " " + styleID;

                                            rep.ErrMsg = rep.ErrMsg + rsp1.ErrMsg + " " + styleID;
                                            rep.SubErrCode = rep.SubErrCode + rsp1.SubErrCode + " " + styleID;
                                            rep.SubErrMsg = rep.SubErrMsg + rsp1.SubErrMsg + " " + styleID;
                                            Log(rep.SubErrMsg, "F");
                                        }
                                        else
                                        {
                                            // The retry succeeded, so rep goes back to how it was
                                            // before this item's failure, keeping errors from
                                            // earlier steps.
                                            rep.IsError = savedIsError;
                                            rep.MailTitle = savedMailTitle;
                                            rep.ErrCode = savedErrCode;
                                            rep.ErrMsg = savedErrMsg;
                                            rep.SubErrCode = savedSubErrCode;
                                            rep.SubErrMsg = savedSubErrMsg;
                                            GetSkus(item.OuterId, ref errmsg);
                                            Log("全量更新成功" + styleID);
                                        }


                                    }
                                    else
                                        Log(rep.SubErrMsg, "F");

                                }
                                else
                                {
                                    GetSkus(item.OuterId, ref errmsg);
                                    Log("全量更新成功" + styleID);
                                }

                            }
                            #endregion
                        }

                    }
                }


            }
            else
            {
                // Reached when styleID is empty or no item lookup succeeded; an empty item list
                // falls through with no error.
                Log("找不到该款式" + styleID, "F");
                rep.IsError = true;
                rep.ErrCode = "找不到该款式" + styleID;
                rep.ErrMsg = "找不到该款式" + styleID;
                rep.SubErrCode = "找不到该款式" + styleID;
                rep.SubErrMsg = "找不到该款式" + styleID;
            }
            // rep is mailed through the site's error mail whenever any step failed.
            if (rep.IsError) Tools.Instance.ErrSendMail(rep, UNION_MALL_ID);
            return rep;
        }
        /// <summary>
        /// Partial update: for each item of the style, fetches its update schema and fills it with
        /// GenItemXmlByKey from lst, so fields not in lst keep or take their schema defaults.
        /// Errors go into rep, which is mailed when set.
        /// </summary>
        public Response TmallItemUpdateHalf(string styleID, Dictionary<string, object> lst)
        {
            Response rep = new Response();

            Log("开始全量更新" + styleID);
            long numIid = 0;

            string errmsg = string.Empty;
            string styleIDT = styleID;
            // The style is cut to 11 characters only for the item search; styleID itself is kept
            // whole for messages.
            if (styleID.Length > 11)
            {
                styleIDT = styleID.Substring(0, 11);
            }
            List<Item> itemlist = GetSearchItem(styleIDT, ref errmsg);

            if (!string.IsNullOrEmpty(styleID) && itemlist != null)
            {


                if (itemlist.Count > 0)
                {

                    foreach (Item item in itemlist)
                    {
                        // An instock item is skipped when checkSplitStyleState reports true for
                        // its outer id on this site's channel; on-sale items are always updated.
                        if (item.ApproveStatus == "instock")
                        {
                            string outerid = item.OuterId;
                            bool cstate = UMProductBLL.Instance.checkSplitStyleState(UNION_MALL_CHANNEL, outerid);
                            if (cstate) continue;

                        }
                        numIid = item.NumIid;
                        #region itemSchema


                        TmallItemUpdateSchemaGetRequest req = new TmallItemUpdateSchemaGetRequest();

                        req.ItemId = numIid;
                        TmallItemUpdateSchemaGetResponse rsp = TaobaoClient.Instance.SyncClient.TmallItemUpdateSchemaGet(req, UNION_MALL_NAME);
                        if (rsp.IsError)
                        {
                            if (rsp.SubErrMsg == null) rsp.SubErrMsg = rsp.SubErrCode;
                            rep.IsError = true;
                            rep.ErrCode = rep.ErrCode + rsp.ErrCode + " ";
                            rep.ErrMsg = rep.ErrMsg + rsp.ErrMsg + " ";
                            rep.SubErrCode = rep.SubErrCode + rsp.SubErrCode + " ";
                            rep.SubErrMsg = rep.SubErrMsg + rsp.SubErrMsg + " ";
                            Log("获取schema规则失败", "F");

                        }
                        else
                        {
                            UMProductBLL.Instance.SaveItemRuleXml(UNION_MALL_ID, item.OuterId, item.ProductId.ToString(), rsp.UpdateItemResult);
                            TmallItemSchemaUpdateRequest req1 = new TmallItemSchemaUpdateRequest();
                            req1.ItemId = item.NumIid;

                            // Each item is filled with its own category, rule and outer id.
                            req1.XmlData = GenItemXmlByKey(item.Cid.ToString(), rsp.UpdateItemResult, item.OuterId, lst);



                            TmallItemSchemaUpdateResponse rsp1 =TaobaoClient.Instance.SyncClient.TmallItemSchemaUpdateExecute(req1, UNION_MALL_NAME);
                            if (rsp1.IsError)
                            {
                                if (rsp1.SubErrMsg == null) rsp1.SubErrMsg = rsp1.SubErrCode;
                                rep.IsError = true;
                                rep.MailTitle = "TmallItemSchemaUpdate error" + styleID;

                                rep.ErrCode = rep.ErrCode + rsp1.ErrCode + " " + styleID;

                                rep.ErrMsg = rep.ErrMsg + rsp1.ErrMsg + " " + styleID;
                                rep.SubErrCode = rep.SubErrCode + rsp1.SubErrCode + " " + styleID;
                                rep.SubErrMsg = rep.SubErrMsg + rsp1.SubErrMsg + " " + styleID;
                                Log(rep.SubErrMsg, "F");
                            }
                            else
                            {



                                Log("全量更新成功" + styleID);
                            }

                        }
                        #endregion

                    }
                }


            }
            else
            {
                Log("找不到该款式" + styleID, "F");
                rep.IsError = true;
                rep.ErrCode = "找不到该款式" + styleID;
                rep.ErrMsg = "找不到该款式" + styleID;
                rep.SubErrCode = "找不到该款式" + styleID;
                rep.SubErrMsg = "找不到该款式" + styleID;
            }
            if (rep.IsError) Tools.Instance.ErrSendMail(rep, UNION_MALL_ID);
            return rep;
        }
        /// <summary>
        /// Incremental update of the fields named in itypes for every item of the style, items in
        /// outer-id order. Errors are logged and returned in rep; no mail is sent here.
        /// </summary>
        public Response TmallItemIncrementUpdate(string styleID, List<string> itypes)
        {
            Response rep = new Response();
            long numIid = 0;

            string errmsg = string.Empty;
            // GetSearchItem cuts styleID to 11 characters itself.
            List<Item> itemlist = GetSearchItem(styleID, ref errmsg);
            List<Item> dlist = null;

            if (itemlist != null)
            {
                // Items are handled in ascending outer-id order.
                dlist = itemlist.OrderBy(initItem => initItem.OuterId).ToList();
                itemlist = dlist;
            }
            #region itemSchema
            string instockstatus;

            if (!string.IsNullOrEmpty(styleID) && itemlist != null)
            {


                if (itemlist.Count > 0)
                {

                    foreach (Item item in itemlist)
                    {
                        instockstatus = item.ApproveStatus;
                        if (instockstatus == "instock")
                        {
                            string outerid = item.OuterId;
                            // The split-style check uses TaobaoSetting's channel, not this
                            // instance's UNION_MALL_CHANNEL.
                            bool cstate = UMProductBLL.Instance.checkSplitStyleState(TaobaoSetting.UNION_MALL_CHANNEL, outerid);
                            if (cstate) continue;

                        }
                        numIid = item.NumIid;


                        TmallItemIncrementUpdateSchemaGetRequest req = new TmallItemIncrementUpdateSchemaGetRequest();

                        req.ItemId = numIid;
                        TmallItemIncrementUpdateSchemaGetResponse rsp = TaobaoClient.Instance.SyncClient.TmallItemIncrementUpdateSchemaGet(req, UNION_MALL_NAME);
                        if (rsp.IsError)
                        {

                            rep.IsError = true;

                            rep.MailTitle = "TmallItemIncrementUpdate error" + styleID;

                            rep.ErrCode = rep.ErrCode + rsp.ErrCode + " " + styleID;

                            rep.ErrMsg = rep.ErrMsg + rsp.ErrMsg + " " + styleID;
                            rep.SubErrCode = rep.SubErrCode + rsp.SubErrCode + " " + styleID;
                            rep.SubErrMsg = rep.SubErrMsg + rsp.SubErrMsg + " " + styleID;
                            Log(rep.SubErrMsg, "F");

                        }
                        else
                        {
                            TmallItemSchemaIncrementUpdateRequest req1 = new TmallItemSchemaIncrementUpdateRequest();
                            req1.ItemId = item.NumIid;

                            // The item's current price and category go to GenItemIncrementXml,
                            // which builds only the requested fields plus update_fields.
                            req1.XmlData = GenItemIncrementXml(item.OuterId, item.Cid.ToString(), item.Price.ToString(), rsp.UpdateItemResult, itypes);
                            TmallItemSchemaIncrementUpdateResponse rsp1 = TaobaoClient.Instance.SyncClient.TmallItemSchemaIncrementUpdate(req1, UNION_MALL_NAME);
                            if (rsp1.IsError)
                            {
                                rep.IsError = true;
                                rep.MailTitle = "TmallItemIncrementUpdate error" + styleID;

                                rep.ErrCode = rep.ErrCode + rsp1.ErrCode + " " + styleID;

                                rep.ErrMsg = rep.ErrMsg + rsp1.ErrMsg + " " + styleID;
                                rep.SubErrCode = rep.SubErrCode + rsp1.SubErrCode + " " + styleID;
                                rep.SubErrMsg = rep.SubErrMsg + rsp1.SubErrMsg + " " + styleID;
                                Log(rep.SubErrMsg, "F");
                            }


                        }
                        #endregion




                    }
                }


            }
            else
            {
                Log("找不到该款式", "F");
                rep.IsError = true;
                rep.ErrCode = "找不到该款式" + styleID;
                rep.ErrMsg = "找不到该款式" + styleID;
                rep.SubErrCode = "找不到该款式" + styleID;
                rep.SubErrMsg = "找不到该款式" + styleID;
            }
            return rep;
        }
        /// <summary>
        /// Builds the value of one schema field. Configured values for the category and field id
        /// win; otherwise a fixed set of ids is generated from style data, images and settings. It
        /// returns null when no configured type or id branch applies, which GenItemXml reads as
        /// "handle the field here" and GenItemXmlByKey as "use the schema default".
        /// </summary>
        public Field GenMatchField(string cateID, string ID, FieldTypeEnum typeID, string ruleXml, IDictionary<string, string> parameters, bool isnewproduct)
        {
            Field f = null;
            // Tables[0] holds the configured type and rule of the field, Tables[1] its configured
            // values. Both tables must be present.
            DataSet ds = UMProductBLL.Instance.GetValueConfig(cateID, ID);





            IDictionary<string, Field> rmap = SchemaReader.ReadXmlForMap(ruleXml);

            // Both tables are indexed directly, so the data set must contain at least two tables.
            DataTable config = ds.Tables[0];
            DataTable config1 = ds.Tables[1];
            string rule = string.Empty;
            string required = "false";
            // The type text of the first config row selects the value handling below; without a
            // config row it stays empty and no configured type matches.
            if (config.Rows.Count > 0)
            {
                rule = config.Rows[0]["Type"].ToString();
                required = config.Rows[0]["Rule"].ToString();

            }
            // When any value row exists, only the configured values are used and none of the
            // generated branches run. A type that matches no case below then gives null.
            if (config1.Rows.Count > 0)
            {
                #region value config

                // The type is compared in upper case against the enum name, e.g. "input" matches
                // INPUT.
                if (FieldTypeEnum.INPUT.ToString() == rule.ToUpper())
                {
                    InputField common1 = rmap[ID] as InputField;
                    // Each row overwrites the previous one, so an input keeps the last configured
                    // row; the single check below does the same.
                    foreach (DataRow dr1 in config1.Rows)
                    {

                        common1.Value = dr1["Value"].ToString();


                    }
                    f = common1;


                }
                if (FieldTypeEnum.SINGLECHECK.ToString() == rule.ToUpper())
                {
                    SingleCheckField mcf = rmap[ID] as SingleCheckField;

                    foreach (DataRow dr1 in config1.Rows)
                    {

                        mcf.SetValue(dr1["Value"].ToString());


                    }
                    f = mcf;
                }
                if (FieldTypeEnum.MULTICHECK.ToString() == rule.ToUpper())
                {
                    MultiCheckField mcf = rmap[ID] as MultiCheckField;
                    foreach (DataRow dr1 in config1.Rows)
                    {

                        // A multi check accumulates every configured row.
                        mcf.AddValue(dr1["Value"].ToString());


                    }
                    f = mcf;
                }
                if (FieldTypeEnum.COMPLEX.ToString() == rule.ToUpper())
                {
                    ComplexField cf = rmap[ID] as ComplexField;
                    ComplexValue cv = new ComplexValue();
                    foreach (DataRow dr1 in config1.Rows)
                    {
                        // Each row is "type|fieldId|value", e.g. "singleCheck|a|b" sets sub-field
                        // a to option b and "input|c|d" sets input c to "d". Rows of any other
                        // type are ignored, and a row with fewer than three parts throws.
                        string[] vf = dr1["Value"].ToString().Split(new char[] { '|' });
                        if (vf[0].ToUpper() == FieldTypeEnum.SINGLECHECK.ToString())
                        {
                            cv.SetSingleCheckFieldValue(vf[1], new Value(vf[2]));
                        }
                        if (vf[0].ToUpper() == FieldTypeEnum.INPUT.ToString())
                        {
                            cv.SetInputFieldValue(vf[1], vf[2]);
                        }


                    }



                    cf.SetComplexValue(cv);
                    f = cf;
                }

                #endregion
            }
            else
            {
                #region other column


                // These ids are filled by GenItemXml from SKU stock and claims, so none of the
                // branches below applies to them.
                if (ID == "sku" ||
                     ID == "quantity" ||
                     ID.Contains("prop_extend_"))
                {
                    f = null;


                }



                // Each parameter falls back to an empty string when the caller did not provide it.
                string enablestyle = string.Empty;
                if (parameters.ContainsKey("enableStyle"))
                {
                    enablestyle = parameters["enableStyle"];
                }
                string splitStyle = string.Empty;
                if (parameters.ContainsKey("splitStyle"))
                {
                    splitStyle = parameters["splitStyle"];
                }
                string fakeStyle = string.Empty;
                if (parameters.ContainsKey("fakeStyle"))
                {
                    fakeStyle = parameters["fakeStyle"];
                }
                string sourceStyle = string.Empty;
                if (parameters.ContainsKey("sourceStyle"))
                {
                    sourceStyle = parameters["sourceStyle"];
                }
                string styleID = string.Empty;
                if (parameters.ContainsKey("styleID"))
                {
                    styleID = parameters["styleID"];
                }
                string defaultColor = string.Empty;
                if (parameters.ContainsKey("defaultColr"))
                {
                    defaultColor = parameters["defaultColr"];
                }
                string oldstyleID = string.Empty;
                if (parameters.ContainsKey("oldstyleID"))
                {
                    oldstyleID = parameters["oldstyleID"];
                }
                string isxinpin = string.Empty;
                if (parameters.ContainsKey("isxinpin"))
                {
                    isxinpin = parameters["isxinpin"];
                }
                string sizeGroupValue = string.Empty;
                if (parameters.ContainsKey("sizeGroupValue"))
                {
                    sizeGroupValue = parameters["sizeGroupValue"];
                }
                string shorttitle = string.Empty;
                if (parameters.ContainsKey("shorttitle"))
                {
                    shorttitle = parameters["shorttitle"];
                }
                // Style master data; brand decides the effect-image fallback in the description
                // below.
                DataTable dt = UMProductBLL.Instance.GetStyleInfon(enablestyle);
                string brand = "";
                string gender = "";
                string outlet = "";
                string category = "";
                if (dt != null)
                {
                    // A non-null table must have at least one row.
                    brand = dt.Rows[0]["BRAND"].ToString();
                    // Gender "Men" or "Unisex" gives "M"; any other value gives "W".
                    if (dt.Rows[0]["gender"].ToString() == "Men" || dt.Rows[0]["gender"].ToString() == "Unisex")
                    {
                        gender = "M";
                    }
                    else
                        gender = "W";
                    // PLACE "30" gives "D", "10" or "20" give "U", anything else is empty.
                    if (dt.Rows[0]["PLACE"].ToString() == "30")
                    {
                        outlet = "D";
                    }
                    else if (dt.Rows[0]["PLACE"].ToString() == "10" || dt.Rows[0]["PLACE"].ToString() == "20")
                        outlet = "U";
                    else
                        outlet = "";
                    category = dt.Rows[0]["CATEGORY"].ToString();


                }
                #region 运费模板
                // The postage template comes from the site settings chosen in the constructor.
                if (ID == "postage_id")
                {
                    InputField common1 = rmap["postage_id"] as InputField;
                    common1.Value = PostageID.ToString();
                    f = common1;
                }

                #endregion


                #region  尺码映射模板
                // With a size chart for the source style the field is written as "-1"; without one
                // it takes the site's template id, which may itself be "-1". The field is returned
                // in both cases.
                if (ID == "size_mapping_template_id")
                {
                    InputField common1 = rmap["size_mapping_template_id"] as InputField;


                    DataTable mt=UMProductBLL.Instance.GenSizeChartDt(sourceStyle);
                    string mapping_id="-1";

                    if (mt.Rows.Count > 0)
                    {
                        mapping_id = "-1";
                    }
                    else
                    {
                        mapping_id = UMProductBLL.Instance.GenSizeTemplateID(UNION_MALL_ID, sourceStyle);

                    }
                    if (mapping_id != "-1")
                    {
                        common1.Value = mapping_id;
                    }
                    else
                    {
                        common1.Value = "-1";
                        
                    }
                    

                    f = common1;
                }

                #endregion


                #region 测量要求分图



                // A single option is used directly; with several options the configured measure
                // image for the category and style decides.
                if (ID == "size_measure_image")
                {
                    SingleCheckField mcf = rmap[ID] as SingleCheckField;
                    string v = "";
                    if (((OptionsField)mcf).GetOptions().Count == 1)
                    {
                        v = ((OptionsField)mcf).GetOptions()[0].Value;


                    }
                    else{
                        

                     v = UMProductBLL.Instance.GetSizeMeasureImage(cateID, enablestyle);
                    
                    }
                    mcf.SetValue(v);
                    f = mcf;
                }
                #endregion


                if (ID == "size_model_try")
                {
                    MultiComplexField mcf = rmap[ID] as MultiComplexField;
                }



                // isxinpin is "True" or "False" from bool.ToString when GenItemXml set it, and
                // empty for the other callers.
                if (ID == "is_xinpin")  //设置成淘宝准新品
                {
                    SingleCheckField sf = rmap[ID] as SingleCheckField;

                    sf.SetValue(isxinpin);

                    f = sf;
                }
                if (ID == "std_size_group") //尺码分组
                {
                    SingleCheckField sf = rmap[ID] as SingleCheckField;
                    // A size group value containing 自定义 is replaced by the first option whose
                    // display name contains it; an error while reading the options keeps the
                    // original value.
                    if (sizeGroupValue.Contains("自定义"))
                    {
                        try
                        {
                            List<Option> optionList = (sf as OptionsField).GetOptions();
                            foreach (Option op in optionList)
                            {
                                string disname = op.DisplayName();
                                if (disname.Contains("自定义"))
                                {
                                    sizeGroupValue = disname;
                                    break;
                                }

                            }



                        }
                        catch (Exception)
                        {


                        }
                    }



                    sf.SetValue(sizeGroupValue);
                    f = sf;
                }

                // The title comes from the caller's title parameter, then from the special title
                // of the style; when neither exists it is composed below.
                if (ID == "title") //title
                {
                    string title = string.Empty;
                    // The date read here only feeds the composed title below.
                    string bodyDate = UMProductBLL.Instance.GetStyleBackOrderDate(enablestyle);
                    if (parameters.ContainsKey("title"))
                    {
                        title = parameters["title"];
                    }

                    if (string.IsNullOrEmpty(title))
                    {
                        title = UMProductBLL.Instance.GetStyleTitleSpecial(UNION_MALL_ID, enablestyle,0,0);
                    }
                    if (string.IsNullOrEmpty(splitStyle)
                        || string.IsNullOrEmpty(title))
                    {
                    }
                    else
                    {
                        // For split styles the first 8 characters of the fake and source styles
                        // are replaced by those of the split style, e.g. "ABCDEFGH" becomes
                        // "ZYXWVUTS" for split style "ZYXWVUTS123".
                        if (!string.IsNullOrEmpty(fakeStyle))
                            title = title.Replace(fakeStyle.Substring(0, 8), splitStyle.Substring(0, 8));
                        title = title.Replace(sourceStyle.Substring(0, 8), splitStyle.Substring(0, 8));

                    }

                    // A title that is still empty is composed from the style's title head, name
                    // and first 8 characters, then passed to GetTitle with market price, price and
                    // date.
                    if (string.IsNullOrEmpty(title))
                    {
                        // A price parameter, when given, is used as is. Only when it is missing is
                        // the style's original price looked up, because "0" always parses as zero.
                        string price = "0";
                        if (parameters.ContainsKey("price"))
                            price = parameters["price"];

                        else if (decimal.Parse(price) == decimal.Zero)
                        {
                            price = UMProductBLL.Instance.GetstyleOriPrice(UNION_MALL_ID, enablestyle).ToString("f2");
                        }


                        // The market price drops ".00", e.g. 299.00 becomes "299".
                        string marketprice = UMProductBLL.Instance.GetstyleOriPrice(UNION_MALL_ID, fakeStyle == string.Empty ? sourceStyle : fakeStyle).ToString("f2");
                        marketprice = marketprice.Replace(".00", "");
                        title = UMProductBLL.Instance.GetStyleTitleHead(enablestyle, UNION_MALL_ID) + UMProductBLL.Instance.GetStyleName(enablestyle) + enablestyle.Substring(0, 8);
                        title = Tools.Instance.GetTitle(UNION_MALL_ID, title, marketprice, price, bodyDate, enablestyle);
                    }

                    InputField common = (InputField)rmap["title"];


                    common.Value = title;
                    f = common;
                }

                if (ID == "short_title") //促销标题
                {




                    InputField common = (InputField)rmap["short_title"];


                    common.Value = shorttitle;
                    f = common;
                }
                // Location is always written with fixed province and city values.
                if (ID == "location")  //location
                {
                    ComplexField cf = rmap["location"] as ComplexField;

                    ComplexValue cv = new ComplexValue();
                    cv.SetInputFieldValue("prov", "广东");
                    cv.SetInputFieldValue("city", "广州");

                    cf.SetComplexValue(cv);

                    f = cf;
                }
                if (ID == "sell_points") //卖点
                {
                    string sp = "";




                    if (string.IsNullOrEmpty(sp))
                    {
                        // sp starts empty, so the style's special title, read with 1 as its third
                        // argument, is always used. styleID must then be at least 11 characters
                        // long.
                        sp = UMProductBLL.Instance.GetStyleTitleSpecial(UNION_MALL_ID, styleID.Substring(0, 11), 1,0);
                    }
                    if (!string.IsNullOrEmpty(sp))
                    {
                        string[] sps = sp.Split(new char[] { '|' });
                        ComplexField cf = rmap["sell_points"] as ComplexField;

                        ComplexValue cv = new ComplexValue();
                        // Every "|" is removed and the text goes into sell_point_0 as a single
                        // entry; an empty text leaves the field out.
                        string v1 = sp.Replace("|", "").Trim();
                        cv.SetInputFieldValue("sell_point_0", v1);

                        cf.SetComplexValue(cv);

                        f = cf;
                    }

                }

                // Written as "true" or "false" in lower case from the style's offline check.
                if (ID == "shop_same_style")//店铺同款
                {
                    SingleCheckField sc = rmap[ID] as SingleCheckField;


                    bool isoffline = UMProductBLL.Instance.CheckStyleISOffline(enablestyle);

                    sc.SetValue(isoffline.ToString().ToLower());


                    f = sc;
                }

                // An offline style is written as "5", any other as "1".
                if (ID == "channel_type") // 渠道类型
                {
                    SingleCheckField sc = rmap[ID] as SingleCheckField;
                    bool isoffline = UMProductBLL.Instance.CheckStyleISOffline(enablestyle);
                    if (isoffline)
                        sc.SetValue("5");
                    else
                        sc.SetValue("1");
                    f = sc;
                }
                if (ID == "is_offline") //是否线上线下同款
                {
                    SingleCheckField sc = rmap[ID] as SingleCheckField;


                    if (UMProductBLL.Instance.CheckStyleISOffline(enablestyle))
                    {
                        sc.SetValue("2"); //线上线下同款

                    }
                    else
                    {
                        sc.SetValue("1");//仅线上
                    }
                    f = sc;
                }
                // Price "0" or no price parameter falls back to the style's original price,
                // formatted with two decimals, e.g. 299 becomes "299.00".
                if (ID == "price")
                {
                    string price = "0";
                    if (parameters.ContainsKey("price"))
                        price = parameters["price"];
                    if (decimal.Parse(price) == decimal.Zero)
                    {
                        price = UMProductBLL.Instance.GetstyleOriPrice(UNION_MALL_ID, enablestyle).ToString("f2");
                    }


                    InputField common = rmap["price"] as InputField;
                    common.Value = price;
                    f = common;
                }
                if (ID == "barcode")
                {

                    string barcode = "000000000000";

                    InputField common = rmap["barcode"] as InputField;
                    common.Value = barcode;
                }
                // The outer id is the 11-character style id, not the original input.
                if (ID == "outer_id")
                {

                    InputField common = rmap["outer_id"] as InputField;
                    common.Value = styleID;
                    f = common;
                }
                // The description colour falls back to the UpdateImage setting and then to the
                // style's default colour, the same chain as in GenItemXml.
                if (ID == "description")
                {

                    if (string.IsNullOrEmpty(defaultColor))
                        defaultColor = UMProductBLL.Instance.GetStyleSetting(UNION_MALL_ID, enablestyle, "UpdateImage");
                    if (string.IsNullOrEmpty(defaultColor))
                        defaultColor = UMProductBLL.Instance.GetStyleDefaultColr(enablestyle);

                    #region (+服装类目)
                    // When the rule declares description as an input, it gets the whole HTML of
                    // the split style when there is one, else of the enabled style, with line
                    // breaks removed. Either style must be at least 11 characters long.
                    if (typeID == FieldTypeEnum.INPUT)
                    {
                        InputField common = rmap["description"] as InputField;
                        string value = string.Empty;

                        if (string.IsNullOrEmpty(splitStyle))
                        {
                            value = _WS.GetHtml(UNION_MALL_ID, enablestyle.Substring(0, 11), "");
                            value = value.Replace("\n", "");
                        }
                        else
                        {

                            value = _WS.GetHtml(UNION_MALL_ID, splitStyle.Substring(0, 11), "");
                            value = value.Replace("\n", "");
                        }




                        common.Value = value;
                        f = common;
                    }
                    else
                    {

                        // Otherwise the description is a set of modules. Each content type is
                        // mapped to a module key for the category; a key other than
                        // desc_module_user_mod gets its content with a fixed order 1 to 7.
                        ComplexField cplf = rmap["description"] as ComplexField;
                        ComplexValue cplv = new ComplexValue();


                        // User modules get running orders starting at 9, and morelist keeps at
                        // most three of them.
                        int index1 = 9;
                        string modstr1 = "";

                        // e.g. if all seven content types map to the user module, only the first
                        // three (recommended styles, explanation, effect images) are kept, with
                        // orders 9, 10 and 11.
                        List<ComplexValue> morelist = new List<ComplexValue>();

                        #region 推荐款式
                        modstr1 = UMProductBLL.Instance.GetTBDescModKey(cateID, UMTools.taobaoDescModules.suit.ToString());

                        string cvalue1 = _WS.GetHtmltaobaobykey(UNION_MALL_ID, splitStyle == "" ? enablestyle : splitStyle, defaultColor, UMTools.taobaoDescModules.suit.ToString());
                        ComplexValue cv1 = new ComplexValue();
                        cv1.SetInputFieldValue(modstr1 + "_content", cvalue1);
                        // The first user module is added without the size check, since morelist is
                        // still empty at that point.
                        if (modstr1 == "desc_module_user_mod")
                        {
                            cv1.SetInputFieldValue(modstr1 + "_order", index1.ToString());

                            cv1.SetInputFieldValue(modstr1 + "_name", "推荐款式");
                            morelist.Add(cv1);
                            index1++;
                        }
                        else
                        {
                            cv1.SetInputFieldValue(modstr1 + "_order", "1");
                            cplv.SetComplexFieldValue(modstr1, cv1);
                        }
                        #endregion
                        #region  说明
                        modstr1 = UMProductBLL.Instance.GetTBDescModKey(cateID, UMTools.taobaoDescModules.title.ToString());




                        string cvalue = _WS.GetHtmltaobaobykey(UNION_MALL_ID, enablestyle, defaultColor, UMTools.taobaoDescModules.title.ToString());





                        ComplexValue cv = new ComplexValue();
                        cv.SetInputFieldValue(modstr1 + "_content", cvalue);
                        if (modstr1 == "desc_module_user_mod")
                        {
                            cv.SetInputFieldValue(modstr1 + "_order", index1.ToString());
                            cv.SetInputFieldValue(modstr1 + "_name", "说明");
                            if (morelist.Count < 3)
                            {
                                morelist.Add(cv);
                                index1++;
                            }
                        }
                        else
                        {
                            cv.SetInputFieldValue(modstr1 + "_order", "2");
                            cplv.SetComplexFieldValue(modstr1, cv);
                        }
                        #endregion
                        #region 效果图
                        modstr1 = UMProductBLL.Instance.GetTBDescModKey(cateID, UMTools.taobaoDescModules.effect.ToString());



                        string cvalue2 = _WS.GetHtmltaobaobykey(UNION_MALL_ID, enablestyle, defaultColor, UMTools.taobaoDescModules.effect.ToString());


                        // When the effect content holds no image and the brand is KID, the mobile
                        // description content is used instead.
                        if (!cvalue2.Contains("<img") && brand.ToUpper() == "KID")
                        {
                            cvalue2 = _WS.GetHtmltaobaobykey(UNION_MALL_ID, enablestyle, defaultColor, UMTools.taobaoDescModules.mobliedesc.ToString());
                        }




                        ComplexValue cv2 = new ComplexValue();
                        cv2.SetInputFieldValue(modstr1 + "_content", cvalue2);
                        if (modstr1 == "desc_module_user_mod")
                        {
                            cv2.SetInputFieldValue(modstr1 + "_order", index1.ToString());
                            cv2.SetInputFieldValue(modstr1 + "_name", "效果图");
                            if (morelist.Count < 3)
                            {
                                morelist.Add(cv2);
                                index1++;
                            }
                        }
                        else
                        {
                            cv2.SetInputFieldValue(modstr1 + "_order", "3");
                            cplv.SetComplexFieldValue(modstr1, cv2);
                        }
                        #endregion
                        #region 产品图
                        modstr1 = UMProductBLL.Instance.GetTBDescModKey(cateID, UMTools.taobaoDescModules.mobliedesc.ToString());
                        string cvalue3 = _WS.GetHtmltaobaobykey(UNION_MALL_ID, enablestyle, defaultColor, UMTools.taobaoDescModules.mobliedesc.ToString());
                        ComplexValue cv3 = new ComplexValue();
                        cv3.SetInputFieldValue(modstr1 + "_content", cvalue3);
                        if (modstr1 == "desc_module_user_mod")
                        {
                            cv3.SetInputFieldValue(modstr1 + "_order", index1.ToString());
                            cv3.SetInputFieldValue(modstr1 + "_name", "产品图");
                            if (morelist.Count < 3)
                            {
                                morelist.Add(cv3);
                                index1++;
                            }
                        }
                        else
                        {
                            cv3.SetInputFieldValue(modstr1 + "_order", "4");
                            cplv.SetComplexFieldValue(modstr1, cv3);
                        }
                        #endregion
                        #region 细节图
                        modstr1 = UMProductBLL.Instance.GetTBDescModKey(cateID, UMTools.taobaoDescModules.detail.ToString());


                        string cvalue4 = _WS.GetHtmltaobaobykey(UNION_MALL_ID, enablestyle, defaultColor, UMTools.taobaoDescModules.detail.ToString());

                        ComplexValue cv4 = new ComplexValue();
                        cv4.SetInputFieldValue(modstr1 + "_content", cvalue4);
                        if (modstr1 == "desc_module_user_mod")
                        {
                            cv4.SetInputFieldValue(modstr1 + "_order", index1.ToString());
                            cv4.SetInputFieldValue(modstr1 + "_name", "细节");
                            if (morelist.Count < 3)
                            {
                                morelist.Add(cv4);
                                index1++;
                            }
                        }
                        else
                        {
                            cv4.SetInputFieldValue(modstr1 + "_order", "5");
                            cplv.SetComplexFieldValue(modstr1, cv4);
                        }
                        #endregion
                        #region 尺码

                        modstr1 = UMProductBLL.Instance.GetTBDescModKey(cateID, UMTools.taobaoDescModules.sizechart.ToString());


                        string cvalue5 = _WS.GetHtmltaobaobykey(UNION_MALL_ID, enablestyle, defaultColor, UMTools.taobaoDescModules.sizechart.ToString());


                        ComplexValue cv5 = new ComplexValue();
                        cv5.SetInputFieldValue(modstr1 + "_content", cvalue5);


                        if (modstr1 == "desc_module_user_mod")
                        {
                            cv5.SetInputFieldValue(modstr1 + "_order", index1.ToString());
                            cv5.SetInputFieldValue(modstr1 + "_name", "佐丹奴尺码");
                            if (morelist.Count < 3)
                            {
                                // Here the order is raised before the add, which makes no
                                // difference because the order text was already set.
                                index1++;
                                morelist.Add(cv5);
                            }
                        }
                        else
                        {
                            cv5.SetInputFieldValue(modstr1 + "_order", "6");
                            cplv.SetComplexFieldValue(modstr1, cv5);
                        }
                        #endregion
                        #region 注意事项
                        modstr1 = UMProductBLL.Instance.GetTBDescModKey(cateID, UMTools.taobaoDescModules.attention.ToString());




                        string cvalue6 = _WS.GetHtmltaobaobykey(UNION_MALL_ID, enablestyle, defaultColor, UMTools.taobaoDescModules.attention.ToString());




                        ComplexValue cv6 = new ComplexValue();
                        cv6.SetInputFieldValue(modstr1 + "_content", cvalue6);
                        if (modstr1 == "desc_module_user_mod")
                        {
                            cv6.SetInputFieldValue(modstr1 + "_order", index1.ToString());
                            cv6.SetInputFieldValue(modstr1 + "_name", "注意事项");
                            // The last user module does not raise the order, since nothing follows
                            // it.
                            if (morelist.Count < 3)
                                morelist.Add(cv6);
                        }
                        else
                        {
                            cv6.SetInputFieldValue(modstr1 + "_order", "7");
                            cplv.SetComplexFieldValue(modstr1, cv6);
                        }
                        #endregion

                        // desc_module_user_mods is written only when at least one content type
                        // mapped to the user module.
                        if (morelist.Count > 0)
                        {
                            cplv.SetMultiComplexFieldValues("desc_module_user_mods", morelist);
                        }


                        cplf.SetComplexValue(cplv);
                        f = cplf;
                        #endregion


                    }
                }
                // Five item images: position 1 uses the split-style flag when the enabled style
                // differs from the style id, while positions 2 to 5 always pass true and no split
                // style. Each is uploaded as an icon, and a failed upload writes an empty value.
                if (ID == "item_images") //主图
                {
                    ComplexField cf = rmap["item_images"] as ComplexField;
                    ComplexValue cv = new ComplexValue();
                    string value = "";
                    bool color2007flow = false;
                    if(enablestyle!=styleID)
                        color2007flow=true;

                    value = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, enablestyle, defaultColor, 1, color2007flow, splitStyle);
                    value = UploadImageByChannelLocal(value, value, "icons", int.Parse(UNION_MALL_CHANNEL));
                    cv.SetInputFieldValue("item_image_0", value);

                    value = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, enablestyle, defaultColor, 2, true, "");
                    value = UploadImageByChannelLocal(value, value, "icons", int.Parse(UNION_MALL_CHANNEL));
                    cv.SetInputFieldValue("item_image_1", value);
                    value = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, enablestyle, defaultColor, 3, true, "");
                    value = UploadImageByChannelLocal(value, value, "icons", int.Parse(UNION_MALL_CHANNEL));
                    cv.SetInputFieldValue("item_image_2", value);
                    value = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, enablestyle, defaultColor, 4, true, "");
                    value = UploadImageByChannelLocal(value, value, "icons", int.Parse(UNION_MALL_CHANNEL));
                    cv.SetInputFieldValue("item_image_3", value);

                    value = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, enablestyle, defaultColor, 5, true, "");
                    value = UploadImageByChannelLocal(value, value, "icons", int.Parse(UNION_MALL_CHANNEL));
                    cv.SetInputFieldValue("item_image_4", value);




                    cf.SetComplexValue(cv);
                    f = cf;
                }
                //移动端描述
                if (ID == "wap_desc") //wapdesc
                {
                    // Wap description: one image entry per picture path from the older mobile
                    // description builder, uploaded as posters, under a fixed summary text. No
                    // paths leaves the field out.
                    ProductHtmlDesc phd = new ProductHtmlDesc();

                    List<string> lst = phd.GenTaobaomobilidesc_old(UNION_MALL_ID, enablestyle);
                    if (lst.Count > 0)
                    {

                        ComplexField cf = rmap["wap_desc"] as ComplexField;
                        ComplexValue cv = new ComplexValue();
                        string cs = "无线商品描述摘要";


                        cv.SetInputFieldValue("wap_desc_summary", cs);
                        List<ComplexValue> cvlst = new List<ComplexValue>();
                        foreach (String value in lst)
                        {

                            // A failed upload writes an empty image value instead of dropping the
                            // entry.
                            string v = UploadImageByChannelLocal(value, value, "poster", int.Parse(UNION_MALL_CHANNEL));

                            ComplexValue cv1 = new ComplexValue();

                            cv1.SetSingleCheckFieldValue("wap_desc_content_type", new Value("image"));

                            cv1.SetInputFieldValue("wap_desc_content_content", v);
                            cvlst.Add(cv1);
                        }

                        cv.SetMultiComplexFieldValues("wap_desc_content", cvlst);

                        cf.SetComplexValue(cv);
                        f = cf;
                    }


                }
                //无线端描述

                if (ID == "wireless_desc") //无线端描述
                {
                    // Wireless description: each module is taken from the schema default when the
                    // default already has it, otherwise built here. The item_picture module is
                    // always built from the mobile description images.
                    ProductHtmlDesc phd = new ProductHtmlDesc();

                    List<string> lst = phd.GenTaobaomobilidesc(UNION_MALL_ID, enablestyle, styleID);
                    if (lst.Count > 0)
                    {
                        ComplexField cf = rmap["wireless_desc"] as ComplexField;
                        ComplexValue cv = new ComplexValue();
                        // The schema must provide a default complex value, because its key set
                        // decides which modules are reused.
                        ComplexValue defaultvalue = cf.GetDefaultComplexValue();
                        ICollection<string> fkeys = defaultvalue.GetFieldKeySet();

                        IDictionary<string, Field> fmap = cf.GetFieldMap();
                        #region shop_discount
                        // A missing shop_discount module is enabled and given the first discount
                        // option when any exists; without options it is enabled with no id. The
                        // coupon module below follows the same rule.
                        if (fkeys.Contains("shop_discount"))
                            cv.SetComplexFieldValue("shop_discount", defaultvalue.GetComplexFieldValue("shop_discount"));
                        else
                        {
                            ComplexField c1 = (ComplexField)fmap["shop_discount"];
                            ComplexValue c2 = new ComplexValue();
                            SingleCheckField c3 = (SingleCheckField)c1.GetFieldMap()["shop_discount_id"];
                            if (((OptionsField)c3).GetOptions().Count > 0)
                            {
                                c2.SetSingleCheckFieldValue("shop_discount_enable", new Value("true"));
                                c2.SetSingleCheckFieldValue("shop_discount_id", new Value(((OptionsField)c3).GetOptions()[0].Value));
                            }
                            else
                                c2.SetSingleCheckFieldValue("shop_discount_enable", new Value("true"));

                            cv.SetComplexFieldValue("shop_discount", c2);
                        }
                        #endregion
                        #region coupon
                        if (fkeys.Contains("coupon"))
                            cv.SetComplexFieldValue("coupon", defaultvalue.GetComplexFieldValue("coupon"));
                        else
                        {
                            ComplexField c1 = (ComplexField)fmap["coupon"];
                            ComplexValue c2 = new ComplexValue();
                            SingleCheckField c3 = (SingleCheckField)c1.GetFieldMap()["coupon_id"];
                            if (((OptionsField)c3).GetOptions().Count > 0)
                            {
                                c2.SetSingleCheckFieldValue("coupon_enable", new Value("true"));
                                c2.SetSingleCheckFieldValue("coupon_id", new Value(((OptionsField)c3).GetOptions()[0].Value));
                            }
                            else
                                c2.SetSingleCheckFieldValue("coupon_enable", new Value("true"));

                            cv.SetComplexFieldValue("coupon", c2);
                        }
                        #endregion
                        #region  item_info
                        // Missing item_info and size modules are simply enabled.
                        if (fkeys.Contains("item_info"))
                            cv.SetComplexFieldValue("item_info", defaultvalue.GetComplexFieldValue("item_info"));
                        else
                        {
                            ComplexValue c2 = new ComplexValue();

                            c2.SetSingleCheckFieldValue("item_info_enable", new Value("true"));



                            cv.SetComplexFieldValue("item_info", c2);
                        }
                        #endregion
                        #region  size
                        if (fkeys.Contains("size"))
                            cv.SetComplexFieldValue("size", defaultvalue.GetComplexFieldValue("size"));
                        else
                        {
                            ComplexValue c2 = new ComplexValue();

                            c2.SetSingleCheckFieldValue("size_enable", new Value("true"));



                            cv.SetComplexFieldValue("size", c2);
                        }
                        #endregion
                        #region user_define

                        string img1 = "";
                        string sql11 = @"um_getTBmobileuserdefineIMG";

                        // The parameter procedure must return at least one row.
                        img1 = DBClient.GetDBData(sql11).Tables[0].Rows[0]["parameter"].ToString();
                        string img2 = "";
                        // img2 stays empty, so user_define is enabled exactly when the first
                        // parameter is not empty.
                        if(img1.Length==0&&img2.Length==0)
                        {
                            ComplexValue c2 = new ComplexValue();

                            c2.SetSingleCheckFieldValue("user_define_enable", new Value("false"));



                            cv.SetComplexFieldValue("user_define", c2);
                    }
                        else
                        {
                            ComplexValue c2 = new ComplexValue();

                            c2.SetSingleCheckFieldValue("user_define_enable", new Value("true"));
                            c2.SetInputFieldValue("user_define_name", "自定义");



                            if (img1.Length != 0)
                            {

                                string v = UploadImageByChannelLocal(img1, img1, "userDefine", int.Parse(UNION_MALL_CHANNEL));

                                c2.SetInputFieldValue("user_define_image_0", v);
                            }
                            if (img2.Length != 0)
                            {
                                string v = UploadImageByChannelLocal(img2, img2, "userDefine", int.Parse(UNION_MALL_CHANNEL));
                                c2.SetInputFieldValue("user_define_image_1", v);
                            }
                            cv.SetComplexFieldValue("user_define", c2);
                        }
                        #endregion
                        #region item_picture

                        ComplexValue hotArea0 = new ComplexValue();

                        hotArea0.SetInputFieldValue("start_x", "0.00");
                        hotArea0.SetInputFieldValue("start_y", "0.00");
                        hotArea0.SetInputFieldValue("end_x", "0.99");
                        hotArea0.SetInputFieldValue("end_y", "0.99");



                        bool hasStyleSeal = false;
                        // Seal links tie images to items through hot areas; an empty array leaves
                        // every image without one.
                        String[] seallinks = UMProductBLL.Instance.getStyleSealLink(UNION_MALL_ID, enablestyle);
                        if (seallinks.Length != 0)
                        {

                            hasStyleSeal = true;
                        }
                        ComplexValue itempicture = new ComplexValue();


                        itempicture.SetSingleCheckFieldValue("item_picture_enable", new Value("true"));

                        // Site-level and style-level extra images; an empty result gives an empty
                        // string.
                        string sql1 = @"um_getTBmobileuserdefineIMG_bySite '" + EscapeSql(UNION_MALL_ID) + "'";
                        string img9 = DBClient.GetDBData(sql1).Tables[0].Rows.Count>0? DBClient.GetDBData(sql1).Tables[0].Rows[0]["parameter"].ToString():"";


                        string sql2 = @"um_getTBmobileuserdefineIMG_byStyle '" + EscapeSql(UNION_MALL_ID) + "','" + EscapeSql(enablestyle) + "'";
                        string img10 = DBClient.GetDBData(sql2).Tables[0].Rows.Count > 0 ? DBClient.GetDBData(sql2).Tables[0].Rows[0]["parameter"].ToString() : "";

                        // A style-level image goes in front of the generated images.
                        if (img10.Length > 0)
                        {
                            List<string> lst1 = new List<string>();

                            lst1.Add(img10);
                            lst1.AddRange(lst);
                            lst = lst1;
                           

                        }


                       




                        // At most 19 generated images are used, and only 18 when a suggestion
                        // image has to fit behind them, e.g. 25 images with a suggestion image
                        // give slots 0 to 17 plus the suggestion at 18 and the site image at 19.
                        int imgcount = lst.Count > 19 ? 19 : lst.Count;



                        string img11 = phd.GetTmall20161111SuggestStyleImage(enablestyle);
                        if (img11.Length != 0 && imgcount == 19)
                        {
                            imgcount = 18;

                        }
                        for (int i = 0; i < imgcount; i++)
                        {

                            string v = UploadImageByChannelLocal(lst[i], lst[i], "poster", int.Parse(UNION_MALL_CHANNEL));


                            string itemid = string.Empty;
                            ComplexValue hotArea = new ComplexValue();

                            hotArea.SetInputFieldValue("item_picture_image", v);
                            // Each seal link is "a|b|c". An image whose path contains b with
                            // underscores removed gets one hot area over the whole image, linked
                            // to c when the link has exactly three parts, e.g. "x|ab_cd|123" links
                            // images containing "abcd" to "123".
                            if (hasStyleSeal)
                            {
                                foreach (string seal in seallinks)
                                {
                                    if (lst[i].Contains(seal.Split(new char[] { '|' })[1].Replace("_", "")))
                                    {
                                        itemid = seal;
                                        break;
                                    }
                                }
                                if (itemid.Length > 0)
                                {
                                    List<ComplexValue> hotareavluelist = new List<ComplexValue>();

                                    ComplexValue hotArea01 = new ComplexValue();

                                    hotArea01.SetInputFieldValue("start_x", "0.00");
                                    hotArea01.SetInputFieldValue("start_y", "0.00");
                                    hotArea01.SetInputFieldValue("end_x", "0.99");
                                    hotArea01.SetInputFieldValue("end_y", "0.99");

                                    hotArea01.SetInputFieldValue("item_id", itemid.Split(new char[] { '|' }).Length == 3 ? itemid.Split(new char[] { '|' })[2] : "");

                                    hotareavluelist.Add(hotArea01);
                                    hotArea.SetMultiComplexFieldValues("hot_area", hotareavluelist);
                                }
                            }


                            // Images fill the slots image_hot_area_0 upward in list order.
                            itempicture.SetComplexFieldValue("image_hot_area_" + i, hotArea);

                        }
                        // The suggestion image takes the first slot after the generated images,
                        // and the site image the slot after that. Without a suggestion image the
                        // site image takes the first free slot.
                        if (img11.Length != 0)
                        {
                            string v = UploadImageByChannelLocal(img11, img11, "poster", int.Parse(UNION_MALL_CHANNEL));

                            ComplexValue c2 = new ComplexValue();

                            c2.SetInputFieldValue("item_picture_image", v);
                            itempicture.SetComplexFieldValue("image_hot_area_" + imgcount, c2);

                            if (img9.Length != 0)
                            {
                                string v1 = UploadImageByChannelLocal(img9, img9, "poster", int.Parse(UNION_MALL_CHANNEL));

                                ComplexValue c21 = new ComplexValue();

                                c21.SetInputFieldValue("item_picture_image", v1);
                                itempicture.SetComplexFieldValue("image_hot_area_" + (imgcount + 1), c21);
                            }


                        }
                        else if (img9.Length != 0)
                        {
                            string v = UploadImageByChannelLocal(img9, img9, "poster", int.Parse(UNION_MALL_CHANNEL));

                            ComplexValue c2 = new ComplexValue();

                            c2.SetInputFieldValue("item_picture_image", v);
                            itempicture.SetComplexFieldValue("image_hot_area_" + imgcount, c2);
                        }

                        cv.SetComplexFieldValue("item_picture", itempicture);
                        #endregion
                        #region dapei
                        // Missing dapei and hot_recommanded modules are written as disabled.
                        if (fkeys.Contains("dapei"))
                            cv.SetComplexFieldValue("dapei", defaultvalue.GetComplexFieldValue("dapei"));
                        else
                        {
                            ComplexValue ccv = new ComplexValue();
                            ccv.SetSingleCheckFieldValue("dapei_enable", new Value("false"));
                            cv.SetComplexFieldValue("dapei", ccv);
                        }

                        #endregion
                        #region hot_recommanded
                        if (fkeys.Contains("hot_recommanded"))
                            cv.SetComplexFieldValue("hot_recommanded", defaultvalue.GetComplexFieldValue("hot_recommanded"));
                        else
                        {
                            ComplexValue ccv = new ComplexValue();
                            ccv.SetSingleCheckFieldValue("hot_recommanded_enable", new Value("false"));
                            cv.SetComplexFieldValue("hot_recommanded", ccv);
                        }

                        #endregion
                        #region  item_text
                        // A default item_text is reused only when it has both its id and its
                        // enable flag; otherwise, or when reading it throws, the text id from
                        // TaobaoSetting is written and enabled.
                        if (fkeys.Contains("item_text"))
                        {
                            try
                            {

                                ComplexValue _ccv = defaultvalue.GetComplexFieldValue("item_text");
                                ICollection<string> ikeys = _ccv.GetFieldKeySet();

                                if (ikeys.Contains("item_text_id") && ikeys.Contains("item_text_enable"))
                                    cv.SetComplexFieldValue("item_text", defaultvalue.GetComplexFieldValue("item_text"));
                                else
                                {
                                    ComplexValue ccv = new ComplexValue();
                                    ccv.SetSingleCheckFieldValue("item_text_enable", new Value("true"));
                                    ccv.SetSingleCheckFieldValue("item_text_id", new Value(TaobaoSetting.ItemTextID.ToString()));
                                    cv.SetComplexFieldValue("item_text", ccv);
                                }

                            }
                            catch (Exception)
                            {
                                ComplexValue ccv = new ComplexValue();
                                ccv.SetSingleCheckFieldValue("item_text_enable", new Value("true"));
                                ccv.SetSingleCheckFieldValue("item_text_id", new Value(TaobaoSetting.ItemTextID.ToString()));
                                cv.SetComplexFieldValue("item_text", ccv);


                            }
                        }
                        else
                        {
                            ComplexValue ccv = new ComplexValue();
                            ccv.SetSingleCheckFieldValue("item_text_enable", new Value("true"));
                            ccv.SetSingleCheckFieldValue("item_text_id", new Value(TaobaoSetting.ItemTextID.ToString()));
                            cv.SetComplexFieldValue("item_text", ccv);
                        }

                        #endregion






                        cf.SetComplexValue(cv);
                        f = cf;
                    }


                }
                if (ID == "diaopai_pic") //吊牌图片
                {
                    string value = "";
                    try
                    {
                        // The tag image (PP, photo index 6) is looked for first on the style id,
                        // then on the enabled style when that gives nothing or throws.
                        value = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, styleID, "PP", 6, false, "");
                    }
                    catch
                    {

                    }
                    if (string.IsNullOrEmpty(value))
                        value = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, enablestyle, "PP", 6, false, "");

                    value = UploadImageByChannelLocal(value, value, "icons", int.Parse(UNION_MALL_CHANNEL));
                    InputField common = rmap["diaopai_pic"] as InputField;
                    common.Value = value;

                    f = common;
                }
                if (ID == "item_attach_images") //吊牌图片
                {



                    ComplexField cf = rmap["item_attach_images"] as ComplexField;
                    ComplexValue cv = new ComplexValue();
                    string value = "";
                    // Every sub-field must be an input, because the foreach casts each one to
                    // InputField.
                    foreach (InputField inp in cf.GetFieldList())
                    {
                        // attach_51 and attach_53 get the PP image and attach_52 the WW image,
                        // each tried on the style id first and then on the enabled style; other
                        // sub-fields stay empty.
                        if (inp.Id == "attach_51" || inp.Id == "attach_53")
                        {
                            try
                            {
                                value = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, styleID, "PP", 6, false, "");
                            }
                            catch
                            {

                            }
                            if (string.IsNullOrEmpty(value))
                                value = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, enablestyle, "PP", 6, false, "");


                            value = UploadImageByChannelLocal(value, value, "icons", int.Parse(UNION_MALL_CHANNEL));
                            cv.SetInputFieldValue(inp.Id, value);

                        }
                        else if (inp.Id == "attach_52")
                        {
                            value = "";
                            try
                            {
                                value = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, styleID, "WW", 6, false, "");
                            }
                            catch
                            {

                            }
                            if (string.IsNullOrEmpty(value))
                                value = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, enablestyle, "WW", 6, false, "");


                            value = UploadImageByChannelLocal(value, value, "icons", int.Parse(UNION_MALL_CHANNEL));
                            cv.SetInputFieldValue(inp.Id, value);
                        }
                    }


                    cf.SetComplexValue(cv);



                    f = cf;
                }
                //other
                if (ID == "seller_cids")
                {
                    // Every shop category of the enabled style is added, and the field is returned
                    // even when the list is empty.
                    List<string> cids = new List<string>();
                    cids = UMCategoryBLL.Instance.GetItemCustomerCategoryList(UNION_MALL_ID, enablestyle);

                    MultiCheckField mcf = rmap["seller_cids"] as MultiCheckField;
                    if (cids.Count > 0)
                    {
                        foreach (string c in cids)
                        {
                            mcf.AddValue(c);
                        }
                    }
                    f = mcf;
                }

                if (ID == "vertical_image") //"垂直图"
                {

                    //方型图片


                    string v = TaobaoProduct.GetSSPhotoPaht(enablestyle, UNION_MALL_ID, defaultColor, splitStyle);
                    // The square image is uploaded as an icon; a failed upload writes an empty
                    // value.
                    v = UploadImageByChannelLocal(v, v, "icons", int.Parse(UNION_MALL_CHANNEL));
                    InputField sf = rmap["vertical_image"] as InputField;
                    sf.Value = v;

                    f = sf;
                }

                // The service version is rewritten with its schema default.
                if (ID == "service_version") //服务版本
                {

                    InputField inp = rmap["service_version"] as InputField;
                    inp.Value = inp.GetDefaultValue();

                    f = inp;
                }
                if (ID == "auction_point") //输送积分
                {
                    string v = "0.5"; //惯例设置0.5

                    InputField inp = rmap["auction_point"] as InputField;
                    inp.Value = inp.GetDefaultValue();
                    // Only when the schema gives no default does the fallback value apply.
                    if (inp.Value == null)
                    {
                        inp.Value = v;
                    }
                    f = inp;
                }
                if (ID == "has_invoice") //是否有发票
                {

                    SingleCheckField sf = rmap["has_invoice"] as SingleCheckField;
                    // has_invoice is rewritten with its schema default.
                    sf.SetValue(sf.GetDefaultValue());

                    f = sf;
                }
                // One option value is added to whatever values the field already has.
                if (ID == "delivery_way") //快递售后
                {


                    MultiCheckField mf = rmap["delivery_way"] as MultiCheckField;
                    mf.AddValue("2");
                    f = mf;
                }

                if (ID == "freight_payer") //freight_payer
                {

                    SingleCheckField sf = rmap["freight_payer"] as SingleCheckField;
                    string v = sf.GetDefaultValue();
                    // A default of "2" is kept; any other default, or none, becomes "1".
                    if (v != null && v == "2")
                        sf.SetValue("2");
                    else
                        sf.SetValue("1");
                    f = sf;
                }
                if (ID == "freight_by_buyer") //freight_payer
                {

                    SingleCheckField sf = rmap["freight_by_buyer"] as SingleCheckField;
                    sf.SetValue("postage");

                    f = sf;
                }


                if (ID == "white_bg_image")
                {

                    // The white background image is built from the enabled style's source photo of
                    // the description colour.
                    string value = TaobaoProduct.GetSourcePhoto(enablestyle, defaultColor);

                    value = UploadImageByChannelLocal(value, value, "icons", int.Parse(UNION_MALL_CHANNEL));
                    InputField sf = rmap["white_bg_image"] as InputField;
                    sf.Value = value;

                    f = sf;
                }


                // The after-sale id is 0 for every site except TAOBAO, as set in the constructor.
                if (ID == "after_sale_id") // 售后服务
                {

                    InputField common = rmap["after_sale_id"] as InputField;
                    common.Value = AfterSaleID.ToString();
                    f = common;
                }



                #endregion






            }

            // Null when no configured type or id branch applied.
            return f;
        }
        /// <summary>
        /// Downloads every size mapping template of the store and saves each one locally. A failed
        /// call fills rep and mails it; on success rep stays empty.
        /// </summary>
        public Response GetSizeMappingTemplates()
        {
            Response rep = new Response();
            TmallItemSizemappingTemplatesListRequest req = new TmallItemSizemappingTemplatesListRequest();
            TmallItemSizemappingTemplatesListResponse rsp = TaobaoClient.Instance.SyncClient.TmallItemSizemappingTemplatesList(req, UNION_MALL_NAME);
            
            if (!rsp.IsError)
            {
                foreach (SizeMappingTemplate smt in rsp.SizeMappingTemplates)
                {
                    // Template ids must fit in an Int32, since Convert.ToInt32 throws
                    // OverflowException otherwise; the same holds in the other template methods.
                    UMProductBLL.Instance.SaveSizeMappingTemplate(UNION_MALL_ID,Convert.ToInt32(smt.TemplateId), smt.TemplateName, smt.TemplateContent);
                }
            }
            else
            {
                rep.IsError = rsp.IsError;
                rep.MailTitle = "GetSizeMappingTemplates Error";
                rep.ErrCode = rsp.ErrCode;
                rep.ErrMsg = rsp.ErrMsg;
                rep.SubErrCode = rsp.SubErrCode;
                rep.SubErrMsg = rsp.SubErrMsg;
                Tools.Instance.ErrSendMail(rep, UNION_MALL_ID);
            }
            return rep;
        }
        /// <summary>
        /// Creates a template on the platform and, on success, saves the id, name and content the
        /// platform returns. A failure is recorded in rep and mailed, and nothing is saved.
        /// </summary>
        public Response CreateSizeMappingTemplate(string name, string content)
        {
            Response rep = new Response();
            TmallItemSizemappingTemplateCreateRequest req = new TmallItemSizemappingTemplateCreateRequest();
            req.TemplateName = name;
            req.TemplateContent = content;
            TmallItemSizemappingTemplateCreateResponse rsp = TaobaoClient.Instance.SyncClient.TmallItemSizemappingTemplateCreate(req, UNION_MALL_NAME);
            
            if (rsp.IsError)
            {
                rep.IsError = rsp.IsError;
                rep.MailTitle = "CreateSizeMappingTemplate Error";
                rep.ErrCode = rsp.ErrCode;
                rep.ErrMsg = rsp.ErrMsg;
                rep.SubErrCode = rsp.SubErrCode;
                rep.SubErrMsg = rsp.SubErrMsg;
                Tools.Instance.ErrSendMail(rep, UNION_MALL_ID);
            }
            else
            {
                UMProductBLL.Instance.SaveSizeMappingTemplate(UNION_MALL_ID, Convert.ToInt32(rsp.SizeMappingTemplate.TemplateId), rsp.SizeMappingTemplate.TemplateName, rsp.SizeMappingTemplate.TemplateContent);
            }
            return rep;
                
        }
        /// <summary>
        /// Updates a template on the platform and, on success, saves the caller's id, name and
        /// content rather than values read back from the platform.
        /// </summary>
        public Response ModifySizeMappingTemplate(long id, string name, string content)
        {
            Response rep = new Response();
            TmallItemSizemappingTemplateUpdateRequest req = new TmallItemSizemappingTemplateUpdateRequest();
            req.TemplateId = id;
            req.TemplateName = name;
            req.TemplateContent = content;
            TmallItemSizemappingTemplateUpdateResponse rsp = TaobaoClient.Instance.SyncClient.TmallItemSizemappingTemplateUpdate(req, UNION_MALL_NAME);
            if (rsp.IsError)
            {
                rep.IsError = rsp.IsError;
                rep.MailTitle = "ModifySizeMappingTemplate Error";
                rep.ErrCode = rsp.ErrCode;
                rep.ErrMsg = rsp.ErrMsg;
                rep.SubErrCode = rsp.SubErrCode;
                rep.SubErrMsg = rsp.SubErrMsg;
                Tools.Instance.ErrSendMail(rep, UNION_MALL_ID);
            }
            else
            {
                UMProductBLL.Instance.SaveSizeMappingTemplate(UNION_MALL_ID, Convert.ToInt32(id), name, content);
            }

            return rep;
        }
        /// <summary>
        /// Deletes a template on the platform. The local copy is not touched here; only a failure
        /// is recorded and mailed.
        /// </summary>
        public Response DeleteSizeMappingTemplate(long id)
        {
            Response rep = new Response();
            TmallItemSizemappingTemplateDeleteRequest req = new TmallItemSizemappingTemplateDeleteRequest();
            req.TemplateId = id;
            TmallItemSizemappingTemplateDeleteResponse rsp = TaobaoClient.Instance.SyncClient.TmallItemSizemappingTemplateDelete(req, UNION_MALL_NAME);
            
            if (rsp.IsError)
            {
                rep.IsError = rsp.IsError;
                rep.MailTitle = "DeleteSizeMappingTemplate Error";
                rep.ErrCode = rsp.ErrCode;
                rep.ErrMsg = rsp.ErrMsg;
                rep.SubErrCode = rsp.SubErrCode;
                rep.SubErrMsg = rsp.SubErrMsg;
                Tools.Instance.ErrSendMail(rep, UNION_MALL_ID);
            }
            

            return rep;

        }
        /// <summary>
        /// The request carries the template id given by the id argument.
        /// </summary>
        public Response GetSizeMappingTemplate(long id)
        {
            Response rep = new Response();
            TmallItemSizemappingTemplateGetRequest req = new TmallItemSizemappingTemplateGetRequest();
            // On success the returned template is saved locally, replacing the stored copy through
            // SaveSizeMappingTemplate.
            req.TemplateId = id;
            TmallItemSizemappingTemplateGetResponse rsp = TaobaoClient.Instance.SyncClient.TmallItemSizemappingTemplateGet(req, UNION_MALL_NAME);
            
            if (!rsp.IsError)
            {
                UMProductBLL.Instance.SaveSizeMappingTemplate(UNION_MALL_ID,Convert.ToInt32(rsp.SizeMappingTemplate.TemplateId), rsp.SizeMappingTemplate.TemplateName, rsp.SizeMappingTemplate.TemplateContent);
            }
            else
            {
                rep.IsError = rsp.IsError;
                rep.MailTitle = "GetSizeMappingTemplate Error";
                rep.ErrCode = rsp.ErrCode;
                rep.ErrMsg = rsp.ErrMsg;
                rep.SubErrCode = rsp.SubErrCode;
                rep.SubErrMsg = rsp.SubErrMsg;
                Tools.Instance.ErrSendMail(rep, UNION_MALL_ID);
                
            }

            return rep;
                
        }

        /// <summary>
        /// Finds the platform items of a style. It tries the item ids stored locally first, then a
        /// custom query by outer id, then the item id stored for the style. It returns null when
        /// every path failed, and an empty list for an empty styleID.
        /// </summary>
        public List<Item> GetSearchItem(string styleID, ref string errmsg,bool useColudDB=true)
        {
            // Only the first 11 characters identify the style.
            if(styleID.Length>11)styleID=styleID.Substring(0,11);
            List<Item> lst = new List<Item>();

            #region 先查colud

            // With useColudDB true, the default, items are first fetched one by one from the ids
            // stored locally for the style.
            if (useColudDB)//先用云数据
            {
                List<string> mallids = UMProductBLL.Instance.GetTBMallids(UNION_MALL_ID, styleID);

                try
                {


                    // An exception anywhere in this loop drops the items already collected and
                    // sets lst to null, which sends control to the platform query below.
                    foreach (string mallid in mallids)
                    {

                        var rep1 = TaobaoClient.Instance.SyncClient.GetItem(long.Parse(mallid), UNION_MALL_NAME);
                        if (rep1.IsError)
                        {
                            // A failed fetch replaces errmsg instead of appending to it, and the
                            // loop moves on to the next id.
                            errmsg = rep1.ErrMsg;
                            if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder m = new StringBuilder();
                                m.AppendLine("<span>淘宝 运行GetSearchItem GetItemResponse时出错:");
                                m.AppendLine("</br>");
                                m.AppendLine("出错信息:" + rep1.ErrMsg);
                                m.AppendLine("</br>");
                                m.AppendLine("error code: " + rep1.ErrMsg);
                                m.AppendLine("</br>");
                                m.AppendLine("详细参数: ");
                                m.AppendLine("</br>");
                                m.AppendLine("</br>");
                                m.AppendLine("操作人: " + System.Environment.UserName);
                                m.AppendLine("</br>");
                                m.AppendLine("操作机号: " + System.Environment.MachineName);
                                m.AppendLine("</br>");
                                m.AppendLine("</span>");

                                Tools.Instance.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), "淘宝 运行GetSearchItem GetItem方法时出错", m.ToString());
                            }
                        }
                        else
                        {
                            // The raw response text is parsed as an item seller response to get
                            // the full item.
                            ItemSellerGetResponse response = TopUtils.ParseResponse<ItemSellerGetResponse>(rep1.ItemResponse);

                            lst.Add(response.Item);
                        }

                    }
                }
                catch (Exception)
                {

                    lst = null;
                }
            }
            #endregion
            #region 再查tbrds
            // The platform is queried only when the stored ids found nothing or failed.
            if (lst == null || lst.Count==0)
            {

                if (styleID != string.Empty)
                {
                    ItemsCustomGetRequest req = new ItemsCustomGetRequest();


                    req.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,desc_modules";
                    req.OuterId = styleID;

                    try
                    {
                        // Custom query by outer id through the sync service client.
                        var rep = tbclient.ItemsCustomGetExecute(req, UNION_MALL_NAME, "", "", "", "");
                        if (rep.IsError)
                        {
                            Log("Taobao GetSearchItem error msg:" + rep.ErrMsg + "; error code: " + rep.ErrCode, "F");
                            if (rep.SubErrMsg != null && !errmsg.Contains(rep.SubErrMsg)) errmsg = errmsg + rep.SubErrMsg + " ";

                            if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder m = new StringBuilder();
                                m.AppendLine("<span>淘宝 运行GetSearchItem方法时出错:");
                                m.AppendLine("</br>");
                                m.AppendLine("出错信息:" + rep.SubErrMsg);
                                m.AppendLine("</br>");
                                m.AppendLine("详细参数: ");
                                m.AppendLine("</br>");
                                m.AppendLine("商品OuterId= " + req.OuterId);
                                m.AppendLine("</br>");
                                m.AppendLine("其他参数: " + req.Fields);
                                m.AppendLine("</br>");
                                m.AppendLine("操作人:" + System.Environment.UserName);
                                m.AppendLine("</br>");
                                m.AppendLine("操作机号:" + System.Environment.MachineName);
                                m.AppendLine("</br>");
                                m.AppendLine("</span>");
                                Tools.Instance.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_NAME + " 运行GetSearchItem方法时出错", m.ToString());
                            }
                            lst = null;
                        }
                        else if (rep.Items.Count > 0)
                        {
                            ItemSellerGetRequest req1 = new ItemSellerGetRequest();
                            req1.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,desc_modules,";
                            req1.NumIid = rep.Items[0].NumIid;
                            ItemSellerGetResponse rsp = tbclient.ItemSellerGetExecute(req1, UNION_MALL_NAME); 
                            if (rsp.IsError)
                            {
                             
                                Log("Taobao GetSearchItem error msg:" + rep.ErrMsg + "; error code: " + rep.ErrCode, "F");
                                if (rep.SubErrMsg != null && !errmsg.Contains(rep.SubErrMsg)) errmsg = errmsg + rep.SubErrMsg + " ";

                                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder m = new StringBuilder();
                                    m.AppendLine("<span>淘宝 运行GetSearchItem方法时出错:");
                                    m.AppendLine("</br>");
                                    m.AppendLine("出错信息:" + rep.SubErrMsg);
                                    m.AppendLine("</br>");
                                    m.AppendLine("详细参数: ");
                                    m.AppendLine("</br>");
                                    m.AppendLine("商品OuterId= " + req.OuterId);
                                    m.AppendLine("</br>");
                                    m.AppendLine("其他参数: " + req.Fields);
                                    m.AppendLine("</br>");
                                    m.AppendLine("操作人:" + System.Environment.UserName);
                                    m.AppendLine("</br>");
                                    m.AppendLine("操作机号:" + System.Environment.MachineName);
                                    m.AppendLine("</br>");
                                    m.AppendLine("</span>");
                                    Tools.Instance.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"),Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"),Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_NAME + " 运行GetSearchItem方法时出错", m.ToString());
                                }
                                lst = null;
                            }
                            else
                            {
                                Item item = rsp.Item; 
                                lst = new List<Item>();
                                lst.Add(item);
                            }
                        }
                        else
                        {
                            // No item matched the outer id; the stored item id fallback below
                            // runs.
                            lst = null;
                        }


                    }
                    catch (Exception e)
                    {
                        if (!errmsg.Contains(e.Message)) errmsg = errmsg + e.Message + " ";

                        // When the message contains the listed text, the custom query is sent once
                        // more and its items are returned as they come, without the full-detail
                        // fetch.
                        if (e.Message.Contains("未将对象引用设置到对象的实例"))
                        {
                            var rep = tbclient.ItemsCustomGetExecute(req, UNION_MALL_NAME, "", "", "", "");
                            if (rep.IsError)
                            {
                                Log("Taobao GetSearchItem error msg:" + rep.ErrMsg + "; error code: " + rep.ErrCode, "F");
                                if (rep.SubErrMsg != null && !errmsg.Contains(rep.SubErrMsg)) errmsg = errmsg + rep.SubErrMsg + " ";

                                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder m = new StringBuilder();
                                    m.AppendLine("<span>淘宝 运行GetSearchItem方法时出错:");
                                    m.AppendLine("</br>");
                                    m.AppendLine("出错信息:" + rep.SubErrMsg);
                                    m.AppendLine("</br>");
                                    m.AppendLine("详细参数: ");
                                    m.AppendLine("</br>");
                                    m.AppendLine("商品OuterId= " + req.OuterId);
                                    m.AppendLine("</br>");
                                    m.AppendLine("其他参数: " + req.Fields);
                                    m.AppendLine("</br>");
                                    m.AppendLine("操作人:" + System.Environment.UserName);
                                    m.AppendLine("</br>");
                                    m.AppendLine("操作机号:" + System.Environment.MachineName);
                                    m.AppendLine("</br>");
                                    m.AppendLine("</span>");
                                    Tools.Instance.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_NAME + " 运行GetSearchItem方法时出错", m.ToString());
                                }
                                lst = null;
                            }
                            else lst = rep.Items;
                            
                        }
                        else
                        lst = null;
                    }


                    // Last resort: the item id stored locally for the style is fetched directly. A
                    // non-numeric stored id throws in long.Parse, which is not caught here.
                    if (lst == null)
                    {
                        string mallStyle = UMProductBLL.Instance.LoadMallStyleID(UNION_MALL_ID, styleID);
                        if (!string.IsNullOrEmpty(mallStyle))
                        {
                            ItemSellerGetRequest req1 = new ItemSellerGetRequest();
                            req1.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station";
                            req1.NumIid = long.Parse(mallStyle);
                            try
                            {
                                ItemSellerGetResponse rep1 = tbclient.ItemSellerGetExecute(req1, UNION_MALL_NAME);

                                if (rep1.IsError)
                                {
                                    Log("Taobao GetSearchItem error msg:" + rep1.ErrMsg + "; error code: " + rep1.ErrCode, "F");
                                    if (rep1.SubErrMsg != null && !errmsg.Contains(rep1.SubErrMsg)) errmsg = errmsg + rep1.SubErrMsg + " ";

                                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        StringBuilder m = new StringBuilder();
                                        m.AppendLine("<span>淘宝 运行ItemSellerGetResponse时出错:");
                                        m.AppendLine("</br>");
                                        m.AppendLine("出错信息:" + rep1.SubErrMsg);
                                        m.AppendLine("</br>");
                                        m.AppendLine("详细参数: ");
                                        m.AppendLine("</br>");
                                        m.AppendLine("商品Sku= " + styleID);
                                        m.AppendLine("</br>");
                                        m.AppendLine("商品IID= " + req1.NumIid);
                                        m.AppendLine("</br>");
                                        m.AppendLine("其他参数: " + req1.Fields);
                                        m.AppendLine("</br>");
                                        m.AppendLine("操作人:" + System.Environment.UserName);
                                        m.AppendLine("</br>");
                                        m.AppendLine("操作机号:" + System.Environment.MachineName);
                                        m.AppendLine("</br>");
                                        m.AppendLine("</span>");
                                        Tools.Instance.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_NAME + " 运行ItemSellerGetResponse时出错", m.ToString());
                                        lst = null;
                                    }

                                }
                                else
                                {

                                    // A successful fetch yields a list holding that single item.
                                    Item item = rep1.Item;
                                    lst = new List<Item>();
                                    lst.Add(item);

                                }


                            }
                            catch (Exception e)
                            {
                                if (!errmsg.Contains(e.Message)) errmsg = errmsg + e.Message + " ";

                                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder m = new StringBuilder();
                                    m.AppendLine("<span>淘宝 运行ItemSellerGetResponse时出错:");
                                    m.AppendLine("</br>");
                                    m.AppendLine("出错信息:" + e.Message);
                                    m.AppendLine("</br>");
                                    m.AppendLine("详细参数: ");
                                    m.AppendLine("</br>");
                                    m.AppendLine("商品Sku= " + styleID);
                                    m.AppendLine("</br>");
                                    m.AppendLine("商品IID= " + req1.NumIid);
                                    m.AppendLine("</br>");
                                    m.AppendLine("其他参数: " + req1.Fields);
                                    m.AppendLine("</br>");
                                    m.AppendLine("操作人:" + System.Environment.UserName);
                                    m.AppendLine("</br>");
                                    m.AppendLine("操作机号:" + System.Environment.MachineName);
                                    m.AppendLine("</br>");
                                    m.AppendLine("</span>");
                                    Tools.Instance.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_NAME + " 运行ItemSellerGetResponse时出错", m.ToString());
                                }
                                // Any exception from the last fetch leaves null, so the caller
                                // sees no items.
                                lst = null;

                            }
                        }
                    }
                    return lst;
                }
                else
                {
                
                    return lst;
                
                }
            }
            #endregion
            else
                return lst;

        }
        /// <summary>
        /// Returns a platform picture URL for a local image. A cached URL is reused when the record
        /// is at least as new as the file's last-write date; otherwise the file is uploaded to the
        /// channel's picture space and the new URL is recorded. A missing file or any upload
        /// failure returns an empty string, and the key doubles as the picture title.
        /// </summary>
        public string UploadImageByChannelLocal(string key, string path, string type, int channel)
        {
            #region
            // The cache lookup is keyed by image key, type and channel; column 0 of its first row
            // is the URL and column 1 the upload time.
            string sql = "jd_GettaobaoimgUrl '" + EscapeSql(key) + "','" + EscapeSql(type) + "'," + channel;

            DataSet ds = DBClient.GetDBData(sql, Tools.tiger13eshopconn);

            DateTime lwt = new DateTime(1980, 1, 1, 0, 0, 0, 0);
            DateTime imt = new DateTime(1980, 1, 1, 0, 0, 0, 0);
            DateTime today = DateTime.Today;
            // e.g. a file last written on day D with an upload recorded at 10:00 on D is reused;
            // rewriting the file on D+1 forces a new upload.
            try
            {
                FileInfo fi = new FileInfo(key);
                lwt = fi.LastWriteTime.Date;
                imt = DateTime.Parse(ds.Tables[0].Rows[0][1].ToString());//取图片上传时间
            }
            catch
            {
                // When reading the file date or the upload time fails, both dates stay at 1980, so
                // an existing cache row is reused.
                lwt = new DateTime(1980, 1, 1, 0, 0, 0, 0);
            }
            // A key that isn't an existing local file reports a last-write date long in the past,
            // so any cache row wins.
            if (ds.Tables[0].Rows.Count > 0 && imt >= lwt)
                if (ds.Tables[0].Rows.Count > 0)
                {

                    return ds.Tables[0].Rows[0][0].ToString();
                }

            // Forward slashes become backslashes and the image share root is prefixed when
            // missing, e.g. "/a/b.jpg" becomes the share root followed by "\a\b.jpg".
            if (path.Contains("/"))
            {
                path = path.Replace("/", "\\");
            }
            if (!path.StartsWith("\\\\imagehost.example"))
            {
                path = @"\\imagehost.example" + path;
            }
            // A file missing from the share yields an empty string, and the caller writes that
            // empty value into its field.
            if (!SystemFunction.DiskFileExists(path))
                return string.Empty;




            PictureUploadRequest req = new PictureUploadRequest();

            FileInfo f = new FileInfo(path);
            Top.Api.Util.FileItem fileI = new Top.Api.Util.FileItem(f);
            req.Img = fileI;
            req.PictureCategoryId = 18339115016066625;
            req.ImageInputTitle = key;
            try
            {
                // The picture category and session are picked by channel: 1, 48, 49, 51 and 57
                // match the channels the constructor sets for TAOBAO, TALRIBEX, TBUL, TBC2C and
                // MIBERA, and any other channel uses the TAOBAO values.
                string session = TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID);
                if (channel == 1)
                {
                    req.PictureCategoryId = 18339115016066625;
                    session = TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID);
                }
                else if (channel == 48)
                {
                    req.PictureCategoryId = 18188144309754665;
                    session = TaobaoSetting.GetSessoinBySQL(UnionMallSync.TALRIBEX.TALRIBEXSetting.UNION_MALL_ID);
                }
                else if (channel == 49)
                {
                    req.PictureCategoryId = 19187147360774736;
                    session = TaobaoSetting.GetSessoinBySQL(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID);
                }
                else if (channel == 51)
                {
                    req.PictureCategoryId = 14356162171467439;
                    session = TaobaoSetting.GetSessoinBySQL(UnionMallSync.TBC2C.TBC2CSetting.UNION_MALL_ID);
                }
                else if (channel == 57)
                {
                    req.PictureCategoryId = 170511112136551726;
                    session = TaobaoSetting.GetSessoinBySQL(UnionMallSync.MIBERA.MIBERASetting.UNION_MALL_ID);
                }
                else
                {
                    req.PictureCategoryId = 18339115016066625;
                    session = TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID);
                }

                
                // The upload goes through TBClient, whose secret is read for the TAOBAO setting
                // id, with the session chosen for the channel.
                PictureUploadResponse rsp = TBClient.Execute(req, session);

                if (rsp.IsError)
                {
                    return string.Empty;


                }
                string picpath = (rsp.Picture.PicturePath);
                string pictureID = rsp.Picture.PictureId.ToString();
                // The new path is stored for this key, type and channel, so the lookup at the top
                // finds it next time.
                sql = "jd_updatetaobaoimg '" + EscapeSql(key) + "','" + EscapeSql(type) + "','" + EscapeSql(picpath) + "'," + channel;
                DBClient.NonQuery(sql, Tools.tiger13eshopconn);

                return picpath;
            }
            catch (Exception)
            {
                // Any exception during the upload or the database write yields an empty string.
                return string.Empty;
            }
            #endregion
        }


        
    }
}
