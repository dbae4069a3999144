/*
 * Lists a style as a new marketplace item through the Top API, and deletes or adds single SKUs on
 * items already listed. ItemAdd assembles the request from the category, price, title, properties,
 * photo and description it looks up for the style. Only after the listing succeeds does it add
 * SKUs, extra images and a picture update to the new item. Every public method reports problems by
 * appending to the caller's ref errmsg, by writing to Log, and by sending HTML email when the
 * SendEmailStat app setting is "Y". SkuDel empties errmsg when it succeeds. normalColrIDS and
 * normalSizeIDS turn the category's colour and size sales options into IDS entries whose Status is
 * "N".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Top.Api.Response;
using Top.Api.Request;
using Top.Api.Util;
using System.IO;
using System.Configuration;
using System.Threading;
using System.Collections;
using Top.Api.Domain;
using System.Drawing;
using Top.Api;
using UnionMallSync.TBC2C;
using UnionMallBll;
using static UnionMallEntity.UMProductDS;
using UnionMallSync;

namespace UnionMallSync.TBC2C
{
    public partial class TBC2CProduct : Handler, ISyncProduct
    {
        #region 方法重构
        /// <summary>
        /// norPropstat decides whether the style's colour and size properties are added to the item
        /// properties. Failures never throw out of the try blocks; they are appended to errmsg, and
        /// the method simply returns.
        /// </summary>
        public void ItemAdd(string styleID, bool norPropstat, ref string errmsg)
        {
            string title = string.Empty;
            string cid;
            long cidLong;
            string customcategory;
            string defaultprice = "0";
            string inputpids, inputstr;
            string defaultcolor = string.Empty;
            string props, properties;
            string desc = string.Empty;
            string additionProp;
            string cs;
            bool stuf;
            // xxxx keeps the full incoming id and is used as the item OuterId, for the "03" prefix
            // checks and for the UpdateImage style setting. styleID itself is cut to its first 11
            // characters.
            string xxxx = styleID;
            // styleID must be at least 11 characters long. Shorter input throws here, before any
            // try block, so the exception reaches the caller instead of errmsg.
            styleID = styleID.Substring(0, 11);
            string realStyle = string.Empty;    //真实款号
            string fakeStyle = string.Empty;    //用作假款号
            string samplestyle = string.Empty;  //该款作为样本款被复制的款
            // A non-null dictionary marks a split style. In that case styleID is the real style,
            // and the sample style, fake style, default colour, title and price all come from the
            // dictionary.
            System.Collections.IDictionary dic = UMProductBLL.Instance.GetSplitStyleProperty(TBC2CSetting.UNION_MALL_ID, styleID);
            if (dic != null)
            {
                realStyle = styleID; samplestyle = (string)dic["sourcestyle"]; fakeStyle = ((string)dic["fakestyle"]).Trim();
                defaultcolor = (string)dic["defaultcolor"];
                title = (string)dic["title"];
                defaultprice = ((decimal)dic["defaultprice"]).ToString("f2");
            }
            else
            {
                // Without split data the style serves as its own sample, and defaultprice stays
                // "0" so the original price is looked up below.
                samplestyle = styleID;
            }
            //关于取得假款属性数据，真款默认属性数据
            string tempstyle = string.IsNullOrEmpty(fakeStyle) ? samplestyle : fakeStyle;
            try
            {
                #region CategoryID
                // An empty default category is mapped to the sentinel "999", which stops the
                // listing with a message. The category is fetched twice when it is not empty.
                cidLong = long.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(TBC2CSetting.UNION_MALL_ID, tempstyle) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(TBC2CSetting.UNION_MALL_ID, tempstyle));
                if (cidLong == 999)
                {
                    Log(styleID + "没有选择" + TBC2CSetting.UNION_MALL_NAME + "Category", "F");
                    errmsg = errmsg + "没有选择" + TBC2CSetting.UNION_MALL_NAME + "Category";
                    return;
                }
                customcategory = UMCategoryBLL.Instance.GetItemCustomerCategory(TBC2CSetting.UNION_MALL_ID, tempstyle);
                #endregion
                #region 标题，价格，吊牌价

                //获取款的定价
                if (decimal.Parse(defaultprice) == decimal.Zero)
                {
                    // Used when there is no split data or the split price is zero. For example, an
                    // original price of 199 gives "199.00".
                    defaultprice = UMProductBLL.Instance.GetstyleOriPrice(TBC2CSetting.UNION_MALL_ID, tempstyle).ToString("f2");
                }
                // cs is the original price of the same style. The ".00" removal turns "199.00"
                // into "199", while "199.50" stays as it is.
                cs = UMProductBLL.Instance.GetstyleOriPrice(TBC2CSetting.UNION_MALL_ID, string.IsNullOrEmpty(fakeStyle) ? samplestyle : fakeStyle).ToString("f2");
                cs = cs.Replace(".00", "");
                //关于折扣信息
                float discount = float.Parse(defaultprice) / float.Parse(cs);
                //计算商品上架时间
                string backOrder = UMProductBLL.Instance.GetStyleBackOrderDate(tempstyle);
                //取得商品默认标题
                if (string.IsNullOrEmpty(title))
                {
                    title = UMProductBLL.Instance.GetStyleTitleSpecial(TBC2CSetting.UNION_MALL_ID, tempstyle, 0, 0);
                }
                // A title copied from the sample or fake style names that style by its first 8
                // characters. Those characters are replaced with the real style's first 8, so the
                // listing shows the real style; the style strings must be at least 8 characters
                // long.
                if (!string.IsNullOrEmpty(realStyle) && !string.IsNullOrEmpty(title))
                {
                    if (!string.IsNullOrEmpty(fakeStyle))
                        title = title.Replace(fakeStyle.Substring(0, 8), realStyle.Substring(0, 8));//替换
                    title = title.Replace(samplestyle.Substring(0, 8), realStyle.Substring(0, 8));//替换
                }
                if (string.IsNullOrEmpty(title))
                {
                    // Fallback title made of the title head, the style name and the first 8
                    // characters of styleID. It is then passed to Tools.GetTitle together with
                    // both prices, the back-order date and the style.
                    title = UMProductBLL.Instance.GetStyleTitleHead(tempstyle, TBC2CSetting.UNION_MALL_ID) + UMProductBLL.Instance.GetStyleName(tempstyle) + styleID.Substring(0, 8);
                    title = UnionMallSync.Tools.Instance.GetTitle(TBC2CSetting.UNION_MALL_ID, title, cs, defaultprice, backOrder, styleID);
                }

                #endregion

                //获取产品属性
                props = UMPropertyBLL.Instance.GetItemCustomerProps(TBC2CSetting.UNION_MALL_ID, cidLong.ToString(), styleID);
                //获取商品图片
                if (string.IsNullOrEmpty(defaultcolor)) defaultcolor = UMProductBLL.Instance.GetStyleSetting(TBC2CSetting.UNION_MALL_ID, xxxx, "UpdateImage");
                // Default colour precedence: split data first, then the UpdateImage style setting
                // for the full id, then the style's default colour.
                if (string.IsNullOrEmpty(defaultcolor)) defaultcolor = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
                // Photo number 1 is looked up for the chosen colour. The boolean is true only for
                // a split style, which has a real style.
                string picPath = GetPhotoPath(tempstyle, defaultcolor, 1, string.IsNullOrEmpty(realStyle) ? false : true, 0);

                UnionMallSync.MALLHTML.WS getHTMLSve = new MALLHTML.WS();
                desc = getHTMLSve.GetHtml(TBC2CSetting.UNION_MALL_ID, styleID, "");
                // Newlines are stripped from the HTML description before it is sent.
                desc = desc.Replace("\n", "");

                //原始属性
                inputpids = UMPropertyBLL.Instance.GetItemCustomerProps(TBC2CSetting.UNION_MALL_ID, cidLong.ToString());

                inputstr = "";

                // stuf is the status GetbrandStatu returns for property 20000 and value 29485 in
                // this category. It picks the props branch used when the request is built.
                stuf = UMPropertyBLL.Instance.GetbrandStatu(TBC2CSetting.UNION_MALL_ID, "20000", cidLong.ToString(), "29485");

                string newpr = "";

                //other
                if (!stuf)
                {
                    // When stuf is false, an id starting with "03" gets the fixed pair 20000:29534
                    // in newpr, which is appended to the props later. Any other id gets property
                    // 20000 with a fixed custom text added to the input pids, input strings and
                    // props instead.
                    if (xxxx.Substring(0, 2) == "03")
                    {
                        newpr = "20000:29534;";
                    }
                    else
                    {
                        inputpids += "20000;";
                        inputstr += "Selbevo/norverex;";
                        props += "20000:Selbevo/norverex";
                    }
                }
                // For these four categories property 13729570 is added as a custom input whose
                // value is styleID, unless inputpids already mentions it.
                if (cidLong == 50013618 || cidLong == 50013617 || cidLong == 50013619 || cidLong == 50017668)
                {
                    if (!inputpids.Contains("13729570"))
                    {
                        inputpids += ",13729570";
                        inputstr += "," + styleID;
                        props += ";13729570:" + styleID;
                    }
                }
                //products
                properties = UMPropertyBLL.Instance.GetProductMustProps(cidLong.ToString());
                //颜色尺码
                if (norPropstat) additionProp = UMPropertyBLL.Instance.GetProductProps(TBC2CSetting.UNION_MALL_ID, tempstyle);
                else additionProp = string.Empty;
                properties += additionProp;
                // A single trailing ";" is removed from inputpids.
                if (inputpids.Length > 0)
                {
                    if (inputpids.Substring(inputpids.Length - 1, 1) == ";")
                        inputpids = inputpids.Substring(0, inputpids.Length - 1);
                }

                #region 关于鞋码属性
                string propBuild = UMPropertyBLL.Instance.GetItemCustomStyleProps(TBC2CSetting.UNION_MALL_ID, cidLong.ToString(), styleID);
                // propBuild is expected to hold pids and values separated by '|'. Without a '|',
                // props2[1] throws, and the outer catch appends the message to errmsg.
                string[] props2 = propBuild.Split('|');
                if (cidLong == 50006846 || cidLong == 50008882)
                {
                    // For these two categories the custom pids and values are joined with a comma,
                    // or start the list when it is empty.
                    if (inputpids.Length > 0) inputpids = inputpids + "," + props2[0];
                    else inputpids += props2[0];

                    if (inputstr.Length > 0) inputstr = inputstr + "," + props2[1];
                    else inputstr += props2[1];
                }
                #endregion

                // Failures from here on are logged under the style and added to errmsg only if
                // that text is not there yet.
                try
                {
                    ItemAddRequest req = new ItemAddRequest();
                    req.Cid = cidLong;
                    req.OuterId = xxxx;
                    req.InputPids = inputpids;
                    req.InputStr = inputstr;
                    req.ApproveStatus = "onsale";
                    req.HasDiscount = false;
                    // With stuf, the configured Default_Props prefix comes before the category and
                    // colour/size properties. Otherwise Props is set only when there is something
                    // to send, with newpr appended.
                    if (stuf)
                    {
                        /* 注意: props参数是商品所有属性，需要构建好之后以输入，此种情况是传原始属性 */
                        req.Props = TBC2CSetting.Default_Props + properties;
                    }
                    else
                    {
                        if (properties != string.Empty || additionProp != string.Empty) req.Props = properties + newpr; //颜色尺码属性
                    }
                    // The listing always starts as one fixed-price, new, on-sale unit, located in
                    // Guangdong, Guangzhou, with the buyer paying freight. It is valid for 14 days
                    // and uses the configured postage template.
                    req.Num = 1L;
                    req.Price = defaultprice;
                    req.Type = "fixed";
                    req.StuffStatus = "new";
                    req.Title = title;
                    req.Desc = desc;
                    req.LocationState = "广东";
                    req.LocationCity = "广州";
                    req.FreightPayer = "buyer";
                    req.PostageId = TBC2CSetting.PostageID;
                    req.HasInvoice = true;
                    req.ValidThru = 14;
                    req.HasWarranty = false;
                    req.HasShowcase = true;
                    req.HasDiscount = false;
                    req.AuctionPoint = 5;
                    req.SellerCids = customcategory;
                    req.SubStock = 2;

                    #region 鞋码上传
                    // Ids starting with "03" carry their SKUs in the add request.
                    // AddSkuInExistsItemProp returns the SKU outer ids, quantities, prices and
                    // properties as strings.
                    if (xxxx.Substring(0, 2) == "03")
                    {
                        IDictionary ext = this.AddSkuInExistsItemProp(xxxx, cidLong, defaultprice);

                        req.SkuOuterIds = ext["outids"].ToString();
                        req.SkuQuantities = ext["skuQutys"].ToString();
                        req.SkuPrices = ext["skuPrices"].ToString();
                        req.SkuProperties = ext["skuProps"].ToString();

                        //添加多的props给sku
                        string[] strProps = req.SkuProperties.Split(',');
                        // SKU property strings are split by comma per SKU and by semicolon per
                        // pair. Each pair not yet found in Props is appended with a ';'. For
                        // example, "1:a;2:b,1:a;2:c" adds "1:a;", "2:b;" and "2:c;".
                        foreach (string s in strProps)
                        {
                            string[] sss = s.Split(';');
                            foreach (string ss in sss)
                            {
                                if (req.Props == null || !req.Props.Contains(ss))
                                {
                                    req.Props = req.Props + ss + ";";
                                }
                            }
                        }
                    }
                    #endregion

                    UnionMallSync.tmallsync.ImageItem imgItem = new UnionMallSync.tmallsync.ImageItem();

                    // The main image is attached only when the photo file exists. The same file is
                    // also uploaded through the channel service, and the returned URL becomes the
                    // request PicPath.
                    if (File.Exists(picPath))
                    {
                        FileInfo fileInfo = new FileInfo(picPath);
                        FileItem fileItem = new FileItem(fileInfo);
                        req.Image = fileItem;

                        string imageUrl = getHTMLSve.UploadImageByChannel(picPath, picPath, "poster", 51);
                        imgItem.FileName = fileInfo.Name;
                        imgItem.ImageUrl = imageUrl;
                    }


                    #region 卖点信息

                    string sellPoint = "";
                    // The sell point is the special title of kind 1. If that is empty, the short
                    // description is used, provided Tools.GetLength rates it at 150 or less; line
                    // breaks are removed from it. Otherwise the sell point stays empty.
                    sellPoint = UMProductBLL.Instance.GetStyleTitleSpecial(TBC2CSetting.UNION_MALL_ID, tempstyle.Substring(0, 11), 1, 0);

                    if (string.IsNullOrEmpty(sellPoint))
                    {
                        string Shortdesc = UMProductBLL.Instance.GetStyleDesc(tempstyle.Substring(0, 11));

                        if (UnionMallSync.Tools.Instance.GetLength(Shortdesc) <= 150)
                        {
                            sellPoint = Shortdesc;
                            sellPoint = sellPoint.Replace("\r\n", "");
                            sellPoint = sellPoint.Replace("\r", "");
                            sellPoint = sellPoint.Replace("\n", "");
                        }
                    }

                    #endregion

                    req.SellPoint = sellPoint;

                    req.PicPath = imgItem.ImageUrl;


                    // The request is sent with the session read for this mall.
                    ItemAddResponse response = TaobaoAPI.Instance.TopClient.Execute<ItemAddResponse>(req, TaobaoSetting.GetSessoinBySQL(TBC2CSetting.UNION_MALL_ID));
                    ItemAddResponse res = response;
                    if (!res.IsError)
                    {
                        //SkuAdd/更新表
                        AddSkuInExistsItem(res.Item.NumIid, ref errmsg);
                        // c is the next image position and grows only when an upload returns a
                        // path. Photos 2 to 10 are tried until c reaches 6. If every upload
                        // succeeds, photos 2 to 5 fill positions 2 to 5 and the loop stops, so at
                        // most four extra images are added.
                        int c = 2;
                        for (int i = 2; i <= 10; i++)
                        {
                            string filePath = ItemImangeUpload(res.Item.NumIid, tempstyle, defaultcolor, i, ref errmsg, dic == null ? false : true, c);
                            if (!string.IsNullOrEmpty(filePath))
                            {
                                c++;
                            }
                            if (c == 6)
                                break;
                        }
                        if (res.Item.OuterId == null)
                        {
                            UMProductBLL.Instance.GetSku(TBC2CSetting.UNION_MALL_ID, styleID, string.Empty);
                        }
                        else
                            UMProductBLL.Instance.GetSku(TBC2CSetting.UNION_MALL_ID, styleID, string.Empty);
                        // The item's picture update runs with the new item id and the style used
                        // for the data.
                        UpdateItemPPWWPic(res.Item.NumIid.ToString(), tempstyle);
                    }
                    else
                    {
                        Log("Taobao ItemAdd error msg:" + res.ErrMsg + "; error code: " + res.ErrCode, "F");
                        // The sub-error falls back to the main error message, so the email and
                        // errmsg always have some text.
                        if (res.SubErrMsg == null) res.SubErrMsg = res.ErrMsg;
                        if (!errmsg.Contains(res.SubErrMsg))
                            errmsg = errmsg + res.SubErrMsg + " ";

                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            if (!res.SubErrMsg.Contains("重复"))//款号被重复上架，不发送邮件                        
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>TBC2C 运行ItemAddResponse时出错:");
                                sb.AppendLine("</br>");
                                sb.AppendLine("出错信息:" + res.SubErrMsg);
                                sb.AppendLine("</br>");
                                // A missing main image is reported as a tip, because the default
                                // colour's photo file was not found.
                                if (req.Image == null)
                                {
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("TIPS :该款号的默认颜色" + defaultcolor + "色在IMGSRV15上找不到" + DataPhotoStyle.Channel_1_2_1_1000_1000 + "的实物图");
                                    sb.AppendLine("</br>");
                                }
                                sb.AppendLine("详细参数: ");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品名称: " + req.Title);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Cid= " + req.Cid);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品OuterId= " + req.OuterId);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Type: " + req.Type);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品新旧程度: " + req.StuffStatus);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品价格: " + req.Price + "元");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品所在地: 广东广州");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品描述: " + req.Desc);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作人:" + System.Environment.UserName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作机号:" + System.Environment.MachineName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("</span>");
                                ErrSendMail(UnionMallSync.Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), UnionMallSync.Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), UnionMallSync.Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemAddResponse方法时出错", sb.ToString());
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    if (!errmsg.Contains(e.Message)) errmsg = errmsg + e.Message + " ";
                    if (e.Message.Contains("未将对象引用设置到对象的实例"))
                    {
                    }
                    Log(styleID + e.Message, "F");
                }

            }
            catch (Exception e)
            {
                // Errors from the lookups before the request is built land here and are appended
                // to errmsg even if that text is already there.
                errmsg = errmsg + e.Message + " ";
            }


        }
        public void UpdateDelistingInvy(ref string errmsg)
        {
            // GetInventoryItems may itself add to errmsg.
            List<Item> items = GetInventoryItems(ref errmsg);
            items.Clear();
            foreach (Item item in items)
            {
                if (item.OuterId != "Y")
                {
                    try
                    {
                        // Items whose OuterId is "Y" are skipped. An exception for one item is
                        // swallowed, and the loop moves on to the next.
                        updateSkuInvyNew(item.OuterId, ref errmsg, 1);
                    }

                    catch
                    {
                        continue;
                    }
                }
            }
        }
        /// <summary>
        /// Reads the sales properties for the category under UNION_MALL_FATER and keeps those
        /// flagged as colour. It returns one IDS per option of that property. If no row matches,
        /// the new empty option table yields an empty list.
        /// </summary>
        private List<IDS> normalColrIDS(string categoryID)
        {
            List<IDS> colrIDSs = new List<IDS>();
            UMPropertyDataTable dt = UMPropertyBLL.Instance.GetSaleProp(TBC2CSetting.UNION_MALL_FATER, categoryID);
            if (dt.Rows.Count > 0)
            {
                UMPropertyOptionDataTable dtValue = new UMPropertyOptionDataTable();
                foreach (UMPropertyRow row in dt.Rows)
                {
                    if (row.IsSalesProperty == "Y" && row.IsColorProperty == "Y")
                    {
                        // If more than one colour sales property matches, only the options of the
                        // last one are kept.
                        dtValue = UMPropertyBLL.Instance.GetValues(TBC2CSetting.UNION_MALL_FATER, row.PropertyID, categoryID);
                    }
                }
                if (dtValue.Rows.Count > 0)
                {
                    foreach (UMPropertyOptionRow row_2 in dtValue.Rows)
                    {
                        IDS ids = new IDS();
                        ids.ColrPID = row_2.PropertyID;
                        ids.ColrVID = row_2.OptionID;
                        ids.Status = "N";
                        colrIDSs.Add(ids);
                    }
                }
            }
            return colrIDSs;
        }
        /// <summary>
        /// Same as normalColrIDS, but it keeps the sales property whose colour flag is blank after
        /// trimming, and also copies the option name. Each entry gets Status "N".
        /// </summary>
        private List<IDS> normalSizeIDS(string categoryID)
        {
            List<IDS> sizeIDSs = new List<IDS>();
            UMPropertyDataTable dt = UMPropertyBLL.Instance.GetSaleProp(TBC2CSetting.UNION_MALL_FATER, categoryID);
            if (dt.Rows.Count > 0)
            {
                UMPropertyOptionDataTable dtValue = new UMPropertyOptionDataTable();
                foreach (UMPropertyRow row in dt.Rows)
                {
                    if (row.IsSalesProperty == "Y" && row.IsColorProperty.Trim() == "")
                    {
                        dtValue = UMPropertyBLL.Instance.GetValues(TBC2CSetting.UNION_MALL_FATER, row.PropertyID, categoryID);
                    }
                }
                if (dtValue.Rows.Count > 0)
                {
                    foreach (UMPropertyOptionRow row_2 in dtValue.Rows)
                    {
                        IDS ids = new IDS();
                        ids.SizePID = row_2.PropertyID;
                        ids.SizeVID = row_2.OptionID;
                        ids.SizeName = row_2.Name;
                        ids.Status = "N";
                        sizeIDSs.Add(ids);
                    }
                }
            }
            return sizeIDSs;
        }
        #endregion
        /// <summary>
        /// 删除某件商品下的一个SKU
        /// </summary>
        /// <param name="IID"></param>
        /// <param name="sku">SKU-LIST;号分隔</param>
        /// <returns></returns>
        public bool SkuDel(long IID, string props, int num, string sku, ref List<Sku> skus, ref string errmsg)
        {

            // sb holds the latest error text for the failure email, including the tips matched
            // near the end.
            string sb = string.Empty;
            ItemSkuDeleteRequest req = new ItemSkuDeleteRequest();
            req.NumIid = IID;
            req.Properties = props;
            req.ItemNum = num;



            bool result = false;

            int a = 0;
            // Up to five rounds are made. a grows only after an error response or an exception, so
            // a success ends the loop at once.
            while (!result && a < 5)
            {
                try
                {
                    ItemSkuDeleteResponse response = TaobaoClient.Instance.SyncClient.ItemSkuDeleteExecute(req, TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.TOP_INTERFACE_URL, TBC2CSetting.APP_KEY, TaobaoSetting.GetSecretBySQL(TBC2CSetting.UNION_MALL_ID), TaobaoSetting.GetSessoinBySQL(TBC2CSetting.UNION_MALL_ID));

                    // Throttling handling: a sub-error that contains the ban phrase, once spaces
                    // are removed, causes a wait and a resend, at most five times. Any other
                    // error, or a success, leaves the inner loop.
                    for (int aaaa = 0; aaaa < 5; aaaa++)
                    {
                        if (response.IsError)
                        {
                            string msg = response.SubErrMsg;

                            msg = msg.Replace(" ", "");
                            if (msg.Contains("Thisbanwilllastfor"))
                            {
                                // "Thisbanwilllastfor" is 18 characters long, so the seconds begin
                                // at index 18. A message longer than 30 characters is read as a
                                // two-digit count, otherwise as one digit.
                                int sec = msg.Length > 30 ? int.Parse(msg.Substring(18, 2)) : int.Parse(msg.Substring(18, 1));

                                Thread.Sleep(sec * 1000);
                                response = TaobaoClient.Instance.SyncClient.ItemSkuDeleteExecute(req, TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.TOP_INTERFACE_URL, TBC2CSetting.APP_KEY, TaobaoSetting.GetSecretBySQL(TBC2CSetting.UNION_MALL_ID), TaobaoSetting.GetSessoinBySQL(TBC2CSetting.UNION_MALL_ID));

                                if (!response.IsError)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }

                    }


                    if (response.IsError)
                    {
                        // A "no matching SKU" answer means the SKU is already gone, so it counts
                        // as success.
                        if (response.SubErrMsg.Contains("您所传入的属性找不到对应的sku记录")) result = true;
                        else
                        {

                            // The marketplace refuses to delete an SKU when that would leave the
                            // listed quantity at zero; the item is fetched again, the last SKU is
                            // updated, and on success the delete request is sent once more.
                            if (response.SubErrMsg.Contains("上架的数量必须大于0"))
                            {
                                // The item is fetched again, and skus is replaced through the ref
                                // parameter so the caller sees the current list before the last
                                // SKU is updated.
                                Item itm = GetItem(IID, ref errmsg);
                                skus = itm.Skus;
                                bool updsts = LastSkuUpdate(IID, props, num, sku, skus, ref errmsg);
                                if (updsts)
                                {
                                    response = TaobaoClient.Instance.SyncClient.ItemSkuDeleteExecute(req, TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.TOP_INTERFACE_URL, TBC2CSetting.APP_KEY, TaobaoSetting.GetSecretBySQL(TBC2CSetting.UNION_MALL_ID), TaobaoSetting.GetSessoinBySQL(TBC2CSetting.UNION_MALL_ID));
                                    // After the retry, either success or "no matching SKU" marks
                                    // the update path as successful.
                                    updsts = !response.IsError || response.SubErrMsg.Contains("您所传入的属性找不到对应的sku记录");
                                }
                                result = updsts;
                            }
                            else
                            {
                                Del++;

                                sb = response.SubErrMsg;
                            }

                            result = false;
                        }
                        a++;
                    }
                    else
                    {
                        result = true;
                    }
                }
                catch (Exception e)
                {
                    if (!errmsg.Contains(e.Message)) errmsg = errmsg + e.Message + " ";
                    Log(IID + " -- " + e.Message, "F");
                    // These three exact exception messages cause the item to be delisted and the
                    // deletion to be treated as done.
                    if (e.Message == "isv.item-update-service-error:FORBIDDEN_QUANTITY_ZERO_ERROR:上架的数量必须大于0"
                    || e.Message == "isv.invalid-parameter:sku-properties:您所传入的属性找不到对应的sku记录"
                    || e.Message == "isv.item-update-service-error:IC_CHECKSTEP_SPU_NOT_EXIST:您发布的商品无对应产品，请登录“TBC2C网”先行发布产品")
                    {
                        itemDelisting(IID, sku, ref errmsg);
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }

                    sb = e.Message;
                    a++;
                }
            }

            if (!result)
            {
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {

                    StringBuilder sb0 = new StringBuilder();
                    sb0.AppendLine("<span>TBC2C 运行ItemSkuDeleteResponse时出错:");
                    sb0.AppendLine("</br>");
                    sb0.AppendLine("出错信息:" + sb);
                    sb0.AppendLine("</br>");
                    sb0.AppendLine("详细参数: ");
                    sb0.AppendLine("</br>");
                    sb0.AppendLine("商品SKU= " + sku);
                    sb0.AppendLine("</br>");
                    sb0.AppendLine("商品IID= " + req.NumIid);
                    sb0.AppendLine("</br>");
                    // The email adds a tip for a missing suggested-height size attribute, or for
                    // the marketplace's generic system error.
                    if (sb.Contains("建议身高(尺码)"))
                    {
                        sb0.AppendLine("TIPS: 请在EO上对该款的扩展属性中的TBC2C相关的“建议身高尺码”填选完整");
                        sb0.AppendLine("</br>");
                    }
                    else if (sb.Contains("系统错误，请稍后再试"))
                    {
                        sb0.AppendLine("TIPS: 错误原因为本次更新库存遇到无法删除的sku。若此邮件重复出现，请前往淘宝后台删除改商品所有sku，再执行更新库存");
                        sb0.AppendLine("</br>");
                    }
                    sb0.AppendLine("商品属性: " + req.Properties);
                    sb0.AppendLine("</br>");
                    sb0.AppendLine("操作人:" + System.Environment.UserName);
                    sb0.AppendLine("</br>");
                    sb0.AppendLine("操作机号:" + System.Environment.MachineName);
                    sb0.AppendLine("</br>");
                    sb0.AppendLine("</span>");
                    ErrSendMail(UnionMallSync.Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), UnionMallSync.Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), UnionMallSync.Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemSkuDeleteResponse时出错", sb0.ToString());
                }
            }
            else
            {
                // On success errmsg is cleared completely, including any text added before this
                // call.
                errmsg = "";
            }

            if (result)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 增加一个SKU到某件商品下
        /// </summary>
        /// <param name="IID"></param>
        public bool SkuAdd(long IID, string properties, string price, long Invy, string OuterID, ref string errmsg)
        {
            // Adds one SKU with the given properties, quantity, outer id and price, in a single
            // attempt with no retry.
            ItemSkuAddRequest req = new ItemSkuAddRequest();
            req.NumIid = IID;
            req.Properties = properties;
            req.Quantity = Invy;
            req.OuterId = OuterID;
            req.Price = price;

            try
            {
                // This call uses ItemSkuAddExecute2 with only the mall name, unlike the deletion,
                // which passes the URL, key, secret and session.
                ItemSkuAddResponse response = TaobaoClient.Instance.SyncClient.ItemSkuAddExecute2(req, TBC2CSetting.UNION_MALL_NAME);
                if (response.IsError)
                {
                    Log("Taobao SkuAdd error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    // errmsg gets the outer id and "SkuAdd" before the sub-error, and only when
                    // the sub-error is non-null and not already present. The email is sent
                    // regardless.
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + OuterID + " SkuAdd " + response.SubErrMsg + " ";
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>TBC2C 运行SkuAdd方法时出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:" + response.SubErrMsg);
                        sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: ");
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品Iid= " + req.NumIid);
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品Skun= " + req.OuterId);
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品Properties： " + req.Properties);
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品库存： " + req.Quantity);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + System.Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + System.Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        ErrSendMail(UnionMallSync.Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), UnionMallSync.Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), UnionMallSync.Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行SkuAdd方法时出错", sb.ToString());
                    }
                    return false;
                }
                else return true;
            }
            catch (Exception e)
            {
                // Exceptions are logged under the outer id and reported as false, the same as an
                // error response.
                if (!errmsg.Contains(e.Message)) errmsg = errmsg + e.Message + " ";
                Log(OuterID + e.Message, "F");
                return false;
            }
        }

    }
}
