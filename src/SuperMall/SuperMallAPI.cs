/*
 * Wraps the mall service's seller endpoints. Each endpoint method fills m_listParam with named
 * parameters, and getQueryString turns them into a query string ending in Format=json.
 * getMultipartData signs that string: it first fetches a server timestamp through a separate echo
 * request, then prepends the API key and timestamp and appends an HMAC-SHA1 signature from Encode.
 * invokeApi posts the signed text both as the URL's query and as the body, and returnJsonData
 * unwraps the reply's Response object, which is empty unless the status is ok. Most methods map
 * that object into the nested data classes at the end of the class. Every method shares the same
 * instance fields for its request, so one object serves one call at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Net.Sockets;

using System.Data;

using System.Windows.Forms;
using Newtonsoft.Json.Linq;


namespace UnionMallSync.SuperMall
{
    /// <summary>
    /// Each endpoint method rebuilds the shared request fields before sending: URL, parameter list,
    /// query string, signed body and raw reply. Two methods therefore must not run on one object at
    /// the same moment. Readers return a nested result object. Void methods leave their reply only
    /// as raw text, read through getResponseString.
    /// </summary>
    public class SuperMallAPI
    {
        /// <summary>
        /// Holds the current request's parameters in the order they will be signed and sent. It is
        /// a list rather than a dictionary so one name can appear several times, as
        /// StoreCategoryId, PayTypeId, ShippingId and OrderId do when several values go out in one
        /// call.
        /// </summary>
        private List<KeyValuePair<string, string>> m_listParam;
        /// <summary>
        /// Text of the last reply that invokeApi read without an exception; getResponseString
        /// returns it. getMultipartData makes its own timestamp request first, so this field holds
        /// the echo reply until the real reply replaces it. If the real send throws, the echo text
        /// is what stays here.
        /// </summary>
        public string responseContent;
        /// <summary>
        /// Filled by YahooAPIkey before each signature. Its Key, "ApiKey", becomes the parameter
        /// name at the start of the body, and its Value comes from SuperMallSetting.
        /// </summary>
        private KeyValuePair<string, string> _strAPIKey;
        /// <summary>
        /// Only the Value is used: Encode takes it as the HMAC key. The "Secret" label is never
        /// written into a request.
        /// </summary>
        private KeyValuePair<string, string> _strshared_Secret;
        /// <summary>
        /// Code page name that invokeApi uses to decode every reply body. The request body itself
        /// is built as UTF-8 in getMultipartData, so requests and replies use different encodings.
        /// </summary>
        private string sRequestEncoding = "gb2312";

        /// <summary>
        /// Stays null until the first read of Instance creates the shared object.
        /// </summary>
        private static SuperMallAPI instance = null;
        /// <summary>
        /// Lock object used only by the Instance getter.
        /// </summary>
        private static readonly object padlock = new object();

        public static SuperMallAPI Instance
        {
            get
            {
                // The lock is taken on every read, not only the first, so even threads racing on
                // the null check create just one shared object. It guards creation only. The
                // public constructor still allows more instances, and calls made on the shared one
                // are not serialised by this lock.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new SuperMallAPI();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Gives callers the raw text behind void methods such as Order_Cancel, which parse nothing
        /// themselves.
        /// </summary>
        public string getResponseString()
        {
            return responseContent;
        }

        /// <summary>
        /// Raw reply text of the current request, taken from invokeApi's return value. When the
        /// send throws, that return value is the exception message, and returnJsonData then tries
        /// to parse the message.
        /// </summary>
        private string m_strBoundary = "";

        /// <summary>
        /// This code and the description below are written by invokeApi only after a response
        /// arrives. A send that throws leaves both holding the previous call's values.
        /// </summary>
        private HttpStatusCode m_lastStatusCode = 0;

        private string m_strLastStatusDesc = "";

        /// <summary>
        /// Endpoint of the current call. Every endpoint literal ends in '?', so invokeApi can
        /// append the signed parameter string directly without a separator.
        /// </summary>
        private string m_strURL;
        /// <summary>
        /// Unsigned parameter string from getQueryString; it is the input to getMultipartData.
        /// </summary>
        private string querystring;
        /// <summary>
        /// Signed parameter string from getMultipartData, which invokeApi appends to the URL of
        /// every request. It must be rebuilt before each send and cleared before the timestamp
        /// request, which is why getTimeStamp resets it.
        /// </summary>
        private string bodypack = string.Empty;

        public SuperMallAPI()
        {
            // Starts with an empty parameter list; each endpoint method replaces it with a new
            // list anyway.
            m_listParam = new List<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// Rebuilds both credential pairs from SuperMallSetting. getMultipartData calls this before
        /// each signature, so a changed setting takes effect on the next request without creating a
        /// new object.
        /// </summary>
        public void YahooAPIkey()
        { 
            _strAPIKey = new KeyValuePair<string, string>("ApiKey", SuperMallSetting.apikey);
            _strshared_Secret = new KeyValuePair<string, string>("Secret", SuperMallSetting.strshared_Secret);
        }

        /// <summary>
        /// Asks the service for its current timestamp with an unsigned echo request, so each
        /// signature uses server time rather than the local clock. It returns only the digits
        /// between the tags. When the reply holds no TimeStamp element, for example because the
        /// request failed and the reply is an exception message, the result is "".
        /// </summary>
        private string getTimeStamp()
        {
            // Cleared first because invokeApi appends bodypack to every URL. Left over from the
            // previous call, it would be glued onto the echo URL, which already carries its own
            // query.
            bodypack = "";
            string str = string.Empty;
            // This endpoint asks for XML through its own Format parameter, unlike the JSON used
            // everywhere else. That is why the timestamp is read with a regular expression instead
            // of returnJsonData.
            string urlStr = "https://tw.ews.mall.yahooapis.com/stauth/v1/echo?Format=xml"; //位置echo可使用任意字串
            // A 2,097,152-byte array, all zeros, is posted as the body of the echo request; the
            // method never reads it back.
            byte[] content = new byte[2097152];
            str = invokeApi(urlStr, content);

            // Only digits between the tags match, case-insensitively. For example, a reply
            // containing <TimeStamp>12345</TimeStamp> gives the match
            // "<TimeStamp>12345</TimeStamp>", and the Replace calls below reduce it to "12345".
            string pattern = @"<TimeStamp>\d+</TimeStamp>";
            Regex r = new Regex(pattern, RegexOptions.IgnoreCase);
            Match m = r.Match(str);
            // Match.Value is "" when nothing matched, so the Replace calls leave "". The signed
            // body then carries an empty TimeStamp value.
            str = m.Value.ToString();
            str = str.Replace("<TimeStamp>", "").Replace("</TimeStamp>", ""); //時間戳
            return str;
        }

        private JObject returnJsonData(string jsonstring)
        { 
            // The untouched text is parsed once here. A reply that is not a JSON object, such as
            // an exception message passed on by invokeApi, throws JsonReaderException at this
            // point, before any cleanup.
            string jstring = Newtonsoft.Json.Linq.JObject.Parse(jsonstring).ToString();
            JObject jObject = new JObject();
            string str = jsonstring;
            // Newlines, carriage returns and tabs are removed. In valid JSON these characters can
            // appear only between tokens, since strings must escape them, so member values are
            // unchanged.
            str = str.Replace("\n", "");
            str = str.Replace("\r", "");
            str = str.Replace("\t", "");

            //去除反斜線編碼
            // Only the backslash of a \uXXXX escape is dropped, so uncode can rebuild those names;
            // other escapes (\" \\ \/) stay and are read by the parse.
            str = Regex.Replace(str, @"\\(?=u[0-9a-fA-F]{4})", "");
            // A reply without a Response member gives null here, and the @Status read on the next
            // line then throws NullReferenceException. The same happens when Response exists but
            // lacks @Status.
            JObject jbobj = (JObject)JObject.Parse(str)["Response"];
            string state = jbobj["@Status"].ToString();
            // The comparison is exact and case-sensitive, so a status such as "OK" counts as
            // failure.
            if (state == "ok")
            { 
                // @Status is removed so the returned object holds only payload members, and Count
                // measures just those.
                jbobj.Remove("@Status");
                jObject = jbobj;            
            }
            return jObject;
        }
        //---------------------------------------------------------------------------
        //                             Mall商店分類
        //---------------------------------------------------------------------------

        #region MallCategory/Get
        public MallCategory_Get_CategoryList MallCategory_Get(string CategoryId)
        {
            // Lists the mall categories below CategoryId, with each name rebuilt by uncode. A
            // non-ok reply yields an empty list with Count 0.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/MallCategory/Get?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            this.m_listParam.Add(new KeyValuePair<string, string>("CategoryId", CategoryId));
            /****************************
             * 程式碼開始
             ***************************/
            querystring = getQueryString(this.m_listParam);
            // getMultipartData stores the signed text in bodypack, and invokeApi appends bodypack
            // to m_strURL. These two calls must stay in this order, with no other request between
            // them. The same pairing recurs in every endpoint method.
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            MallCategory_Get_CategoryList CategoryList = new MallCategory_Get_CategoryList();
            JObject jbobj = returnJsonData(this.m_strBoundary);

            // Count == 0 here means returnJsonData saw a status other than ok. The list returned
            // has Count 0 and no entries.
            if (jbobj.Count == 0) return CategoryList;

            //Json解析
            JObject obj = (JObject)jbobj["CategoryList"];
            // Count is the server's @Count, not the number of entries added below, so it can
            // exceed lstCategory.Count once the filter drops entries. Convert.ToInt16 throws
            // OverflowException above 32767, for example for "40000".
            CategoryList.Count = Convert.ToInt16(obj["@Count"].ToString());
            // The Category member is cast to JArray, so the reply must hold it as an array.
            JArray jobj = (JArray)obj["Category"];

            foreach (JObject i in jobj)
            {
                MallCategory_Get_Category category = new MallCategory_Get_Category();
                // ToString on a string token returns its bare text, so Replace only strips quote
                // marks that are part of the value itself.
                category.Id = i["@Id"].ToString().Replace("\"","");
                category.IsLeaf = i["IsLeaf"].ToString().Replace("\"", "");
                category.IsLink = i["IsLink"].ToString().Replace("\"", "");
                category.Level = i["Level"].ToString().Replace("\"", "");
                category.Sorting = i["Sorting"].ToString().Replace("\"", "");
                category.Url = i["Url"].ToString().Replace("\"", "");
                // Names arrive with their escapes stripped, so uncode rebuilds them.
                category.Name = uncode(i["_Name"].ToString());
                // Three outcomes: a name containing the literal text falls into the empty block
                // and is not added; the entry with the fixed Id is skipped by continue; every
                // other entry is added. Either way, both kinds of entry are missing from
                // lstCategory.
                if (category.Name.Contains("漢神百貨"))
                { }
                else if (category.Id == "152981957")
                    continue;
                else
                    CategoryList.addCategory(category);
            }

            return CategoryList;
        }
        #endregion



        //---------------------------------------------------------------------------
        //                             Mall商店分類資訊
        //---------------------------------------------------------------------------

        #region MallCategory/GetDetail
        public MallCategory_GetDetail_CategoryList MallCategory_GetDetail(string CategoryId)
        {
            // Reads the product attributes required by the categories below CategoryId, each
            // attribute with its spec entries. A non-ok reply gives an empty list. A category
            // lacking ProductAttributeList instead ends the whole call with null, so callers must
            // handle both results.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/MallCategory/GetDetail?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            this.m_listParam.Add(new KeyValuePair<string, string>("CategoryId", CategoryId));
            /****************************
            * 程式碼開始
            ***************************/

            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            MallCategory_GetDetail_CategoryList CategoryList = new MallCategory_GetDetail_CategoryList();
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return CategoryList;
            // In this reply the payload sits one level deeper than in the other readers, under
            // SuccessList.
            JObject obj = (JObject)jbobj["SuccessList"];
            JObject objCategoryList = (JObject)obj["CategoryList"];
            CategoryList.Count = Convert.ToInt16(objCategoryList["@Count"].ToString());
            JArray jobj = (JArray)objCategoryList["Category"];
            // Both objects are created once here and replaced right after each add below, so every
            // added category and attribute is a distinct instance.
            MallCategory_GetDetail_Category category = new MallCategory_GetDetail_Category();
            MallCategory_GetDetail_ProductAttribute ProductAttribute = new MallCategory_GetDetail_ProductAttribute();

            foreach (JObject i in jobj)
            {
                // A missing ProductAttributeList gives a null JToken, and casting null to JObject
                // yields null without throwing.
                JObject objProductAttributeList = (JObject)i["ProductAttributeList"];
                if (objProductAttributeList == null) {
                    // Returns null rather than a partial list, even when earlier categories have
                    // already been added.
                    return null;
                }
                JArray jobjProductAttribute = (JArray)objProductAttributeList["ProductAttribute"];
                ProductAttribute = new MallCategory_GetDetail_ProductAttribute();
                foreach (JObject j in jobjProductAttribute)
                {
                    // These three values are overwritten for each attribute before it is added;
                    // the new object created after the add starts the next one.
                    ProductAttribute.Name = j["Name"].ToString().Replace("\"", "");
                    ProductAttribute.IsMust = j["IsMust"].ToString().Replace("\"", "");
                    ProductAttribute.Type = j["Type"].ToString().Replace("\"", "");

                    JObject objSpecList = (JObject)j["SpecList"];
                    // Reads "Spec" from the attribute's own SpecList.
                    JArray jobjSpec = (JArray)objSpecList["Spec"];
                    foreach (JObject k in jobjSpec)
                    {
                        // Each spec is kept as the JSON text of its whole object, indented and
                        // with quotes, so readers of SpecList receive JSON strings rather than
                        // plain values.
                        ProductAttribute.addSpec(k.ToString());
                    }
                    category.addProductAttribute(ProductAttribute);
                    ProductAttribute = new MallCategory_GetDetail_ProductAttribute();
                }
                // Only lstProductAttribute is filled on these category objects; their Id, Name,
                // Path and Url stay null.
                CategoryList.addCategory(category);
                category = new MallCategory_GetDetail_Category();
            }
            return CategoryList;
        }
        #endregion

        //---------------------------------------------------------------------------
        //                             Mall商店自訂類別清單
        //---------------------------------------------------------------------------

        #region StoreCategory/Get
        public StoreCategoryList StoreCategory_Get()
        {
            // Returns the store's own category list, each entry's Path rebuilt with uncode. The
            // call sends no parameters of its own, so the signed body carries only the key,
            // timestamp, Format and signature.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/StoreCategory/Get?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
             * 程式碼開始
             ***************************/
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            StoreCategoryList StoreCategoryList = new StoreCategoryList();
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return StoreCategoryList;
            // The StoreCategory member below is cast to JArray, so the reply must hold it as an
            // array.
            JObject obj = (JObject)jbobj["StoreCategoryList"];
            StoreCategoryList.Count = Convert.ToInt16(obj["@Count"].ToString());
            JArray jobj = (JArray)obj["StoreCategory"];
            foreach (JObject i in jobj)
            {
                StoreCategory StoreCategory = new StoreCategory();
                // Id is read from a member without the @ prefix that the other lists use for their
                // ids.
                StoreCategory.Id = i["Id"].ToString().Replace("\"", "");
                // Quote marks are stripped before uncode, which also deletes any "//" in the path
                // before decoding escapes.
                StoreCategory.Path = uncode(i["_Path"].ToString().Replace("\"", ""));
                StoreCategory.IsDisplay = i["IsDisplay"].ToString().Replace("\"", "");               
                StoreCategoryList.addStoreCategory(StoreCategory);
            }
            return StoreCategoryList;
        }
        #endregion

        //---------------------------------------------------------------------------
        //                                商店付款方式
        //---------------------------------------------------------------------------

        #region StorePayment/Get
        public PayTypeList StorePayment_Get()
        {
            // Returns the store's payment types, each with Id, a name rebuilt by uncode, and
            // UserDefaultOn. A non-ok reply yields an empty list with Count 0.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/StorePayment/Get?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
             * 程式碼開始
             ***************************/
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            PayTypeList PayTypeList = new PayTypeList();
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return PayTypeList;
            JObject objPayTypeList = (JObject)jbobj["PayTypeList"];
            // As in the other list readers, Count is the server's figure, read through
            // Convert.ToInt16.
            PayTypeList.Count = Convert.ToInt16(objPayTypeList["@Count"].ToString());
            JArray jobj = (JArray)objPayTypeList["PayType"];
            foreach (JObject i in jobj)
            {
                PayType PayTypeItem = new PayType();
                PayTypeItem.Id = i["@Id"].ToString().Replace("\"", "");
                PayTypeItem.Name = uncode(i["_Name"].ToString().Replace("\"", ""));
                PayTypeItem.UserDefaultOn = i["UserDefaultOn"].ToString().Replace("\"", "");
                PayTypeList.addPayType(PayTypeItem);
            }
            return PayTypeList;
        }
        #endregion

        //---------------------------------------------------------------------------
        //                                商店配送方式
        //---------------------------------------------------------------------------
        #region StoreShipping/Get
        public ShippingTypeList StoreShipping_Get()
        {
            // Returns the store's shipping types. Name and Desc are read from underscore-prefixed
            // members and rebuilt by uncode; Id, UserDefaultOn and FeeType are kept as received.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/StoreShipping/Get?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
             * 程式碼開始
             ***************************/
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            ShippingTypeList ShippingTypeList = new ShippingTypeList();
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return ShippingTypeList;
            JObject obj = (JObject)jbobj["ShippingTypeList"];
            ShippingTypeList.Count = Convert.ToInt16(obj["@Count"].ToString());
            JArray jobj = (JArray)obj["ShippingType"];
            foreach (JObject i in jobj)
            {
                ShippingType ShippingType = new ShippingType();
                ShippingType.Id = i["@Id"].ToString().Replace("\"", "");
                ShippingType.Name = uncode(i["_Name"].ToString().Replace("\"", ""));
                ShippingType.UserDefaultOn = i["UserDefaultOn"].ToString().Replace("\"", "");
                ShippingType.FeeType = i["FeeType"].ToString().Replace("\"", "");
                ShippingType.Desc = uncode(i["_Desc"].ToString().Replace("\"", ""));

                ShippingTypeList.addShippingType(ShippingType);
            }
            return ShippingTypeList;
        }
        #endregion

        //---------------------------------------------------------------------------
        //                                商店商品列表
        //---------------------------------------------------------------------------

        #region Product/GetAttachedList
        public ProductList Product_GetAttachedList(string ProductType, string ProductStatus, int Position, int Count)
        {
            // Pages through products of one ProductType and ProductStatus. Position and Count go
            // out as decimal strings, so 0 and 50 become Position=0&Count=50. The returned Count
            // is the server's @Count for this page.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/GetAttachedList?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
             * 程式碼開始
             ***************************/

            this.m_listParam.Add(new KeyValuePair<string, string>("ProductType", ProductType));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductStatus", ProductStatus));
            this.m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));



            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            ProductList ProductList = new ProductList();
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return ProductList;
            JObject obj = (JObject)jbobj["ProductList"];
            ProductList.Count = Convert.ToInt16(obj["@Count"].ToString());
            JArray jobj = (JArray)obj["Product"];
            foreach (JObject i in jobj)
            {
                Product product = new Product();
                product.Id = i["@Id"].ToString().Replace("\"", "");
                product.CustomizeId = i["CustomizeId"].ToString().Replace("\"", "");
                // Unlike category, payment and shipping names, product names are kept as received
                // and not passed through uncode.
                product.Name = i["Name"].ToString().Replace("\"", "");
                product.SalePrice = i["SalePrice"].ToString().Replace("\"", "");
                product.CostPrice = i["CostPrice"].ToString().Replace("\"", "");
                product.CurrentStock = i["CurrentStock"].ToString().Replace("\"", "");
                ProductList.addProduct(product);
            }
            return ProductList;
        }
        #endregion

        //---------------------------------------------------------------------------
        //                                商品相關
        //---------------------------------------------------------------------------

        #region Product/商品上架
        #region Product/SubmitVerifyMain 商品上架預檢(有拿掉 xxx、xxx No use)
        #region Deprecated Function old
        public bool Product_SubmitVerifyMain_Deprecated(string SaleType, string SaleTypeInfo, string ProductName, int MallCategoryId, int StoreCategoryId, decimal MarketPrice, decimal SalePrice, decimal CostPrice, int MaxBuyNum, string ShortDescription, string VideoPath, string LongDescription, string LinkAddon, string LinkFreebie, int PayTypeId, int ShippingId, string Spec_n_Description, string Spec_n_Stock, string Spec_n_SaftyStock, string Spec_n_CustomizedProductId, string Attribute_n_Name, string Attribute_n_Value, string ProductPromotion_n_Amount, string ProductPromotion_n_Price, int IsTaxFree)
        {
            // Pre-checks a main product through the v1 endpoint and returns true only for an ok
            // reply; nothing in the payload is read. Decimal prices go through ToString with the
            // current culture, so a culture that uses a comma sends "12,5" for 12.5.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SubmitVerifyMain?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
             * 程式碼開始
             ***************************/

            this.m_listParam.Add(new KeyValuePair<string, string>("SaleType", SaleType));
            this.m_listParam.Add(new KeyValuePair<string, string>("SaleTypeInfo", SaleTypeInfo));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            this.m_listParam.Add(new KeyValuePair<string, string>("MallCategoryId", MallCategoryId.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("StoreCategoryId", StoreCategoryId.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("MarketPrice", MarketPrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("MaxBuyNum", MaxBuyNum.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            this.m_listParam.Add(new KeyValuePair<string, string>("VideoPath", VideoPath));

            this.m_listParam.Add(new KeyValuePair<string, string>("LongDescription", LongDescription));
            this.m_listParam.Add(new KeyValuePair<string, string>("LinkAddon", LinkAddon));
            this.m_listParam.Add(new KeyValuePair<string, string>("LinkFreebie", LinkFreebie));

            this.m_listParam.Add(new KeyValuePair<string, string>("PayTypeId", PayTypeId.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShippingId", ShippingId.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecDimension1", ShippingId.ToString()));

            this.m_listParam.Add(new KeyValuePair<string, string>("IsTaxFree", IsTaxFree.ToString()));

            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            JObject jbobj = returnJsonData(this.m_strBoundary);
            // Success means returnJsonData found status ok and at least one member besides
            // @Status.
            if (jbobj.Count == 0) return false;
            else return true;
        #endregion    
        }
        /// <summary>
        /// Builds one v2 request, chosen by type: 0 posts a pre-check to SubmitVerifyMain and 1 a
        /// real submit to SubmitMain. Each list parameter goes out as one pair per entry under the
        /// same name, so PayTypeId ["1","2"] becomes PayTypeId=1&amp;PayTypeId=2. Returns the
        /// ProductId member of an ok reply, otherwise "".
        /// </summary>
        public string Product_SubmitVerifyMain_New0(string ProductName, string MallCategoryId, List<string> StoreCategoryId, string MarketPrice, string SalePrice, string CostPrice, string ShortDescription
            , List<string> PayTypeId, List<string> ShippingId, string SpecDimension1, List<string> SpecDimension1Description, string CustomizedMainProductId
            , int type)
        {
            // For any type other than 0 or 1, m_strURL is not assigned and still holds the
            // endpoint of the previous call on this object.
            if (type == 0)
            {
                m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v2/Product/SubmitVerifyMain?";
            }
            else if (type == 1)
            {
                m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v2/Product/SubmitMain?";
            }



            this.m_listParam = new List<KeyValuePair<string, string>>();
            // SaleType, SaleTypeInfo, MaxBuyNum, LongDescription, SpecTypeDimension and IsTaxFree
            // are fixed values here; only the remaining fields come from the caller.
            this.m_listParam.Add(new KeyValuePair<string, string>("SaleType", "Normal"));
            this.m_listParam.Add(new KeyValuePair<string, string>("SaleTypeInfo", "Normal"));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            // ToString on a string returns the same string but throws NullReferenceException for
            // null. MallCategoryId, the prices and SpecDimension1 must therefore be non-null, and
            // each list must be non-null for its foreach.
            this.m_listParam.Add(new KeyValuePair<string, string>("MallCategoryId", MallCategoryId.ToString()));
            foreach (var item in StoreCategoryId)
            {
                this.m_listParam.Add(new KeyValuePair<string, string>("StoreCategoryId", item));
            }
            this.m_listParam.Add(new KeyValuePair<string, string>("MarketPrice", MarketPrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("MaxBuyNum", "10"));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            this.m_listParam.Add(new KeyValuePair<string, string>("LongDescription", "text"));
            this.m_listParam.Add(new KeyValuePair<string, string>("CustomizedMainProductId", CustomizedMainProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecTypeDimension", "1"));
            foreach (var item in PayTypeId)
            {
                this.m_listParam.Add(new KeyValuePair<string, string>("PayTypeId", item));
            }
            foreach (var item in ShippingId)
            {
                this.m_listParam.Add(new KeyValuePair<string, string>("ShippingId", item));
            }
            // The caller's SpecDimension1 goes out under the name SpecDimension2, and each
            // SpecDimension1Description entry under SpecDimension2Description, one pair per entry.
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecDimension2", SpecDimension1.ToString()));
            foreach (var item in SpecDimension1Description)
            {
                this.m_listParam.Add(new KeyValuePair<string, string>("SpecDimension2Description", item));
            }
            this.m_listParam.Add(new KeyValuePair<string, string>("IsTaxFree", "0"));

            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            // Returns "" unless the status is ok, as the other submits do.
            JObject jb = returnJsonData(this.m_strBoundary);
            if (jb.Count == 0) return "";
            // An ok reply with no ProductId member makes the indexer return null, and ToString
            // then throws NullReferenceException. The other methods that read ProductId behave the
            // same way.
            string productId = jb["ProductId"].ToString();
            return productId;
        }
        #endregion
        #region Product/ProductSubmitMain 商品上架
        #region Deprecated Function
        /// <summary>
        /// Returns "" unless the status is ok.
        /// </summary>
        public string Product_SubmitMain_Deprecated(string SaleType, string SaleTypeInfo, string ProductName, int MallCategoryId, int StoreCategoryId, decimal MarketPrice, decimal SalePrice, decimal CostPrice, int MaxBuyNum, string ShortDescription, string VideoPath, string LongDescription, string LinkAddon, string LinkFreebie, int PayTypeId, int ShippingId, string Spec_n_Description, string Spec_n_Stock, string Spec_n_SaftyStock, string Spec_n_CustomizedProductId, string Attribute_n_Name, string Attribute_n_Value, string ProductPromotion_n_Amount, string ProductPromotion_n_Price, int IsTaxFree, string CustomizedMainProductId, string SpecDimension1)
        {
            // Posts a main product to the v1 SubmitMain endpoint, with one spec, one attribute and
            // one promotion written under dotted names at index 1. CustomizedMainProductId and
            // SpecDimension1 come last in the parameter list and therefore last in the signed
            // text.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SubmitMain?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
             * 程式碼開始
             ***************************/

            this.m_listParam.Add(new KeyValuePair<string, string>("SaleType", SaleType));
            this.m_listParam.Add(new KeyValuePair<string, string>("SaleTypeInfo", SaleTypeInfo));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            this.m_listParam.Add(new KeyValuePair<string, string>("MallCategoryId", MallCategoryId.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("StoreCategoryId", StoreCategoryId.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("MarketPrice", MarketPrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("MaxBuyNum", MaxBuyNum.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            this.m_listParam.Add(new KeyValuePair<string, string>("VideoPath", VideoPath));

            this.m_listParam.Add(new KeyValuePair<string, string>("LongDescription", LongDescription));
            this.m_listParam.Add(new KeyValuePair<string, string>("LinkAddon", LinkAddon));
            this.m_listParam.Add(new KeyValuePair<string, string>("LinkFreebie", LinkFreebie));

            this.m_listParam.Add(new KeyValuePair<string, string>("PayTypeId", PayTypeId.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShippingId", ShippingId.ToString()));

            // The index is fixed at 1, so a single call can describe only one spec, one attribute
            // and one promotion.
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec.1.Description", Spec_n_Description));
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec.1.Stock", Spec_n_Stock));
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec.1.SaftyStock", Spec_n_SaftyStock));
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec.1.CustomizedProductId", Spec_n_CustomizedProductId));

            this.m_listParam.Add(new KeyValuePair<string, string>("Attribute.1.Name", Attribute_n_Name));
            this.m_listParam.Add(new KeyValuePair<string, string>("Attribute.1.Value", Attribute_n_Value));

            this.m_listParam.Add(new KeyValuePair<string, string>("ProductPromotion.1.Amount", ProductPromotion_n_Amount));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductPromotion.1.Price", ProductPromotion_n_Price));

            this.m_listParam.Add(new KeyValuePair<string, string>("IsTaxFree", IsTaxFree.ToString()));

            this.m_listParam.Add(new KeyValuePair<string, string>("CustomizedMainProductId", CustomizedMainProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecDimension1", SpecDimension1));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            string product_Id = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return product_Id;
            // As in the other submit methods, the id is read with ToString and without stripping
            // quote marks.
            product_Id = jbobj["ProductId"].ToString();
            return product_Id;
        }
        #endregion
        #region Product/ProductSubmitMain 商品上架 V2 Update
        /// <summary>
        /// Pre-checks a v2 main product that has spec dimensions. It sends exactly the same
        /// parameters, in the same order, as Product_SubmitMain_New and differs from it only in the
        /// endpoint. Returns the ProductId of an ok reply, otherwise "".
        /// </summary>
        public string Product_SubmitVerifyMain_New(string SaleType, string SaleTypeInfo, string ProductName, int MallCategoryId, int StoreCategoryId, decimal MarketPrice, decimal SalePrice, decimal CostPrice, int MaxBuyNum,
            string ShortDescription, string VideoPath, string LongDescription, string LinkAddon, string LinkFreebie, int PayTypeId, int ShippingId,
            string Attribute_n_Name, string Attribute_n_Value, string ProductPromotion_n_Amount, string ProductPromotion_n_Price, int IsTaxFree,
            string SpecTypeDimension, string CustomizedMainProductId, string Stock, string SaftyStock, string SpecDimension1, string SpecDimension2,
            string SpecDimension1Description, string SpecDimension2Description
            )
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v2/Product/SubmitVerifyMain?";

            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
             * 程式碼開始
             ***************************/

            this.m_listParam.Add(new KeyValuePair<string, string>("SaleType", SaleType));
            this.m_listParam.Add(new KeyValuePair<string, string>("SaleTypeInfo", SaleTypeInfo));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            this.m_listParam.Add(new KeyValuePair<string, string>("MallCategoryId", MallCategoryId.ToString()));
            // A single StoreCategoryId, PayTypeId and ShippingId go out as ints, unlike the list
            // parameters of Product_SubmitVerifyMain_New0.
            this.m_listParam.Add(new KeyValuePair<string, string>("StoreCategoryId", StoreCategoryId.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("MarketPrice", MarketPrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("MaxBuyNum", MaxBuyNum.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            this.m_listParam.Add(new KeyValuePair<string, string>("VideoPath", VideoPath));

            this.m_listParam.Add(new KeyValuePair<string, string>("LongDescription", LongDescription));
            this.m_listParam.Add(new KeyValuePair<string, string>("LinkAddon", LinkAddon));
            this.m_listParam.Add(new KeyValuePair<string, string>("LinkFreebie", LinkFreebie));

            this.m_listParam.Add(new KeyValuePair<string, string>("PayTypeId", PayTypeId.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShippingId", ShippingId.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("Attribute.1.Name", Attribute_n_Name));
            this.m_listParam.Add(new KeyValuePair<string, string>("Attribute.1.Value", Attribute_n_Value));

            this.m_listParam.Add(new KeyValuePair<string, string>("ProductPromotion.0.Amount", ProductPromotion_n_Amount));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductPromotion.0.Price", ProductPromotion_n_Price));

            this.m_listParam.Add(new KeyValuePair<string, string>("IsTaxFree", IsTaxFree.ToString()));

            // From here on the v2 spec fields are single strings passed through as given; Stock
            // and SaftyStock are not converted or checked.
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecTypeDimension", SpecTypeDimension));
            this.m_listParam.Add(new KeyValuePair<string, string>("CustomizedMainProductId", CustomizedMainProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("Stock", Stock));
            this.m_listParam.Add(new KeyValuePair<string, string>("SaftyStock", SaftyStock));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecDimension1", SpecDimension1));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecDimension2", SpecDimension2));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecDimension1Description", SpecDimension1Description));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecDimension2Description", SpecDimension2Description));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            string product_Id = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return product_Id;
            product_Id = jbobj["ProductId"].ToString();
            return product_Id;
        }
        #endregion
         #region Product/ProductSubmitMain 商品上架 V2
        /// <summary>
        /// v2 submit. Attributes go out as index 1 and promotions as index 0 in dotted form, as in
        /// Product_SubmitVerifyMain_New.
        /// </summary>
        public string Product_SubmitMain_New(string SaleType, string SaleTypeInfo, string ProductName, int MallCategoryId, int StoreCategoryId, decimal MarketPrice, decimal SalePrice, decimal CostPrice, int MaxBuyNum,
            string ShortDescription, string VideoPath, string LongDescription, string LinkAddon, string LinkFreebie, int PayTypeId, int ShippingId, 
            string Attribute_n_Name, string Attribute_n_Value, string ProductPromotion_n_Amount, string ProductPromotion_n_Price, int IsTaxFree,
            string SpecTypeDimension, string CustomizedMainProductId, string Stock, string SaftyStock, string SpecDimension1, string SpecDimension2,
            string SpecDimension1Description, string SpecDimension2Description
            )
        {
            // Because its parameter list matches Product_SubmitVerifyMain_New name for name, the
            // two can be called with identical arguments. Returns the new ProductId of an ok
            // reply, otherwise "".
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v2/Product/SubmitMain?";
            
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
             * 程式碼開始
             ***************************/

            this.m_listParam.Add(new KeyValuePair<string, string>("SaleType", SaleType));
            this.m_listParam.Add(new KeyValuePair<string, string>("SaleTypeInfo", SaleTypeInfo));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            this.m_listParam.Add(new KeyValuePair<string, string>("MallCategoryId", MallCategoryId.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("StoreCategoryId", StoreCategoryId.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("MarketPrice", MarketPrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("MaxBuyNum", MaxBuyNum.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            this.m_listParam.Add(new KeyValuePair<string, string>("VideoPath", VideoPath));

            this.m_listParam.Add(new KeyValuePair<string, string>("LongDescription", LongDescription));
            this.m_listParam.Add(new KeyValuePair<string, string>("LinkAddon", LinkAddon));
            this.m_listParam.Add(new KeyValuePair<string, string>("LinkFreebie", LinkFreebie));

            this.m_listParam.Add(new KeyValuePair<string, string>("PayTypeId", PayTypeId.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShippingId", ShippingId.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("Attribute.1.Name", Attribute_n_Name));
            this.m_listParam.Add(new KeyValuePair<string, string>("Attribute.1.Value", Attribute_n_Value));

            this.m_listParam.Add(new KeyValuePair<string, string>("ProductPromotion.0.Amount", ProductPromotion_n_Amount));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductPromotion.0.Price", ProductPromotion_n_Price));

            this.m_listParam.Add(new KeyValuePair<string, string>("IsTaxFree", IsTaxFree.ToString()));

            this.m_listParam.Add(new KeyValuePair<string, string>("SpecTypeDimension", SpecTypeDimension));
            this.m_listParam.Add(new KeyValuePair<string, string>("CustomizedMainProductId", CustomizedMainProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("Stock", Stock));
            this.m_listParam.Add(new KeyValuePair<string, string>("SaftyStock", SaftyStock));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecDimension1", SpecDimension1));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecDimension2", SpecDimension2));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecDimension1Description", SpecDimension1Description));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecDimension2Description", SpecDimension2Description));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            string product_Id = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return product_Id;
            product_Id = jbobj["ProductId"].ToString();
            return product_Id;
        }
        #endregion
        #endregion
        #region Product/SubmitVerifyAddon 新增加購商品預檢
        /// <summary>
        /// Pre-checks an add-on product through the v1 endpoint and returns true only for an ok
        /// reply. This pre-check uses the flat names SpecDescription, Stock and SaftyStock; the
        /// ints go out as decimal strings.
        /// </summary>
        public bool Product_SubmitVerifyAddon(string ProductType, string ProductName, decimal SalePrice, decimal CostPrice, string ShortDescription, string SpecDescription, int Stock, int SaftyStock, string CustomizedProductId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SubmitVerifyAddon?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
             * 程式碼開始
             ***************************/

            this.m_listParam.Add(new KeyValuePair<string, string>("ProductType", ProductType));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            this.m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecDescription", SpecDescription));
            this.m_listParam.Add(new KeyValuePair<string, string>("Stock", Stock.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("SaftyStock", SaftyStock.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("CustomizedProductId", CustomizedProductId));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return false;
            else return true;
        }
        #endregion
        #region Product/新增加購商品
        /// <summary>
        /// Creates an add-on product. Unlike its pre-check, it sends the spec fields under indexed
        /// names such as Spec.1.Stock. Returns the new ProductId of an ok reply, otherwise "".
        /// </summary>
        public string Product_SubmitAddon(string ProductType, string ProductName, decimal SalePrice, decimal CostPrice, string ShortDescription, string Spec_1_Description, int Spec_1_Stock, int Spec_1_SaftyStock, string Spec_1_CustomizedProductId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SubmitAddon?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
             * 程式碼開始
             ***************************/

            this.m_listParam.Add(new KeyValuePair<string, string>("ProductType", ProductType));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            this.m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec.1.Description", Spec_1_Description));
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec.1.Stock", Spec_1_Stock.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec.1.SaftyStock", Spec_1_SaftyStock.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec.1.CustomizedProductId", Spec_1_CustomizedProductId));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            string product_Id = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return product_Id;
            product_Id = jbobj["ProductId"].ToString();
            return product_Id;
        }
        #endregion
        #region Product/SubmitVerifyFreebie 新增贈品預檢
        /// <summary>
        /// Pre-checks a freebie.
        /// </summary>
        public bool Product_SubmitVerifyFreebie(string ProductType, string ProductName, decimal SalePrice, decimal CostPrice, string ShortDescription, string SpecDescription, int Stock, int SaftyStock, string CustomizedProductId)
        {
            // Sends the same nine fields, under the same flat names, as Product_SubmitVerifyAddon,
            // but to the freebie pre-check endpoint; true only for an ok reply.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SubmitVerifyFreebie?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
             * 程式碼開始
             ***************************/

            this.m_listParam.Add(new KeyValuePair<string, string>("ProductType", ProductType));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            this.m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecDescription", SpecDescription));
            this.m_listParam.Add(new KeyValuePair<string, string>("Stock", Stock.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("SaftyStock", SaftyStock.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("CustomizedProductId", CustomizedProductId));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return false;
            else return true;
        }
        #endregion
        #region Product/SubmitFreebie 新增贈品
        /// <summary>
        /// Mirrors Product_SubmitAddon, including the Spec.1 names, against the freebie endpoint.
        /// Returns the new ProductId of an ok reply, otherwise "".
        /// </summary>
        public string Product_SubmitFreebie(string ProductType, string ProductName, decimal SalePrice, decimal CostPrice, string ShortDescription, string Spec_1_Description, int Spec_1_Stock, int Spec_1_SaftyStock, string Spec_1_CustomizedProductId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SubmitFreebie?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
             * 程式碼開始
             ***************************/

            this.m_listParam.Add(new KeyValuePair<string, string>("ProductType", ProductType));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            this.m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec.1.Description", Spec_1_Description));
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec.1.Stock", Spec_1_Stock.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec.1.SaftyStock", Spec_1_SaftyStock.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec.1.CustomizedProductId", Spec_1_CustomizedProductId));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            string product_Id = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return product_Id;
            product_Id = jbobj["ProductId"].ToString();
            return product_Id;
        }
        #endregion
        #region Product/商品新增相片
        /// <summary>
        /// Sends three text parameters and maps the reply. Each SuccessList.Image entry becomes an
        /// Image with Name, IsMainImage and FileName, and each PicList.ImageName entry is stored as
        /// its JSON text. Only the signed parameter string is sent; the request carries no file
        /// bytes.
        /// </summary>
        public ImageList Product_UploadImage(string ImageFilen, string MainImage, string Purge)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/UploadImage?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
             * 程式碼開始
             ***************************/

            this.m_listParam.Add(new KeyValuePair<string, string>("ImageFilen", ImageFilen));
            this.m_listParam.Add(new KeyValuePair<string, string>("MainImage", MainImage));
            this.m_listParam.Add(new KeyValuePair<string, string>("Purge", Purge));

            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);

            ImageList ImageList = new ImageList();
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return ImageList;
            // The Image array sits under SuccessList, while PicList is a sibling of SuccessList at
            // the top level of the payload.
            JObject obj = (JObject)jbobj["SuccessList"];

            JArray jobj = (JArray)obj["Image"];
            Image imageitem = new Image();            
            foreach (JObject i in jobj)
            {
                // A new Image for every entry, so each element of the list is its own object.
                imageitem = new Image();
                imageitem.Name = i["@Name"].ToString().Replace("\"", ""); ;
                imageitem.IsMainImage = i["@IsMainImage"].ToString().Replace("\"", ""); ;
                imageitem.FileName = i["@FileName"].ToString().Replace("\"", ""); ;
                ImageList.addSuccessImage(imageitem);
                
            }

JArray jobjFailList = (JArray)obj["FailList"];

JObject objPicList = (JObject)jbobj["PicList"];

JArray jobjImageName = (JArray)objPicList["ImageName"];

foreach (JObject i in jobjImageName)
            {
                // ToString on an entry gives its JSON text; for an object that text is indented
                // and keeps its quote marks.
                ImageList.addPicImage(i.ToString());                
            }
            return ImageList;
        }
        #endregion        
        #endregion
        #region Product/GetList 商品修改上下架清單
        public MainList Product_GetMainList(string StoreCategoryId, string ProductStatus, int Position, int Count)
        {
            m_strBoundary = "";
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/GetMainList?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            this.m_listParam.Add(new KeyValuePair<string, string>("StoreCategoryId", StoreCategoryId));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductStatus", ProductStatus));
            this.m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            m_strBoundary = invokeApi(this.m_strURL, content);
            MainList MainList = new MainList();
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return MainList;

            string totalcount = jbobj["TotalCount"].ToString();
            JObject obj = (JObject)jbobj["MainList"];
            
            // @Count is read through Convert.ToInt16, so values above 32767 throw
            // OverflowException.
            MainList.Count = Convert.ToInt16(obj["@Count"].ToString());
            JArray jobj = (JArray)obj["Product"];
            foreach (JObject i in jobj)
            {
                Product Main = new Product();
                // Each row keeps its product fields inside a nested Main object, not on the row
                // itself.
                JObject objMain = (JObject)i["Main"];
                Main.Id = objMain["@Id"].ToString().Replace("\"", "");
                Main.Name = objMain["Name"].ToString().Replace("\"", "");
                Main.SalePrice = objMain["SalePrice"].ToString().Replace("\"", "");
                Main.CostPrice = objMain["CostPrice"].ToString().Replace("\"", "");
                JArray jobjSpec = (JArray)objMain["Spec"];
                foreach (JObject j in jobjSpec)
                {
                    Spec spec = new Spec();
                    spec.Id = j["@Id"].ToString().Replace("\"", "");
                    
                    // When the SpecDescription member is absent, the indexer returns null and
                    // ToString throws NullReferenceException. The catch then reads the member
                    // whose name ends in a space, "SpecDescription ". If that is absent too, the
                    // second lookup throws out of the method.
                    try
                    { spec.SpecDescription = j["SpecDescription"].ToString().Replace("\"", ""); }
                    catch
                    { spec.SpecDescription = j["SpecDescription "].ToString().Replace("\"", ""); }
                    
                    spec.CustomizeId = j["CustomizeId"].ToString().Replace("\"", "");
                    spec.CurrentStock = j["CurrentStock"].ToString().Replace("\"", "");
                    spec.SaftyStock = j["SaftyStock"].ToString().Replace("\"", "");
                    Main.addSpec(spec);
                }
                MainList.addProduct(Main);
            }
            return MainList;
        }
        #endregion
        #region Product/GetMainDetail 取得商品詳細資訊
        #region 棄用
        /// <summary>
        /// Maps a v1 GetMain reply. Shipping ids are also stored through addPayTypeId.
        /// </summary>
        public Product_Main_Deprecated Product_GetMain_Deprecated(string ProductId)
        {
            // Reads a product from the v1 GetMain endpoint. Most values are stored as received,
            // quote marks stripped, without uncode.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/GetMain?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));

            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            Product_Main_Deprecated Product_Main = new Product_Main_Deprecated();
            JObject jbobj = returnJsonData(this.m_strBoundary);

            if (jbobj.Count == 0) return Product_Main;
            JObject obj = (JObject)jbobj["Product"];
            Product_Main.CostPrice = obj["CostPrice"].ToString().Replace("\"", "");
            Product_Main.CustomizedMainProductId = obj["CustomizedMainProductId"].ToString().Replace("\"", "");
            JObject objLinkAddon = (JObject)obj["LinkAddonList"];
            JArray jobjLinkAddon = (JArray)objLinkAddon["LinkAddon"];
            Linklist linkAddon = new Linklist();
            // A new Linklist is created after each add, so every entry is its own object; setImage
            // fills that entry's lazily created image holder.
            foreach (JObject i in jobjLinkAddon)
            {
                linkAddon.Id = i["@Id"].ToString().Replace("\"", "");
                linkAddon.Desc = i["Desc"].ToString().Replace("\"", "");
                linkAddon.setImage(i["FullSizeImageUrl"].ToString().Replace("\"", ""), i["ImageUrl"].ToString().Replace("\"", ""));
                linkAddon.ProductStatus = i["ProductStatus"].ToString().Replace("\"", "");
                linkAddon.Title = i["_Title"].ToString().Replace("\"", "");
                Product_Main.addLinkAddon(linkAddon);
                linkAddon = new Linklist();
            }
            JObject objLinkFreebie = (JObject)obj["LinkFreebieList"];
            JArray jobjLinkFreebie = (JArray)objLinkFreebie["LinkFreebie"];
            Linklist linkFreebie = new Linklist();
            foreach (JObject i in jobjLinkFreebie)
            {
                linkFreebie.Id = i["@Id"].ToString().Replace("\"", "");
                linkFreebie.Desc = i["Desc"].ToString().Replace("\"", "");
                linkFreebie.setImage(i["FullSizeImageUrl"].ToString().Replace("\"", ""), i["ImageUrl"].ToString().Replace("\"", ""));
                linkFreebie.ProductStatus = i["ProductStatus"].ToString().Replace("\"", "");
                linkFreebie.Title = i["_Title"].ToString().Replace("\"", "");
                Product_Main.addLinkFreebie(linkFreebie);
                linkFreebie = new Linklist();
            }

            // LinkGifts is kept as one string; for an object or array value that string is its
            // JSON text with the quote marks removed.
            Product_Main.LinkGifts = obj["LinkGifts"].ToString().Replace("\"", "");

            Product_Main.LongDescription = obj["LongDescription"].ToString().Replace("\"", "");
            Product_Main.MallCategoryId = obj["MallCategoryId"].ToString().Replace("\"", "");
            Product_Main.MarketPrice = obj["MarketPrice"].ToString().Replace("\"", "");
            Product_Main.MaxBuyNum = obj["MaxBuyNum"].ToString().Replace("\"", "");

            JObject objPayTypeId = (JObject)obj["PayTypeIdList"];
            JArray jobjPayTypeId = (JArray)objPayTypeId["PayTypeId"];
            foreach (JObject i in jobjPayTypeId)
            {
                Product_Main.addPayTypeId(i["@Id"].ToString().Replace("\"", ""));
            }
            Product_Main.ProductId = obj["ProductId"].ToString().Replace("\"", "");
            Product_Main.ProductName = obj["ProductName"].ToString().Replace("\"", "");
            Product_Main.ProductStatus = obj["ProductStatus"].ToString().Replace("\"", "");
            Product_Main.SalePrice = obj["SalePrice"].ToString().Replace("\"", "");
            Product_Main.SaleType = obj["SaleType"].ToString().Replace("\"", "");
            // SaleTypeInfo is the one field here kept with its quote marks; for an object value
            // ToString gives its JSON text.
            Product_Main.SaleTypeInfo = obj["SaleTypeInfo"].ToString();


            JObject objShippingId = (JObject)obj["ShippingIdList"];
            JArray jobjShippingId = (JArray)objShippingId["ShippingId"];
            foreach (JObject i in jobjShippingId)
            {
                Product_Main.addPayTypeId(i["@Id"].ToString().Replace("\"", ""));
            }
            // ShortDescription is read from the underscore-prefixed member.
            Product_Main.ShortDescription = obj["_ShortDescription"].ToString().Replace("\"", "");

            Product_Main.SpecDimension1 = obj["SpecDimension1"].ToString().Replace("\"", "");
            Product_Main.SpecDimension2 = obj["SpecDimension2"].ToString().Replace("\"", "");

            JObject objSpecDimension = (JObject)obj["SpecDimensionList"];
            JArray jobjSpecDimension = (JArray)objSpecDimension["SpecDimension"];
            SpecDimension specDimension = new SpecDimension();
            foreach (JObject i in jobjSpecDimension)
            {
                // Assigns the dimension id to linkAddon rather than to specDimension, and reads
                // "Description" from the list object instead of from i.
                linkAddon.Id = i["@Id"].ToString().Replace("\"", "");
                JObject objDescription = (JObject)i["DescriptionList"];
                JArray jobjDescription = (JArray)objSpecDimension["Description"];
                foreach (JObject j in jobjDescription)
                {
                    specDimension.setDescription(j["@Id"].ToString().Replace("\"", ""), j["_Name"].ToString().Replace("\"", ""));
                }
                Product_Main.addSpecDimension(specDimension);
            }

            JObject objSpec = (JObject)obj["SpecList"];
            JArray jobjSpec = (JArray)objSpec["Spec"];
            SpecMainDeprecated Spec = new SpecMainDeprecated();
            foreach (JObject i in jobjSpec)
            {
                Spec.Id = i["@Id"].ToString().Replace("\"", "");
                Spec.CurrentStock = i["CurrentStock"].ToString().Replace("\"", "");
                Spec.CustomizedProductId = i["CustomizedProductId"].ToString().Replace("\"", "");
                JObject objDimension = (JObject)i["DimensionList"];
                JArray jobjDimension = (JArray)objSpec["Dimension"];
                foreach (JObject j in jobjDimension)
                {
                    Spec.setDimension(j["@Id"].ToString().Replace("\"", ""), ((JObject)j["Description"])["@Id"].ToString().Replace("\"", ""));
                }
                Spec.Stock = i["Stock"].ToString().Replace("\"", "");
                Spec.SpecDescription = i["_SpecDescription"].ToString().Replace("\"", "");
                Product_Main.addSpec_Main_Deprecated(Spec);
            }
            Product_Main.SpecTypeDimension = obj["SpecTypeDimension"].ToString().Replace("\"", "");
            JObject objStoreCategory = (JObject)obj["StoreCategoryList"];
            JArray jobjStoreCategory = (JArray)objStoreCategory["StoreCategory"];
            // Each store category entry contributes only its @Id, appended in reply order.
            foreach (JObject i in jobjStoreCategory)
            {
                Product_Main.addStoreCategory(i["@Id"].ToString().Replace("\"", ""));
            }
            Product_Main.VideoPath = obj["VideoPath"].ToString().Replace("\"", "");

            return Product_Main;
        }
        #endregion

        #region New version for V3 所使用的流程
        /// <summary>
        /// Reads a product from the v3 GetMain endpoint into Product_GetMain_New. Image, link,
        /// payment, dimension and spec entries each get a fresh object. Dimension description names
        /// pass through turnGB.
        /// </summary>
        public Product_GetMain_New Product_GetMain_News(string ProductId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v3/Product/GetMain?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            JObject jb;
            // This branch parses the reply and reads Response.ErrorList.Error, which throws if
            // those members are missing. Processing then continues as for any other reply.
            if (this.m_strBoundary.Contains("Error"))
            {
                jb = (JObject)Newtonsoft.Json.Linq.JObject.Parse(this.m_strBoundary)["Response"];
                string status = jb["ErrorList"]["Error"].ToString();
            }
            Product_GetMain_New Product_Main = new Product_GetMain_New();            
            JObject jbobj = returnJsonData(this.m_strBoundary);
            // Returns null here, where the other readers return an empty result object, so callers
            // of this method must check for null.
            if (jbobj.Count == 0) return null;
            JObject obj = (JObject)jbobj["Product"];
            Product_Main.CostPrice = obj["CostPrice"].ToString().Replace("\"", "");
            Product_Main.CustomizedMainProductId = obj["CustomizedMainProductId"].ToString().Replace("\"", "");


            JObject objImage = (JObject)obj["ImageList"];
            JArray jobjImage = (JArray)objImage["Image"];
            // The Image object is replaced after each add, so every list entry is distinct.
            Image imageItem = new Image();
            foreach (JObject i in jobjImage)
            {
                imageItem.ImageUrl = i["ImageUrl"].ToString().Replace("\"", "");
                imageItem.IsMainImage = i["IsMainImage"].ToString().Replace("\"", "");
                imageItem.Name = i["Name"].ToString().Replace("\"", "");
                Product_Main.addImage(imageItem);
                imageItem = new Image();
            }

            Linklist linkItem = new Linklist();
            string check="";

            // An empty LinkAddonList value gives "", and the else branch then adds a single null
            // entry to lstLinkAddon, so readers of that list must allow null. A member missing
            // altogether throws NullReferenceException on this line.
            check = obj["LinkAddonList"].ToString().Replace("\"", "");
            if (check!="")
            {
                JObject objLinkAddon = (JObject)obj["LinkAddonList"];
                JArray jobjLinkAddon = (JArray)objLinkAddon["LinkAddon"];

                foreach (JObject i in jobjLinkAddon)
                {
                    linkItem.Id = i["@Id"].ToString().Replace("\"", "");
                    linkItem.Desc = i["Desc"].ToString().Replace("\"", "");
                    // Add-on entries keep their two image URLs inside a nested Image object,
                    // whereas freebie entries below carry FullSizeImageUrl and ImageUrl directly.
                    linkItem.setImage(i["Image"]["FullSizeImageUrl"].ToString().Replace("\"", ""), i["Image"]["ImageUrl"].ToString().Replace("\"", ""));
                    linkItem.ProductStatus = i["ProductStatus"].ToString().Replace("\"", "");
                    linkItem.Title = i["_Title"].ToString().Replace("\"", "");
                    Product_Main.addLinkAddon(linkItem);
                    linkItem = new Linklist();
                }
            }
            else
            {
                Product_Main.addLinkAddon(null);
            }

            // Same rule as for add-ons: an empty value adds one null entry to lstLinkFreebie.
            check = obj["LinkFreebieList"].ToString().Replace("\"", "");
            if (check != "")
            {
                JObject objLinkFreebie = (JObject)obj["LinkFreebieList"];
                JArray jobjLinkFreebie = (JArray)objLinkFreebie["LinkFreebie"];
                linkItem = new Linklist();
                foreach (JObject i in jobjLinkFreebie)
                {
                    linkItem.Id = i["@Id"].ToString().Replace("\"", "");
                    linkItem.Desc = i["Desc"].ToString().Replace("\"", "");
                    linkItem.setImage(i["FullSizeImageUrl"].ToString().Replace("\"", ""), i["ImageUrl"].ToString().Replace("\"", ""));
                    linkItem.ProductStatus = i["ProductStatus"].ToString().Replace("\"", "");
                    linkItem.Title = i["_Title"].ToString().Replace("\"", "");
                    Product_Main.addLinkFreebie(linkItem);
                    linkItem = new Linklist();
                }
            }
            else
            {
                Product_Main.addLinkFreebie(null);
            }

            Product_Main.MallCategoryId = obj["MallCategoryId"].ToString().Replace("\"", "");
            Product_Main.MarketPrice = obj["MarketPrice"].ToString().Replace("\"", "");
            Product_Main.MaxBuyNum = obj["MaxBuyNum"].ToString().Replace("\"", "");

            JObject objPayTypeId = (JObject)obj["PayTypeIdList"];
            JArray jobjPayTypeId = (JArray)objPayTypeId["PayTypeId"];
            foreach (JObject i in jobjPayTypeId)
            {
                Product_Main.addPayTypeId(i["@Id"].ToString().Replace("\"", ""));
            }
            Product_Main.ProductId = obj["ProductId"].ToString().Replace("\"", "");
            Product_Main.ProductStatus = obj["ProductStatus"].ToString().Replace("\"", "");
            Product_Main.SalePrice = obj["SalePrice"].ToString().Replace("\"", "");
            Product_Main.SaleType = obj["SaleType"].ToString().Replace("\"", "");
            Product_Main.SaleTypeInfo = obj["SaleTypeInfo"].ToString().Replace("\"", "");

            JObject objShippingId = (JObject)obj["ShippingIdList"];
            JArray jobjShippingId = (JArray)objShippingId["ShippingId"];
            foreach (JObject i in jobjShippingId)
            {
                Product_Main.addPayTypeId(i["@Id"].ToString().Replace("\"", ""));
            }

            JObject objSpecDimension = (JObject)obj["SpecDimensionList"];
            JArray jobjSpecDimension = (JArray)objSpecDimension["SpecDimension"];            
            foreach (JObject i in jobjSpecDimension)
            {
                // Created inside the loop, so each dimension holds only its own descriptions.
                SpecDimension specDimension = new SpecDimension();                
                specDimension.Id = i["@Id"].ToString().Replace("\"", "");
                JObject objDescription = (JObject)i["DescriptionList"];
                JArray jobjDescription = (JArray)objDescription["Description"];
                foreach (JObject j in jobjDescription)
                {
                    // turnGB round-trips the name through big5, so characters big5 cannot
                    // represent come back as '?'; all others are unchanged.
                    specDimension.setDescription(j["@Id"].ToString().Replace("\"", ""), turnGB(j["_Name"].ToString().Replace("\"", "")));
                }
                Product_Main.addSpecDimension(specDimension);
            }

            JObject objSpec = (JObject)obj["SpecList"];
            JArray jobjSpec = (JArray)objSpec["Spec"];
           
            foreach (JObject i in jobjSpec)
            {
                 // A fresh SpecMainDeprecated for each spec entry. setDimension appends one
                 // Dimension per DimensionList entry, pairing the dimension's @Id with its
                 // Description's @Id.
                 SpecMainDeprecated Spec = new SpecMainDeprecated();
                Spec.Id = i["@Id"].ToString().Replace("\"", "");
                Spec.CurrentStock = i["CurrentStock"].ToString().Replace("\"", "");
                Spec.CustomizedProductId = i["CustomizedProductId"].ToString().Replace("\"", "");
                JObject objDimension = (JObject)i["DimensionList"];
                JArray jobjDimension = (JArray)objDimension["Dimension"];
                foreach (JObject j in jobjDimension)
                {
                    Spec.setDimension(j["@Id"].ToString().Replace("\"", ""), ((JObject)j["Description"])["@Id"].ToString().Replace("\"", ""));
                }
                Spec.Stock = i["Stock"].ToString().Replace("\"", "");
                Spec.SpecDescription = i["_SpecDescription"].ToString().Replace("\"", "");
                Product_Main.addSpec_Main_new(Spec);
            }
            Product_Main.SpecTypeDimension = obj["SpecTypeDimension"].ToString().Replace("\"", "");
            // StoreCategoryList is kept as one string: the member's JSON text with every quote
            // mark removed, not a list of ids.
            Product_Main.StoreCategoryList = obj["StoreCategoryList"].ToString().Replace("\"", "");
            Product_Main.ShortDescription = obj["_ShortDescription"].ToString().Replace("\"", "");
            // These last members are read under underscore-prefixed names.
            Product_Main.SpecDimension1 = obj["_SpecDimension1"].ToString().Replace("\"", "");
            Product_Main.SpecDimension2 = obj["_SpecDimension2"].ToString().Replace("\"", "");
            Product_Main.VideoPath = obj["_VideoPath"].ToString().Replace("\"", "");
            return Product_Main;
        }
        #endregion

        #endregion
        #region Product/GetAddons 取得商品加價購詳細資訊
        /// <summary>
        /// Reads an add-on product's fields and specs from the v1 GetAddon endpoint; a non-ok reply
        /// yields an empty object. Spec must be an array directly under Product, not wrapped in a
        /// list object as in the main-product reply.
        /// </summary>
        public Product_GetAddon Product_GetAddons(string ProductId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/GetAddon?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));

            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            Product_GetAddon Product_Main = new Product_GetAddon();
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return Product_Main;
            JObject obj = (JObject)jbobj["Product"];
            Product_Main.CostPrice = obj["CostPrice"].ToString().Replace("\"", "");
            Product_Main.ImageMain = obj["ImageMain"].ToString().Replace("\"", "");
            Product_Main.MarketPrice = obj["MarketPrice"].ToString().Replace("\"", "");
            Product_Main.ProductId = obj["ProductId"].ToString().Replace("\"", "");
            Product_Main.ProductName = obj["ProductName"].ToString().Replace("\"", "");
            Product_Main.ProductStatus = obj["ProductStatus"].ToString().Replace("\"", "");
            Product_Main.SalePrice = obj["SalePrice"].ToString().Replace("\"", "");
            Product_Main.ShortDescription = obj["ShortDescription"].ToString().Replace("\"", "");

            JArray jobjSpec = (JArray)obj["Spec"];
            // A new Spec for every entry. Each value is taken with quote marks stripped and
            // without uncode.
            foreach (JObject i in jobjSpec)
            {
                Spec Spec = new Spec();
                Spec.Id = i["@Id"].ToString().Replace("\"", "");
                Spec.CurrentStock = i["CurrentStock"].ToString().Replace("\"", "");
                Spec.CustomizeId = i["CustomizedProductId"].ToString().Replace("\"", "");
                Spec.SpecDescription = i["SpecDescription"].ToString().Replace("\"", "");
                Spec.SaftyStock = i["Stock"].ToString().Replace("\"", "");
                Product_Main.addSpec(Spec);
            }
            return Product_Main;
        }
        #endregion
        #region Product/GetFreebies 取得商品贈品詳細資訊
        /// <summary>
        /// Same reply shape as Product_GetAddons without MarketPrice and SalePrice, read from the
        /// freebie endpoint; a non-ok reply yields an empty object.
        /// </summary>
        public Product_GetFreebie Product_GetFreebies(string ProductId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/GetFreebie?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));

            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            Product_GetFreebie Product_Main = new Product_GetFreebie();
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return Product_Main;
            JObject obj = (JObject)jbobj["Product"];
            Product_Main.CostPrice = obj["CostPrice"].ToString().Replace("\"", "");
            Product_Main.ImageMain = obj["ImageMain"].ToString().Replace("\"", "");
            Product_Main.ProductId = obj["ProductId"].ToString().Replace("\"", "");
            Product_Main.ProductName = obj["ProductName"].ToString().Replace("\"", "");
            Product_Main.ProductStatus = obj["ProductStatus"].ToString().Replace("\"", "");
            Product_Main.ShortDescription = obj["ShortDescription"].ToString().Replace("\"", "");

            JArray jobjSpec = (JArray)obj["Spec"];
            foreach (JObject i in jobjSpec)
            {
                Spec Spec = new Spec();
                Spec.Id = i["@Id"].ToString().Replace("\"", "");
                Spec.CurrentStock = i["CurrentStock"].ToString().Replace("\"", "");
                Spec.CustomizeId = i["CustomizedProductId"].ToString().Replace("\"", "");
                Spec.SpecDescription = i["SpecDescription"].ToString().Replace("\"", "");
                Spec.SaftyStock = i["Stock"].ToString().Replace("\"", "");
                Product_Main.addSpec(Spec);
            }
            return Product_Main;
        }
        #endregion
        #region Product/UpdateMain 商品主檔修改
        /// <summary>
        /// Returns the ProductId from an ok reply, otherwise "".
        /// </summary>
        public string Product_UpdateMain(string ProductId, string SaleType, string SaleTypeInfo, string ProductName, int MallCategoryId, int StoreCategoryId, decimal MarketPrice, decimal SalePrice, decimal CostPrice, int MaxBuyNum, string ShortDescription, string VideoPath, string LongDescription, string LinkAddon, string LinkFreebie, int PayTypeId, int ShippingId, string Attribute_n_Name, string Attribute_n_Value, string ProductPromotion_n_Amount, string ProductPromotion_n_Price, int IsTaxFree, string DeleteAddon, string DeleteFreebie, string CustomizedMainProductId, string SpecDimension1, string SpecDimension2)
        {
            // Sends the full set of main-product fields with ProductId first. Attribute and
            // promotion both use index 1, and DeleteAddon and DeleteFreebie pass straight through
            // as strings.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/UpdateMain?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("SaleType", SaleType));
            this.m_listParam.Add(new KeyValuePair<string, string>("SaleTypeInfo", SaleTypeInfo));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            this.m_listParam.Add(new KeyValuePair<string, string>("MallCategoryId", MallCategoryId.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("StoreCategoryId", StoreCategoryId.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("MarketPrice", MarketPrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("MaxBuyNum", MaxBuyNum.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            this.m_listParam.Add(new KeyValuePair<string, string>("VideoPath", VideoPath));

            this.m_listParam.Add(new KeyValuePair<string, string>("LongDescription", LongDescription));
            this.m_listParam.Add(new KeyValuePair<string, string>("LinkAddon", LinkAddon));
            this.m_listParam.Add(new KeyValuePair<string, string>("LinkFreebie", LinkFreebie));

            this.m_listParam.Add(new KeyValuePair<string, string>("PayTypeId", PayTypeId.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShippingId", ShippingId.ToString()));

            this.m_listParam.Add(new KeyValuePair<string, string>("Attribute.1.Name", Attribute_n_Name));
            this.m_listParam.Add(new KeyValuePair<string, string>("Attribute.1.Value", Attribute_n_Value));

            this.m_listParam.Add(new KeyValuePair<string, string>("ProductPromotion.1.Amount", ProductPromotion_n_Amount));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductPromotion.1.Price", ProductPromotion_n_Price));

            this.m_listParam.Add(new KeyValuePair<string, string>("IsTaxFree", IsTaxFree.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("DeleteAddon", DeleteAddon));
            this.m_listParam.Add(new KeyValuePair<string, string>("DeleteFreebie", DeleteFreebie));

            this.m_listParam.Add(new KeyValuePair<string, string>("CustomizedMainProductId", CustomizedMainProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecDimension1", SpecDimension1));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecDimension2", SpecDimension2));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            // ProductId doubles as the result variable. It is cleared here so that a non-ok reply
            // returns "" rather than the id the caller passed in.
            ProductId = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return ProductId;
            ProductId = jbobj["ProductId"].ToString();
            return ProductId;
        }
        #endregion
        #region Product/UpdateAddon 加價購商品修改
        /// <summary>
        /// Updates the name, prices and short description of an add-on. Returns the ProductId of an
        /// ok reply, or "" because the parameter is cleared before the check, as in
        /// Product_UpdateMain.
        /// </summary>
        public string Product_UpdateAddon(string ProductId, string ProductName, decimal SalePrice, decimal CostPrice, string ShortDescription)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/UpdateAddon?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                     * 程式碼開始
                     ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            this.m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            ProductId = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return ProductId;
            ProductId = jbobj["ProductId"].ToString();
            return ProductId;
        }
        #endregion
        #region Product/UpdateFreebie 贈品修改
        /// <summary>
        /// Like Product_UpdateAddon without CostPrice, against the freebie endpoint; returns the
        /// ProductId of an ok reply or "".
        /// </summary>
        public string Product_UpdateFreebie(string ProductId, string ProductName, decimal SalePrice, string ShortDescription)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/UpdateFreebie?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                     * 程式碼開始
                     ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            this.m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            ProductId = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return ProductId;
            ProductId = jbobj["ProductId"].ToString();
            return ProductId;
        }
        #endregion
        #region Product/UpdateStock 商品庫存修改 
        /// <summary>
        /// 【注意】※ Action需注意使用設定值正確性 
        /// a.方法一、設定值為數字，如"0"、"-1"等，表示直接指定為庫存數量 
        /// (就算是負數仍為指定庫存數量)。 
        /// Ex. "2"代表庫存數量改為2；"-10"代表庫存數量改為-10 
        /// b.方法二、設定值由"+"或"-"符號起頭，後續跟著數字。表示目前庫存數 
        /// 量的扣除或增加。 
        /// Ex. 假如目前庫存數量為5，"+3"代表目前庫存數與設定值相加後為目前 
        /// 庫存數量(8)，沒有問題；但"+5"相加後超過已設定的現有庫存數，將出現 
        /// 錯誤訊息，此時庫存數量將以目前已設定庫存數為最大值。且"-"相減後若小 
        /// 於0則無法扣除，此時庫存數量則自動變為0。"+0"代表無任何增減 
        /// </summary>
        public bool Product_UpdateStock(string ProductId, string Spec_n_Id, string Spec_n_CustomizedProductId, string Spec_n_Action, string Spec_n_Stock, string Spec_n_ExpectStock, string Spec_n_SaftyStock)
        {
            // Cleared before the request; invokeApi overwrites it with the new reply or with an
            // exception message.
            m_strBoundary = "";
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/UpdateStock?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            // The index inside each name is the spec id itself, so one call addresses one spec.
            // With Spec_n_Id "7" the names are Spec.7.Id, Spec.7.Action, Spec.7.Stock and so on,
            // and Spec.7.Id also carries 7 as its value.
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec." + Spec_n_Id + ".Id", Spec_n_Id));
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec." + Spec_n_Id + ".CustomizedProductId", Spec_n_CustomizedProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec." + Spec_n_Id + ".Action", Spec_n_Action));
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec." + Spec_n_Id + ".Stock", Spec_n_Stock));
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec." + Spec_n_Id + ".ExpectStock", Spec_n_ExpectStock));
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec." + Spec_n_Id + ".SaftyStock", Spec_n_SaftyStock));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            ProductId = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            // The boolean result reflects only whether the reply status was ok.
            if (jbobj.Count == 0) return false;
            ProductId = jbobj["ProductId"].ToString().Replace("\"", "");
            return true;
        }
        #endregion
        #region Product/AddSpec 商品規格新增
        #region Deprecated function for Product
        /// <summary>
        /// Adds one spec to a product and returns (ProductId, SpecId) from an ok reply. For a
        /// non-ok reply it returns default(KeyValuePair), whose Key and Value are both null rather
        /// than empty strings.
        /// </summary>
        public KeyValuePair<string, string> Product_AddSpec_deprecated(string ProductId, string CustomizedProductId, string Description, int Stock, int SaftyStock)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/AddSpec?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("CustomizedProductId", CustomizedProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("Description", Description));
            this.m_listParam.Add(new KeyValuePair<string, string>("Stock", Stock.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("SaftyStock", SaftyStock.ToString()));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            KeyValuePair<string, string> keyv = new KeyValuePair<string, string>();
            ProductId = string.Empty;
            string temp = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return keyv;
            ProductId = jbobj["ProductId"].ToString();
            temp = jbobj["SpecId"].ToString();
            keyv = new KeyValuePair<string, string>(ProductId, temp);

            return keyv;
        }
        #endregion
        #endregion
        #region Product/UpdateSpec 商品修改
        /// <summary>
        /// Posts to the UpdateSpec endpoint with a SpecId. Returns (ProductId, SpecId), or a default
        /// pair when the status is not ok.
        /// </summary>
        public KeyValuePair<string, string> Product_UpdateSpec(string ProductId, string SpecId, string CustomizedProductId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/UpdateSpec?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecId", SpecId));
            this.m_listParam.Add(new KeyValuePair<string, string>("CustomizedProductId", CustomizedProductId));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            // Stays the default pair, with null Key and Value, unless the reply is ok.
            KeyValuePair<string, string> keyv = new KeyValuePair<string, string>();
            ProductId = string.Empty;
            SpecId = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return keyv;
            ProductId = jbobj["ProductId"].ToString();
            SpecId = jbobj["SpecId"].ToString();
            keyv = new KeyValuePair<string, string>(ProductId, SpecId);

            return keyv;
        }
        #endregion
        #region Product/UpdateMultiSpec
        /// <summary>
        /// Sends the spec at index 1.
        /// </summary>
        public string Product_UpdateMultiSpec(string ProductId, string Spec_n_Id, string Spec_n_CustomizedProductId)
        {
            // Returns the ProductId of an ok reply, or "" because the parameter is cleared before
            // the check.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/UpdateMultiSpec?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
             * 程式碼開始
             ***************************/

            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec.1.Id", Spec_n_Id));
            this.m_listParam.Add(new KeyValuePair<string, string>("Spec.1.CustomizedProductId", Spec_n_CustomizedProductId));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            ProductId = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return ProductId;
            ProductId = jbobj["ProductId"].ToString();
            return ProductId;
        }
        #endregion
        #region Product/DeleteSpec 商品規格刪除，After 2012 will no used
        #region Deprecated function for product
        /// <summary>
        /// Same request and result shape as Product_UpdateSpec, against the DeleteSpec endpoint:
        /// (ProductId, SpecId) on ok, otherwise a pair of nulls.
        /// </summary>
        public KeyValuePair<string, string> Product_DeleteSpec_Deprecated(string ProductId, string SpecId, string CustomizedProductId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/DeleteSpec?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecId", SpecId));
            this.m_listParam.Add(new KeyValuePair<string, string>("CustomizedProductId", CustomizedProductId));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            KeyValuePair<string, string> keyv = new KeyValuePair<string, string>();
            ProductId = string.Empty;
            SpecId = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return keyv;
            ProductId = jbobj["ProductId"].ToString();
            SpecId = jbobj["SpecId"].ToString();
            keyv = new KeyValuePair<string, string>(ProductId, SpecId);

            return keyv;
        }
        #endregion
        #endregion
        #region ProductAddSpecDimension For new Product Setting
        /// <summary>
        /// Adds dimension descriptions through v2 and reads back the dimension and spec lists.
        /// </summary>
        public Product_AddSpecDimension_New Product_AddSpecDimension_News(string ProductId, string SpecDimension1Description, string SpecDimension2Description)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v2/Product/AddSpecDimension?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecDimension1Description", SpecDimension1Description));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecDimension2Description", SpecDimension2Description));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            Product_AddSpecDimension_New Product_New = new Product_AddSpecDimension_New();
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return Product_New;
            JObject obj = (JObject)jbobj["Product"];
            Product_New.Id = obj["@Id"].ToString().Replace("\"", "");
            JObject objSpecDimension = (JObject)obj["SpecDimensionList"];
            JArray jobjSpecDimension = (JArray)objSpecDimension["SpecDimension"];
            // Replaced after each add, so dimensions do not share description lists.
            SpecDimension specDimension = new SpecDimension();
            foreach (JObject i in jobjSpecDimension)
            {
                specDimension.Id = i["@Id"].ToString().Replace("\"", "");
                JObject objDescription = (JObject)i["DescriptionList"];
                JArray jobjDescription = (JArray)objDescription["Description"];
                foreach (JObject j in jobjDescription)
                {
                    specDimension.setDescription(j["@Id"].ToString().Replace("\"", ""), j["_Name"].ToString().Replace("\"", ""));
                }
                Product_New.addSpecDimension(specDimension);
                specDimension = new SpecDimension();
            }
            JObject objSpec = (JObject)obj["SpecList"];
            JArray jobjSpec = (JArray)objSpec["Spec"];
            // Likewise replaced after each add, so each spec in lstSpec is distinct.
            Spec Spec = new Spec();
            foreach (JObject i in jobjSpec)
            {
                Spec.Id= i["@Id"].ToString().Replace("\"", "");
                Spec.SpecDescription = i["SpecDescription"].ToString().Replace("\"", "");
                Spec.CustomizeId= i["CustomizeId"].ToString().Replace("\"", "");
                Spec.CurrentStock = i["CurrentStock"].ToString().Replace("\"", "");
                Spec.SaftyStock = i["SaftyStock"].ToString().Replace("\"", "");
                Product_New.addSpec(Spec);
                Spec = new Spec();
            }
            return Product_New;
        }
        #endregion
        #region Product/商品規格刪除 DeleteSpecDimension
        /// <summary>
        /// Removes the dimension descriptions named by two ids. The decimals go through ToString in
        /// the current culture, so 12m sends "12" but 12.0m sends "12.0". Returns the ProductId of
        /// an ok reply, otherwise "".
        /// </summary>
        public string Product_DeleteSpecDimension_New(string ProductId, decimal SpecDimension1DescriptionId, decimal SpecDimension2DescriptionId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/DeleteSpecDimension?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecDimension1DescriptionId", SpecDimension1DescriptionId.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("SpecDimension2DescriptionId", SpecDimension2DescriptionId.ToString()));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            ProductId = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return ProductId;
            ProductId = jbobj["ProductId"].ToString();
            return ProductId;
        }
        #endregion
        #region Product/商品上架
        /// <summary>
        /// Posts to the Online endpoint with only a ProductId, and reads product ids from a
        /// "ProductId" object holding a "Product" array.
        /// </summary>
        public List<string> Product_Online(string ProductId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/Online?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
             * 程式碼開始
             ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            // An empty list means a non-ok reply; otherwise it holds one id per Product element,
            // in reply order.
            List<string> keyv = new List<string>();
            ProductId = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return keyv;
            JObject obj = (JObject)jbobj["ProductId"];

            JArray jobj = (JArray)obj["Product"];
            foreach (JObject i in jobj)
            {
                ProductId = i["@Id"].ToString().Replace("\"", "");
                keyv.Add(ProductId);
            }
            return keyv;
        }
        #endregion
        #region Product/商品下架
        /// <summary>
        /// Same request and reply handling as Product_Online, against the Offline endpoint: the ids
        /// under ProductId.Product, or an empty list.
        /// </summary>
        public List<string> Product_Offline(string ProductId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/Offline?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            List<string> keyv = new List<string>();
            ProductId = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return keyv;
            JObject obj = (JObject)jbobj["ProductId"];

            JArray jobj = (JArray)obj["Product"];
            foreach (JObject i in jobj)
            {
                ProductId = i["@Id"].ToString().Replace("\"", "");
                keyv.Add(ProductId);
            }
            return keyv;

        }
        #endregion
        #region Product/商品刪除
        /// <summary>
        /// Same request and reply handling as Product_Online, against the Delete endpoint.
        /// </summary>
        public List<string> Product_Delete(string ProductId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/Delete?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            List<string> keyv = new List<string>();
            ProductId = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return keyv;
            JObject obj = (JObject)jbobj["ProductId"];

            JArray jobj = (JArray)obj["Product"];
            foreach (JObject i in jobj)
            {
                ProductId = i["@Id"].ToString().Replace("\"", "");
                keyv.Add(ProductId);
            }
            return keyv;
        }
        #endregion
        #region Product/ProductSwitchDefaultSpec，版本問題，拿掉後狀況較好
        #region Deprecated function
        /// <summary>
        /// Same result shape as Product_AddSpec_deprecated: (ProductId, SpecId) on ok, otherwise a
        /// pair of nulls.
        /// </summary>
        public KeyValuePair<string, string> Product_SwitchDefaultSpec_Deprecated(string ProductId, string CustomizedProductId, int Stock, int SaftyStock)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SwitchDefaultSpec?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("CustomizedProductId", CustomizedProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("Stock", Stock.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("SaftyStock", SaftyStock.ToString()));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            KeyValuePair<string, string> keyv = new KeyValuePair<string, string>();
            ProductId = string.Empty;
            string temp = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return keyv;
            ProductId = jbobj["ProductId"].ToString();
            temp = jbobj["SpecId"].ToString();
            keyv = new KeyValuePair<string, string>(ProductId, temp);

            return keyv;
        }
        #endregion
        #endregion
        #region Product/商品相片 ProductPhoto
        #region Product/UpdateImage 該功能以棄置，因為影片檔案上傳方式較複雜
        /// <summary>
        /// The path is UpdateImage/UpdateImage.
        /// </summary>
        public ImageList Product_UpdateImage(string ProductId, string ImageName, string ImageFilen, string MainImage)
        {
            // The reply is mapped the same way as in Product_UploadImage: SuccessList images and
            // PicList names.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/UpdateImage/UpdateImage?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
             * 程式碼開始
             ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("ImageName", ImageName));
            this.m_listParam.Add(new KeyValuePair<string, string>("ImageFilen", ImageFilen));
            this.m_listParam.Add(new KeyValuePair<string, string>("MainImage", MainImage));

            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            ImageList ImageList = new ImageList();
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return ImageList;
            JObject obj = (JObject)jbobj["SuccessList"];
            JArray jobj = (JArray)obj["Image"];
            Image imageitem = new Image();
            foreach (JObject i in jobj)
            {
                imageitem = new Image();
                imageitem.Name = i["@Name"].ToString().Replace("\"", ""); ;
                imageitem.IsMainImage = i["@IsMainImage"].ToString().Replace("\"", ""); ;
                imageitem.FileName = i["@FileName"].ToString().Replace("\"", ""); ;
                ImageList.addSuccessImage(imageitem);
            }
            JArray jobjFailList = (JArray)obj["FailList"];
            JObject objPicList = (JObject)jbobj["PicList"];
            JArray jobjImageName = (JArray)objPicList["ImageName"];
            foreach (JObject i in jobjImageName)
            {
                ImageList.addPicImage(i.ToString());
            }
            return ImageList;
        }
        #endregion
        #region Product/SetMainImage 由於新增商品上架時，直接指定該項商品為Main Image，故該功能也棄置
        /// <summary>
        /// Sends the request and maps nothing. The raw reply is left in m_strBoundary and, after a
        /// successful send, in responseContent, which getResponseString returns.
        /// </summary>
        public void Product_SetMainImage(string ProductId, string ImageName, string IsMainImage)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SetMainImage?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("ImageName", ImageName));
            this.m_listParam.Add(new KeyValuePair<string, string>("IsMainImage", IsMainImage));

            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region Product/商品刪除相片
        public ImageList Product_DeleteImage(string ProductId, string ImageName)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/DeleteImage?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
             * 程式碼開始
             ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("ImageName", ImageName));

            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            ImageList ImageList = new ImageList();
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return ImageList;
            JObject obj = (JObject)jbobj["SuccessList"];

            JArray jobj = (JArray)obj["Image"];
            Image imageItem = new Image();            
            foreach (JObject i in jobj)
            {
                imageItem = new Image();
                imageItem.ImageName = i["@ImageName"].ToString().Replace("\"", "");
                ImageList.addSuccessImage(imageItem);
            }
            JArray jobjFailList = (JArray)obj["FailList"];
            return ImageList;
        }
        #endregion
        #endregion
        #region Product/商品更新預約上架時間
        /// <summary>
        /// Both times are sent exactly as the caller formats them, with no parsing or checking.
        /// Returns the ProductId of an ok reply, otherwise "".
        /// </summary>
        public string Product_SetupReserve(string ProductId, string ReserveOnlineTime, string ReserveOfflineTime)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SetupReserve?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            this.m_listParam.Add(new KeyValuePair<string, string>("ReserveOnlineTime", ReserveOnlineTime));
            this.m_listParam.Add(new KeyValuePair<string, string>("ReserveOfflineTime", ReserveOfflineTime));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            ProductId = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return ProductId;
            ProductId = jbobj["ProductId"].ToString();
            return ProductId;
        }
        #endregion
        #region Product/CancelReserve 商品取消預約上下架時間
        /// <summary>
        /// Returns the ids under SuccessList.Product, whereas Product_Online reads its array under
        /// ProductId.
        /// </summary>
        public List<string> Product_CancelReserve(string ProductId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/CancelReserve?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
             * 程式碼開始
             ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            List<string> keyv = new List<string>();
            ProductId = string.Empty;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return keyv;
            JObject obj = (JObject)jbobj["SuccessList"];

            JArray jobj = (JArray)obj["Product"];
            foreach (JObject i in jobj)
            {
                ProductId = i["@Id"].ToString().Replace("\"", "");
                keyv.Add(ProductId);
            }
            return keyv;
        }
        #endregion
        #region Order 訂單相關
        #region Order/Query 條件式訂單查詢
        /// <summary>
        /// Runs one page of the order query and appends the transactions found to the caller's
        /// orderlist, which is also the return value. Repeated calls with increasing Position
        /// therefore collect into one object. TotalCount is replaced on every call, and a non-ok
        /// reply returns the object unchanged.
        /// </summary>
        public Order_Query Order_Querys(Order_Query orderlist, string OrderType, string ShippingType, string DateType, string StartDate, string EndDate, int Position, int Count)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Order/Query?";
            this.m_listParam = new List<KeyValuePair<string, string>>();

            this.m_listParam.Add(new KeyValuePair<string, string>("OrderType", OrderType));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShippingType", ShippingType));
            this.m_listParam.Add(new KeyValuePair<string, string>("DateType", DateType));
            this.m_listParam.Add(new KeyValuePair<string, string>("StartDate", StartDate));
            this.m_listParam.Add(new KeyValuePair<string, string>("EndDate", EndDate));
            this.m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            // No copy is made: order and orderlist are the same object.
            Order_Query order = orderlist;
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return order;
            JObject obj = (JObject)jbobj["TransactionList"];
            order.Count = order.Count + obj["@Count"].ToString();
            order.TotalCount = obj["@TotalCount"].ToString();
            JArray jobj = (JArray)obj["Transaction"];
            foreach (JObject i in jobj)
            {
                Transaction transaction = new Transaction();
                transaction.Id = i["@Id"].ToString().Replace("\"", "");
            
                try
                {
                    // Order may arrive as an array or as a single object. Casting an object to
                    // JArray throws InvalidCastException, and the catch then reads that one
                    // object's @Id.
                    JArray jobjOrder = (JArray)i["Order"];
                    foreach (JObject j in jobjOrder)
                    {
                        // Order ids are stored with ToString only, without the quote stripping
                        // used by the product readers.
                        transaction.addorderId(j["@Id"].ToString());
                    }
                }
                catch (Exception ex) 
                {
                    JObject objOrder = (JObject)i["Order"];
                    transaction.addorderId(objOrder["@Id"].ToString());
                }
                order.addTransaction(transaction);
            }

            return order;
        }
        #endregion
        #region Order/QueryNonPayment 未付款訂單查詢
        /// <summary>
        /// Sends the unpaid-order query with date range, shipping type, status and paging, and
        /// parses nothing. The caller reads the raw reply through getResponseString.
        /// </summary>
        public void Order_QueryNonPayment(string StartOrderDate, string EndOrderDate, string ShippingType, string OrderStatus, int Position, int Count)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Order/QueryNonPayment?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("StartOrderDate", StartOrderDate));
            this.m_listParam.Add(new KeyValuePair<string, string>("EndOrderDate", EndOrderDate));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShippingType", ShippingType));
            this.m_listParam.Add(new KeyValuePair<string, string>("OrderStatus", OrderStatus));
            this.m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region Order/GetStatus 訂單狀態查詢
        /// <summary>
        /// Sends the status query for one order and parses nothing; the reply is available only as
        /// raw text.
        /// </summary>
        public void Order_GetStatus(string TransactionId, string OrderId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Order/GetStatus?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            this.m_listParam.Add(new KeyValuePair<string, string>("OrderId", OrderId));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region Order/取得訂單資訊
        /// <summary>
        /// Reads one transaction's buyer, payment and shipping fields together with its orders.
        /// Values are kept as ToString gives them; the buyer name and each order status description
        /// go through uncode.
        /// </summary>
        public GetMaster Order_GetMaster(string TransactionId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Order/GetMaster?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            GetMaster _main = new GetMaster();
            JObject jbobj = returnJsonData(this.m_strBoundary);
            if (jbobj.Count == 0) return _main;
            JObject obj = (JObject)jbobj["Transaction"];

            _main._TransactionId = obj["@Id"].ToString();
            _main._BuyerName = obj["_BuyerName"].ToString();
            _main._BuyerName = uncode(_main._BuyerName);
            _main._BuyerPhone = obj["_BuyerPhone"].ToString();
            _main._IsActivity = obj["IsActivity"].ToString();
            _main._IsUseCoupon = obj["IsUseCoupon"].ToString();
            _main._PayType = obj["PayType"].ToString();
            _main._Installment = obj["Installment"].ToString();
            _main._ShippingType = obj["ShippingType"].ToString();
            _main._StoreType = obj["StoreType"].ToString();
            _main._StoreShippingType = obj["_StoreShippingType"].ToString();
            _main._TransactionRemark = obj["_TransactionRemark"].ToString();
            _main._TransactionPrice = obj["TransactionPrice"].ToString();
            // _OrderList is created only here, so a GetMaster returned for a non-ok reply keeps it
            // null.
            _main._OrderList = new List<GetMaster._Order>();
            JArray jobjOrder = new JArray();        
                try
                {
                     // OrderList is serialised and parsed again so Order can be read as an array.
                     // When Order is a single object, JArray.Parse throws and the catch wraps the
                     // object's text in brackets, giving a one-element array either way.
                     jobjOrder =JArray.Parse(JObject.Parse(obj["OrderList"].ToString())["Order"].ToString());
                }
                catch
                {
                    JObject objOrder = (JObject)JObject.Parse(obj["OrderList"].ToString())["Order"];
                    jobjOrder = JArray.Parse("[" + objOrder.ToString() + "]");
                }  
                for (int i = 0; i < jobjOrder.Count; i++)
                {
                    GetMaster._Order _orders = new GetMaster._Order();
                    _orders.Id = jobjOrder[i]["@Id"].ToString();
                    _orders.OrderStatus = jobjOrder[i]["OrderStatus"].ToString();
                    _orders.OrderCloseDate = jobjOrder[i]["OrderCloseDate"].ToString();
                    _orders.OrderPackageDate = jobjOrder[i]["OrderPackageDate"].ToString();
                    _orders.OrderStatusDesc = jobjOrder[i]["_OrderStatusDesc"].ToString();
                    _orders.OrderStatusDesc = uncode(_orders.OrderStatusDesc);
                        _main._OrderList.Add(_orders);
                }
            return _main;
        }
        #endregion
        #region Order/取得訂單詳細資訊
        /// <summary>
        /// Reads receiver and per-order detail for one transaction. OrderId may hold several ids
        /// joined by '&amp;', and each becomes its own pair: "A&amp;B" gives
        /// OrderId=A&amp;OrderId=B. OrderId must not be null, since Split is called on it.
        /// </summary>
        public GetDetail Order_GetDetail(string TransactionId, string OrderId)
        {
            string[] tt = OrderId.Split('&');
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Order/GetDetail?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));

            foreach (string str in tt)
        {
            this.m_listParam.Add(new KeyValuePair<string, string>("OrderId", str));        
        }
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
            GetDetail getdetail = new GetDetail();
            JObject jbobj = returnJsonData(this.m_strBoundary);
            // obj is fetched before the status check. For a non-ok reply it is null, but the
            // return on the next line comes before any use.
            JObject obj = (JObject)jbobj["Transaction"];
            if (jbobj.Count == 0) return getdetail;
            getdetail.TransactionId = obj["@Id"].ToString();
            // Receiver name and address go through uncode; phone, mobile and zip code are kept as
            // received.
            getdetail.receiver.ReceiverName = ((JObject)obj["Receiver"])["_ReceiverName"].ToString();
            getdetail.receiver.ReceiverName = uncode(getdetail.receiver.ReceiverName);
            getdetail.receiver.ReceiverPhone = ((JObject)obj["Receiver"])["_ReceiverPhone"].ToString();
            getdetail.receiver.ReceiverMobile = ((JObject)obj["Receiver"])["_ReceiverMobile"].ToString();
            getdetail.receiver.ReceiverZipcode = ((JObject)obj["Receiver"])["_ReceiverZipcode"].ToString();
            getdetail.receiver.ReceiverAddress = ((JObject)obj["Receiver"])["_ReceiverAddress"].ToString();
            getdetail.receiver.ReceiverAddress = uncode(getdetail.receiver.ReceiverAddress);
            JArray orderlist = new JArray();
            try 
            {
                // Same array-or-object handling as in Order_GetMaster: a single Order object is
                // rewrapped as a one-element array, so one loop serves both shapes.
                orderlist = (JArray)((JObject)((JObject)obj["SuccessList"])["OrderList"])["Order"];
            }
            catch
            {
                 orderlist = JArray.Parse("[" + ((JObject)((JObject)obj["SuccessList"])["OrderList"])["Order"].ToString() + "]");
            }
            for (int i = 0; i < orderlist.Count; i++)
            {
                GetDetail.order order = new GetDetail.order();
                order.id = ((JObject)orderlist[i])["@Id"].ToString();
                order.TransferDate = ((JObject)orderlist[i])["TransferDate"].ToString();
                order.LastShippingDate = ((JObject)orderlist[i])["LastShippingDate"].ToString();
                order.OrderShippingDate = ((JObject)orderlist[i])["OrderShippingDate"].ToString();
                order.OrderCloseDate = ((JObject)orderlist[i])["OrderCloseDate"].ToString();
                order.BuyerConfirmDate = ((JObject)orderlist[i])["BuyerConfirmDate"].ToString();
                order.EntryAccountDate = ((JObject)orderlist[i])["EntryAccountDate"].ToString();
                order.PickingDate = ((JObject)orderlist[i])["PickingDate"].ToString();
                order.OrderPackageDate = ((JObject)orderlist[i])["OrderPackageDate"].ToString();
                order.InvoiceNo = ((JObject)orderlist[i])["InvoiceNo"].ToString();
                order.InvoiceDate = ((JObject)orderlist[i])["InvoiveDate"].ToString();
                order.LastDeliveryDate = ((JObject)orderlist[i])["LastDeliveryDate"].ToString();
                order.OrderStatus = ((JObject)orderlist[i])["OrderStatus"].ToString();
                order.DeliverType = ((JObject)orderlist[i])["_DeliverType"].ToString();
                order.DeliverType = uncode(order.DeliverType);
                order.OrderNote = ((JObject)orderlist[i])["_OrderNote"].ToString();
                order.OrderStatusDesc = ((JObject)orderlist[i])["_OrderStatusDesc"].ToString();
                order.OrderStatusDesc = uncode(order.OrderStatusDesc);
                order.OrderShippingId = ((JObject)orderlist[i])["_OrderShippingId"].ToString();
                order.OrderProductList = new List<GetDetail.Product>();

                GetDetail.Product product = new GetDetail.Product();
                JArray productlist = new JArray();
                JObject productobj = new JObject();
                // Product may be an array or a single object. After the catch, an empty
                // productlist marks the single-object case, which is read from productobj.
                try
                {
                    productlist = (JArray)((JObject)((JObject)orderlist[i])["OrderProductList"])["Product"];
                }
                catch 
                {
                    productobj = (JObject)((JObject)((JObject)orderlist[i])["OrderProductList"])["Product"];
                }
                if (productlist.Count == 0)
                { 
                    product = new GetDetail.Product();
                    product.id = productobj["@Id"].ToString();
                    product.SaleType = productobj["SaleType"].ToString();
                    product.ProductType = productobj["ProductType"].ToString();
                    product.Amount = productobj["Amount"].ToString();
                    product.OriginalPrice = productobj["OriginalPrice"].ToString();
                    product.ListPrice = productobj["ListPrice"].ToString();
                    product.ProductCostAmount = productobj["ProductCostAmount"].ToString();
                    product.UsedPoint = productobj["UsedPoint"].ToString();
                    product.BasicPointDiscount = productobj["BasicPointDiscount"].ToString();
                    product.Subtotal = productobj["Subtotal"].ToString();
                    product.TaxType = productobj["TaxType"].ToString();
                    product.CustomizedProductId = productobj["_CustomizedProductId"].ToString();
                    product.ProductName = productobj["_ProductName"].ToString();
                    product.ProductName = uncode(product.ProductName);
                    product.Spec = productobj["_Spec"].ToString();                    
                    // Only decoded when it holds a 'u'. A spec containing none is kept as is.
                    if (product.Spec.IndexOf("u") >= 0) product.Spec = uncode(product.Spec);
                    order.OrderProductList.Add(product);
                }
                else
            {
                for (int a = 0; a < productlist.Count; a++)
                {
                    product = new GetDetail.Product();
                    product.id = productlist[a]["@Id"].ToString();
                    product.SaleType = productlist[a]["SaleType"].ToString();
                    product.ProductType = productlist[a]["ProductType"].ToString();
                    product.Amount = productlist[a]["Amount"].ToString();
                    product.OriginalPrice = productlist[a]["OriginalPrice"].ToString();
                    product.ListPrice = productlist[a]["ListPrice"].ToString();
                    // Only this array branch turns a missing ProductCostAmount into "0"; the
                    // single-object branch calls ToString on it directly.
                    product.ProductCostAmount = productlist[a]["ProductCostAmount"] == null ? "0" : productlist[a]["ProductCostAmount"].ToString();
                    product.UsedPoint = productlist[a]["UsedPoint"].ToString();
                    product.BasicPointDiscount = productlist[a]["BasicPointDiscount"].ToString();
                    product.Subtotal = productlist[a]["Subtotal"].ToString();
                    product.TaxType = productlist[a]["TaxType"].ToString();
                    product.CustomizedProductId = productlist[a]["_CustomizedProductId"].ToString();
                    product.ProductName = productlist[a]["_ProductName"].ToString();
                    product.ProductName = uncode(product.ProductName);
                    product.Spec = productlist[a]["_Spec"].ToString();
                    if (product.Spec.IndexOf("u") >= 0) product.Spec = uncode(product.Spec);
                    order.OrderProductList.Add(product);
                }
        }
            
            // Every order read is added to SuccessList.
            getdetail.SuccessList.Add(order);
        }

            // FailList is stored as the member's JSON text, not parsed into objects.
            getdetail.FailList = ((JObject)obj["FailList"]).ToString();
            return getdetail;
}
        #endregion
        #region Order/取消訂單
        /// <summary>
        /// Cancels one order of a transaction, with a remark, and reads nothing back. Success shows
        /// only in the raw reply from getResponseString, and after a send that threw that text is
        /// still the earlier reply.
        /// </summary>
        public void Order_Cancel(string TransactionId, string OrderId, string CancelRemark)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Order/Cancel?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            this.m_listParam.Add(new KeyValuePair<string, string>("OrderId", OrderId));
            this.m_listParam.Add(new KeyValuePair<string, string>("CancelRemark", CancelRemark));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #endregion
        #region OrderShipping 配送單相關
        #region OrderShipping/ConfirmHomeDelivery 配送單狀態為物流配送確認已出貨
        /// <summary>
        /// Confirms home-delivery shipment with a supplier code and tracking number;
        /// ShippingSupplierCode is an int sent as a decimal string. The reply is not parsed.
        /// </summary>
        public void OrderShipping_ConfirmHomeDelivery(string TransactionId, string OrderId, int ShippingSupplierCode, string ShippingNumber)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/OrderShipping/ConfirmHomeDelivery?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            this.m_listParam.Add(new KeyValuePair<string, string>("OrderId", OrderId));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShippingSupplierCode", ShippingSupplierCode.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShippingNumber", ShippingNumber));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region OrderShipping/QueryStoreDeliveryReceipt 查詢門市配送單資訊，不可使用
        /// <summary>
        /// Queries store delivery receipts over a shipping-confirmation date range, with paging;
        /// the reply is left as raw text.
        /// </summary>
        public void OrderShipping_QueryStoreDeliveryReceipt(string StartOrderShippingConfirmDate, string EndOrderShippingConfirmDate, int Position, int Count)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/OrderShipping/QueryStoreDeliveryReceipt?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("StartOrderShippingConfirmDate", StartOrderShippingConfirmDate));
            this.m_listParam.Add(new KeyValuePair<string, string>("EndOrderShippingConfirmDate", EndOrderShippingConfirmDate));
            this.m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));

            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region OrderShipping/GetStoreDeliveryReceiptDetail 取得門市配送單詳細資訊
        /// <summary>
        /// Requests the detail of one delivery receipt by id; nothing is parsed.
        /// </summary>
        public void OrderShipping_GetStoreDeliveryReceiptDetail(string DeliveryReceiptId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/OrderShipping/GetStoreDeliveryReceiptDetail?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("DeliveryReceiptId", DeliveryReceiptId));


            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);

        }
        #endregion
        #region OrderShipping/ConfirmStoreDelivery 配送單狀態為門市配送確認已出貨
        /// <summary>
        /// Confirms store-delivery shipment for one order, sending only the transaction and order
        /// ids.
        /// </summary>
        public void OrderShipping_ConfirmStoreDelivery(string TransactionId, string OrderId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/OrderShipping/ConfirmStoreDelivery?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            this.m_listParam.Add(new KeyValuePair<string, string>("OrderId", OrderId));


            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region OrderShipping/訂單配送狀態為超商C2C配送確認已出貨
        /// <summary>
        /// Confirms a C2C store shipment and also sends the sender's name and mobile; the reply is
        /// left as raw text.
        /// </summary>
        public void OrderShipping_ConfirmStoreDeliveryC2C(string TransactionId, string OrderId, string SenderName, string SenderMobile)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/OrderShipping/ConfirmStoreDeliveryC2C?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            this.m_listParam.Add(new KeyValuePair<string, string>("OrderId", OrderId));
            this.m_listParam.Add(new KeyValuePair<string, string>("SenderName", SenderName));
            this.m_listParam.Add(new KeyValuePair<string, string>("SenderMobile", SenderMobile));


            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region OrderShipping/CancelStoreDeliveryReceipt 取消門市配送單資訊
        /// <summary>
        /// Cancels one delivery receipt by id; nothing is read back.
        /// </summary>
        public void OrderShipping_CancelStoreDeliveryReceipt(string DeliveryReceiptId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/OrderShipping/CancelStoreDeliveryReceipt?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("DeliveryReceiptId", DeliveryReceiptId));


            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region Order/GetShippingSupplierList 取得超商配送的物流廠商名稱代號
        /// <summary>
        /// Sends no parameters of its own, so the body holds only the key, timestamp, Format and
        /// signature; the supplier list arrives only as raw text.
        /// </summary>
        public void Order_GetShippingSupplierList()
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Order/GetShippingSupplierList?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/

            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #endregion
        #region Cancel/Return/Exchange取消退貨換貨單
        #region Cancel/Query 條件取消單查詢
        /// <summary>
        /// Queries cancellations by reason and date range, with paging; the reply is not parsed.
        /// </summary>
        public void Cancel_Query(string CancelReason, string DateType, string StartDate, string EndDate, int Position, int Count)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Cancel/Query?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/

            this.m_listParam.Add(new KeyValuePair<string, string>("CancelReason", CancelReason));
            this.m_listParam.Add(new KeyValuePair<string, string>("DateType", DateType));
            this.m_listParam.Add(new KeyValuePair<string, string>("StartDate", StartDate));
            this.m_listParam.Add(new KeyValuePair<string, string>("EndDate", EndDate));
            this.m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));

            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region Return/Query 條件退貨申請單查詢
        /// <summary>
        /// Queries return requests by status and date range, with paging; the reply is left as raw
        /// text.
        /// </summary>
        public void Return_Query(string ReturnStatus, string DateType, string StartDate, string EndDate, int Position, int Count)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Return/Query?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ReturnStatus", ReturnStatus));
            this.m_listParam.Add(new KeyValuePair<string, string>("DateType", DateType));
            this.m_listParam.Add(new KeyValuePair<string, string>("StartDate", StartDate));
            this.m_listParam.Add(new KeyValuePair<string, string>("EndDate", EndDate));
            this.m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);

        }
        #endregion
        #region Return/Get 取得退貨申請單資訊
        /// <summary>
        /// Requests one return application by transaction and order id; nothing is parsed.
        /// </summary>
        public void Return_Get(string TransactionId, string OrderId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Return/Get?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            this.m_listParam.Add(new KeyValuePair<string, string>("OrderId", OrderId));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);

        }
        #endregion
        #region Return/Add 新增申請退貨單
        /// <summary>
        /// ReturnReason is an int sent as a decimal string. The pickup name, zip code, address and
        /// phones are passed as given and URL-encoded by getQueryString.
        /// </summary>
        public void Return_Add(string TransactionId, string OrderId, int ReturnReason, string ReturnReasonDesc, string ReturnPickupName, string ReturnPickupZipcode, string ReturnPickupAddress, string ReturnPickupMobile, string ReturnPickupSecondaryPhone)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Return/Add?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            this.m_listParam.Add(new KeyValuePair<string, string>("OrderId", OrderId));
            this.m_listParam.Add(new KeyValuePair<string, string>("ReturnReason", ReturnReason.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ReturnReasonDesc", ReturnReasonDesc));
            this.m_listParam.Add(new KeyValuePair<string, string>("ReturnPickupName", ReturnPickupName));
            this.m_listParam.Add(new KeyValuePair<string, string>("ReturnPickupZipcode", ReturnPickupZipcode));
            this.m_listParam.Add(new KeyValuePair<string, string>("ReturnPickupAddress", ReturnPickupAddress));
            this.m_listParam.Add(new KeyValuePair<string, string>("ReturnPickupMobile", ReturnPickupMobile));
            this.m_listParam.Add(new KeyValuePair<string, string>("ReturnPickupSecondaryPhone", ReturnPickupSecondaryPhone));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);


        }
        #endregion
        #region Return/Confirm 申請退貨確認
        /// <summary>
        /// Confirms a return for one order; the reply is left as raw text.
        /// </summary>
        public void Return_Confirm(string TransactionId, string OrderId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Return/Confirm?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            this.m_listParam.Add(new KeyValuePair<string, string>("OrderId", OrderId));

            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region Return/Cancel 退貨取消申請
        /// <summary>
        /// Withdraws a return request, with a reason string; nothing is read back.
        /// </summary>
        public void Return_Cancel(string TransactionId, string OrderId, string CancelReason)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Return/Cancel?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            this.m_listParam.Add(new KeyValuePair<string, string>("OrderId", OrderId));
            this.m_listParam.Add(new KeyValuePair<string, string>("CancelReason", CancelReason));

            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region Return/GetReasonList 取得退貨原因
        /// <summary>
        /// Sends no parameters of its own; the reasons come back only as raw text.
        /// </summary>
        public void Return_GetReasonList()
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Return/GetReasonList?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/


            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region ReturnAbnormality/Query 條件式退貨異常單查詢
        /// <summary>
        /// Posts to the Return/Query endpoint with ReturnAbnormalityStatus, a date range and
        /// paging; the reply is left as raw text.
        /// </summary>
        public void ReturnAbnormality_Query(string ReturnAbnormalityStatus, string DateType, string StartDate, string EndDate, int Position, int Count)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Return/Query?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ReturnAbnormalityStatus", ReturnAbnormalityStatus));
            this.m_listParam.Add(new KeyValuePair<string, string>("DateType", DateType));
            this.m_listParam.Add(new KeyValuePair<string, string>("StartDate", StartDate));
            this.m_listParam.Add(new KeyValuePair<string, string>("EndDate", EndDate));
            this.m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));

            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);

        }
        #endregion
        #region ReturnAbnormality/Query 退貨商品品項異常通知
        /// <summary>
        /// An overload distinguished by its parameter list. It posts to ReturnAbnormality/Add with
        /// the return id, an int reason code sent as a decimal string, and a remark.
        /// </summary>
        public void ReturnAbnormality_Query(string ReturnId, int ProductAbnormalReason, string ProductAbnormalRemark)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/ReturnAbnormality/Add?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ReturnId", ReturnId));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductAbnormalReason", ProductAbnormalReason.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ProductAbnormalRemark", ProductAbnormalRemark));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region ReturnAbnormality/Close 關閉退貨異常單
        /// <summary>
        /// Closes one return-abnormality record with a remark; nothing is parsed.
        /// </summary>
        public void ReturnAbnormality_Close(string ReturnAbnormalityId, string ReturnAbnormalityCloseRemark)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/ReturnAbnormality/Close?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ReturnAbnormalityId", ReturnAbnormalityId));
            this.m_listParam.Add(new KeyValuePair<string, string>("ReturnAbnormalityCloseRemark", ReturnAbnormalityCloseRemark));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region ReturnAbnormality/GetProductAbnormalReasonList 取得退貨異常原因清單
        /// <summary>
        /// Sends no parameters of its own; the reason list is available only as raw text.
        /// </summary>
        public void ReturnAbnormality_GetProductAbnormalReasonList()
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/ReturnAbnormality/GetProductAbnormalReasonList?";
            this.m_listParam = new List<KeyValuePair<string, string>>();

            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region Exchange/Query  條件式退貨異常單查詢
        /// <summary>
        /// Queries exchanges by status and date range, with paging; the reply is not parsed.
        /// </summary>
        public void Exchange_Query(string ExchangeStatus, string DateType, string StartDate, string EndDate, int Position, int Count)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Exchange/Query?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ExchangeStatus", ExchangeStatus));
            this.m_listParam.Add(new KeyValuePair<string, string>("DateType", DateType));
            this.m_listParam.Add(new KeyValuePair<string, string>("StartDate", StartDate));
            this.m_listParam.Add(new KeyValuePair<string, string>("EndDate", EndDate));
            this.m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region Exchange/Get  取得特定換貨單資訊
        /// <summary>
        /// Requests one exchange by id; nothing is parsed.
        /// </summary>
        public void Exchange_Get(string ExchangeId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Exchange/Get?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ExchangeId", ExchangeId));

            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region Exchange//Confirm 換貨廠商確認
        /// <summary>
        /// Confirms one exchange by id; the reply is left as raw text.
        /// </summary>
        public void Exchange_Confirm(string ExchangeId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Exchange/Confirm?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ExchangeId", ExchangeId));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region Exchange/Close 關閉換貨單
        /// <summary>
        /// Closes an exchange. The int reason and supplier code go out as decimal strings, along
        /// with a remark and tracking number.
        /// </summary>
        public void Exchange_Close(string ExchangeId, int ExchangeCloseReason, string ExchangeCloseRemark, int ShippingSupplierCode, string ShippingNumber)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Exchange/Close?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ExchangeId", ExchangeId));
            this.m_listParam.Add(new KeyValuePair<string, string>("ExchangeCloseReason", ExchangeCloseReason.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ExchangeCloseRemark", ExchangeCloseRemark));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShippingSupplierCode", ShippingSupplierCode.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("ShippingNumber", ShippingNumber));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region Exchange/QueryStatus 取得特定換貨單狀態
        /// <summary>
        /// Requests the status of one exchange; nothing is parsed.
        /// </summary>
        public void Exchange_QueryStatus(string ExchangeId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Exchange/QueryStatus?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ExchangeId", ExchangeId));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region Exchange/GetCloseReasonList 取得換貨關閉原因清單
        /// <summary>
        /// Sends no parameters of its own; the reasons come back only as raw text.
        /// </summary>
        public void Exchange_GetCloseReasonList()
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Exchange/GetCloseReasonList?";
            this.m_listParam = new List<KeyValuePair<string, string>>();


            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #endregion
        #region Activity 活動相關
        #region Activity/GetList 取得商店活動清單
        /// <summary>
        /// Lists store activities by status and type, with paging; the reply is left as raw text.
        /// </summary>
        public void Activity_GetList(string ActivityStatus, string ActivityType, int Position, int Count)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Activity/GetList?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("ActivityStatus", ActivityStatus));
            this.m_listParam.Add(new KeyValuePair<string, string>("ActivityType", ActivityType));
            this.m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            this.m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region Activity/GetPromotion 取得特定商店抵用券資訊
        /// <summary>
        /// Requests one promotion by id; nothing is parsed.
        /// </summary>
        public void Activity_GetPromotion(string PromotionId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Activity/GetPromotion?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("PromotionId", PromotionId));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #region Activity/GetEcoupon
        /// <summary>
        /// Requests one e-coupon by id; the reply is left as raw text.
        /// </summary>
        public void Activity_GetEcoupon(string EcouponId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Activity/GetEcoupon?";
            this.m_listParam = new List<KeyValuePair<string, string>>();
            /****************************
                                 * 程式碼開始
                                 ***************************/
            this.m_listParam.Add(new KeyValuePair<string, string>("EcouponId", EcouponId));
            querystring = getQueryString(this.m_listParam);
            byte[] content = getMultipartData(querystring);
            this.m_strBoundary = invokeApi(this.m_strURL, content);
        }
        #endregion
        #endregion
        #region 重複方法
        #region 透過Post Method呼叫API
        /// <summary>
        /// Posts data to strUrl with the current bodypack appended, so the signed parameters travel
        /// both in the URL and in the body. Returns the reply decoded with sRequestEncoding. On any
        /// exception, including an HTTP error status (for which GetResponse throws WebException),
        /// it prints the message to the console and returns the message text in place of a reply.
        /// </summary>
        private string invokeApi(string strUrl, byte[] data)
        {
            try
            {
                string url = strUrl;
                // When getMultipartData has returned null, reading Length throws here, and the
                // catch turns that into the returned message.
                int length = data.Length;
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url + bodypack);
                req.Method = "POST";// 用POST把資料送出去(這裡與HTML網頁的方法有關)
                // With Expect100Continue off, the body is sent at once instead of after a 100
                // Continue reply; with KeepAlive off, the connection closes after each call.
                req.ServicePoint.Expect100Continue = false;
                req.KeepAlive = false;
                // ContentType carries only a charset parameter, with no media type in front of it.
                req.ContentType = "charset=utf-8";
                // ContentLength is set to the exact number of bytes written to the request stream
                // below.
                req.ContentLength = length;
                WebProxy proxy = new WebProxy("10.30.16.2",8080);
                Stream newStream = req.GetRequestStream();
                newStream.Write(data, 0, length);
                newStream.Close();		// 取得伺服器回應
                HttpWebResponse response = (HttpWebResponse)req.GetResponse();
                // Recorded only when a response arrives; the catch leaves the previous values in
                // place.
                m_lastStatusCode = response.StatusCode;
                m_strLastStatusDesc = response.StatusDescription;
                // 取得回應資料
                newStream = response.GetResponseStream();
                StreamReader sr = new StreamReader(newStream, Encoding.GetEncoding(sRequestEncoding));
                // responseContent is assigned only here, so a call that throws leaves the previous
                // reply in it.
                responseContent = sr.ReadToEnd();
                sr.Close();
                newStream.Close();
                response.Close();
                return responseContent;
            }
            catch (Exception ex)
            {
                Console.Out.WriteLine(ex.Message);
                return ex.Message;
            }
        }
        #endregion
        #region 產生查詢字串
        /// <summary>
        /// Joins the pairs as key=value&amp; in list order and always ends with "Format=json", so
        /// an empty list yields just "Format=json". Values are URL-encoded. Repeated keys are kept,
        /// which is how the list-valued fields are sent.
        /// </summary>
        private string getQueryString(List<KeyValuePair<string, string>> listpara)
        {
            string stringresponse = string.Empty;
            foreach (KeyValuePair<string, string> temp in listpara)
            {
                // WebUtility.UrlEncode turns spaces into '+' and non-ASCII text into UTF-8 %XX
                // bytes; keys are written unencoded. A null value encodes to null and produces
                // "key=&". Example: CategoryId "12" gives "CategoryId=12&Format=json".
                stringresponse = stringresponse + temp.Key + "=" + WebUtility.UrlEncode(temp.Value) + "&";
            }
            stringresponse = stringresponse + "Format=json";
            return stringresponse;        
        }
        #endregion
        #region 產生Signature Query String part and regenerate Body Part
        /// <summary>
        /// 產生Signature Query String part and regenerate Body Part
        /// </summary>
        private byte[] getMultipartData(string querystring)
        {
            // Builds ApiKey=<key>&TimeStamp=<ts>&<query>, signs exactly that text, then appends
            // &Signature=<hex>. For the query CategoryId=12&Format=json, the body ends in
            // CategoryId=12&Format=json&Signature= followed by 40 hex characters.
            try
            {
                byte[] requestFormDataBytes;
                UTF8Encoding encoding = new UTF8Encoding();
                string body = "";//bodypart
                // getTimeStamp makes a full request of its own through invokeApi, so every
                // endpoint call costs two round trips. It also clears bodypack, which is rebuilt
                // below.
                string timestamp = getTimeStamp();
  
                // Credentials are loaded after the timestamp request, which sends none.
                YahooAPIkey();
                // The API key value and the timestamp are written unencoded, unlike the parameter
                // values in querystring.
                body = body + _strAPIKey.Key + "=" + _strAPIKey.Value + "&";
                body = body + "TimeStamp=" + timestamp + "&";
                
                body = body + querystring;

                string aftersend = body;

                // The signature covers key, timestamp and every parameter in sent order, so the
                // order of the Add calls in the endpoint methods is part of what is signed.
                string signature = Encode(aftersend, _strshared_Secret.Value);

                body = body + "&Signature=" + signature;

                // Stored so invokeApi appends the same signed text to the URL.
                bodypack = body;

                requestFormDataBytes = encoding.GetBytes(body);

                return requestFormDataBytes;
            }
            catch (Exception ex)
            {
                // On failure null is returned; invokeApi then fails on data.Length and returns
                // that exception's message instead.
                Console.Out.WriteLine(ex.Message);
                return null;
            }
        }
        #endregion
        #region 重新產生HMAC-SHA1
        /// <summary>
        /// Computes a Base64 HMAC-SHA1 where both inputs are Base64-encoded first. The HMAC key is
        /// the Base64 text of key's ASCII bytes, and the hashed message is the Base64 text of
        /// strInput's ASCII bytes. The 20-byte hash becomes 28 Base64 characters. Requests are
        /// signed by Encode instead, which uses the raw secret and hex output, so the two give
        /// different results for the same inputs.
        /// </summary>
        public string HMacSHA1(string strInput, string key)
        {
            // keyByte starts with strInput's bytes, and inputByte below holds key's bytes. ASCII
            // turns every non-ASCII character into '?' before encoding.
            byte[] keyByte = System.Text.Encoding.ASCII.GetBytes(strInput);
            byte[] hashMessage;
            
            //先encode前面
            string inputBase64 = System.Convert.ToBase64String(keyByte);
            keyByte = System.Text.Encoding.ASCII.GetBytes(inputBase64);

            
            //再encode後面
            byte[] inputByte = System.Text.Encoding.ASCII.GetBytes(key);
            string keyBase64 = System.Convert.ToBase64String(inputByte);
            inputByte = System.Text.Encoding.ASCII.GetBytes(keyBase64);
            HMACSHA1 hmac = new HMACSHA1(inputByte);
            hashMessage = hmac.ComputeHash(keyByte);
            hmac.Clear();
            string re_signature = System.Convert.ToBase64String(hashMessage);
            return re_signature;
        }
        #endregion
        #region 編碼
        /// <summary>
        /// Round-trips input through big5: its UTF-8 bytes are converted to big5 and decoded back.
        /// Characters big5 cannot represent come back as '?', and all others are unchanged. ""
        /// returns at once. If the conversion throws, for example for null input or when big5 is
        /// unavailable on the platform, the input is returned as it was.
        /// </summary>
        public string turnGB(string input)
        {
            string resultstring = string.Empty;
            if (input == "") return "";
            else
            {
                try
                {
                    byte[] entextbytes = System.Text.Encoding.UTF8.GetBytes(input);
                    entextbytes = System.Text.Encoding.Convert(
                        System.Text.Encoding.UTF8, System.Text.Encoding.GetEncoding("big5"), entextbytes);
                    resultstring = System.Text.Encoding.GetEncoding("big5").GetString(entextbytes);
                }
                catch 
                {
                    return input;
                }
                return resultstring;
            }
        }

        /// <summary>
        /// Signs the request body as a lowercase hex HMAC-SHA1 keyed with the shared secret. The
        /// 20-byte hash becomes 40 hex characters, two per byte through "{0:x2}". The key goes
        /// through ASCII and the input through UTF-8, as the body is sent.
        /// </summary>
        public string Encode(string strInput, string sercetkey)
        {
            byte[] macKey = System.Text.Encoding.ASCII.GetBytes(sercetkey);
            HMACSHA1 mac = new HMACSHA1(macKey);

            byte[] content = System.Text.Encoding.UTF8.GetBytes(strInput);
            MemoryStream ms = new MemoryStream(content);

            // Aggregate folds the hash bytes into a string starting from "", two lowercase hex
            // digits per byte: the bytes 0x0a, 0xff give "0aff". The final lambda returns the
            // folded string unchanged.
            return mac.ComputeHash(ms).Aggregate("", (s, e) => s + String.Format("{0:x2}", e), s => s);
        }
        #endregion
        #region 解編碼為utf-8
        /// <summary>
        /// Rebuilds characters from escapes whose backslash returnJsonData removed. For example,
        /// "xu0041y" splits into "x" and "0041y" and becomes "xAy". A literal 'u' followed by four
        /// hex characters in plain text is decoded the same way, so "ubeef" also changes. Null or
        /// "" gives "".
        /// </summary>
        public string uncode(string str)
        {
            string sText = "";
            if (!string.IsNullOrEmpty(str))
            {
                // "//" is removed before splitting. The text is split at each 'u' that four hex
                // digits follow, so every piece after the first starts with its code unit.
                string[] asRet = Regex.Split(str.Replace("//", ""), "u(?=[0-9a-fA-F]{4})");

                // Regex.Split always returns at least one element, so this branch cannot be
                // reached. The text before the first escape (all of it when there is none) is
                // kept as it is.
                if (asRet.Length == 0)
                {
                    return str;
                }
                try
                {
                    sText = asRet[0];
                    // 從第 2 個字起進行反解碼
                    for (int i = 1; i < asRet.Length; i++)
                    {
                        if (asRet[i].Length > 0)
                        {
                            if (asRet[i].Length < 4)
                            {
                                sText += asRet[i];
                            }
                            else
                            {
                                // The first four characters of the piece are parsed as one UTF-16
                                // code unit and the rest is copied after it. A surrogate pair
                                // arrives as two escapes and is rebuilt by appending both halves
                                // in turn.
                                sText += ((char)int.Parse(asRet[i].Substring(0, 4), NumberStyles.HexNumber)).ToString() + asRet[i].Substring(4);
                            }
                        }
                    }
                }
                catch (FormatException e)
                {
                    // Each piece after the first starts with four hex digits, so the parse does
                    // not fail; were it to, the result would be the exception message.
                    sText = e.Message;
                }
            }
            // sText starts as "", which is what null or empty input returns.
            return sText;
        }
        #endregion
        #endregion

        #region 資料類別
        /// <summary>
        /// Result of MallCategory_Get. Count is the server's figure and can differ from
        /// lstCategory.Count after filtering.
        /// </summary>
        public class MallCategory_Get_CategoryList
        {
            public int Count { get; set; }
            public List<MallCategory_Get_Category> lstCategory = new List<MallCategory_Get_Category>();
            public void addCategory(MallCategory_Get_Category category)
            {
                lstCategory.Add(category);
            }
        }

        /// <summary>
        /// Every member is text as read from the reply, including IsLeaf, IsLink, Level and
        /// Sorting; only Name passes through uncode.
        /// </summary>
        public class MallCategory_Get_Category
        {
            public string Id { get; set; }
            public string IsLeaf { get; set; }
            public string IsLink { get; set; }
            public string Level { get; set; }
            public string Sorting { get; set; }
            public string Url { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Result of MallCategory_GetDetail. That method returns null instead of an instance when a
        /// category lacks its attribute list.
        /// </summary>
        public class MallCategory_GetDetail_CategoryList
        {
            public int Count { get; set; }
            public List<MallCategory_GetDetail_Category> lstCategory = new List<MallCategory_GetDetail_Category>();
            public void addCategory(MallCategory_GetDetail_Category category)
            {
                lstCategory.Add(category);
            }
        }

        /// <summary>
        /// Filled by MallCategory_GetDetail only through addProductAttribute.
        /// </summary>
        public class MallCategory_GetDetail_Category
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string Path { get; set; }
            public string Url { get; set; }
            public List<MallCategory_GetDetail_ProductAttribute> lstProductAttribute = new List<MallCategory_GetDetail_ProductAttribute>();
            public void addProductAttribute(MallCategory_GetDetail_ProductAttribute ProductAttribute)
            {
                lstProductAttribute.Add(ProductAttribute);
            }
        }

        /// <summary>
        /// SpecList holds each spec as the raw JSON text of its object.
        /// </summary>
        public class MallCategory_GetDetail_ProductAttribute
        {
            public string Name { get; set; }
            public string IsMust { get; set; }
            public string Type { get; set; }
            public List<string> SpecList = new List<string>();
            public void addSpec(string Spec)
            {
                SpecList.Add(Spec);
            }
        }

        public class StoreCategoryList
        {
            public int Count { get; set; }
            public List<StoreCategory> lstStoreCategory = new List<StoreCategory>();
            public void addStoreCategory(StoreCategory StoreCategory)
            {
                lstStoreCategory.Add(StoreCategory);
            }
        }

        /// <summary>
        /// Path is the uncode-decoded text; Id and IsDisplay are kept as received.
        /// </summary>
        public class StoreCategory
        {
            public string Id { get; set; }
            public string Path { get; set; }
            public string IsDisplay { get; set; }
        }

        /// <summary>
        /// Result of StorePayment_Get; an empty instance with Count 0 stands for a non-ok reply.
        /// </summary>
        public class PayTypeList
        {
            public int Count { get; set; }
            public List<PayType> lstPayType = new List<PayType>();
            public void addPayType(PayType PayType)
            {
                lstPayType.Add(PayType);
            }
        }

        /// <summary>
        /// Name is decoded by uncode; UserDefaultOn stays as text.
        /// </summary>
        public class PayType
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string UserDefaultOn { get; set; }
        }

        /// <summary>
        /// Result of StoreShipping_Get. The list field's name starts with a capital L, unlike the
        /// other holders.
        /// </summary>
        public class ShippingTypeList
        {
            public int Count { get; set; }
            public List<ShippingType> LstShippingType = new List<ShippingType>();
            public void addShippingType(ShippingType ShippingType)
            {
                LstShippingType.Add(ShippingType);
            }
        }

        /// <summary>
        /// Name and Desc are decoded by uncode; FeeType and UserDefaultOn stay as text.
        /// </summary>
        public class ShippingType
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string UserDefaultOn { get; set; }
            public string FeeType { get; set; }
            public string Desc { get; set; }
        }

        /// <summary>
        /// Result of Product_GetAttachedList, holding one page of products.
        /// </summary>
        public class ProductList
        {
            public int Count { get; set; }
            public List<Product> lstProduct = new List<Product>();
            public void addProduct(Product Product)
            {
                lstProduct.Add(Product);
            }
        }

        /// <summary>
        /// Used for the rows of both Product_GetAttachedList and Product_GetMainList; only the
        /// latter fills lstSpec, and only the former sets CustomizeId and CurrentStock.
        /// </summary>
        public class Product
        {
            public string Id { get; set; }
            public string CustomizeId { get; set; }
            public string Name { get; set; }
            public string SalePrice { get; set; }
            public string CostPrice { get; set; }
            public string CurrentStock { get; set; }
            public List<Spec> lstSpec = new List<Spec>();
            public void addSpec(Spec Spec)
            {
                lstSpec.Add(Spec);
            }
        }

        /// <summary>
        /// SuccessList and PicList are filled by the image methods; FailList fills only through
        /// addFailImage.
        /// </summary>
        public class ImageList
        {
            public List<Image> SuccessList = new List<Image>();
            public List<Image> FailList = new List<Image>();
            public List<string> PicList = new List<string>();
            public void addSuccessImage(Image Image)
            {
                SuccessList.Add(Image);
            }
            public void addFailImage(Image Image)
            {
                FailList.Add(Image);
            }
            public void addPicImage(string Image)
            {
                PicList.Add(Image);
            }
        }

        /// <summary>
        /// Union of the fields the image calls return; each call sets its own subset and leaves the
        /// rest null. Upload and update set Name, IsMainImage and FileName, delete sets ImageName,
        /// and the v3 product detail sets ImageUrl, IsMainImage and Name.
        /// </summary>
        public class Image
        {
            public string Name { get; set; }
            public string IsMainImage { get; set; }
            public string FileName { get; set; }
            public string ImageUrl { get; set; }
            public string ImageName { get; set; }
        }

        /// <summary>
        /// Result of Product_GetMainList, one Product per row.
        /// </summary>
        public class MainList
        {
            public int Count { get; set; }
            public List<Product> lstMain = new List<Product>();
            public void addProduct(Product Product)
            {
                lstMain.Add(Product);
            }
        }

        /// <summary>
        /// Spec of a main, add-on or freebie product; every member is text.
        /// </summary>
        public class Spec
        {
            public string Id { get; set; }
            public string SpecDescription { get; set; }
            public string CustomizeId { get; set; }
            public string CurrentStock { get; set; }
            public string SaftyStock { get; set; }
        }

        /// <summary>
        /// Result of Product_GetMain_Deprecated. PayTypeIdList and ShippingIdList are private and
        /// grow only through their add methods.
        /// </summary>
        public class Product_Main_Deprecated
        {
            public string CostPrice { get; set; }
            public string CustomizedMainProductId { get; set; }
            public string LinkGifts { get; set; }
            public string LongDescription { get; set; }
            public string MallCategoryId { get; set; }
            public string MarketPrice { get; set; }
            public string MaxBuyNum { get; set; }
            public string PayTypeId { get; set; }
            public string ProductId { get; set; }
            public string ProductName { get; set; }
            public string ProductStatus { get; set; }
            public string SalePrice { get; set; }
            public string SaleType { get; set; }
            public string SaleTypeInfo { get; set; }
            public string ShippingId { get; set; }
            public string ShortDescription { get; set; }
            public string SpecDimension1 { get; set; }
            public string SpecDimension2 { get; set; }
            public string SpecTypeDimension { get; set; }
            public string VideoPath { get; set; }

            public List<Linklist> lstLinkAddon = new List<Linklist>();
            public List<Linklist> lstLinkFreebie = new List<Linklist>();
            private List<string> PayTypeIdList = new List<string>();
            private List<string> ShippingIdList = new List<string>();
            public List<SpecDimension> lstSpecDimension = new List<SpecDimension>();
            public List<SpecMainDeprecated> lstSpec = new List<SpecMainDeprecated>();
            public List<string> StoreCategoryList = new List<string>();

            public void addLinkAddon(Linklist LinkAddon)
            {
                lstLinkAddon.Add(LinkAddon);
            }
            public void addLinkFreebie(Linklist LinkFreebie)
            {
                lstLinkFreebie.Add(LinkFreebie);
            }
            public void addPayTypeId(string PayTypeId)
            {
                PayTypeIdList.Add(PayTypeId);
            }
            public void addShippingId(string ShippingId)
            {
                ShippingIdList.Add(ShippingId);
            }
            public void addSpecDimension(SpecDimension SpecDimension)
            {
                lstSpecDimension.Add(SpecDimension);
            }
            public void addSpec_Main_Deprecated(SpecMainDeprecated SpecMainDeprecated)
            {
                lstSpec.Add(SpecMainDeprecated);
            }
            public void addStoreCategory(string StoreCategory)
            {
                this.StoreCategoryList.Add(StoreCategory);
            }
        }

        /// <summary>
        /// Link to an add-on or freebie entry, plus its image holder.
        /// </summary>
        public class Linklist
        {
            /// <summary>
            /// Null until the first setImage call, which creates it; later calls reuse the same
            /// holder.
            /// </summary>
            private image_LinkAddon _Image;

            public string Id { get; set; }
            public string Desc { get; set; }
            public string ProductStatus { get; set; }
            public string Title { get; set; }

            public void setImage(string FullSizeImageUrl, string ImageUrl)
            {
                if (_Image == null) _Image = new image_LinkAddon();
                _Image.FullSizeImageUrl = FullSizeImageUrl;
                _Image.ImageUrl = ImageUrl;
            }
            /// <summary>
            /// Returns null for a link whose image was never set.
            /// </summary>
            public image_LinkAddon getImage()
            {
                return _Image;
            }

            public class image_LinkAddon
            {
                public string FullSizeImageUrl { get; set; }
                public string ImageUrl { get; set; }
            }
        }

        /// <summary>
        /// One spec dimension with its list of descriptions.
        /// </summary>
        public class SpecDimension
        {
            /// <summary>
            /// Starts as an empty Description with null members. setDescription replaces it each
            /// time, so it always refers to the last description added.
            /// </summary>
            private Description _Description = new Description();
            public List<Description> lstSpecDimension = new List<Description>();

            public string Id { get; set; }

            /// <summary>
            /// Appends a new Description on each call, so repeated ids are kept as separate entries
            /// rather than merged.
            /// </summary>
            public void setDescription(string Id, string Name)
            {
                _Description = new Description();
                _Description.Id = Id;
                _Description.Name = Name;
                lstSpecDimension.Add(_Description);
            }
            public Description getDescription()
            {
                return _Description;
            }

            public class Description
            {
                public string Id { get; set; }
                public string Name { get; set; }
            }
        }

        /// <summary>
        /// A spec with the dimension/description pairs it belongs to.
        /// </summary>
        public class SpecMainDeprecated
        {
            /// <summary>
            /// Null until setDimension first runs; it then refers to the latest Dimension added.
            /// </summary>
            private Dimension _Dimension;
            public List<Dimension> lstSpecDimension = new List<Dimension>();

            public string Id { get; set; }
            public string CurrentStock { get; set; }
            public string CustomizedProductId { get; set; }
            public string Stock { get; set; }
            public string SpecDescription { get; set; }

            /// <summary>
            /// Appends a new Dimension on each call, leaving earlier ones in the list unchanged.
            /// </summary>
            public void setDimension(string Id, string Description_Id)
            {
                _Dimension = new Dimension();
                _Dimension.Id = Id;
                _Dimension.Description_Id = Description_Id;
                lstSpecDimension.Add(_Dimension);
            }
            public Dimension getDimension()
            {
                return _Dimension;
            }

            public class Dimension
            {
                public string Id { get; set; }
                public string Description_Id { get; set; }
            }
        }

        /// <summary>
        /// Result of Product_GetMain_News. Its link lists may hold a single null entry when the
        /// reply's link list is empty.
        /// </summary>
        public class Product_GetMain_New
        {
            /// <summary>
            /// Public backing field of IsTaxFree; both names read and write the same value.
            /// </summary>
            public string _IsTaxFree;

            public string CostPrice { get; set; }
            public string CustomizedMainProductId { get; set; }
            public string IsTaxFree
            {
                get { return _IsTaxFree; }
                set { _IsTaxFree = value; }
            }
            public string MallCategoryId { get; set; }
            public string MarketPrice { get; set; }
            public string MaxBuyNum { get; set; }
            public string PayTypeId { get; set; }
            public string ProductId { get; set; }
            public string ProductStatus { get; set; }
            public string SalePrice { get; set; }
            public string SaleType { get; set; }
            public string SaleTypeInfo { get; set; }
            public string ShippingId { get; set; }
            public string SpecTypeDimension { get; set; }
            /// <summary>
            /// One string holding the store category member's JSON text with quotes removed, not a
            /// list.
            /// </summary>
            public string StoreCategoryList { get; set; }
            public string LongDescription { get; set; }
            public string ProductName { get; set; }
            public string ShortDescription { get; set; }
            public string SpecDimension1 { get; set; }
            public string SpecDimension2 { get; set; }
            public string VideoPath { get; set; }

            public List<Image> lstImage = new List<Image>();
            public List<Linklist> lstLinkAddon = new List<Linklist>();
            public List<Linklist> lstLinkFreebie = new List<Linklist>();
            /// <summary>
            /// Private and reachable only through the add methods; no getter is exposed here.
            /// </summary>
            private List<string> PayTypeIdList = new List<string>();
            private List<string> ShippingIdList = new List<string>();
            public List<SpecDimension> lstSpecDimension = new List<SpecDimension>();
            public List<SpecMainDeprecated> lstSpec = new List<SpecMainDeprecated>();

            public void addImage(Image Image)
            {
                lstImage.Add(Image);
            }
            public void addLinkAddon(Linklist LinkAddon)
            {
                lstLinkAddon.Add(LinkAddon);
            }
            public void addLinkFreebie(Linklist LinkFreebie)
            {
                lstLinkFreebie.Add(LinkFreebie);
            }
            public void addPayTypeId(string PayTypeId)
            {
                PayTypeIdList.Add(PayTypeId);
            }
            public void addShippingId(string ShippingId)
            {
                ShippingIdList.Add(ShippingId);
            }
            public void addSpecDimension(SpecDimension SpecDimension)
            {
                lstSpecDimension.Add(SpecDimension);
            }
            public void addSpec_Main_new(SpecMainDeprecated SpecMainDeprecated)
            {
                lstSpec.Add(SpecMainDeprecated);
            }
        }

        /// <summary>
        /// Result of Product_GetAddons; an empty instance stands for a non-ok reply.
        /// </summary>
        public class Product_GetAddon
        {
            public string CostPrice { get; set; }
            public string ImageMain { get; set; }
            public string MarketPrice { get; set; }
            public string ProductId { get; set; }
            public string ProductName { get; set; }
            public string ProductStatus { get; set; }
            public string SalePrice { get; set; }
            public string ShortDescription { get; set; }
            public List<Spec> lstSpec = new List<Spec>();
            public void addSpec(Spec Spec)
            {
                lstSpec.Add(Spec);
            }
        }

        /// <summary>
        /// Result of Product_GetFreebies; like Product_GetAddon without MarketPrice and SalePrice.
        /// </summary>
        public class Product_GetFreebie
        {
            public string CostPrice { get; set; }
            public string ImageMain { get; set; }
            public string ProductId { get; set; }
            public string ProductName { get; set; }
            public string ProductStatus { get; set; }
            public string ShortDescription { get; set; }
            public List<Spec> lstSpec = new List<Spec>();
            public void addSpec(Spec Spec)
            {
                lstSpec.Add(Spec);
            }
        }

        /// <summary>
        /// Result of Product_AddSpecDimension_News.
        /// </summary>
        public class Product_AddSpecDimension_New
        {
            public string Id { get; set; }
            public List<SpecDimension> SpecDimensionList = new List<SpecDimension>();
            public List<Spec> lstSpec = new List<Spec>();
            public void addSpecDimension(SpecDimension SpecDimension)
            {
                SpecDimensionList.Add(SpecDimension);
            }
            public void addSpec(Spec Spec)
            {
                lstSpec.Add(Spec);
            }
        }

        /// <summary>
        /// Accumulates Order_Querys pages. Count and TotalCount are strings copied from the reply's
        /// attributes, and Transactionlist grows with each call on the same object.
        /// </summary>
        public class Order_Query
        {
            public string Count { get; set; }
            public string TotalCount { get; set; }
            public List<Transaction> Transactionlist = new List<Transaction>();
            public void addTransaction(Transaction Transaction)
            {
                Transactionlist.Add(Transaction);
            }
        }

        /// <summary>
        /// One transaction and its order ids in reply order, filled by Order_Querys.
        /// </summary>
        public class Transaction
        {
            public string Id { get; set; }
            public List<string> listOrder = new List<string>();
            public void addorderId(string orderId)
            {
                listOrder.Add(orderId);
            }
        }

        /// <summary>
        /// Result of Order_GetMaster, with public fields rather than properties.
        /// </summary>
        public class GetMaster
        {
            public string _TransactionId;
            public string _BuyerName;
            public string _BuyerPhone;
            public string _IsActivity;
            public string _IsUseCoupon;
            public string _PayType;
            public string _Installment;
            public string _ShippingType;
            public string _StoreType;
            public string _StoreShippingType;
            public string _TransactionRemark;
            public string _TransactionPrice;
            /// <summary>
            /// Stays null until Order_GetMaster assigns it after an ok reply.
            /// </summary>
            public List<_Order> _OrderList;

            public class _Order
            {
                public string Id;
                public string OrderCloseDate;
                public string OrderPackageDate;
                public string OrderStatus;
                public string OrderStatusDesc;
                public string VendorMemberCode;
            }
        }

        /// <summary>
        /// Result of Order_GetDetail. receiver and SuccessList exist from construction, and
        /// FailList holds the reply's FailList as JSON text.
        /// </summary>
        public class GetDetail
        {
            public string TransactionId;
            public string FailList;
            public string LastDeliveryDate;
            public Receiver receiver = new Receiver();
            public List<order> SuccessList = new List<order>();

            /// <summary>
            /// Receiver fields; name and address are decoded by uncode.
            /// </summary>
            public class Receiver
            {
                public string ReceiverName;
                public string ReceiverPhone;
                public string ReceiverMobile;
                public string ReceiverZipcode;
                public string ReceiverAddress;
            }

            /// <summary>
            /// One order's dates, invoice, delivery and status fields, all as text.
            /// </summary>
            public class order
            {
                public string id;
                public string BuyerConfirmDate;
                public string OrderCloseDate;
                public string EntryAccountDate;
                public string LastShippingDate;
                public string InvoiceNo;
                public string InvoiceDate;
                public string OrderPackageDate;
                public string OrderShippingDate;
                public string OrderShippingId;
                public string PickingDate;
                public string TransferDate;
                public string DeliverType;
                public string OrderNote;
                public string OrderStatus;
                public string OrderStatusDesc;
                public string LastDeliveryDate;
                /// <summary>
                /// Null until Order_GetDetail assigns a list for each order.
                /// </summary>
                public List<Product> OrderProductList;
            }

            /// <summary>
            /// One ordered product. ProductName is decoded by uncode, and Spec is decoded only when
            /// it contains a 'u'.
            /// </summary>
            public class Product
            {
                public string id;
                public string Amount;
                public string OriginalPrice;
                public string ListPrice;
                public string UsedPoint;
                public string BasicPointDiscount;
                public string Subtotal;
                public string ProductType;
                public string CustomizedProductId;
                public string ProductName;
                public string Spec;
                public string SaleType;
                public string TaxType;
                public string ProductCostAmount;
            }
        }
        #endregion
    }
}
