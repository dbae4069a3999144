/*
 * Wraps a remote mall web service. Each public method builds an ordered list of name/value pairs,
 * signs it, sends it as a POST, and either maps the JSON reply into the nested plain classes
 * declared below or leaves the raw reply for getResponseString. Every call takes the same path:
 * getQueryString joins the pairs, getMultipartData fetches a server timestamp through
 * getTimeStamp, prefixes the key and timestamp, appends an Encode signature and stores the string
 * in bodypack, and invokeApi sends it. returnJsonData keeps the Response object only when its
 * status is ok. All request and response state lives in instance fields that every call rewrites,
 * so calls on one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace UnionMallSync.SuperMallTELDATIX
{
    /// <summary>
    /// Holds the request state that all endpoint methods share. One instance is exposed through
    /// Instance, but the constructor is public, so callers can also create separate instances whose
    /// fields are not shared with it. That is the only way to run two requests at once without one
    /// call overwriting the other's parameters, signed string or response text.
    /// </summary>
    public class SuperMallBSXAPI
    {
        /// <summary>
        /// Raw text of the most recent response that invokeApi read without an exception. It is not
        /// reset when a request throws, so after a failure it still holds an earlier body. Because
        /// getMultipartData makes a timestamp request first, that earlier body is often the echo
        /// reply fetched by the same call.
        /// </summary>
        public string responseContent;
        /// <summary>
        /// Ordered parameter pairs of the call in progress. Each endpoint method replaces it with a
        /// new list before adding pairs. The insertion order becomes the order of the query string
        /// and therefore the order of the text that gets signed.
        /// </summary>
        private List<KeyValuePair<string, string>> m_listParam;
        /// <summary>
        /// Pair whose Key is the literal parameter name ApiKey. getMultipartData writes Key=Value
        /// at the head of every request, so the Key text is the parameter name the server receives.
        /// </summary>
        private KeyValuePair<string, string> _strAPIKey;
        /// <summary>
        /// Only the Value of this pair is used, as the HMAC key passed to Encode. The secret itself
        /// is never written into the request string.
        /// </summary>
        private KeyValuePair<string, string> _strshared_Secret;
        /// <summary>
        /// Despite its name, this field receives the raw response text that invokeApi returns for
        /// the current endpoint call. The mapping methods then pass it to returnJsonData.
        /// </summary>
        private string m_strBoundary;
        /// <summary>
        /// Status code of the last response that came back without an exception. Error statuses
        /// make GetResponse throw, so they never reach this field, and it keeps the previous value.
        /// </summary>
        private HttpStatusCode m_lastStatusCode;
        /// <summary>
        /// Status description that goes with m_lastStatusCode, recorded at the same moment and
        /// under the same condition.
        /// </summary>
        private string m_strLastStatusDesc;
        /// <summary>
        /// Endpoint address of the current call. Every value assigned in this class ends in ?, so
        /// invokeApi can append the signed parameter string directly to it.
        /// </summary>
        private string m_strURL;
        /// <summary>
        /// Output of getQueryString for the current call, held between building the list and
        /// signing it.
        /// </summary>
        private string querystring;
        /// <summary>
        /// Created on first access to Instance and never replaced afterwards.
        /// </summary>
        private static SuperMallBSXAPI instance = null;
        /// <summary>
        /// Lock object guarding only the creation of instance; the endpoint calls themselves are
        /// not guarded by it.
        /// </summary>
        private static readonly object padlock = new object();

        /// <summary>
        /// Returns the shared instance and creates it on first use. The null check and the
        /// assignment both sit inside the lock, so two threads that arrive first together still
        /// receive the same object.
        /// </summary>
        public static SuperMallBSXAPI Instance
        {
            get
            {
                // The lock is taken on every read of Instance, not only the first. That keeps
                // creation single but serializes every access to the property. It does not
                // serialize the calls made on the returned object.
                lock (padlock)
                {
                    if (instance == null)
                    {

                        instance = new SuperMallBSXAPI();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Returns the last body recorded by invokeApi. The void endpoint methods parse nothing, so
        /// this is how their callers read the reply. It must be read before the next call on the
        /// same instance, because that call overwrites it, first with its timestamp echo and then
        /// with its own reply.
        /// </summary>
        public string getResponseString()
        {
            return responseContent;
        }

        /// <summary>
        /// Encoding name that invokeApi uses to decode response bodies. Request bytes are produced
        /// separately, as UTF-8, in getMultipartData.
        /// </summary>
        private string sRequestEncoding = "UTF-8";
        /// <summary>
        /// Signed parameter string of the request in progress. getMultipartData sets it, and
        /// invokeApi appends it to the URL. getTimeStamp clears it so that its own echo request
        /// goes out with nothing appended.
        /// </summary>
        private string bodypack = string.Empty;
        /// <summary>
        /// Only prepares an empty parameter list. Credentials are not loaded here; they are
        /// reloaded on each request inside getMultipartData.
        /// </summary>
        public SuperMallBSXAPI()
        {
            m_listParam = new List<KeyValuePair<string, string>>();

        }


        /// <summary>
        /// Rebuilds both credential pairs from the static values in SuperMallTELDATIXSetting each
        /// time it runs. A null setting yields a pair with a null Value. A null secret then makes
        /// Encode throw inside getMultipartData, which turns the whole request into a null body.
        /// </summary>
        public void YahooAPIkey()
        {
            _strAPIKey = new KeyValuePair<string, string>("ApiKey", SuperMallTELDATIXSetting.apikey);
            _strshared_Secret = new KeyValuePair<string, string>("Secret", SuperMallTELDATIXSetting.strshared_Secret);
        }
        //取得時間戳記
        private string getTimeStamp()
        {
            // Fetches the server's timestamp from the echo endpoint and extracts the digits
            // between the TimeStamp tags. getMultipartData calls this before every signed request,
            // so each API call costs two HTTP round trips. Clearing bodypack first is required:
            // invokeApi appends bodypack to the URL, and the previous call's signed string would
            // otherwise ride along on the echo request.
            bodypack = "";
            string strTimeStamp = string.Empty;
            // This request asks for XML, unlike the signed calls, which always carry Format=json.
            // That is why the value is pulled out with a regular expression rather than parsed as
            // JSON.
            string strUrl = "https://tw.ews.mall.yahooapis.com/stauth/v1/echo?Format=xml";

            byte[] data = new byte[2097152];
            // If the echo request fails, invokeApi returns the exception message instead of a
            // body. The pattern then finds no match, and an empty timestamp is signed and sent
            // with the real request.
            strTimeStamp = invokeApi(strUrl, data);
            string pattern = @"<TimeStamp>\d+</TimeStamp>";
            Regex r = new Regex(pattern, RegexOptions.IgnoreCase);
            // For a body containing <TimeStamp>123456</TimeStamp>, the match value is that whole
            // element, and the two Replace calls below leave 123456. When nothing matches, m.Value
            // is an empty string, so the method returns an empty string rather than null.
            Match m = r.Match(strTimeStamp);

            strTimeStamp = m.Value.ToString();
            strTimeStamp = strTimeStamp.Replace("<TimeStamp>", "").Replace("</TimeStamp>", "");
            return strTimeStamp;
        }

        /// <summary>
        /// 回傳不是Json字串，輸出為Json格式
        /// </summary>
        /// <param name="jsonstring"></param>
        /// <returns></returns>
        private JObject returnJsonData(string jsonstring)
        {

            // Turns raw response text into the payload object that every mapping method reads. It
            // parses the text, takes the object under Response, and returns it without its @Status
            // member when that status equals ok; any other status yields a new empty JObject.
            // Callers test Count == 0 to detect failure. Text that is not a JSON object, such as
            // an exception message passed through from invokeApi, makes JObject.Parse throw, and
            // this method does not catch it.
            var json = JObject.Parse(jsonstring).ToString();
           
            // Starts as an empty object, so a status other than ok returns something with Count 0,
            // which callers read as failure.
            JObject jsonret = new JObject();

            #region Yahoo
            string newURl = jsonstring;
            // All whitespace is removed from newURl, including inside values. The payload is
            // parsed from the original text, so a name such as "Red Shirt" keeps its space.
            newURl = newURl.Replace("\n", "");
            newURl = newURl.Replace("\r", "");
            newURl = newURl.Replace("\t", "");
            newURl = newURl.Replace(" ", "");//這行代表消除字串空格
            //並將ml標籤符號轉換為空白
            Regex objReplaceRegx = new Regex("<.*?>");
            newURl = objReplaceRegx.Replace(newURl, "");
            //消除特定字元
            newURl = newURl.Replace("\\", "");
            // The indexer returns null when Response is absent. The cast then yields null, and the
            // next line throws a NullReferenceException.
            JObject Yahoojson = (JObject)JObject.Parse(jsonstring)["Response"];
            // The comparison is exact and case-sensitive: a status written OK or Ok does not count
            // as success. A reply without an @Status member makes ToString throw a
            // NullReferenceException.
            string status = Yahoojson["@Status"].ToString();
            if (status == "ok")
            {
                // Removing @Status leaves only payload members, so Count measures the payload
                // alone. For example, {"Response":{"@Status":"ok","ProductId":"42"}} gives
                // {"ProductId":"42"} with Count 1. A reply that is ok but carries nothing else
                // gives Count 0 and is treated as a failure.
                Yahoojson.Remove("@Status");
                // The returned object is the Response node itself, still attached to the parsed
                // tree, not a copy.
                jsonret = Yahoojson; 
            }


            #endregion

            return jsonret;
        }

        /// <summary>
        /// 本API可以用來取得Yahoo購物中心所有商品之分類代碼及分類名稱。
        /// </summary>
        /// <param name="CategoryId"></param>
        /// <returns></returns>
        public MallCategory_Get_CategoryList MallCategory_Get(string CategoryId)
        {
            // Requests the mall categories for one CategoryId and maps each element of
            // CategoryList.Category into a MallCategory_Get_Category, keeping reply order. When
            // the reply is not ok, the returned list has Count 0 and no entries, so callers cannot
            // tell a failed request from an empty result by the return value alone.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/MallCategory/Get?";

            // A fresh list per call keeps the parameters of an earlier call out of this request.
            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("CategoryId", CategoryId));
            querystring = getQueryString(m_listParam);
            // Signing has to run before invokeApi. It stores the signed string in bodypack, which
            // invokeApi appends to m_strURL, and it also makes the timestamp round trip.
            byte[] Package = getMultipartData(querystring);
            // The reply text lands in m_strBoundary. On a transport or HTTP error it is the
            // exception message, which makes returnJsonData throw when it tries to parse it.
            m_strBoundary = invokeApi(m_strURL, Package);

            MallCategory_Get_CategoryList MallCategory_Get_CategoryList = new MallCategory_Get_CategoryList();
            var Json = returnJsonData(m_strBoundary);
            // Count 0 covers both a status other than ok and an ok reply with no payload.
            if (Json.Count == 0) return MallCategory_Get_CategoryList;
            else
            {

                JObject CategoryListjson = (JObject)Json["CategoryList"];

                // Count is the server-reported @Count converted with Convert.ToInt16, so a value
                // above 32767 throws OverflowException. It is not derived from the number of
                // entries added below, and the two can differ.
                MallCategory_Get_CategoryList.Count = (Convert.ToInt16(CategoryListjson["@Count"].ToString()));


                // The cast requires Category to hold a JSON array. If the member is absent, the
                // cast yields null and the foreach throws a NullReferenceException. A single
                // object in its place throws InvalidCastException.
                JArray Categoryjson = (JArray)CategoryListjson["Category"];

                // One object is filled per element. After it is added, a new instance replaces it;
                // otherwise the next pass would overwrite the object already stored in the list,
                // and every entry would show the last category.
                MallCategory_Get_Category MallCategory = new MallCategory_Get_Category();

                foreach (JObject category in Categoryjson)
                {
                    // ToString on a string value gives its text without surrounding quotes, so
                    // this Replace removes only double quotes inside the value itself. For
                    // example, Size 5" becomes Size 5. A member missing from the element makes
                    // ToString throw.
                    MallCategory.Id = category["@Id"].ToString().Replace("\"", "");
                    MallCategory.IsLeaf = category["IsLeaf"].ToString().Replace("\"", "");
                    MallCategory.IsLink = category["IsLink"].ToString().Replace("\"", "");
                    MallCategory.Level = category["Level"].ToString().Replace("\"", "");
                    MallCategory.Sorting = category["Sorting"].ToString().Replace("\"", "");
                    MallCategory.Url = category["Url"].ToString().Replace("\"", "");
                    MallCategory.Name = category["Name"].ToString().Replace("\"", "");
                    // addCategory stores the reference, which is why the next line must create a
                    // fresh object before the next pass.
                    MallCategory_Get_CategoryList.addCategory(MallCategory);
                    MallCategory = new MallCategory_Get_Category();
                }
                return MallCategory_Get_CategoryList;

            }
        }

        /// <summary>
        /// 本API可以用來取得Yahoo購物中心商品分類之詳細資料。
        /// </summary>
        /// <param name="CategoryId"></param>
        /// <returns></returns>
        public MallCategory_GetDetail_CategoryList MallCategory_GetDetail(string CategoryId)
        {
            // Same request path as MallCategory_Get, against the GetDetail endpoint, but the reply
            // is nested three levels deep. Each Category holds
            // ProductAttributeList.ProductAttribute, and each attribute holds SpecList.Spec
            // entries. Every level must be present as an object wrapping an array, because each
            // one is cast and walked without a null check.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/MallCategory/GetDetail?";
            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("CategoryId", CategoryId));
            querystring = getQueryString(m_listParam);
            byte[] Package = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, Package);

            MallCategory_GetDetail_CategoryList MallCategory_GetDetail_CategoryList = new MallCategory_GetDetail_CategoryList();
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return MallCategory_GetDetail_CategoryList;
            else
            {

                JObject CategoryListjson = (JObject)Json["CategoryList"];

                // The same Int16 conversion applies here, so a server count above 32767 throws
                // OverflowException.
                MallCategory_GetDetail_CategoryList.Count = (Convert.ToInt16(CategoryListjson["@Count"].ToString()));


                JArray Categoryjson = (JArray)CategoryListjson["Category"];

                // Filled per category and replaced after it is added, so stored categories never
                // share an instance.
                MallCategory_GetDetail_Category MallCategory_GetDetail = new MallCategory_GetDetail_Category();

                MallCategory_GetDetail_ProductAttribute MallCategory_GetDetail_ProductAttribute = new MallCategory_GetDetail_ProductAttribute();

                foreach (JObject category in Categoryjson)
                {
                    MallCategory_GetDetail.Id = category["@Id"].ToString().Replace("\"", "");
                    MallCategory_GetDetail.Name = category["Name"].ToString().Replace("\"", "");
                    MallCategory_GetDetail.Path = category["Path"].ToString().Replace("\"", "");
                    MallCategory_GetDetail.Url = category["Url"].ToString().Replace("\"", "");
                    // Attribute lists are read from each category element. A category without
                    // ProductAttributeList makes the next cast dereference null and throw.
                    JObject ProductAttributeListJObject = (JObject)category["ProductAttributeList"];
                    JArray ProductAttributeListJArray = (JArray)ProductAttributeListJObject["ProductAttribute"];
                    // Recreated at the start of each category, so a category never starts with the
                    // attribute object left over from the previous one.
                    MallCategory_GetDetail_ProductAttribute = new MallCategory_GetDetail_ProductAttribute();
                    foreach (JObject ProductAttribute in ProductAttributeListJArray)
                    {
                        MallCategory_GetDetail_ProductAttribute.Name = ProductAttribute["Name"].ToString().Replace("\"", "");
                        MallCategory_GetDetail_ProductAttribute.IsMust = ProductAttribute["IsMust"].ToString().Replace("\"", "");
                        MallCategory_GetDetail_ProductAttribute.Type = ProductAttribute["Type"].ToString().Replace("\"", "");

                        // Each attribute needs a SpecList object containing a Spec array. An
                        // attribute without specs but with an empty array passes, and simply adds
                        // nothing.
                        JObject SpecListJObject = (JObject)ProductAttribute["SpecList"];
                        JArray SpecListJArray = (JArray)SpecListJObject["Spec"];
                        foreach (JObject Speclist in SpecListJArray)
                        {
                            // Each Spec element is stored as Speclist.ToString(), which is the
                            // element's indented JSON text, not one of its fields. Readers of
                            // SpecList must parse that text to reach the values.
                            MallCategory_GetDetail_ProductAttribute.addSpec(Speclist.ToString());
                        }


                        // The attribute is stored by reference, so the next line starts a fresh
                        // one for the following attribute.
                        MallCategory_GetDetail.addProductAttribute(MallCategory_GetDetail_ProductAttribute);
                        MallCategory_GetDetail_ProductAttribute = new MallCategory_GetDetail_ProductAttribute();
                    }
                    // The category is stored together with all of its attributes, and a new
                    // category object takes its place for the next pass.
                    MallCategory_GetDetail_CategoryList.addCategory(MallCategory_GetDetail);
                    MallCategory_GetDetail = new MallCategory_GetDetail_Category();
                }
                return MallCategory_GetDetail_CategoryList;

            }
        }


        /// <summary>
        /// Lists the store's own categories. No endpoint parameters are added, so the query is only
        /// Format=json behind the key, the timestamp and the signature. Each StoreCategory element
        /// keeps Id, Path and IsDisplay as text.
        /// </summary>
        public StoreCategoryList StoreCategory_Get()
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/StoreCategory/Get?";
            m_listParam = new List<KeyValuePair<string, string>>();

            // getQueryString on an empty list still returns Format=json, so the signed string is
            // never empty.
            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            StoreCategoryList storecategorylist = new StoreCategoryList();
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return storecategorylist;
            else
            {

                JObject storecategory = (JObject)Json["StoreCategoryList"];

                // Server count converted with Int16, with the same 32767 limit as the other list
                // readers.
                storecategorylist.Count = (Convert.ToInt16(storecategory["@Count"].ToString()));


                // StoreCategory must be an array; a missing member makes the foreach throw a
                // NullReferenceException.
                JArray Productjon = (JArray)storecategory["StoreCategory"];

                StoreCategory storecategoryj = new StoreCategory();

                foreach (JObject storecate in Productjon)
                {
                    // Id comes from the attribute-style @Id key; Path and IsDisplay come from
                    // child members of the same element.
                    storecategoryj.Id = storecate["@Id"].ToString().Replace("\"", "");
                    storecategoryj.Path = storecate["Path"].ToString().Replace("\"", "");
                    storecategoryj.IsDisplay = storecate["IsDisplay"].ToString().Replace("\"", "");
                    // Stored by reference; the following line starts a new object so entries do
                    // not alias each other.
                    storecategorylist.addStoreCategory(storecategoryj);
                    storecategoryj = new StoreCategory();
                }
                return storecategorylist;

            }



        }

        /// <summary>
        /// Returns the payment types configured for the store, following the same build, sign, send
        /// and map path as the other readers. Id, Name and UserDefaultOn are kept as the raw reply
        /// text, without conversion to numbers or flags.
        /// </summary>
        public PayTypeList StorePayment_Get()
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/StorePayment/Get?";
            m_listParam = new List<KeyValuePair<string, string>>();

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            PayTypeList PayTypeList = new PayTypeList();
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return PayTypeList;
            else
            {

                JObject PayTypeListjson = (JObject)Json["PayTypeList"];

                // PayTypeList.Count comes from @Count through Int16, not from the entries below.
                PayTypeList.Count = (Convert.ToInt16(PayTypeListjson["@Count"].ToString()));


                JArray PayTypejson = (JArray)PayTypeListjson["PayType"];

                PayType PayTypej = new PayType();

                // Each PayType element becomes one PayType, in reply order; the object is replaced
                // after each add.
                foreach (JObject pay in PayTypejson)
                {
                    PayTypej.Id = pay["@Id"].ToString().Replace("\"", "");
                    PayTypej.Name = pay["Name"].ToString().Replace("\"", "");
                    PayTypej.UserDefaultOn = pay["UserDefaultOn"].ToString().Replace("\"", "");
                    PayTypeList.addPayType(PayTypej);
                    PayTypej = new PayType();
                }
                return PayTypeList;

            }



        }

        /// <summary>
        /// Returns the shipping types configured for the store. Each element keeps Id, Name,
        /// UserDefaultOn, FeeType and Desc as text. An empty result means the reply was not ok or
        /// carried no payload.
        /// </summary>
        public ShippingTypeList StoreShipping_Get()
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/StoreShipping/Get?";
            m_listParam = new List<KeyValuePair<string, string>>();


            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            ShippingTypeList ShippingTypeList = new ShippingTypeList();
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return ShippingTypeList;
            else
            {

                JObject ShippingTypeListjson = (JObject)Json["ShippingTypeList"];

                // Same Int16 conversion of @Count as the other list readers.
                ShippingTypeList.Count = (Convert.ToInt16(ShippingTypeListjson["@Count"].ToString()));


                JArray ShippingTypejson = (JArray)ShippingTypeListjson["ShippingType"];

                ShippingType ShippingTypej = new ShippingType();

                // A ShippingType element missing any of the five members makes ToString throw, and
                // the whole call fails with it.
                foreach (JObject shipping in ShippingTypejson)
                {
                    ShippingTypej.Id = shipping["@Id"].ToString().Replace("\"", "");
                    ShippingTypej.Name = shipping["Name"].ToString().Replace("\"", "");
                    ShippingTypej.UserDefaultOn = shipping["UserDefaultOn"].ToString().Replace("\"", "");
                    ShippingTypej.FeeType = shipping["FeeType"].ToString().Replace("\"", "");
                    ShippingTypej.Desc = shipping["Desc"].ToString().Replace("\"", "");
                    // The reference is stored, and the following line starts a new object.
                    ShippingTypeList.addShippingType(ShippingTypej);
                    ShippingTypej = new ShippingType();
                }
                return ShippingTypeList;

            }



        }

        /// <summary>
        /// 功能說明
        /// 取得已上傳之商品清單
        /// URL路徑 
        /// https://tw.ews.mall.yahooapis.com/stauth/v1/Product/GetAttachedList
        /// 認證方式 
        /// STAuth
        /// 文件格式 
        /// XML (SOAP不需上傳文件格式)
        /// 輸入參數 
        /// ProductType 傳要查詢商品類型 String Optional 
        /// ProductStatus 傳要查詢的商品狀態 String Optional 
        /// Position 查詢的起始位置 Integer Optional 0
        /// Count 查詢的資料筆數 Integer Optional 99
        /// 回傳結果 
        /// 成功：乙個XML文件限 200k 以下之 XML 文件，內含全部商品資訊
        /// API執行成功，但是商品沒有任何一組符合的商品回傳
        /// 失敗：錯誤訊息文件+ HTTP Code 
        /// 例如：400 Bad Requestemote request
        /// </summary>
        /// <param name="ProductType"></param>
        /// <param name="ProductStatus"></param>
        /// <param name="Position"></param>
        /// <param name="Count"></param>
        /// <returns></returns>
        public ProductList Product_GetAttachedList(string ProductType, string ProductStatus, int Position, int Count)
        {
            // Pages through uploaded products. Position is the start offset and Count the page
            // size, both sent as decimal text. ProductType and ProductStatus are forwarded as
            // given. Each element of ProductList.Product becomes a Product with the six listed
            // fields; its lstSpec stays empty because this reader never fills specs.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/GetAttachedList?";
            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ProductType", ProductType));
            m_listParam.Add(new KeyValuePair<string, string>("ProductStatus", ProductStatus));
            m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));

            // Parameters go out in the order added: ProductType, ProductStatus, Position, Count,
            // and finally Format=json.
            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            ProductList productlist = new ProductList();

            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return productlist;
            else
            {

                JObject productjson = (JObject)Json["ProductList"];

                // Server count, converted with Int16, not the number of products in this page.
                productlist.Count = (Convert.ToInt16(productjson["@Count"].ToString()));


                JArray Productjon = (JArray)productjson["Product"];

                Product Productj = new Product();

                // Products are added in reply order; the fields read are Id, CustomizeId, Name,
                // SalePrice, CostPrice and CurrentStock.
                foreach (JObject products in Productjon)
                {
                    Productj.Id = products["@Id"].ToString().Replace("\"", "");
                    Productj.CustomizeId = products["CustomizeId"].ToString().Replace("\"", "");
                    Productj.Name = products["Name"].ToString().Replace("\"", "");
                    // Prices and stock are kept as text, so a caller that needs numbers must parse
                    // them, and can meet values it cannot parse.
                    Productj.SalePrice = products["SalePrice"].ToString().Replace("\"", "");
                    Productj.CostPrice = products["CostPrice"].ToString().Replace("\"", "");
                    Productj.CurrentStock = products["CurrentStock"].ToString().Replace("\"", "");
                    productlist.addProduct(Productj);
                    // A new Product replaces the stored one so the next pass does not overwrite
                    // it.
                    Productj = new Product();
                }
                return productlist;

            }

        }

        /// <summary>
        /// 功能說明
        /// 用途:上架的商品需先透過本API進行送審，需等待廠商核准後才可上架。限新增實體商品[Required參數為必要 , Optional 參數為非必要]
        ///  URL路徑 
        /// https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SubmitVerifyMain
        /// 
        /// 認證方式 
        /// STAuth
        /// 
        /// 文件格式 
        /// XML (SOAP不需上傳文件格式)
        /// 
        /// 輸入參數
        /// 
        /// SaleType 商品賣場類型 String Required Default
        ///
        ///SaleTypeInfo 當 SaleType 等於 Bid 或 GroupPurchase 時填入 String Optional 
        ///
        ///ProductName 商品名稱 String Required 
        ///
        ///MallCategoryId 商品類別ID Integer Required 
        ///
        ///StoreCategoryId 商品分類ID Integer Required 
        ///
        ///MarketPrice 市價 Decimal Required 
        ///
        ///SalePrice 售價 Decimal Required 
        ///
        ///CostPrice 成本 Decimal Optional 
        ///
        ///MaxBuyNum 購買數量上限 Integer Optional 
        ///
        ///ShortDescription 商品簡介 String Required 
        ///
        ///VideoPath Youtube影片路徑，填入影片來源。例：http://www.youtube.com/embed/b06NP1sgShA （此欄輸入如含有中文字需做UrlDecode處理） String Optional 
        ///
        ///LongDescription 商品詳細內容 String Required不可大於300K 
        ///
        ///LinkAddon 搭配商品：欄位內容則以管道區隔。例：101,102 Integer Array Optional 
        ///
        ///LinkFreebie 贈品 Integer Array Optional 
        ///
        ///PayTypeId 付款方式 Interger Required 
        ///
        ///ShippingId 運送方式 Interger Required 
        ///
        ///Spec.1.Description 規格說明 String Required
        ///
        ///Spec.1.Stock 展示庫存 Interger Required
        ///
        ///Spec.1.SaftyStock 安全庫存 Interger Required
        ///
        ///Spec.1.CustomizedProductId 廠商品號 String Optional 
        ///
        ///Attribute.1.Name 屬性名稱 String Optional 
        ///
        ///Attribute.1.Value 屬性值 String Optional 
        ///
        ///ProductPromotion.1.Amount 數量 Interger Optional 
        ///
        ///ProductPromotion.1.Price 優惠價格 String Optional 
        ///
        ///IsTaxFree 商品為免稅商品 Interger Optional 預設為 0 不為免稅商品
        ///
        ///回傳結果
        ///
        ///成功：送審之相關資訊
        ///
        ///失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request</param>
        /// <returns></returns>
        public bool Product_SubmitVerifyMain_Deprecated(
            string SaleType,
            string SaleTypeInfo,
            string ProductName,
            int MallCategoryId,
            int StoreCategoryId,
            decimal MarketPrice,
            decimal SalePrice,
            decimal CostPrice,
            int MaxBuyNum,
            string ShortDescription,
            string VideoPath,
            string LongDescription,
            string LinkAddon,
            string LinkFreebie,
            int PayTypeId,
            int ShippingId,
            // 以下內容將第一次新增的Spec資訊送過去
            string Spec_n_Description,
            string Spec_n_Stock,
            string Spec_n_SaftyStock,
            string Spec_n_CustomizedProductId,
            // 以下內容將第一次新增的屬性資訊送過去

            string Attribute_n_Name,
            string Attribute_n_Value,

            string ProductPromotion_n_Amount,
            string ProductPromotion_n_Price,
            int IsTaxFree
            )
        {
            // Submits a physical product for review with exactly one spec, one attribute and one
            // promotion, each under index 1 in its key name, such as Spec.1.Stock. All 25
            // parameters are sent on every call. The return value is true only when the reply
            // status is ok and carries at least one other member. The reply content itself is not
            // returned but stays readable through getResponseString.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SubmitVerifyMain?";

            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("SaleType", SaleType));
            m_listParam.Add(new KeyValuePair<string, string>("SaleTypeInfo", SaleTypeInfo));
            m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            // Integer ids are sent as invariant decimal text, for example 1203.
            m_listParam.Add(new KeyValuePair<string, string>("MallCategoryId", MallCategoryId.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("StoreCategoryId", StoreCategoryId.ToString()));
            // decimal.ToString() follows the current thread culture, so under a culture with a
            // comma separator 199.5 is sent as 199,5. Decimal also keeps its scale, so 199.50m is
            // sent as 199.50. The same holds for every decimal sent in this class.
            m_listParam.Add(new KeyValuePair<string, string>("MarketPrice", MarketPrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("MaxBuyNum", MaxBuyNum.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            m_listParam.Add(new KeyValuePair<string, string>("VideoPath", VideoPath));
            m_listParam.Add(new KeyValuePair<string, string>("LongDescription", LongDescription));
            m_listParam.Add(new KeyValuePair<string, string>("LinkAddon", LinkAddon));
            m_listParam.Add(new KeyValuePair<string, string>("LinkFreebie", LinkFreebie));
            m_listParam.Add(new KeyValuePair<string, string>("PayTypeId", PayTypeId.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ShippingId", ShippingId.ToString()));
            // Spec values arrive as strings and are sent unchanged, so the caller is responsible
            // for formatting Stock and SaftyStock as numbers.
            m_listParam.Add(new KeyValuePair<string, string>("Spec.1.Description", Spec_n_Description));
            m_listParam.Add(new KeyValuePair<string, string>("Spec.1.Stock", Spec_n_Stock));
            m_listParam.Add(new KeyValuePair<string, string>("Spec.1.SaftyStock", Spec_n_SaftyStock));
            m_listParam.Add(new KeyValuePair<string, string>("Spec.1.CustomizedProductId", Spec_n_CustomizedProductId));
            m_listParam.Add(new KeyValuePair<string, string>("Attribute.1.Name", Attribute_n_Name));
            m_listParam.Add(new KeyValuePair<string, string>("Attribute.1.Value", Attribute_n_Value));
            m_listParam.Add(new KeyValuePair<string, string>("ProductPromotion.1.Amount", ProductPromotion_n_Amount));
            m_listParam.Add(new KeyValuePair<string, string>("ProductPromotion.1.Price", ProductPromotion_n_Price));
            // IsTaxFree is sent as integer text, for example 0 or 1.
            m_listParam.Add(new KeyValuePair<string, string>("IsTaxFree", IsTaxFree.ToString()));
            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            var Json = returnJsonData(m_strBoundary);
            // Any ok reply with payload counts as success; the method does not look at what that
            // payload contains.
            if (Json.Count == 0) return false;
            else return true;



        }

        /// <summary>
        /// 出現在 KK 城市 2014 年 9 月 2 日版本
        ///
        ///
        /// 功能說明
        ///
        ///商品資訊更新: 由 Product 的 ProductId 取代新增商品資訊範例 (如下圖) 的 Product.ProductId
        ///可增加 CustomizedMainProductId 做為商品 SKU (主商品)
        ///
        ///
        /// 可增加 SpecDimension1 及 SpecDimension2 做為 Spec 差異化欄位
        /// URL路徑
        /// https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SubmitMain
        ///
        /// 認證方式
        /// STAuth
        ///
        /// 文件格式
        /// XML (SOAP不需上傳文件格式)
        ///
        /// 輸入參數
        /// ProductId 商品 ID id 與商品 ProductId 一致 String Required
        ///
        ///SaleType 商品賣場類型 String Required Default
        ///
        ///SaleTypeInfo 當 SaleType 等於 Bid 或 GroupPurchase 時填入 String Optional
        ///
        ///ProductName 商品名稱 String Required
        ///
        ///MallCategoryId 商品類別ID Integer Required
        ///
        ///StoreCategoryId 商品分類ID Integer Required
        ///
        ///MarketPrice 市價 Decimal Required
        ///
        ///SalePrice 售價 Decimal Required
        ///
        ///CostPrice 成本 Decimal Optional
        ///
        ///MaxBuyNum 購買數量上限 Integer Optional
        ///
        ///ShortDescription 商品簡介 String Required
        ///
        ///VideoPath Youtube影片路徑，填入影片來源。例：
        ///http://www.youtube.com/embed/b06NP1sgShA String Optional
        ///（此欄輸入如含有中文字需做UrlDecode處理）
        ///
        ///LongDescription 商品詳細內容 String Required 不可大於 300K
        ///
        ///LinkAddon 搭配商品：欄位內容則以逗點區隔。例：
        ///101,102 Integer Array Optional
        ///
        ///LinkFreebie 贈品 Integer Array Optional
        ///
        /// PayTypeId 付款方式 Interger Required
        ///
        /// ShippingId 運送方式 Interger Required
        ///
        ///Spec.1.Description 規格說明 String Required
        ///
        ///Spec.1.Stock 展示庫存 Interger Required
        ///
        /// Spec.1.SaftyStock 安全庫存 Interger Required
        ///
        /// Spec.1.CustomizedProductId 廠商品號 String Optional
        ///
        ///Attribute.1.Name 屬性名稱 String Optional
        ///
        ///Attribute.1.Value 屬性值 String Optional
        ///
        ///ProductPromotion.1.Amount 數量 Interger Optional
        ///
        ///ProductPromotion.1.Price 優惠價格 String Optional
        ///
        ///IsTaxFree 商品為免稅商品 Interger Optional 預設為 0 不為免稅商品注意：這邊的Spec及Attribute，即是刪除該index值所指位置之資料，也是會受到整批覆蓋的限制，所以請小心修改
        ///
        /// CustomizedMainProductId 商品自訂ID
        /// SpecDimension1 規格1欄位名稱
        ///SpecDimension2 規格2欄位名稱
        ///
        ///
        ///      回傳結果
        ///
        ///然功：送審之相關資訊
        ///
        /// 失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request
        ///
        /// </summary>
        ///
        public string Product_SubmitMain_Deprecated(
     string SaleType,
     string SaleTypeInfo,
     string ProductName,
     int MallCategoryId,
     int StoreCategoryId,
     decimal MarketPrice,
     decimal SalePrice,
     decimal CostPrice,
     int MaxBuyNum,
     string ShortDescription,
     string VideoPath,
     string LongDescription,
     string LinkAddon,
     string LinkFreebie,
     int PayTypeId,
     int ShippingId,
     // 以下內容將第一次新增的Spec資訊送過去
     string Spec_n_Description,
     string Spec_n_Stock,
     string Spec_n_SaftyStock,
     string Spec_n_CustomizedProductId,
     // 以下內容將第一次新增的屬性資訊送過去

     string Attribute_n_Name,
     string Attribute_n_Value,

     string ProductPromotion_n_Amount,
     string ProductPromotion_n_Price,
     int IsTaxFree,

     string CustomizedMainProductId,
     string SpecDimension1
     )
        {

            // Sends the same 25 fields as the verify variant plus CustomizedMainProductId and
            // SpecDimension1, 27 pairs in all, to the SubmitMain endpoint. It returns the
            // ProductId member of the reply, or an empty string when the reply is not ok. Spec,
            // attribute and promotion keys all use index 1.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SubmitMain?";

            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("SaleType", SaleType));
            m_listParam.Add(new KeyValuePair<string, string>("SaleTypeInfo", SaleTypeInfo));
            m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            m_listParam.Add(new KeyValuePair<string, string>("MallCategoryId", MallCategoryId.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("StoreCategoryId", StoreCategoryId.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("MarketPrice", MarketPrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("MaxBuyNum", MaxBuyNum.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            m_listParam.Add(new KeyValuePair<string, string>("VideoPath", VideoPath));
            m_listParam.Add(new KeyValuePair<string, string>("LongDescription", LongDescription));
            m_listParam.Add(new KeyValuePair<string, string>("LinkAddon", LinkAddon));
            m_listParam.Add(new KeyValuePair<string, string>("LinkFreebie", LinkFreebie));
            m_listParam.Add(new KeyValuePair<string, string>("PayTypeId", PayTypeId.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ShippingId", ShippingId.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("Spec.1.Description", Spec_n_Description));
            m_listParam.Add(new KeyValuePair<string, string>("Spec.1.Stock", Spec_n_Stock));
            m_listParam.Add(new KeyValuePair<string, string>("Spec.1.SaftyStock", Spec_n_SaftyStock));
            m_listParam.Add(new KeyValuePair<string, string>("Spec.1.CustomizedProductId", Spec_n_CustomizedProductId));
            m_listParam.Add(new KeyValuePair<string, string>("Attribute.1.Name", Attribute_n_Name));
            m_listParam.Add(new KeyValuePair<string, string>("Attribute.1.Value", Attribute_n_Value));
            m_listParam.Add(new KeyValuePair<string, string>("ProductPromotion.1.Amount", ProductPromotion_n_Amount));
            m_listParam.Add(new KeyValuePair<string, string>("ProductPromotion.1.Price", ProductPromotion_n_Price));
            m_listParam.Add(new KeyValuePair<string, string>("IsTaxFree", IsTaxFree.ToString()));
            // The two extra pairs are appended after IsTaxFree, so they sit at the end of the
            // signed text.
            m_listParam.Add(new KeyValuePair<string, string>("CustomizedMainProductId", CustomizedMainProductId));
            m_listParam.Add(new KeyValuePair<string, string>("SpecDimension1", SpecDimension1));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            // The reply replaces m_strBoundary and responseContent, discarding the timestamp echo
            // stored there a moment earlier.
            m_strBoundary = invokeApi(m_strURL, data);
            var Json = returnJsonData(m_strBoundary);
            string strproductId = string.Empty;
            // An empty string signals failure, so callers cannot tell a rejected request from a
            // transport error through the return value.
            if (Json.Count == 0) return strproductId;
            else
            {
                // The raw text of ProductId is returned. If an ok reply has no ProductId member,
                // the indexer gives null and ToString throws a NullReferenceException.
                strproductId = Json["ProductId"].ToString();
                return strproductId;
            }

        }

        ///<summary>
        ///
        ///
        ///
        ///功能說明
        ///
        ///用途:上架的商品需先透過本API進行送審，需等待廠商核准後才可上架。限新增實體商品
        ///
        ///URL路徑
        ///
        ///https://tw.ews.mall.yahooapis.com/stauth/v2/Product/SubmitVerifyMain
        ///
        ///認證方式
        ///
        ///STAuth
        ///
        ///文件格式
        ///
        ///XML (SOAP不需上傳文件格式)
        ///
        ///輸入參數
        ///
        ///SaleType 商品賣場類型 String Required Default
        ///
        ///SaleTypeInfo 當 SaleType 等於 Bid 或 GroupPurchase 時填入 String Optional
        ///
        ///ProductName 商品名稱 String Required
        ///
        ///MallCategoryId 商品類別ID Integer Required
        ///
        ///StoreCategoryId 商品分類ID Integer Required
        ///
        ///MarketPrice 市價 Decimal Required
        ///
        ///SalePrice 售價 Decimal Required
        ///
        ///CostPrice 成本 Decimal Optional
        ///
        ///MaxBuyNum 購買數量上限 Integer Optional
        ///
        ///ShortDescription 商品簡介 String Required
        ///
        ///VideoPath Youtube影片路徑，填入影片來源。例：http://www.youtube.com/embed/b06NP1sgShA （此欄輸入如含有中文字需做UrlDecode處理） String Optional
        ///
        ///LongDescription 商品詳細內容 String Required不可大於300K
        ///
        ///LinkAddon 搭配商品：欄位內容則以管道區隔。例：101,102 Integer Array Optional
        ///
        ///LinkFreebie 贈品 Integer Array Optional
        ///
        ///PayTypeId 付款方式 Interger Required
        ///
        ///ShippingId 運送方式 Interger Required
        ///
        ///Attribute.1.Name 屬性名稱 String Optional
        ///
        ///Attribute.1.Value 屬性值 String Optional
        ///
        ///ProductPromotion.0.Amount 數量 Interger Optional
        ///
        ///ProductPromotion.0.Price 優惠價格 String Optional
        ///
        ///IsTaxFree 商品為免稅商品 Interger Optional 預設為 0 不為免稅商品
        ///
        ///SpecTypeDimension 用來定義該商品有幾種規格類型 1~2 Integer Required
        ///
        ///CustomizedMainProductId 商品自訂ID String Optional
        ///
        ///Stock 展示庫存 Interger Required
        ///
        ///SaftyStock 安全庫存 Interger Optional
        ///
        ///SpecDimension1 規格1欄位名稱 String Optional
        ///
        ///SpecDimension2 規格2欄位名稱 String Optional
        ///
        ///SpecDimension1Description 規格1欄位對應的規格描述值 String Optional
        ///
        ///SpecDimension2Description 規格2欄位對應的規格描述值 String Optional
        ///
        ///回傳結果
        ///
        ///成功：送審之相關資訊
        ///
        ///失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request
        ///
        ///</summary>
        public string Product_SubmitVerifyMain_New(
              string SaleType,
            string SaleTypeInfo,
             string ProductName,
             int MallCategoryId,
             int StoreCategoryId,
             decimal MarketPrice,
             decimal SalePrice,
             decimal CostPrice,
             int MaxBuyNum,
             string ShortDescription,
             string VideoPath,
             string LongDescription,
             string LinkAddon,
             string LinkFreebie,
             int PayTypeId,
             int ShippingId,
             // 以下內容將第一次新增的屬性資訊送過去
             string Attribute_n_Name,
             string Attribute_n_Value,
             string ProductPromotion_n_Amount,
             string ProductPromotion_n_Price,
             int IsTaxFree,
             string SpecTypeDimension,
             string CustomizedMainProductId,
             string Stock,
             string SaftyStock,
             string SpecDimension1,
             string SpecDimension2,
             string SpecDimension1Description,
             string SpecDimension2Description
            )
        {
            // Targets the v2 SubmitVerifyMain endpoint. Instead of indexed Spec.1 keys, it sends
            // flat stock fields and up to two spec dimensions: SpecTypeDimension, Stock,
            // SaftyStock, SpecDimension1, SpecDimension2 and their Description values. Attributes
            // keep index 1, while promotions use index 0, exactly as written in the keys. It
            // returns the ProductId text of the reply, or an empty string when the reply is not
            // ok.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v2/Product/SubmitVerifyMain?";

            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("SaleType", SaleType));
            m_listParam.Add(new KeyValuePair<string, string>("SaleTypeInfo", SaleTypeInfo));
            m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            m_listParam.Add(new KeyValuePair<string, string>("MallCategoryId", MallCategoryId.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("StoreCategoryId", StoreCategoryId.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("MarketPrice", MarketPrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("MaxBuyNum", MaxBuyNum.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            m_listParam.Add(new KeyValuePair<string, string>("VideoPath", VideoPath));
            m_listParam.Add(new KeyValuePair<string, string>("LongDescription", LongDescription));
            m_listParam.Add(new KeyValuePair<string, string>("LinkAddon", LinkAddon));
            m_listParam.Add(new KeyValuePair<string, string>("LinkFreebie", LinkFreebie));
            m_listParam.Add(new KeyValuePair<string, string>("PayTypeId", PayTypeId.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ShippingId", ShippingId.ToString()));
            // Attribute keys are built with index 1.
            m_listParam.Add(new KeyValuePair<string, string>("Attribute.1.Name", Attribute_n_Name));
            m_listParam.Add(new KeyValuePair<string, string>("Attribute.1.Value", Attribute_n_Value));
            // Promotion keys are built with index 0 in this method, unlike the v1 methods, which
            // use index 1 for promotions.
            m_listParam.Add(new KeyValuePair<string, string>("ProductPromotion.0.Amount", ProductPromotion_n_Amount));
            m_listParam.Add(new KeyValuePair<string, string>("ProductPromotion.0.Price", ProductPromotion_n_Price));


            m_listParam.Add(new KeyValuePair<string, string>("IsTaxFree", IsTaxFree.ToString()));
            // SpecTypeDimension, Stock and SaftyStock are passed in as strings and sent unchanged,
            // so the caller formats them; the key list itself does not check them.
            m_listParam.Add(new KeyValuePair<string, string>("SpecTypeDimension", SpecTypeDimension));
            m_listParam.Add(new KeyValuePair<string, string>("CustomizedMainProductId", CustomizedMainProductId));
            m_listParam.Add(new KeyValuePair<string, string>("Stock", Stock));
            m_listParam.Add(new KeyValuePair<string, string>("SaftyStock", SaftyStock));
            m_listParam.Add(new KeyValuePair<string, string>("SpecDimension1", SpecDimension1));
            m_listParam.Add(new KeyValuePair<string, string>("SpecDimension2", SpecDimension2));
            m_listParam.Add(new KeyValuePair<string, string>("SpecDimension1Description", SpecDimension1Description));
            // The two description values are the last pairs before Format=json in the signed
            // string.
            m_listParam.Add(new KeyValuePair<string, string>("SpecDimension2Description", SpecDimension2Description));


            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
            var Json = returnJsonData(m_strBoundary);
            string strproductId = string.Empty;
            if (Json.Count == 0) return strproductId;
            else
            {
                // Returns the ProductId text. An ok reply without that member makes ToString
                // throw.
                strproductId = Json["ProductId"].ToString();
                return strproductId;
            }

        }

        /// <summary>
        /// 出現在 KK 城市 2014 年 9 月 2 日版本
        ///功能說明
        /// 商品資訊更新: 由 Product 的 ProductId 取代新增商品資訊範例 (如下圖) 的 Product.ProductId
        ///
        ///可增加 CustomizedMainProductId 做為商品 SKU (主商品)
        ///
        ///可增加 SpecDimension1 及 SpecDimension2 做為 Spec 差異化欄位
        ///URL路徑 
        ///https://tw.ews.mall.yahooapis.com/stauth/v2/Product/SubmitMain
        ///
        ///認證方式 
        ///STAuth
        ///
        ///文件格式 
        ///XML (SOAP不需上傳文件格式)
        ///
        ///輸入參數
        /// ProductId 商品 ID id 與商品 ProductId 一致 String Required
        /// SaleType 商品賣場類型 String Required Default
        /// SaleTypeInfo 當 SaleType 等於 Bid 或 GroupPurchase 時填入 String Optional
        /// ProductName 商品名稱 String Required
        /// MallCategoryId 商品類別ID Integer Required
        /// StoreCategoryId 商品分類ID Integer Required
        /// MarketPrice 市價 Decimal Required
        /// SalePrice 售價 Decimal Required
        /// CostPrice 成本 Decimal Optional
        /// MaxBuyNum 購買數量上限 Integer Optional
        /// ShortDescription 商品簡介 String Required
        /// VideoPath Youtube影片路徑，填入影片來源。例：
        /// http://www.youtube.com/embed/b06NP1sgShA String Optional
        /// （此欄輸入如含有中文字需做UrlDecode處理）
        /// LongDescription 商品詳細內容 String Required 不可大於 300K
        /// LinkAddon 搭配商品：欄位內容則以逗點區隔。例：
        /// 101,102 Integer Array Optional
        /// LinkFreebie 贈品 Integer Array Optional
        /// PayTypeId 付款方式 Interger Required
        /// ShippingId 運送方式 Interger Required
        /// 
        /// 以下是預設第一個新增的Spec值
        /// Spec_n_Description 規格說明 String Required
        /// Spec_n_Stock 展示庫存 Interger Required
        /// Spec_n_SaftyStock 安全庫存 Interger Required
        /// Spec_n_CustomizedProductId 廠商品號 String Optional
        /// 
        /// 以下是預設第一個新增的Attribute值
        /// Attribute_n_Name 屬性名稱 String Optional
        /// Attribute_n_Value 屬性值 String Optional
        /// ProductPromotion_n_Amount 數量 Interger Optional
        /// ProductPromotion_n_Price 優惠價格 String Optional
        /// IsTaxFree 商品為免稅商品 Interger Optional 預設為 0 不為免稅商品注意：
        /// 這邊的Spec及Attribute，即是刪除該index值所指位置之資料，也是會受到整批覆蓋的限制，所以請小心修改
        ///回傳結果
        ///成然功：送審之相關資訊
        ///
        ///失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request
        ///
        /// </summary>
        public string Product_SubmitMain_New(
           string SaleType,
           string SaleTypeInfo,
           string ProductName,
           int MallCategoryId,
           int StoreCategoryId,
           decimal MarketPrice,
           decimal SalePrice,
           decimal CostPrice,
           int MaxBuyNum,
           string ShortDescription,
           string VideoPath,
           string LongDescription,
           string LinkAddon,
           string LinkFreebie,
           int PayTypeId,
           int ShippingId,
           // 以下內容將第一次新增的屬性資訊送過去
           string Attribute_n_Name,
           string Attribute_n_Value,
           string ProductPromotion_n_Amount,
           string ProductPromotion_n_Price,
           int IsTaxFree,
           string SpecTypeDimension,
           string CustomizedMainProductId,
           string Stock,
           string SaftyStock,
           string SpecDimension1,
           string SpecDimension2,
           string SpecDimension1Description,
           string SpecDimension2Description)
        {
            // Sends the same field set as Product_SubmitVerifyMain_New, in the same order, to the
            // v2 SubmitMain endpoint. It returns the ProductId text of the reply, or an empty
            // string on failure. No ProductId parameter is sent, and promotions again use index 0
            // while attributes use index 1.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v2/Product/SubmitMain?";

            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("SaleType", SaleType));
            m_listParam.Add(new KeyValuePair<string, string>("SaleTypeInfo", SaleTypeInfo));
            m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            m_listParam.Add(new KeyValuePair<string, string>("MallCategoryId", MallCategoryId.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("StoreCategoryId", StoreCategoryId.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("MarketPrice", MarketPrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("MaxBuyNum", MaxBuyNum.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            m_listParam.Add(new KeyValuePair<string, string>("VideoPath", VideoPath));
            m_listParam.Add(new KeyValuePair<string, string>("LongDescription", LongDescription));
            m_listParam.Add(new KeyValuePair<string, string>("LinkAddon", LinkAddon));
            m_listParam.Add(new KeyValuePair<string, string>("LinkFreebie", LinkFreebie));
            m_listParam.Add(new KeyValuePair<string, string>("PayTypeId", PayTypeId.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ShippingId", ShippingId.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("Attribute.1.Name", Attribute_n_Name));
            m_listParam.Add(new KeyValuePair<string, string>("Attribute.1.Value", Attribute_n_Value));
            // Promotion keys here also use index 0, matching the v2 verify method.
            m_listParam.Add(new KeyValuePair<string, string>("ProductPromotion.0.Amount", ProductPromotion_n_Amount));
            m_listParam.Add(new KeyValuePair<string, string>("ProductPromotion.0.Price", ProductPromotion_n_Price));

            m_listParam.Add(new KeyValuePair<string, string>("IsTaxFree", IsTaxFree.ToString()));
            // Dimension fields are forwarded as strings without checks, so the caller keeps them
            // consistent with SpecTypeDimension.
            m_listParam.Add(new KeyValuePair<string, string>("SpecTypeDimension", SpecTypeDimension));
            m_listParam.Add(new KeyValuePair<string, string>("CustomizedMainProductId", CustomizedMainProductId));
            m_listParam.Add(new KeyValuePair<string, string>("Stock", Stock));
            m_listParam.Add(new KeyValuePair<string, string>("SaftyStock", SaftyStock));
            m_listParam.Add(new KeyValuePair<string, string>("SpecDimension1", SpecDimension1));
            m_listParam.Add(new KeyValuePair<string, string>("SpecDimension2", SpecDimension2));
            m_listParam.Add(new KeyValuePair<string, string>("SpecDimension1Description", SpecDimension1Description));
            m_listParam.Add(new KeyValuePair<string, string>("SpecDimension2Description", SpecDimension2Description));


            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
            var Json = returnJsonData(m_strBoundary);
            string strproductId = string.Empty;
            if (Json.Count == 0) return strproductId;
            else
            {
                // The reply's ProductId text is returned as is; an empty string only ever comes
                // from the Count check above.
                strproductId = Json["ProductId"].ToString();
                return strproductId;
            }

        }
        ///<summary>
        ///功能說明
        ///用途:上架的商品需先透過本API進行送審，需等待廠商核准後才可上架。限新增搭配商品及贈品
        ///
        /// URL路徑 
        /// https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SubmitVerifyAddon
        /// https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SubmitVerifyFreebie
        ///
        /// 認證方式 
        /// STAuth
        ///
        /// 文件格式 
        /// XML (SOAP不需上傳文件格式)
        ///
        /// 輸入參數 
        /// 
        /// ProductType 商品類型 String Required Addon \ Freebie
        /// 
        /// ProductName 商品名稱 String Required 
        /// 
        /// SalePrice 售價 Decimal Required 
        /// 
        /// CostPrice 成本 Decimal Optional 
        /// 
        /// ShortDescription 商品簡介 String Required 
        /// 
        /// SpecDescription 規格說明 String Required 
        /// 
        /// Stock 展示庫存 Interger Required 
        /// 
        /// SaftyStock 安全庫存 Interger Optional 
        /// 
        /// CustomizedProductId 廠商品號 String Optional
        ///
        /// 回傳結果 
        /// 成功：送審之相關資訊
        ///
        /// 失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request
        ///
        /// </summary>
        ///
        public bool Product_SubmitVerifyAddon(
              string ProductType,
              string ProductName,
              decimal SalePrice,
              decimal CostPrice,
              string ShortDescription,
              string SpecDescription,
              int Stock,
              int SaftyStock,
              string CustomizedProductId
            )
        {
            // Submits an add-on item for review with flat, unindexed spec fields: SpecDescription,
            // Stock, SaftyStock and CustomizedProductId. Stock values are integers formatted as
            // decimal text. ProductType is forwarded as given. Returns true when the reply is ok
            // with payload, false otherwise; the reply body stays readable through
            // getResponseString.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SubmitVerifyAddon?";

            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("ProductType", ProductType));
            m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            // Both prices pass through decimal.ToString, so they follow the current culture and
            // keep their scale.
            m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            m_listParam.Add(new KeyValuePair<string, string>("SpecDescription", SpecDescription));
            // Integer stock values become plain decimal text, for example 25.
            m_listParam.Add(new KeyValuePair<string, string>("Stock", Stock.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("SaftyStock", SaftyStock.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("CustomizedProductId", CustomizedProductId));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            var Json = returnJsonData(m_strBoundary);
            // Success is decided only by the payload being non-empty, not by any particular
            // member.
            if (Json.Count == 0) return false;
            else return true;

        }

        /// <summary>
        ///
        ///功能說明
        ///用途:商品資訊上架: 由 Product 的 ProductId 取代新增商品資訊 (僅限搭配商品)URL路徑 
        ///https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SubmitAddon
        ///
        ///認證方式 
        ///STAuth
        ///
        ///文件格式 
        ///XML (SOAP不需上傳文件格式)
        ///
        ///輸入參數 
        ///ProductType 商品類型 String Required Addon 
        ///ProductName 商品名稱 String Required 
        ///SalePrice 售價 Decimal Required 
        ///CostPrice 成本 Decimal Optional 
        ///ShortDescription 商品簡介 String Required 
        ///Spec.1.Description 規格說明 String Required 
        ///Spec.1.Stock 展示庫存 Interger Required 
        ///Spec.1.SaftyStock 安全庫存 Interger Optional 
        ///Spec.1.CustomizedProductId 廠商品號 String Optional
        ///
        ///回傳結果 
        ///成功：送審之相關資訊
        ///
        ///失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request
        ///
        /// </summary>
        public string Product_SubmitAddon(
              string ProductType,
              string ProductName,
              decimal SalePrice,
              decimal CostPrice,
              string ShortDescription,
              string Spec_1_Description,
              int Spec_1_Stock,
              int Spec_1_SaftyStock,
              string Spec_1_CustomizedProductId
         )
        {
            // Differs from the verify variant in two ways: it sends the spec fields under index 1
            // (Spec.1.Description and so on), and it returns the ProductId text of the reply, or
            // an empty string on failure.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SubmitAddon?";

            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("ProductType", ProductType));
            m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            // Spec keys carry index 1, so this method always describes exactly one spec.
            m_listParam.Add(new KeyValuePair<string, string>("Spec.1.Description", Spec_1_Description));
            m_listParam.Add(new KeyValuePair<string, string>("Spec.1.Stock", Spec_1_Stock.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("Spec.1.SaftyStock", Spec_1_SaftyStock.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("Spec.1.CustomizedProductId", Spec_1_CustomizedProductId));


            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
            var Json = returnJsonData(m_strBoundary);
            string strproductId = string.Empty;
            if (Json.Count == 0) return strproductId;
            else
            {
                // An ok reply without ProductId makes ToString throw rather than return an empty
                // string.
                strproductId = Json["ProductId"].ToString();
                return strproductId;
            }

        }

        /// <summary>
        /// 功能說明
        /// 用途:商品資訊上架: 由 Product 的 ProductId 取代新增商品資訊 (僅限贈品)
        /// 
        /// </summary>
        /// <param name="ProductType"></param>
        /// <param name="ProductName"></param>
        /// <param name="SalePrice"></param>
        /// <param name="CostPrice"></param>
        /// <param name="ShortDescription"></param>
        /// <param name="SpecDescription"></param>
        /// <param name="Stock"></param>
        /// <param name="SaftyStock"></param>
        /// <param name="CustomizedProductId"></param>
        /// <returns></returns>
        public bool Product_SubmitVerifyFreebie(
         string ProductType,
         string ProductName,
         decimal SalePrice,
         decimal CostPrice,
         string ShortDescription,
         string SpecDescription,
         int Stock,
         int SaftyStock,
         string CustomizedProductId
     )
        {
            // Freebie counterpart of Product_SubmitVerifyAddon. It sends the same nine flat keys
            // to the SubmitVerifyFreebie endpoint and returns true only for an ok reply with
            // payload.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SubmitVerifyFreebie?";

            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("ProductType", ProductType));
            m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            m_listParam.Add(new KeyValuePair<string, string>("SpecDescription", SpecDescription));
            // Stock and SaftyStock are integers sent as decimal text, unindexed, as in the add-on
            // verify call.
            m_listParam.Add(new KeyValuePair<string, string>("Stock", Stock.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("SaftyStock", SaftyStock.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("CustomizedProductId", CustomizedProductId));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            var Json = returnJsonData(m_strBoundary);
            // A reply that is not ok returns false; any transport error instead surfaces as an
            // exception from returnJsonData.
            if (Json.Count == 0) return false;
            else return true;



        }

        /// <summary>
        /// Freebie counterpart of Product_SubmitAddon. It takes the same nine parameters, sends
        /// them under the same keys with spec fields at index 1 to the SubmitFreebie endpoint, and
        /// returns the ProductId text or an empty string.
        /// </summary>
        public string Product_SubmitFreebie(
        string ProductType,
        string ProductName,
        decimal SalePrice,
        decimal CostPrice,
        string ShortDescription,
        string Spec_1_Description,
        int Spec_1_Stock,
        int Spec_1_SaftyStock,
        string Spec_1_CustomizedProductId
   )
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SubmitFreebie?";

            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("ProductType", ProductType));
            m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            // Spec fields are sent under index 1, exactly as in Product_SubmitAddon.
            m_listParam.Add(new KeyValuePair<string, string>("Spec.1.Description", Spec_1_Description));
            m_listParam.Add(new KeyValuePair<string, string>("Spec.1.Stock", Spec_1_Stock.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("Spec.1.SaftyStock", Spec_1_SaftyStock.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("Spec.1.CustomizedProductId", Spec_1_CustomizedProductId));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            var Json = returnJsonData(m_strBoundary);
            string strproductId = string.Empty;
            if (Json.Count == 0) return strproductId;
            else
            {
                // The returned id is the reply's raw ProductId text.
                strproductId = Json["ProductId"].ToString();
                return strproductId;
            }


        }


        /// <summary>
        /// 功能說明
        ///  用途:上架的商品需先透過本API上傳商品主圖片，當有多張時需先投過MainImage來設定mainimage的檔名。
        ///  限新增實體商品URL路徑 
        /// https://tw.ews.mall.yahooapis.com/stauth/v1/Product/UploadImage
        /// 認證方式 
        /// STAuth
        /// 文件格式 
        /// XML (SOAP不需上傳文件格式)
        /// 輸入參數 
        /// ImageFilen 大小為 500X500 jpg 圖檔欄位內容則以逗點區隔 String Array Required 
        /// MainImage 設為主要圖片之檔名 String Required 
        /// Purge 刪除原有圖檔設定值:0 不刪除，1 清除原有圖片，再新增圖片。 Integer Optional 
        /// 回傳結果 
        /// 成功：成功上傳至雅虎購物中心供後台處理圖片之圖片檔名
        /// API 執行成功，但是都沒有檔案上傳成功
        /// 失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request</returns>
        /// </summary>
        /// <param name="ImageFilen"></param>
        /// <param name="MainImage"></param>
        /// <param name="Purge"></param>
        /// <returns></returns>
        public ImageList Product_UploadImage(string ImageFilen, string MainImage, string Purge)
        {
            // Sends image names and the main-image choice as text parameters, with no file bytes
            // attached. It then reads two parts of the reply: SuccessList.Image entries become
            // Image objects with Name, IsMainImage and FileName, and each element of
            // PicList.ImageName is stored as its JSON text. Purge is forwarded as given. An empty
            // ImageList means the reply was not ok.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/UploadImage?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("ImageFilen", ImageFilen));
            m_listParam.Add(new KeyValuePair<string, string>("MainImage", MainImage));
            // Purge is a string here, so the caller supplies the exact text to send, for example 0
            // or 1.
            m_listParam.Add(new KeyValuePair<string, string>("Purge", Purge));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);


            ImageList imagelist = new ImageList();

            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return imagelist;
            else
            {

                // SuccessList must be an object holding an Image array; a missing SuccessList
                // makes the next line dereference null and throw.
                JObject imagejson = (JObject)Json["SuccessList"];

                JArray imagejarray = (JArray)imagejson["Image"];

                Image image = new Image();

                foreach (JObject images in imagejarray)
                {
                    // A new Image is created at the start of each pass, so every stored entry is
                    // distinct, and the instance made before the loop is simply replaced.
                    image = new Image();
                    // The three image fields are read from attribute-style keys with an @ prefix.
                    image.Name = images["@Name"].ToString().Replace("\"", "");
                    image.IsMainImage = images["@IsMainImage"].ToString().Replace("\"", "");
                    image.FileName = images["@FileName"].ToString().Replace("\"", "");

                    imagelist.addSuccessImage(image);
                }

                JArray Failimage = (JArray)imagejson["FailList"];

                // PicList is read from the top level of the payload, not from inside SuccessList.
                // Its absence makes the cast yield null and the next line throw.
                JObject PicList = (JObject)Json["PicList"];
                JArray PicListj = (JArray)PicList["ImageName"];
                foreach (JObject piclist in PicListj)
                {
                    // Each ImageName element is cast to JObject and stored as its indented JSON
                    // text, so PicList entries are JSON fragments rather than bare names.
                    imagelist.addPicImage(piclist.ToString());
                }
                return imagelist;

            }
        }


        /// <summary>
        /// Pages through main products for one store category and status, with Position as offset
        /// and Count as page size. Each Product element holds a Main object whose fields and Spec
        /// array are copied into a Product, whose lstSpec is filled here, unlike in
        /// Product_GetAttachedList. An empty MainList means the reply was not ok.
        /// </summary>
        public MainList Product_GetMainList(string StoreCategoryId, string ProductStatus, int Position, int Count)
        {
            m_strBoundary = "";
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/GetMainList?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("StoreCategoryId", StoreCategoryId));
            m_listParam.Add(new KeyValuePair<string, string>("ProductStatus", ProductStatus));
            m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);




            MainList MainList = new MainList();
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return MainList;
            else
            {
                // TotalCount must be present in an ok reply, because ToString on a missing member
                // throws before any product is read.
                string jsonTotalCount = Json["TotalCount"].ToString();

                JObject MainListjsonelemt = (JObject)Json["MainList"];

                // The page's @Count is converted with Int16, like the other list readers.
                MainList.Count = (Convert.ToInt16(MainListjsonelemt["@Count"].ToString()));


                JArray MainListarray = (JArray)MainListjsonelemt["Product"];

              
                foreach (JObject mainlist in MainListarray)
                {
                    // Created inside the loop, so every product is a distinct object without a
                    // reset step after the add.
                    Product productj = new Product();

                    // Product fields come from the nested Main object, not from the Product
                    // element itself. A Product element without Main makes the following reads
                    // throw.
                    JObject mainj = (JObject)mainlist["Main"];
                    productj.Id = mainj["@Id"].ToString().Replace("\"", "");
                    productj.Name = mainj["Name"].ToString().Replace("\"", "");
                    productj.SalePrice = mainj["SalePrice"].ToString().Replace("\"", "");
                    productj.CostPrice = mainj["CostPrice"].ToString().Replace("\"", "");

                    // Main must hold a Spec array; each element becomes its own Spec, with stock
                    // values kept as text.
                    JArray specarray = (JArray)mainj["Spec"];
                    foreach (JObject specj in specarray)
                    {
                        Spec specs = new Spec();
                        specs.Id = specj["@Id"].ToString().Replace("\"", "");
                        specs.SpecDescription = specj["SpecDescription"].ToString().Replace("\"", "");
                        specs.CustomizeId = specj["CustomizeId"].ToString().Replace("\"", "");
                        specs.CurrentStock = specj["CurrentStock"].ToString().Replace("\"", "");
                        specs.SaftyStock = specj["SaftyStock"].ToString().Replace("\"", "");
                        productj.addSpec(specs);
                    }
                    // The product is added after its specs, so its lstSpec is already complete
                    // when it is stored.
                    MainList.addProduct(productj);
                }

                return MainList;

            }

        }


        /// <summary>
        /// Reads one product's full record from the v1 GetMain endpoint into
        /// Product_Main_Deprecated. The Product object is walked field by field, and every list
        /// node (LinkAddonList, LinkFreebieList, PayTypeIdList, ShippingIdList, SpecDimensionList,
        /// SpecList and StoreCategoryList) must be an object whose child is an array, since each
        /// one is cast without a null check. An empty object is returned when the reply is not ok.
        /// </summary>
        public Product_Main_Deprecated Product_GetMain_Deprecated(string ProductId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/GetMain?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);


         

            Product_Main_Deprecated Product_Main_Deprecated = new Product_Main_Deprecated();
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return Product_Main_Deprecated;
            else
            {

                // All fields below are read from the Product member of the payload; a reply
                // without it makes the first field read throw.
                JObject productjsom = (JObject)Json["Product"];

                Product_Main_Deprecated.CostPrice = (productjsom["CostPrice"].ToString().Replace("\"", ""));
               Product_Main_Deprecated.CustomizedMainProductId = (productjsom["CustomizedMainProductId"].ToString().Replace("\"", ""));


               // An empty or JSON-null LinkAddonList is not accepted here. The cast to JObject
               // throws, unlike the v3 reader, which checks for that case.
               JObject LinkAddonListiteJObject = (JObject)productjsom["LinkAddonList"];

               JArray LinkAddon = (JArray)LinkAddonListiteJObject["LinkAddon"];

               Linklist linklist = new Linklist();
               // Each LinkAddon element becomes a Linklist. setImage copies both image URLs into
               // the Linklist's own image object, and the underscore-prefixed _Title key is read
               // as given.
               foreach (JObject LinkAddons in LinkAddon)
               {
                   linklist.Id = (LinkAddons["@Id"].ToString().Replace("\"", ""));
                   linklist.Desc = (LinkAddons["Desc"].ToString().Replace("\"", ""));

                   linklist.setImage((LinkAddons["FullSizeImageUrl"].ToString().Replace("\"", "")), (LinkAddons["ImageUrl"].ToString().Replace("\"", "")));

                   linklist.ProductStatus = (LinkAddons["ProductStatus"].ToString().Replace("\"", ""));
                   linklist.Title = (LinkAddons["_Title"].ToString().Replace("\"", ""));
              
                  Product_Main_Deprecated.addLinkAddon(linklist);
                  // A new Linklist replaces the stored one so the next element does not overwrite
                  // it.
                  linklist = new Linklist();

               }

               // The same local variables are reused for the freebie list, and a fresh Linklist is
               // created before its loop.
               LinkAddonListiteJObject = (JObject)productjsom["LinkFreebieList"];

               LinkAddon = (JArray)LinkAddonListiteJObject["LinkFreebie"];
               linklist = new Linklist();

               foreach (JObject LinkAddons in LinkAddon)
               {
                   linklist.Id = (LinkAddons["@Id"].ToString().Replace("\"", ""));
                   linklist.Desc = (LinkAddons["Desc"].ToString().Replace("\"", ""));
                 
                  linklist.setImage((LinkAddons["FullSizeImageUrl"].ToString().Replace("\"", "")), (LinkAddons["ImageUrl"].ToString().Replace("\"", "")));
                  
                   linklist.ProductStatus = (LinkAddons["ProductStatus"].ToString().Replace("\"", ""));
                   linklist.Title = (LinkAddons["_Title"].ToString().Replace("\"", ""));
                 
                 Product_Main_Deprecated.addLinkFreebie(linklist);
                 linklist = new Linklist();

               }

               // LinkGifts, LongDescription and the scalar fields that follow are copied as text
               // with double quotes removed.
               Product_Main_Deprecated.LinkGifts= (productjsom["LinkGifts"].ToString().Replace("\"", ""));
               Product_Main_Deprecated.LongDescription= (productjsom["LongDescription"].ToString().Replace("\"", ""));
               Product_Main_Deprecated.MallCategoryId = (productjsom["MallCategoryId"].ToString().Replace("\"", ""));
               Product_Main_Deprecated.MarketPrice = (productjsom["MarketPrice"].ToString().Replace("\"", ""));
               Product_Main_Deprecated.MaxBuyNum = (productjsom["MaxBuyNum"].ToString().Replace("\"", ""));

             
              // Only the @Id of each PayTypeId element is kept, appended to the private list
              // through addPayTypeId. The single PayTypeId property of the result is not set here.
              LinkAddonListiteJObject = (JObject)productjsom["PayTypeIdList"];
              LinkAddon = (JArray)LinkAddonListiteJObject["PayTypeId"];
               foreach (JObject LinkAddons in LinkAddon)
               {
                   Product_Main_Deprecated.addPayTypeId((LinkAddons["@Id"].ToString().Replace("\"", "")));
               }


                 Product_Main_Deprecated.ProductId = (productjsom["ProductId"].ToString().Replace("\"", ""));
                 Product_Main_Deprecated.ProductName = (productjsom["ProductName"].ToString().Replace("\"", ""));
                 Product_Main_Deprecated.ProductStatus = (productjsom["ProductStatus"].ToString().Replace("\"", ""));
                 Product_Main_Deprecated.SalePrice = (productjsom["SalePrice"].ToString().Replace("\"", ""));
                 Product_Main_Deprecated.SaleType = (productjsom["SaleType"].ToString().Replace("\"", ""));
                 // SaleTypeInfo is the one field copied without removing quote characters, so if
                 // it is a nested object its JSON text keeps its quotes.
                 Product_Main_Deprecated.SaleTypeInfo = (productjsom["SaleTypeInfo"].ToString());

                 LinkAddonListiteJObject = (JObject)productjsom["ShippingIdList"];
                 LinkAddon = (JArray)LinkAddonListiteJObject["ShippingId"];
                 foreach (JObject LinkAddons in LinkAddon)
                 {
                     Product_Main_Deprecated.addPayTypeId((LinkAddons["@Id"].ToString().Replace("\"", "")));
                 }

                 // The key read here has a leading underscore, _ShortDescription, unlike the
                 // ShortDescription key used by the add-on and freebie readers.
                 Product_Main_Deprecated.ShortDescription = (productjsom["_ShortDescription"].ToString().Replace("\"", ""));
                 Product_Main_Deprecated.SpecDimension1 = (productjsom["SpecDimension1"].ToString().Replace("\"", ""));
                 Product_Main_Deprecated.SpecDimension2 = (productjsom["SpecDimension2"].ToString().Replace("\"", ""));

                 LinkAddonListiteJObject = (JObject)productjsom["SpecDimensionList"];
                 LinkAddon = (JArray)LinkAddonListiteJObject["SpecDimension"];

                 // A new SpecDimension is created after each one is stored, so the dimensions in
                 // the result never share an instance.
                 SpecDimension specDimension = new SpecDimension();
                 foreach (JObject LinkAddons in LinkAddon)
                 {
                     specDimension.Id = (LinkAddons["@Id"].ToString().Replace("\"", ""));

                     JObject LinkAddonListiteDJObject = (JObject)LinkAddons["DescriptionList"];
                     JArray LinkAddonD = (JArray)LinkAddonListiteDJObject["Description"];
                   
                    foreach (JObject LinkAddonDs in LinkAddonD)
                    {
                        // Every Description child is added through setDescription with its @Id and
                        // _Name, in reply order. The dimension's last-set Description is the final
                        // one in the list.
                        specDimension.setDescription((LinkAddonDs["@Id"].ToString().Replace("\"", "")), (LinkAddonDs["_Name"].ToString().Replace("\"", "")));
                    }

                    
                    Product_Main_Deprecated.addSpecDimension(specDimension);
                    specDimension = new SpecDimension();

                 }

                 LinkAddonListiteJObject = (JObject)productjsom["SpecList"];
                 LinkAddon = (JArray)LinkAddonListiteJObject["Spec"];
                 
                 SpecMainDeprecated SpecMainDeprecated = new SpecMainDeprecated();
                 foreach (JObject LinkAddons in LinkAddon)
                 {
                     // Each SpecList element becomes a SpecMainDeprecated, with stock values and
                     // the customized id kept as text.
                     SpecMainDeprecated.Id = (LinkAddons["@Id"].ToString().Replace("\"", ""));
                     SpecMainDeprecated.CurrentStock = (LinkAddons["CurrentStock"].ToString().Replace("\"", ""));
                     SpecMainDeprecated.CustomizedProductId = (LinkAddons["CustomizedProductId"].ToString().Replace("\"", ""));

                     JObject LinkAddonListiteDJObject = (JObject)LinkAddons["DimensionList"];
                     JArray LinkAddonD = (JArray)LinkAddonListiteDJObject["Dimension"];

                     foreach (JObject LinkAddonDs in LinkAddonD)
                     {
                         // Each Dimension pairs its own @Id with the @Id of its nested Description
                         // object. A Description that is not an object makes the cast throw.
                         SpecMainDeprecated.setDimension((LinkAddonDs["@Id"].ToString().Replace("\"", "")), (((JObject)LinkAddonDs["Description"])["@Id"].ToString().Replace("\"", "")));
                     }

                     SpecMainDeprecated.Stock = (LinkAddons["Stock"].ToString().Replace("\"", ""));
                     SpecMainDeprecated.SpecDescription = (LinkAddons["_SpecDescription"].ToString().Replace("\"", ""));
                     Product_Main_Deprecated.addSpec_Main_Deprecated(SpecMainDeprecated);
                     // The stored spec is replaced by a new instance before the next element.
                     SpecMainDeprecated = new SpecMainDeprecated();

                 }
                 Product_Main_Deprecated.SpecTypeDimension = (productjsom["SpecTypeDimension"].ToString().Replace("\"", ""));

              LinkAddonListiteJObject = (JObject)productjsom["StoreCategoryList"];
              LinkAddon = (JArray)LinkAddonListiteJObject["StoreCategory"];
               foreach (JObject LinkAddons in LinkAddon)
               {
                 // Store categories are kept only as their @Id texts, in reply order.
                 Product_Main_Deprecated.addStoreCategory(LinkAddons["@Id"].ToString().Replace("\"", ""));
               }
                 Product_Main_Deprecated.VideoPath = (productjsom["VideoPath"].ToString().Replace("\"", ""));

                 // The object is returned only after every list node has been walked; any missing
                 // node aborts the whole call with an exception.
                 return Product_Main_Deprecated;


            }



        }


        /// <summary>
        /// Reads one product from the v3 GetMain endpoint. Compared with the deprecated reader, it
        /// also collects ImageList.Image entries, accepts an empty LinkAddonList or LinkFreebieList
        /// by adding a single null entry, passes each dimension description name through turnGB,
        /// and keeps StoreCategoryList as text rather than a list of ids. Returns an empty object
        /// when the reply is not ok.
        /// </summary>
        public Product_GetMain_New Product_GetMain_News(string ProductId)
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v3/Product/GetMain?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            Product_GetMain_New Product_GetMain_New = new Product_GetMain_New();
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return Product_GetMain_New;
            else
            {

                JObject productjsom = (JObject)Json["Product"];

                Product_GetMain_New.CostPrice = (productjsom["CostPrice"].ToString().Replace("\"", ""));
                Product_GetMain_New.CustomizedMainProductId = (productjsom["CustomizedMainProductId"].ToString().Replace("\"", ""));


                JObject LinkAddonListiteJObject;

                JArray LinkAddon;


                // ImageList is required to be an object with an Image array; unlike the link
                // lists, it has no empty-value check.
                LinkAddonListiteJObject = (JObject)productjsom["ImageList"];

                LinkAddon = (JArray)LinkAddonListiteJObject["Image"];

                Image image = new Image();

                // Each image keeps ImageUrl, IsMainImage and Name, read from keys without an @
                // prefix, unlike the upload readers.
                foreach (JObject LinkAddons in LinkAddon)
                {
                    image.ImageUrl = (LinkAddons["ImageUrl"].ToString().Replace("\"", ""));

                    image.IsMainImage = (LinkAddons["IsMainImage"].ToString().Replace("\"", ""));

                    image.Name = (LinkAddons["Name"].ToString().Replace("\"", ""));

                   

                    Product_GetMain_New.addImage(image);
                    // A new Image replaces the stored one so that each entry stays distinct.
                    image = new Image();

                }


                Linklist linklist = new Linklist();

                // ToString on an empty string or a JSON null value yields an empty string, so both
                // take the else branch below. An object yields its JSON text and is walked. A
                // member missing entirely makes ToString throw.
                string AddonNull = (productjsom["LinkAddonList"]).ToString().Replace("\"","");

                


                if (AddonNull != "")
                {
                    LinkAddonListiteJObject = (JObject)productjsom["LinkAddonList"];

                    LinkAddon = (JArray)LinkAddonListiteJObject["LinkAddon"];


                    foreach (JObject LinkAddons in LinkAddon)
                    {
                        linklist.Id = (LinkAddons["@Id"].ToString().Replace("\"", ""));
                        linklist.Desc = (LinkAddons["Desc"].ToString().Replace("\"", ""));

                        linklist.setImage((LinkAddons["FullSizeImageUrl"].ToString().Replace("\"", "")), (LinkAddons["ImageUrl"].ToString().Replace("\"", "")));

                        linklist.ProductStatus = (LinkAddons["ProductStatus"].ToString().Replace("\"", ""));
                        linklist.Title = (LinkAddons["_Title"].ToString().Replace("\"", ""));

                        // Each add-on Linklist is stored, and a new one is started for the next
                        // element.
                        Product_GetMain_New.addLinkAddon(linklist);
                        linklist = new Linklist();

                    }
                }
                else
                {
                    // When there are no add-ons, lstLinkAddon receives one null entry rather than
                    // staying empty, so readers of that list must skip nulls. The freebie list
                    // below follows the same rule.
                    Product_GetMain_New.addLinkAddon(null);
                }
     

                // The same empty-value test as for add-ons is applied to LinkFreebieList.
                AddonNull = (productjsom["LinkFreebieList"]).ToString().Replace("\"", "");

                if (AddonNull != "")
                {
                LinkAddonListiteJObject = (JObject)productjsom["LinkFreebieList"];

                LinkAddon = (JArray)LinkAddonListiteJObject["LinkFreebie"];
                // A new Linklist here keeps the freebie entries separate from any object left over
                // from the add-on loop.
                linklist = new Linklist();

                foreach (JObject LinkAddons in LinkAddon)
                {
                    linklist.Id = (LinkAddons["@Id"].ToString().Replace("\"", ""));
                    linklist.Desc = (LinkAddons["Desc"].ToString().Replace("\"", ""));

                    linklist.setImage((LinkAddons["FullSizeImageUrl"].ToString().Replace("\"", "")), (LinkAddons["ImageUrl"].ToString().Replace("\"", "")));

                    linklist.ProductStatus = (LinkAddons["ProductStatus"].ToString().Replace("\"", ""));
                    linklist.Title = (LinkAddons["_Title"].ToString().Replace("\"", ""));

                    Product_GetMain_New.addLinkFreebie(linklist);
                    linklist = new Linklist();

                }
                }
                else
                {
                    // With no freebies, lstLinkFreebie holds a single null entry.
                    Product_GetMain_New.addLinkFreebie(null);
                }

                Product_GetMain_New.MallCategoryId = (productjsom["MallCategoryId"].ToString().Replace("\"", ""));
                Product_GetMain_New.MarketPrice = (productjsom["MarketPrice"].ToString().Replace("\"", ""));
                Product_GetMain_New.MaxBuyNum = (productjsom["MaxBuyNum"].ToString().Replace("\"", ""));


                // Pay type ids are appended as their @Id texts through addPayTypeId.
                LinkAddonListiteJObject = (JObject)productjsom["PayTypeIdList"];
                LinkAddon = (JArray)LinkAddonListiteJObject["PayTypeId"];
                foreach (JObject LinkAddons in LinkAddon)
                {
                    Product_GetMain_New.addPayTypeId((LinkAddons["@Id"].ToString().Replace("\"", "")));
                }


                Product_GetMain_New.ProductId = (productjsom["ProductId"].ToString().Replace("\"", ""));

                Product_GetMain_New.ProductStatus = (productjsom["ProductStatus"].ToString().Replace("\"", ""));
                Product_GetMain_New.SalePrice = (productjsom["SalePrice"].ToString().Replace("\"", ""));
                Product_GetMain_New.SaleType = (productjsom["SaleType"].ToString().Replace("\"", ""));
                // Unlike the deprecated reader, SaleTypeInfo here does have its double quotes
                // removed.
                Product_GetMain_New.SaleTypeInfo = (productjsom["SaleTypeInfo"].ToString().Replace("\"", ""));

                LinkAddonListiteJObject = (JObject)productjsom["ShippingIdList"];
                LinkAddon = (JArray)LinkAddonListiteJObject["ShippingId"];
                foreach (JObject LinkAddons in LinkAddon)
                {
                    Product_GetMain_New.addPayTypeId((LinkAddons["@Id"].ToString().Replace("\"", "")));
                }

                LinkAddonListiteJObject = (JObject)productjsom["SpecDimensionList"];
                LinkAddon = (JArray)LinkAddonListiteJObject["SpecDimension"];

                SpecDimension specDimension;
                foreach (JObject LinkAddons in LinkAddon)
                {
                    // A new SpecDimension is made at the top of each pass, so no reset after the
                    // add is needed.
                    specDimension = new SpecDimension();
                    specDimension.Id = (LinkAddons["@Id"].ToString().Replace("\"", ""));

                    JObject LinkAddonListiteDJObject = (JObject)LinkAddons["DescriptionList"];
                    JArray LinkAddonD = (JArray)LinkAddonListiteDJObject["Description"];

                    foreach (JObject LinkAddonDs in LinkAddonD)
                    {
                        // Each description name goes through turnGB, which round-trips it through
                        // Big5. Characters that Big5 cannot encode come back altered, while the
                        // deprecated reader keeps names exactly as received.
                        specDimension.setDescription((LinkAddonDs["@Id"].ToString().Replace("\"", "")), turnGB((LinkAddonDs["_Name"].ToString().Replace("\"", ""))));
                    }
                  
                    Product_GetMain_New.addSpecDimension(specDimension);

                }

                LinkAddonListiteJObject = (JObject)productjsom["SpecList"];
                LinkAddon = (JArray)LinkAddonListiteJObject["Spec"];

                SpecMainDeprecated SpecMainDeprecated;
                foreach (JObject LinkAddons in LinkAddon)
                {
                    // A fresh spec object per element, created before any field is set.
                    SpecMainDeprecated = new SpecMainDeprecated();

                    SpecMainDeprecated.Id = (LinkAddons["@Id"].ToString().Replace("\"", ""));
                    SpecMainDeprecated.CurrentStock = (LinkAddons["CurrentStock"].ToString().Replace("\"", ""));
                    SpecMainDeprecated.CustomizedProductId = (LinkAddons["CustomizedProductId"].ToString().Replace("\"", ""));

                    JObject LinkAddonListiteDJObject = (JObject)LinkAddons["DimensionList"];
                    JArray LinkAddonD = (JArray)LinkAddonListiteDJObject["Dimension"];

                    foreach (JObject LinkAddonDs in LinkAddonD)
                    {
                        // Each dimension pairs its @Id with the @Id of its nested Description
                        // object, as in the deprecated reader.
                        SpecMainDeprecated.setDimension((LinkAddonDs["@Id"].ToString().Replace("\"", "")), (((JObject)LinkAddonDs["Description"])["@Id"].ToString().Replace("\"", "")));
                    }

                    SpecMainDeprecated.Stock = (LinkAddons["Stock"].ToString().Replace("\"", ""));
                    SpecMainDeprecated.SpecDescription = (LinkAddons["_SpecDescription"].ToString().Replace("\"", ""));
                    Product_GetMain_New.addSpec_Main_new(SpecMainDeprecated);

                }


                Product_GetMain_New.SpecTypeDimension = (productjsom["SpecTypeDimension"].ToString().Replace("\"", ""));
                // StoreCategoryList is stored as the ToString text of the whole node with double
                // quotes removed. For an object node, that is indented JSON without quotes, not a
                // list of ids.
                Product_GetMain_New.StoreCategoryList = (productjsom["StoreCategoryList"].ToString().Replace("\"", ""));
                Product_GetMain_New.ShortDescription = (productjsom["_ShortDescription"].ToString().Replace("\"", ""));
                // These keys carry a leading underscore (_SpecDimension1, _SpecDimension2,
                // _VideoPath), unlike the deprecated reader, which reads SpecDimension1,
                // SpecDimension2 and VideoPath without it.
                Product_GetMain_New.SpecDimension1 = (productjsom["_SpecDimension1"].ToString().Replace("\"", ""));
                Product_GetMain_New.SpecDimension2 = (productjsom["_SpecDimension2"].ToString().Replace("\"", ""));
                Product_GetMain_New.VideoPath = (productjsom["_VideoPath"].ToString().Replace("\"", ""));

                return Product_GetMain_New;


            }


        }


        /// <summary>
        /// Reads one add-on product from the GetAddon endpoint. It copies the flat fields of
        /// Product, then maps each element of its Spec array into a Spec. The CustomizedProductId
        /// member fills Spec.CustomizeId. Returns an empty object when the reply is not ok.
        /// </summary>
        public Product_GetAddon Product_GetAddons(string ProductId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/GetAddon?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);




            Product_GetAddon Product_GetAddon = new Product_GetAddon();
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return Product_GetAddon;
            else
            {

                // All fields below come from the payload's Product member.
                JObject productjsom = (JObject)Json["Product"];

                Product_GetAddon.CostPrice = (productjsom["CostPrice"].ToString().Replace("\"", ""));
                Product_GetAddon.ImageMain = (productjsom["ImageMain"].ToString().Replace("\"", ""));
                Product_GetAddon.MarketPrice = (productjsom["MarketPrice"].ToString().Replace("\"", ""));
                Product_GetAddon.ProductId = (productjsom["ProductId"].ToString().Replace("\"", ""));
                Product_GetAddon.ProductName = (productjsom["ProductName"].ToString().Replace("\"", ""));
                Product_GetAddon.ProductStatus = (productjsom["ProductStatus"].ToString().Replace("\"", ""));
                Product_GetAddon.SalePrice = (productjsom["SalePrice"].ToString().Replace("\"", ""));
                Product_GetAddon.ShortDescription = (productjsom["ShortDescription"].ToString().Replace("\"", ""));

                // Spec sits directly under Product as an array here, with no wrapping list object
                // as in the main-product readers.
                JArray produ = (JArray)productjsom["Spec"];
                Spec speca = new Spec();
                foreach (JObject product in produ)
                {
                    speca.Id = (product["@Id"].ToString().Replace("\"", ""));
                    speca.CurrentStock = (product["CurrentStock"].ToString().Replace("\"", ""));
                    speca.CustomizeId = (product["CustomizedProductId"].ToString().Replace("\"", ""));
                  
                    speca.SpecDescription = (product["SpecDescription"].ToString().Replace("\"", ""));
                  
                    speca.SaftyStock = (product["Stock"].ToString().Replace("\"", ""));
                    Product_GetAddon.addSpec(speca);
                    // Each Spec is stored by reference and replaced with a new one for the next
                    // element.
                    speca = new Spec();

                }
                return Product_GetAddon;

            }


        }

        /// <summary>
        /// Reads one freebie product from the GetFreebie endpoint. It uses the same shape as
        /// Product_GetAddons, but without MarketPrice and SalePrice, and maps each element of the
        /// Spec array into a Spec.
        /// </summary>
        public Product_GetFreebie Product_GetFreebies(string ProductId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/GetFreebie?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);




            Product_GetFreebie Product_GetFreebie = new Product_GetFreebie();
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return Product_GetFreebie;
            else
            {

                JObject productjsom = (JObject)Json["Product"];

                Product_GetFreebie.CostPrice = (productjsom["CostPrice"].ToString().Replace("\"", ""));
                Product_GetFreebie.ImageMain = (productjsom["ImageMain"].ToString().Replace("\"", ""));
                Product_GetFreebie.ProductId = (productjsom["ProductId"].ToString().Replace("\"", ""));
                Product_GetFreebie.ProductName = (productjsom["ProductName"].ToString().Replace("\"", ""));
                Product_GetFreebie.ProductStatus = (productjsom["ProductStatus"].ToString().Replace("\"", ""));
                Product_GetFreebie.ShortDescription = (productjsom["ShortDescription"].ToString().Replace("\"", ""));

                // Spec is read as an array directly under Product; a missing member makes the
                // foreach throw a NullReferenceException.
                JArray produ = (JArray)productjsom["Spec"];
                Spec speca = new Spec();
                foreach (JObject product in produ)
                {
                    speca.Id = (product["@Id"].ToString().Replace("\"", ""));
                    speca.CurrentStock = (product["CurrentStock"].ToString().Replace("\"", ""));
                    speca.CustomizeId = (product["CustomizedProductId"].ToString().Replace("\"", ""));

                    speca.SpecDescription = (product["SpecDescription"].ToString().Replace("\"", ""));

                    speca.SaftyStock = (product["Stock"].ToString().Replace("\"", ""));
                    Product_GetFreebie.addSpec(speca);
                    // A new Spec replaces the stored one before the next element.
                    speca = new Spec();

                }
                return Product_GetFreebie;

            }

        }


        /// <summary>
        /// 功能說明
        /// 用途:商品資訊更新: 由 Product 的 ProductId 取代新增商品資訊URL路徑 
        /// https://tw.ews.mall.yahooapis.com/stauth/v1/Product/UpdateMain
        /// 認證方式 
        /// STAuth
        /// 文件格式 
        /// XML (SOAP不需上傳文件格式)
        /// 輸入參數 
        /// ProductId 商品 ID id 與商品 ProductId 一致 String Required 
        /// SaleType 商品賣場類型 String Required Default 
        /// SaleTypeInfo 當 SaleType 等於 Bid 或 GroupPurchase 時填入 String Optional 
        /// ProductName 商品名稱 String Required 
        /// MallCategoryId 商品類別ID Integer Required 
        /// StoreCategoryId 商品分類ID Integer Required 
        /// MarketPrice 市價 Decimal Required 
        /// SalePrice 售價 Decimal Required 
        /// CostPrice 成本 Decimal Optional 
        /// MaxBuyNum 購買數量上限 Integer Optional 
        /// ShortDescription 商品簡介 String Required 
        /// VideoPath Youtube影片路徑，填入影片來源。例：http://www.youtube.com/embed/b06NP1sgShA String Optional 
        /// （此欄輸入如含有中文字需做UrlDecode處理） 
        /// LongDescription 商品詳細內容 String Required 不可大於 300K 
        /// LinkAddon 搭配商品：欄位內容則以管道區隔。例：101,102 Integer Array Optional 
        /// LinkFreebie 贈品 Integer Array Optional 
        /// PayTypeId 付款方式 Interger Required 
        /// ShippingId 運送方式 Interger Required 
        /// Attribute.1.Name 屬性名稱 String Optional 
        /// Attribute.1.Value 屬性值 String Optional 
        /// ProductPromotion.1.Amount 數量 Interger Optional 
        /// ProductPromotion.1.Price 優惠價格 String Optional 
        /// IsTaxFree 商品為免稅商品 Interger Optional 預設為 0 不為免稅商品 
        /// DeleteAddon 刪除搭配商品：欄位內容則以管道區隔。例：Addon-1,Addon-2 。 String Optional 
        /// DeleteFreebie 刪除贈品：欄位內容則以管道區隔。例：Freebie-1,Freebie-2 。 String Optional 
        /// CustomizedMainProductId 商品自訂ID 
        /// SpecDimension1 規格1欄位名稱 
        /// SpecDimension2 規格2欄位名稱 回傳結果 
        /// 成功：送審之相關資訊
        /// 
        /// 失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request
        /// 
        /// </summary>

        public string Product_UpdateMain(
 string ProductId,
string SaleType,
string SaleTypeInfo,
string ProductName,
int MallCategoryId,
int StoreCategoryId,
decimal MarketPrice,
decimal SalePrice,
decimal CostPrice,
int MaxBuyNum,
string ShortDescription,
string VideoPath,
string LongDescription,
string LinkAddon,
string LinkFreebie,
int PayTypeId,
int ShippingId,
// 以下內容將第一次新增的屬性資訊送過去
string Attribute_n_Name,
string Attribute_n_Value,
string ProductPromotion_n_Amount,
string ProductPromotion_n_Price,
int IsTaxFree,
string DeleteAddon,
string DeleteFreebie,
string CustomizedMainProductId,
string SpecDimension1,
string SpecDimension2)
        {

            // Rewrites an existing product identified by ProductId. It sends the full set of main
            // fields, an attribute and a promotion at index 1, and the DeleteAddon and
            // DeleteFreebie lists, all on every call. Returns the reply's ProductId text, or an
            // empty string when the reply is not ok.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/UpdateMain?";

            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            m_listParam.Add(new KeyValuePair<string, string>("SaleType", SaleType));
            m_listParam.Add(new KeyValuePair<string, string>("SaleTypeInfo", SaleTypeInfo));
            m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            m_listParam.Add(new KeyValuePair<string, string>("MallCategoryId", MallCategoryId.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("StoreCategoryId", StoreCategoryId.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("MarketPrice", MarketPrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("MaxBuyNum", MaxBuyNum.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));
            m_listParam.Add(new KeyValuePair<string, string>("VideoPath", VideoPath));
            m_listParam.Add(new KeyValuePair<string, string>("LongDescription", LongDescription));
            m_listParam.Add(new KeyValuePair<string, string>("LinkAddon", LinkAddon));
            m_listParam.Add(new KeyValuePair<string, string>("LinkFreebie", LinkFreebie));
            m_listParam.Add(new KeyValuePair<string, string>("PayTypeId", PayTypeId.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ShippingId", ShippingId.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("Attribute.1.Name", Attribute_n_Name));
            m_listParam.Add(new KeyValuePair<string, string>("Attribute.1.Value", Attribute_n_Value));
            // Promotions use index 1 in this v1 update, matching the v1 submit methods.
            m_listParam.Add(new KeyValuePair<string, string>("ProductPromotion.1.Amount", ProductPromotion_n_Amount));
            m_listParam.Add(new KeyValuePair<string, string>("ProductPromotion.1.Price", ProductPromotion_n_Price));
            m_listParam.Add(new KeyValuePair<string, string>("IsTaxFree", IsTaxFree.ToString()));
            // DeleteAddon and DeleteFreebie are forwarded as single strings and URL-encoded, so
            // any commas inside them are sent as %2C.
            m_listParam.Add(new KeyValuePair<string, string>("DeleteAddon", DeleteAddon));
            m_listParam.Add(new KeyValuePair<string, string>("DeleteFreebie", DeleteFreebie));
            m_listParam.Add(new KeyValuePair<string, string>("CustomizedMainProductId", CustomizedMainProductId));
            m_listParam.Add(new KeyValuePair<string, string>("SpecDimension1", SpecDimension1));
            m_listParam.Add(new KeyValuePair<string, string>("SpecDimension2", SpecDimension2));


            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
            // The ProductId parameter is reused as the result holder: it is cleared here and set
            // from the reply below. The caller's own variable is not affected, since the string is
            // passed by value.
            ProductId = string.Empty;
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return ProductId;
            else
            {
                ProductId = Json["ProductId"].ToString();
                return ProductId;
            }

        }


        /// <summary>
        /// 功能說明
        ///用途:商品資訊更新: 由 Product 的 ProductId 取代新增商品資訊 (僅限搭配商品)
        /// </summary>
        /// <param name="ProductId"></param>
        /// <param name="ProductName"></param>
        /// <param name="SalePrice"></param>
        /// <param name="CostPrice"></param>
        /// <param name="ShortDescription"></param>
        /// <returns></returns>
        public string Product_UpdateAddon(
        string ProductId,
        string ProductName,
        decimal SalePrice,
        decimal CostPrice,
        string ShortDescription
)
        {
            // Updates an add-on's name, prices and short description, identified by ProductId, and
            // returns the reply's ProductId text, or an empty string on failure.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/UpdateAddon?";

            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("CostPrice", CostPrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            // The parameter is cleared so that a failed reply returns an empty string.
            ProductId = string.Empty;
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return ProductId;
            else
            {
                ProductId = Json["ProductId"].ToString();
                return ProductId;
            }
        }

        /// <summary>
        /// Freebie counterpart of Product_UpdateAddon. It sends no CostPrice, only ProductId,
        /// ProductName, SalePrice and ShortDescription, and returns the reply's ProductId text or
        /// an empty string.
        /// </summary>
        public string Product_UpdateFreebie(
string ProductId,
string ProductName,
decimal SalePrice,
string ShortDescription
)
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/UpdateFreebie?";

            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            m_listParam.Add(new KeyValuePair<string, string>("ProductName", ProductName));
            // SalePrice goes through decimal.ToString, so it follows the current culture.
            m_listParam.Add(new KeyValuePair<string, string>("SalePrice", SalePrice.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ShortDescription", ShortDescription));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            ProductId = string.Empty;
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return ProductId;
            else
            {
                ProductId = Json["ProductId"].ToString();
                return ProductId;
            }



        }

        /// <summary>
        /// 功能說明
        ///用途: 進銷存機制正常運作之商城及商店建議直接使用本API方法進行商品及商品規格庫存同步更新。
        ///
        ///
        ///更新規則:
        ///
        ///- 倘若只有帶入sku (展示庫存) 與ExpectStock(期待庫存)
        ///
        ///在API端會判斷此次帶入的stock數量與DB內原有stock數量進行比較:
        ///
        ///若兩者相同則無更動，使用者實際取得的展示數量即為帶入之stock數量。
        ///
        ///若兩者不同則會進行加/減的動作。
        ///
        ///計算方式為: DB內原有stock數量 (+/-) 先前選項送出的stock數量
        ///
        ///API回應result會回應最新的展示數量。
        ///
        ///- 倘若同時帶入sku (展示庫存) 與ExpectStock(期待庫存)
        ///
        /// 在API端會判斷此次SaftyStock訊息內的數值:
        ///
        ///action 的值為1時，執行下單動作，將指定的stock值扣除 (DB目前的stock值減去stock值即為最終庫存，若expectStock與 最終庫存不吻合則回傳失敗，安全庫存為拋單動作之可以拋出單量數字;若拋出單量為0，則不計算;API回應result會回應 LatestStock的最新展示數量)，變更後的庫存量需大於等於SaftyStock的次數為上限，超過上限將會回應無法下單。
        ///
        /// 若拋出單量為正數，則石強 DB的Stock的數字，碰到變更後的庫存量需大於SaftyStock時，需要回應可以拋單。
        ///
        ///action 的值為2時，執行取消訂單動作，將指定的stock值加回 (DB目前的stock值加上stock值，若expectStock與 最終庫存不吻合則回傳失敗，拋單動作則不會變更下單紀錄，也就是說拋出單量為0;API回應transpoint 會回應LatestStock 的最新展示數量) ，廠商可以自行判斷是否需要清空下單紀錄
        ///
        ///URL路徑 
        ///https://tw.ews.mall.yahooapis.com/stauth/v1/ ///Product/UpdateStock
        ///
        ///認證方式 
        ///STAuth
        ///
        ///文件格式 XML (SOAP不需上傳文件格式)
        ///
        ///輸入參數 
        ///ProductId 欲更新的商品主體 ID Integer Required 
        /// 
        ///Spec.n.Id 要更新庫存的規格ID Integer Required 
        /// 
        ///Spec.n.CustomizedProductId 商品自訂ID String Optional 
        /// 
        ///Spec.n.Action 1為加單、2為取消訂單 Interger Optional 
        /// 
        ///Spec.n.Stock 是指定的庫存數值 Interger Optional 
        /// 
        ///Spec.n.ExpectStock 期待庫存 Interger Optional 
        /// 
        ///Spec.n.SaftyStock 安庫存 Integer Optional 
        ///
        ///回傳結果 
        ///成功:送審人相關資訊
        ///
        ///失敗:最新訊息文件+ HTTP Code ，例如：200 OK
        ///
        /// </summary>

        public bool Product_UpdateStock(
         string ProductId,
         string Spec_n_Id,
         string Spec_n_CustomizedProductId,
         string Spec_n_Action,
         string Spec_n_Stock,
         string Spec_n_ExpectStock,
         string Spec_n_SaftyStock
            )
        {
            // Adjusts stock for one spec of one product. The spec id is used both as the value and
            // as the index in every key, so spec id 77 produces Spec.77.Id=77, Spec.77.Action and
            // so on. Action, Stock, ExpectStock and SaftyStock are strings forwarded unchanged.
            // Returns true when the reply is ok with payload.
            m_strBoundary = "";
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/UpdateStock?";
            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));

            // Keys are built by concatenation, so a spec id containing spaces or dots changes the
            // key text itself. Keys are not URL-encoded.
            m_listParam.Add(new KeyValuePair<string, string>("Spec." + Spec_n_Id + ".Id", Spec_n_Id));
            m_listParam.Add(new KeyValuePair<string, string>("Spec." + Spec_n_Id + ".CustomizedProductId", Spec_n_CustomizedProductId));
            m_listParam.Add(new KeyValuePair<string, string>("Spec." + Spec_n_Id + ".Action", Spec_n_Action));
            m_listParam.Add(new KeyValuePair<string, string>("Spec." + Spec_n_Id + ".Stock", Spec_n_Stock));
            m_listParam.Add(new KeyValuePair<string, string>("Spec." + Spec_n_Id + ".ExpectStock", Spec_n_ExpectStock));
            m_listParam.Add(new KeyValuePair<string, string>("Spec." + Spec_n_Id + ".SaftyStock", Spec_n_SaftyStock));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            ProductId = string.Empty;
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return false;
            else
            {
                // An ok reply must contain ProductId, or ToString throws before true is returned.
                // The caller receives only the bool, and the full reply stays in
                // getResponseString.
                ProductId = Json["ProductId"].ToString().Replace("\"", "");
                return true;
            }

        }


        /// <summary>
        /// 功能說明
        ///用途:商品規格更新: 由 Product 的 ProductId 取代新增商品資訊 (商品SKU)URL路徑 
        ///https://tw.ews.mall.yahooapis.com/stauth/v1/Product/AddSpec
        ///
        ///認證方式 
        ///STAuth
        ///
        ///文件格式 
        ///XML (SOAP不需上傳文件格式)
        ///
        ///輸入參數 ProductId 商品 ID id 與商品 ProductId 一致 String Required 
        ///CustomizedProductId 商品自訂ID String Required
        ///
        ///
        ///以下兩個參數為 v1 Spec 的定義
        ///
        ///欄位代表前台的規格中文描述 String Required
        ///
        /// 欄位代表庫存數量 Integer Required
        /// 
        /// Stock Integer Required 
        /// 
        /// SaftyStock 安全庫存 Interger Optional 
        /// v2，只帶 CustomizedProductId，賣家必須先取得 SpecDimension Id 至 Yahoo 管理後台操作：
        /// 商品管理 v -> 商品 v -> (OO商品) -> 商品SKU v -> 點 商品內容 -> 編輯 (Ctrl+D 轉換 2 維)
        /// 
        /// 回傳結果 
        /// 成功：送審之相關資訊
        /// 
        /// 失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request
        /// 
        /// </summary>
        public KeyValuePair<string, string> Product_AddSpec_deprecated(
      string ProductId,
      string CustomizedProductId,
      string Description,
      int Stock,
      int SaftyStock
            )
        {
            // Adds a spec to a product and returns a pair whose Key is the reply's ProductId and
            // whose Value is its SpecId. On failure the default pair comes back, with both Key and
            // Value null, so callers test for null rather than for an empty string.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/AddSpec?";

            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            m_listParam.Add(new KeyValuePair<string, string>("CustomizedProductId", CustomizedProductId));
            m_listParam.Add(new KeyValuePair<string, string>("Description", Description));
            // Stock values are integers sent as decimal text.
            m_listParam.Add(new KeyValuePair<string, string>("Stock", Stock.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("SaftyStock", SaftyStock.ToString()));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);


            // default(KeyValuePair) has null Key and Value; that is the failure result.
            KeyValuePair<string, string> getKeyValue = new KeyValuePair<string, string>();
            ProductId = string.Empty;
            string SpecId = string.Empty;
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return getKeyValue;
            else
            {
                ProductId = Json["ProductId"].ToString();
                SpecId = Json["SpecId"].ToString();
                // Both members must be present in an ok reply, or ToString throws.
                getKeyValue = new KeyValuePair<string, string>(ProductId, SpecId);
                return getKeyValue;
            }
        }


        /// <summary>
        /// Sets the CustomizedProductId of one spec, addressed by ProductId and SpecId. Returns the
        /// same ProductId/SpecId pair shape as Product_AddSpec_deprecated, or the default pair with
        /// null members on failure.
        /// </summary>
        public KeyValuePair<string, string> Product_UpdateSpec(
string ProductId,
string SpecId,
string CustomizedProductId
    )
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/UpdateSpec?";

            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            m_listParam.Add(new KeyValuePair<string, string>("SpecId", SpecId));

            m_listParam.Add(new KeyValuePair<string, string>("CustomizedProductId", CustomizedProductId));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);


            KeyValuePair<string, string> getKeyValue = new KeyValuePair<string, string>();
            ProductId = string.Empty;
            SpecId = string.Empty;
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return getKeyValue;
            else
            {
                ProductId = Json["ProductId"].ToString();
                SpecId = Json["SpecId"].ToString();
                // The pair is built from the reply's values, not from the arguments sent.
                getKeyValue = new KeyValuePair<string, string>(ProductId, SpecId);
                return getKeyValue;
            }
        }

        /// <summary>
        ///  功能說明
        ///
        /// 用途:商品資訊更新: UpdateMultiSpec
        /// 獨立物件更新商品規格(Spec)為多維規格更新
        ///
        /// URL路徑 
        /// https://tw.ews.mall.yahooapis.com/stauth/v1/Product/UpdateMultiSpec
        /// 
        /// 認證方式 
        /// STAuth
        /// 文件格式 
        /// XML (SOAP不需上傳文件格式)
        /// 
        /// 輸入參數
        /// ProductId 商品 ID id 與商品 ProductId 一致 String Required 
        /// 
        /// Spec_n_Id 商品規格 ID id 與商品 SpecId 一致 String Required 
        /// 
        /// 
        /// Spec_n_CustomizedProductId 商品自訂ID String Required 
        /// 
        /// 回傳結果 
        /// 成功：送審之相關資訊
        /// 
        /// 失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request
        /// 
        /// </summary>
        public string Product_UpdateMultiSpec(
string ProductId,
string Spec_n_Id,
string Spec_n_CustomizedProductId
  )
        {

            // Sends a single spec under index 1 regardless of its id value, unlike
            // Product_UpdateStock, which uses the id as the index. Returns the reply's ProductId
            // text, or an empty string.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/UpdateMultiSpec?";

            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            // The spec id is sent as the value of Spec.1.Id; the index is always 1.
            m_listParam.Add(new KeyValuePair<string, string>("Spec.1.Id", Spec_n_Id));
            m_listParam.Add(new KeyValuePair<string, string>("Spec.1.CustomizedProductId", Spec_n_CustomizedProductId));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);


            ProductId = string.Empty;
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return ProductId;
            else
            {
                ProductId = Json["ProductId"].ToString();
                return ProductId;
            }


        }


        /// <summary>
        /// Removes a spec from a product and returns the reply's ProductId and SpecId as a pair, or
        /// the default pair with null members when the reply is not ok.
        /// </summary>
        public KeyValuePair<string, string> Product_DeleteSpec_Deprecated(
  string ProductId,
  string SpecId,
  string CustomizedProductId
       )
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/DeleteSpec?";

            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            m_listParam.Add(new KeyValuePair<string, string>("SpecId", SpecId));
            m_listParam.Add(new KeyValuePair<string, string>("CustomizedProductId", CustomizedProductId));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);


            KeyValuePair<string, string> getKeyValue = new KeyValuePair<string, string>();
            ProductId = string.Empty;
            SpecId = string.Empty;
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return getKeyValue;
            else
            {
                ProductId = Json["ProductId"].ToString();
                // SpecId must be present in an ok reply, or ToString throws.
                SpecId = Json["SpecId"].ToString();
                getKeyValue = new KeyValuePair<string, string>(ProductId, SpecId);
                return getKeyValue;
            }


        }


        /// <summary>
        /// Sends SpecDimension1Description and SpecDimension2Description for a product to the v2
        /// AddSpecDimension endpoint. It reads back the product's dimensions and specs: Product.@Id
        /// becomes Id, each SpecDimension with its DescriptionList entries becomes a SpecDimension,
        /// and each SpecList.Spec element becomes a Spec with text stock values. Returns an empty
        /// object when the reply is not ok.
        /// </summary>
        public Product_AddSpecDimension_New Product_AddSpecDimension_News(
    string ProductId,
    string SpecDimension1Description,
    string SpecDimension2Description)

        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v2/Product/AddSpecDimension?";

            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            m_listParam.Add(new KeyValuePair<string, string>("SpecDimension1Description", SpecDimension1Description));
            m_listParam.Add(new KeyValuePair<string, string>("SpecDimension2Description", SpecDimension2Description));


            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            Product_AddSpecDimension_New Product_AddSpecDimension_New = new Product_AddSpecDimension_New();
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return Product_AddSpecDimension_New;
            else
            {

                // The payload must contain a Product object; every later read depends on it.
                JObject productjsom = (JObject)Json["Product"];

                Product_AddSpecDimension_New.Id = (productjsom["@Id"].ToString().Replace("\"", ""));



                JObject LinkAddonListiteJObject;

                JArray LinkAddon;

                LinkAddonListiteJObject = (JObject)productjsom["SpecDimensionList"];

                LinkAddon = (JArray)LinkAddonListiteJObject["SpecDimension"];

                // Filled per dimension and replaced after it is stored.
                SpecDimension SpecDimension = new SpecDimension();


                foreach (JObject LinkAddons in LinkAddon)
                {
                    SpecDimension.Id = (LinkAddons["@Id"].ToString().Replace("\"", ""));

                    JObject LinkAddonListiteJObjectr = (JObject)LinkAddons["DescriptionList"];

                    JArray descrlionJArray = (JArray)LinkAddonListiteJObjectr["Description"];

                    foreach (JObject descriptionj in descrlionJArray)
                    {
                        // Each description is added with its @Id and _Name, without the turnGB
                        // conversion that Product_GetMain_News applies.
                        SpecDimension.setDescription((descriptionj["@Id"].ToString().Replace("\"", "")),(descriptionj["_Name"].ToString().Replace("\"", "")));
                    }

                    Product_AddSpecDimension_New.addSpecDimension(SpecDimension);
                    SpecDimension = new SpecDimension();

                }

                // SpecList is read from the same Product object and must wrap a Spec array.
                LinkAddonListiteJObject = (JObject)productjsom["SpecList"];

                LinkAddon = (JArray)LinkAddonListiteJObject["Spec"];

                Spec specd = new Spec();


                foreach (JObject LinkAddons in LinkAddon)
                {
                    specd.Id = (LinkAddons["@Id"].ToString().Replace("\"", ""));
                    specd.SpecDescription = (LinkAddons["SpecDescription"].ToString().Replace("\"", ""));
                    // The customized id is read from the CustomizeId key here, while the add-on
                    // and freebie readers use CustomizedProductId.
                    specd.CustomizeId = (LinkAddons["CustomizeId"].ToString().Replace("\"", ""));
                    specd.CurrentStock = (LinkAddons["CurrentStock"].ToString().Replace("\"", ""));
                    specd.SaftyStock = (LinkAddons["SaftyStock"].ToString().Replace("\"", ""));

                    Product_AddSpecDimension_New.addSpec(specd);
                    // A new Spec replaces the stored one for the next element.
                    specd = new Spec();

                }

                return Product_AddSpecDimension_New;


            }

        }

        /// <summary>
        /// Deletes one pair of dimension descriptions from a product through the v1
        /// DeleteSpecDimension endpoint, while the matching add call uses v2. Returns the reply's
        /// ProductId text, or an empty string when the reply is not ok.
        /// </summary>
        public string Product_DeleteSpecDimension_New(
string ProductId,
decimal SpecDimension1DescriptionId,
decimal SpecDimension2DescriptionId
    )
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/DeleteSpecDimension?";

            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            // The two description ids are typed decimal and sent through decimal.ToString. Since
            // decimal keeps its scale, 12m is sent as 12 but 12.0m is sent as 12.0.
            m_listParam.Add(new KeyValuePair<string, string>("SpecDimension1DescriptionId", SpecDimension1DescriptionId.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("SpecDimension2DescriptionId", SpecDimension2DescriptionId.ToString()));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);


            ProductId = string.Empty;
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return ProductId;
            else
            {
                ProductId = Json["ProductId"].ToString();
                return ProductId;
            }


        }


        /// <summary>
        ///  功能說明
        /// 用途:商品資訊上架(所有門市):多檔商品上線時的多檔數功能，一個商品 x 組規格
        /// 
        /// URL路徑 
        /// https://tw.ews.mall.yahooapis.com/stauth/v1/Product/Online
        /// 
        /// 認證方式 
        /// STAuth
        /// 文件格式 
        /// XML (SOAP不需上傳文件格式)
        /// 
        /// 輸入參數 
        /// ProductId 商品 ID id 與商品 ProductId 一致 String Required 
        /// 
        /// 回傳結果 
        /// 成功：送審之相關資訊
        /// 
        /// 失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request
        /// 
        /// </summary>
        public List<string> Product_Online(string ProductId)
        {
            // Puts products online and returns the @Id of each Product element under ProductId in
            // the reply, in reply order. An empty list means the reply was not ok. ProductId is
            // forwarded as one string and URL-encoded, so commas inside it are sent as %2C.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/Online?";

            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            List<string> listproductId = new List<string>();
            ProductId = string.Empty;
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return listproductId;
            else
            {
                // In this reply, ProductId is an object wrapping a Product array, not a plain
                // value as in the submit methods.
                JObject ProductIdj = (JObject)Json["ProductId"];
                JArray productarry = (JArray)ProductIdj["Product"];

                foreach (JObject products in productarry)
                {
                    // The parameter variable is reused as a scratch holder for each id before it
                    // is added to the list.
                    ProductId = (products["@Id"].ToString().Replace("\"", ""));
                    listproductId.Add(ProductId);
                }
                return listproductId;
            }

        }


        public List<string> Product_Offline(string ProductId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/Offline?";

            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));


            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            List<string> listproductId = new List<string>();
            ProductId = string.Empty;
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return listproductId;
            else
            {
                JObject ProductIdj = (JObject)Json["ProductId"];
                // ProductId must wrap a Product array; a reply that is ok but has a different
                // shape throws here.
                JArray productarry = (JArray)ProductIdj["Product"];

                foreach (JObject products in productarry)
                {
                    ProductId = (products["@Id"].ToString().Replace("\"", ""));
                    listproductId.Add(ProductId);
                }
                return listproductId;
            }


        }

        /// <summary>
        /// Deletes products, with the same request and reply shape as Product_Online and
        /// Product_Offline. Returns the listed ids, or an empty list when the reply is not ok.
        /// </summary>
        public List<string> Product_Delete(string ProductId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/Delete?";

            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));


            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            List<string> listproductId = new List<string>();
            ProductId = string.Empty;
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return listproductId;
            else
            {
                JObject ProductIdj = (JObject)Json["ProductId"];
                JArray productarry = (JArray)ProductIdj["Product"];

                foreach (JObject products in productarry)
                {
                    // The ids come back in reply order, with double quotes stripped.
                    ProductId = (products["@Id"].ToString().Replace("\"", ""));
                    listproductId.Add(ProductId);
                }
                return listproductId;
            }

        }


        /// <summary>
        /// Sends ProductId, CustomizedProductId, Stock and SaftyStock to the SwitchDefaultSpec
        /// endpoint. Returns the reply's ProductId and SpecId as a pair, or the default pair with
        /// null members on failure.
        /// </summary>
        public KeyValuePair<string, string> Product_SwitchDefaultSpec_Deprecated(
 string ProductId,
 string CustomizedProductId,
 int Stock,
 int SaftyStock
    )
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SwitchDefaultSpec?";

            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            m_listParam.Add(new KeyValuePair<string, string>("CustomizedProductId", CustomizedProductId));
            // The integer stock values are sent as decimal text.
            m_listParam.Add(new KeyValuePair<string, string>("Stock", Stock.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("SaftyStock", SaftyStock.ToString()));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);



            KeyValuePair<string, string> getKeyValue = new KeyValuePair<string, string>();
            ProductId = string.Empty;
            string SpecId = string.Empty;
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return getKeyValue;
            else
            {
                ProductId = Json["ProductId"].ToString();
                SpecId = Json["SpecId"].ToString();
                // Key is the reply's ProductId and Value its SpecId, the same order as in the
                // other spec calls.
                getKeyValue = new KeyValuePair<string, string>(ProductId, SpecId);
                return getKeyValue;
            }



        }


        /// <summary>
        /// Uses the same reply mapping as Product_UploadImage, with an added ProductId and
        /// ImageName in the request. SuccessList.Image entries become Image objects, and
        /// PicList.ImageName elements are stored as JSON text. Returns an empty ImageList when the
        /// reply is not ok.
        /// </summary>
        public ImageList Product_UpdateImage(
   string ProductId,
   string ImageName,
   string ImageFilen,
   string MainImage)
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/UpdateImage/UpdateImage?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            m_listParam.Add(new KeyValuePair<string, string>("ImageName", ImageName));
            m_listParam.Add(new KeyValuePair<string, string>("ImageFilen", ImageFilen));
            m_listParam.Add(new KeyValuePair<string, string>("MainImage", MainImage));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            ImageList imagelist = new ImageList();
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return imagelist;
            else
            {
                JObject SuccessListjson = (JObject)Json["SuccessList"];

                JArray Imagejarry = (JArray)SuccessListjson["Image"];

                Image image = new Image();

                foreach (JObject images in Imagejarry)
                {
                    // Each success entry gets its own Image, with the three @ attributes copied as
                    // text.
                    image = new Image();
                    image.Name = images["@Name"].ToString().Replace("\"", "");
                    image.IsMainImage = images["@IsMainImage"].ToString().Replace("\"", "");
                    image.FileName = images["@FileName"].ToString().Replace("\"", "");

                    imagelist.addSuccessImage(image);
                }

                JArray Fail = (JArray)SuccessListjson["FailList"];


                // PicList is read from the payload root, as in the upload reader; its absence
                // throws.
                JObject PicList = (JObject)Json["PicList"];
                JArray piarry = (JArray)PicList["ImageName"];
                foreach (JObject piclist in piarry)
                {
                    // Each element is stored as its indented JSON text, not as a bare name.
                    imagelist.addPicImage(piclist.ToString());
                }

                return imagelist;
            }

        }


        /// <summary>
        /// Sends ProductId, ImageName and IsMainImage and parses nothing. The caller reads the
        /// reply through getResponseString before making another call on the same instance.
        /// </summary>
        public void Product_SetMainImage(string ProductId,
   string ImageName,
   string IsMainImage)
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SetMainImage?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            m_listParam.Add(new KeyValuePair<string, string>("ImageName", ImageName));
            m_listParam.Add(new KeyValuePair<string, string>("IsMainImage", IsMainImage));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);


        }

        public ImageList Product_DeleteImage(
   string ProductId,
   string ImageName)
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/DeleteImage?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            m_listParam.Add(new KeyValuePair<string, string>("ImageName", ImageName));
  

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            ImageList imagelist = new ImageList();
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return imagelist;
            else
            {

                JObject imjsialist = (JObject)Json["SuccessList"];
                // SuccessList must wrap an Image array; no PicList is read from this reply.
                JArray imagejlist = (JArray)imjsialist["Image"];
                Image image = new Image();

                foreach (JObject jiamges in imagejlist)
                {
                    image = new Image();
                    image.ImageName= jiamges["@ImageName"].ToString().Replace("\"", "");
                    imagelist.addSuccessImage(image);
                }
                JArray FaillistJ = (JArray)imjsialist["FailList"];
                return imagelist;


            }


        }


        /// <summary>
        ///  功能說明
        /// 用途:用於商品的預設排定，時間格式為YYYY-MM-DD HH:mm:ss，倘若帶入之時間參數為空值、或早於當下時間、或超過下架時間，則必須等待POS向Yahoo取得資訊時判定，詳細可參考邏輯說明
        /// 
        /// URL路徑 :https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SetupReserve
        /// 
        /// 認證方式 :STAuth
        /// 
        /// 文件格式 :XML (SOAP不需上傳文件格式)
        /// 
        /// 輸入參數 :ProductId 商品 ID id 與商品 ProductId 一致 String Required 
        /// ReserveOnlineTime 預定上架時間 Date ( yyyy-mm-dd hh:mm:ss )Required 
        /// ReserveOfflineTime 預定下架時間 Date ( yyyy-mm-dd hh:mm:ss )Required
        /// 
        /// 回傳結果 :成功：送審之相關資訊
        /// 
        /// 失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request
        /// 
        /// </summary>

        public string Product_SetupReserve(
    string ProductId,
    string ReserveOnlineTime,
    string ReserveOfflineTime
        )
        {
            // Schedules online and offline times for a product. Both times are strings that are
            // only URL-encoded, so the caller formats them, and the space between date and time
            // goes out as a plus sign. Returns the reply's ProductId text, or an empty string.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/SetupReserve?";

            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));
            m_listParam.Add(new KeyValuePair<string, string>("ReserveOnlineTime", ReserveOnlineTime));
            m_listParam.Add(new KeyValuePair<string, string>("ReserveOfflineTime", ReserveOfflineTime));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            ProductId = string.Empty;
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return ProductId;
            else
            {
                // An ok reply without ProductId makes ToString throw.
                ProductId = Json["ProductId"].ToString();
                return ProductId;
            }



        }

        /// <summary>
        ///  功能說明
        /// 用途:取消商品排定上架時間。
        /// 
        /// 
        /// URL路徑 : https://tw.ews.mall.yahooapis.com/stauth/v1/Product/CancelReserve
        /// 
        /// 認證方式 :STAuth
        /// 
        /// 文件格式 :XML (SOAP不需上傳文件格式)
        /// 
        /// 輸入參數 :ProductId 商品 ID id 與商品 ProductId 一致 String Required
        /// 
        /// 回傳結果 : 成功：送審之相關資訊
        /// 
        /// 失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request
        /// 
        /// </summary>
        public List<string> Product_CancelReserve(string ProductId)
        {


            // Cancels scheduled times for a product. It reads SuccessList.Product, whereas the
            // Online, Offline and Delete readers use ProductId.Product, and returns the @Id of
            // each entry or an empty list on failure.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Product/CancelReserve?";

            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ProductId", ProductId));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            List<string> listproductId = new List<string>();
            ProductId = string.Empty;
            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return listproductId;
            else
            {
                JObject ProductIdj = (JObject)Json["SuccessList"];
                // SuccessList must wrap a Product array; otherwise the cast or the foreach throws.
                JArray productarry = (JArray)ProductIdj["Product"];

                foreach (JObject products in productarry)
                {
                    ProductId = (products["@Id"].ToString().Replace("\"", ""));
                    listproductId.Add(ProductId);
                }
                return listproductId;
            }

        }

        /// <summary>
        /// 功能說明
        /// 用途:查詢指定日期、指定訂單狀態、指定配送方式、指定查詢類別(訂單起迄日、成立日、訂單付款日)從7天前起至繳款期限日之訂單資料
        /// 
        /// URL路徑 : https://tw.ews.mall.yahooapis.com/stauth/v1/Order/Query
        /// 
        /// 認證方式 :STAuth
        /// 
        /// 文件格式 :XML (SOAP不需上傳文件格式)
        /// 
        /// 輸入參數 :OrderType 查詢訂單狀態 String Required New－ 成立待付款 PaymentConfirmed－ 付款待出貨 Shipped－ 已出貨 PickedUp－ 已取貨 Returned－ 退貨 Cancelled－ 取消 CustomerNotPick－ 未取貨 Npl－ 逾期付款 Incomplete－ 分割配送 CustomerRefuse－ 拒收 ReturnedTransitShopFail－ 門市退貨轉退貨中 Goldenlogis－ 生鮮訂單(俄羅斯) ServiceClosed－ 服務關閉 ServiceReplaced－ 服務替代 ServiceRestarted－ 服務重新開啟 ShippingType 配送方式 String Required Yahoo 配送方式包含： Normal－ 配送至指定地點 CVS－ 配送至 7-ELEVEN 門市 AnyTimeHome－ 配送至指定地點 FamilyMart－ 配送至全家便利商店 HiLife－ 配送至萊爾富便利商店 DateType 查詢類別 String Required OrderDate－ 訂單成立日 OrderPaidDate－ 訂單付款日 ShippingTime－ 出貨日期 DataDDate－ D端資料日 StartDate 查詢起始日期 String Required 2012-10-01 00:00:00 EndDate 查詢結束日期 String Required 2012-10-08 23:59:59 日期區間限定 7 天內。結束日期須大於起始日期。 Cursor D 端來電代號(DataID) Optional 連續讀取位置 Position 查詢位置 Integer Optional 查詢起始位置（預設為0) Count 筆數 Integer Optional 查詢筆數（預設為10筆，限制最多120筆） 查詢回應運送完成之訂單的 API，欲查詢回運資訊，請輸入查詢交易類別為「DataDate」 此查詢 API 之資料提供 7-24 小時回應，但含有 24 小時後更新的回運資訊，D 端對此相依性銷單者需留意併單認列。 回傳資料 訂 單 交 易 ID － Transaction   - Null 值則為普通單 ✧ ID ✧ OrderID － Order － N 個訂單編號 ✧ ID ✧ OrderID
        /// 
        /// 回傳結果 :成功：訂單交易相關資訊
        ///   查詢時間區間限定 7 天。
        ///   訂單是指訂單各狀態下的資訊，運送狀態進度表請參考 Yahoo!奇摩超級商城網站公告。
        ///   查詢交易類別為訂單付款日，若為信用卡訂單付款日起算後兩日內會回傳付款待出貨，付款方式為 ATM 轉帳時待三日後核導屬實，方會回傳，此時訂單進度即轉換為待出貨。
        /// 
        /// 
        /// 失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request
        /// </summary>
        public Order_Query Order_Querys(
            string OrderType,
            string ShippingType,
            string DateType,
            string StartDate,
            string EndDate,
            int Position,
            int Count
            )
        {

            // Queries transactions by order status, shipping type, date field and date range, with
            // Position and Count paging. Each Transaction element keeps its @Id and the @Id of
            // every element in its Order array. Returns an empty Order_Query when the reply is not
            // ok.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Order/Query?";
            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("OrderType", OrderType));
            m_listParam.Add(new KeyValuePair<string, string>("ShippingType", ShippingType));
            m_listParam.Add(new KeyValuePair<string, string>("DateType", DateType));
            // Start and end dates are forwarded as given strings and URL-encoded, so the caller
            // chooses their format.
            m_listParam.Add(new KeyValuePair<string, string>("StartDate", StartDate));
            m_listParam.Add(new KeyValuePair<string, string>("EndDate", EndDate));
       
            m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

            Order_Query Order_Query = new Order_Query();

            var Json = returnJsonData(m_strBoundary);
            if (Json.Count == 0) return Order_Query;
            else
            {

                JObject TransactionListjson = (JObject)Json["TransactionList"];

                // Count and TotalCount are kept as text, not converted to Int16 as in the other
                // list readers, so no numeric range limit applies.
                Order_Query.Count = (TransactionListjson["@Count"].ToString());
                Order_Query.TotalCount = (TransactionListjson["@TotalCount"].ToString());


                // Transaction must be an array; a single object in its place makes the cast throw
                // InvalidCastException.
                JArray transJson = (JArray)TransactionListjson["Transaction"];

                Transaction transaction = new Transaction();

                foreach (JObject transparent in transJson)
                {
                    transaction.Id = transparent["@Id"].ToString().Replace("\"", "");


                    // Each transaction must hold an Order array, even when it contains a single
                    // order.
                    JArray Orderpatent = (JArray)transparent["Order"];

                    foreach (JObject orde in Orderpatent)
                    {
                        // Order ids are stored without the quote stripping applied to the other
                        // fields.
                        transaction.addorderId(orde["@Id"].ToString());
                    }
                    Order_Query.addTransaction(transaction);
                    // A new Transaction replaces the stored one, so order ids of one transaction
                    // do not pile onto the next.
                    transaction = new Transaction();
                }

                return Order_Query;

            }



        }

        /// <summary>
        /// 功能說明
        /// 用途:查詢七天內待付款訂單
        /// 
        /// URL路徑 :https://tw.ews.mall.yahooapis.com/stauth/v1/Order/QueryNonPayment
        /// 
        /// 認證方式 :STAuth
        /// 
        /// 文件格式 :XML (SOAP不需上傳文件格式)
        /// 
        /// 輸入參數 :StartOrderDate 查詢起始日期 String Required 2012-10-01 00:00:00
        /// EndOrderDate 查詢結束日期 String Required 2012-10-08 23:59:59 日期區間限定 7 天內。 Cursor D 端來電代號(DataID) Optional 連續讀取位置
        /// ShippingType 配送方式 String Required Normal－ 配送至指定地點 CVS－ 配送至 7-ELEVEN 門市 AnyTimeHome－ 配送至指定地點
        /// OrderStatus 查詢之訂單狀態 String Required New－ 成立待付款 PaymentConfirmed－ 付款待出貨 Npl－ 逾期付款 Incomplete－ 分割配送 Position 查詢位置 Integer Optional 查詢起始位置（預設為0)
        /// Count 筆數 Integer Optional 查詢筆數（預設為10筆，限制最多120筆）
        /// 
        /// 回傳結果 :成功：訂單交易相關資訊
        ///   查詢時間區間限定 7 天。
        ///   訂單是指訂單各狀態下的資訊，運送狀態進度表請參考 Yahoo!奇摩超級商城網站公告。
        /// 失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request</returns>
        /// 
        /// </summary>

        public void Order_QueryNonPayment(string StartOrderDate,
            string EndOrderDate,
            string ShippingType,
            string OrderStatus,
            int Position,
            int Count)
        {

            // Queries unpaid orders by order date range, shipping type and status, with paging.
            // Nothing is parsed: the reply is left in responseContent for getResponseString, and a
            // failed request leaves the exception message as the method's only trace, since
            // responseContent is not updated on error.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Order/QueryNonPayment?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("StartOrderDate", StartOrderDate));
            m_listParam.Add(new KeyValuePair<string, string>("EndOrderDate", EndOrderDate));
            m_listParam.Add(new KeyValuePair<string, string>("ShippingType", ShippingType));
            m_listParam.Add(new KeyValuePair<string, string>("OrderStatus", OrderStatus));
            // Position and Count are integers sent as decimal text, for example 0 and 120.
            m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);


        }


        /// <summary>
        /// 功能說明
        /// 用途::查詢訂單/運送狀態
        ///   用於訂單狀態查詢。
        ///   此 API 可同時查出訂單狀態及運送狀態。
        /// URL路徑 : https://tw.ews.mall.yahooapis.com/stauth/v1/Order/GetStatus
        /// 認證方式 :STAuth
        /// 文件格式 :XML (SOAP不需上傳文件格式)
        /// 輸入參數 :TransactionId 交 易 ID String Required 交易 ID 只能包含英文及數字
        /// OrderId 訂 單 編 號 String Required 訂單編號只能包含英文及數字，且每次請輸入 1 筆訂單編號
        /// 回傳結果 :成功：訂單交易相關資訊
        /// 失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request
        /// 
        /// 回傳資料 TransactionInfo 交 易 ID - Transaction 、 Order   成 功 訂 單 狀 況 之 傳 回 有 兩 種 狀 況 ， 有 進 貨 的 商 品 與 由 門 市 填 寫 傳 單 下 訂 的 商 品 兩 種 ， 回 傳 參 數 分 別 為 新 訂 單 編 號 (newOrderId) 與 舊 訂 單 編 號 (oldOrderId) 。
        /// 運 送 狀 態 由 門 市 填 寫 的 門 市 傳 單 則 可 提 供 傳 遞 回 運 狀 態 ， 回 運 成 功 則 有 後 續 訂 單 資 料 的 傳 遞 。
        /// </summary>

        public void Order_GetStatus(string TransactionId, string OrderId)
        {

            // Requests the status of one order within a transaction. The reply is not parsed and
            // is available only through getResponseString until the next call on this instance.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Order/GetStatus?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            m_listParam.Add(new KeyValuePair<string, string>("OrderId", OrderId));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);


        }

        /// <summary>
        /// 功能說明
        /// 用途:本 API 主要是由 D 端同步訂單摘要資訊
        /// URL路徑 : https://tw.ews.mall.yahooapis.com/stauth/v1/Order/GetMaster
        /// 認證方式 :STAuth
        /// 文件格式 :XML (SOAP不需上傳文件格式)
        /// 輸入參數 :TransactionId 交 易 ID String Required 交易 ID 只能包含英文及數字
        /// 回傳結果 :成功：訂單交易相關資訊
        /// 失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request
        /// 回傳資料 訂 單 交 易 ID － Transaction   - Null 值則為普通單 ✧ ID ✧ NewTransactionId ✧ OldTransactionId 訂 單 編 號 - N 個訂單 ✧ ID ✧ OrderStatus ( Ex.已出貨 ) ✧ OrderAmount (該訂單實際付款金額) ✧ Remark 訂 單 配 送 地 點 - N 個訂單配送地點 ✧ ShippingName ✧ ShippingMobile ✧ ShippingPhone ✧ ShippingZipCode ✧ ShippingAddress 重 複 訂 單 交 易 ID - Duplicate ✧ ID
        /// 
        /// </summary>

        public void Order_GetMaster(string TransactionId)
        {

            // Requests the summary of one transaction by TransactionId. Nothing is mapped, and the
            // caller reads the raw reply afterwards.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Order/GetMaster?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

        }

        /// <summary>
        /// 功能說明:此 API 主要是由 D 端拉訂單詳細資訊
        /// URL路徑 :https://tw.ews.mall.yahooapis.com/stauth/v1/Order/GetDetail
        /// 認證方式 :STAuth
        /// 文件格式 :XML (SOAP不需上傳文件格式)
        /// 輸入參數 :TransactionId 交 易 ID String Required 交易 ID 只能包含英文及數字
        /// OrderId 訂 單 明 細 編 號 String Required 訂單編號只能包含英文及數字，且每次請輸入 1 筆訂單編號
        /// 回傳結果 :成功：訂單交易相關資訊
        /// 失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request
        /// </summary>

        public void Order_GetDetail(string TransactionId, string OrderId)
        {

            // Requests the detail of one order within a transaction. The raw reply stays in
            // responseContent and m_strBoundary.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Order/GetDetail?";
            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            m_listParam.Add(new KeyValuePair<string, string>("OrderId", OrderId));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }


        /// <summary>
        /// 功能說明
        /// 用途:此 API 用於取消訂單。進貨的訂單僅取消未出狀態之訂單。
        ///  注意:欲更新取消資訊，請輸入查詢交易類別為「DataDate」
        ///  D 端可透過「訂單繳退貨匯整表」查詢到取消資訊；
        ///  商品庫存調整，請務必使用「OF 調整庫存 API」。
        /// URL路徑 :https://tw.ews.mall.yahooapis.com/stauth/v1/Order/Cancel
        /// 認證方式 :STAuth
        /// 文件格式 :XML (SOAP不需上傳文件格式)
        /// 輸入參數 : TransactionId 交 易 ID String Required 交易 ID 只能包含英文及數字
        /// OrderId 訂 單 編 號 String Required 訂單編號只能包含英文及數字
        /// CancelRemark 取消原因 String Required 訂單取消原因，除一般門市通用之原因外可以自由填寫
        /// 回傳結果 :成功：訂單交易相關資訊
        /// 失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request
        /// 
        /// </summary>

        public void Order_Cancel(string TransactionId, string OrderId, string CancelRemark)
        {

            // Cancels one order, sending CancelRemark as free text that is URL-encoded like every
            // other value. The method returns nothing, so the outcome has to be read from
            // getResponseString.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Order/Cancel?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            m_listParam.Add(new KeyValuePair<string, string>("OrderId", OrderId));
            m_listParam.Add(new KeyValuePair<string, string>("CancelRemark", CancelRemark));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }


        /// <summary>
        /// Confirms home delivery of an order with a carrier code and tracking number.
        /// ShippingSupplierCode is an integer sent as decimal text, and the reply is left unparsed.
        /// </summary>
        public void OrderShipping_ConfirmHomeDelivery(string TransactionId, string OrderId, int ShippingSupplierCode, string ShippingNumber)
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/OrderShipping/ConfirmHomeDelivery?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            m_listParam.Add(new KeyValuePair<string, string>("OrderId", OrderId));
            m_listParam.Add(new KeyValuePair<string, string>("ShippingSupplierCode", ShippingSupplierCode.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ShippingNumber", ShippingNumber));
            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }




        /// <summary>
        /// Queries store delivery receipts by confirmation date range, with Position and Count
        /// paging. The date strings are forwarded unchanged apart from URL encoding.
        /// </summary>
        public void OrderShipping_QueryStoreDeliveryReceipt(string StartOrderShippingConfirmDate, string EndOrderShippingConfirmDate, int Position, int Count)
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/OrderShipping/QueryStoreDeliveryReceipt?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("StartOrderShippingConfirmDate", StartOrderShippingConfirmDate));
            m_listParam.Add(new KeyValuePair<string, string>("EndOrderShippingConfirmDate", EndOrderShippingConfirmDate));
            m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }

        /// <summary>
        /// Requests the detail of one store delivery receipt. The reply is not parsed.
        /// </summary>
        public void OrderShipping_GetStoreDeliveryReceiptDetail(string DeliveryReceiptId)
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/OrderShipping/GetStoreDeliveryReceiptDetail?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("DeliveryReceiptId", DeliveryReceiptId));


            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }


        /// <summary>
        /// Confirms store delivery for one order in a transaction. The reply can only be read
        /// through getResponseString.
        /// </summary>
        public void OrderShipping_ConfirmStoreDelivery(string TransactionId, string OrderId)
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/OrderShipping/ConfirmStoreDelivery?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            m_listParam.Add(new KeyValuePair<string, string>("OrderId", OrderId));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }

        /// <summary>
        /// Confirms a store delivery with the sender's name and mobile number added. Both values
        /// are URL-encoded, and the signature covers the encoded text.
        /// </summary>
        public void OrderShipping_ConfirmStoreDeliveryC2C(string TransactionId, string OrderId, string SenderName, string SenderMobile)
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/OrderShipping/ConfirmStoreDeliveryC2C?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            m_listParam.Add(new KeyValuePair<string, string>("OrderId", OrderId));
            m_listParam.Add(new KeyValuePair<string, string>("SenderName", SenderName));
            m_listParam.Add(new KeyValuePair<string, string>("SenderMobile", SenderMobile));
            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }

        /// <summary>
        /// Cancels one store delivery receipt by id and leaves the reply unparsed.
        /// </summary>
        public void OrderShipping_CancelStoreDeliveryReceipt(string DeliveryReceiptId)
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/OrderShipping/CancelStoreDeliveryReceipt?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("DeliveryReceiptId", DeliveryReceiptId));


            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }

        /// <summary>
        /// Requests the carrier list. No endpoint parameters are added, so only Format=json follows
        /// the key and timestamp in the signed string.
        /// </summary>
        public void Order_GetShippingSupplierList()
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Order/GetShippingSupplierList?";
            m_listParam = new List<KeyValuePair<string, string>>();



            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }


        /// <summary>
        /// 功能說明
        /// 用途:取消訂單查詢，類別有兩類：1.依取消日期搜尋；2. 依取消類別 
        /// URL路徑 :https://tw.ews.mall.yahooapis.com/stauth/v1/Cancel/Query
        /// 認證方式 : STAuth
        /// 文件格式 :XML (SOAP不需上傳文件格式)
        /// 輸入參數 :CancelReason 取消原因代碼 String Required 01：消費者取消 02：Yahoo取消 03：付款失敗 06：未繳待查 09：門市逾期未取
        /// DateType 查詢類別 String Optional CancelDate－ 取消日期 DataDDate － 資料日 StartDate 查詢起始日期 String Required 2010-10-18 00:00:00
        /// EndDate 查詢結束日期 String Required 2010-10-18 23:59:59
        /// Position 查詢位置 Integer Optional 查詢起始位置（預設為0) Count 筆數 Integer Optional 查詢筆數（預設為10筆，限制最多120筆）
        /// 查詢取消訂單資訊，包含以下兩類查詢區間，此 API 之資料提供 7-24 小時回應，但含有 24 小時後更新的回運資訊，D 端對此相依性銷單者需留意。   依取消日期搜尋：此區間可由輸入查詢交易類別及查詢起訖日達成，查詢日期範圍應在 7 天區間內。  依取消類別：此區間可由輸入取消原因代碼達成，僅可查過去 6 個月之資料。
        /// 
        /// 回傳結果 :成功：訂單交易相關資訊
        /// 查詢時間區間限定 7 天。
        /// 訂單是指訂單各狀態下的資訊，運送狀態進度表請參考 Yahoo!奇摩超級商城網站公告。
        /// 查詢交易類別為訂單付款日，若為信用卡訂單付款日起算後兩日內會回傳付款待出貨，付款方式為 ATM 轉帳時待三日後核導屬實，方會回傳，此時訂單進度即轉換為待出貨。
        /// 失敗：錯誤訊息文件+ HTTP Code ，例如：400 Bad Requestemote request
        /// 
        /// </summary>

        public void Cancel_Query(string CancelReason, string DateType, string StartDate, string EndDate, int Position, int Count)
        {
            // Queries cancelled orders by reason code, date field and date range, with paging. The
            // reason code and dates are strings forwarded as given. The reply is not parsed.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Cancel/Query?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("CancelReason", CancelReason));
            m_listParam.Add(new KeyValuePair<string, string>("DateType", DateType));
            m_listParam.Add(new KeyValuePair<string, string>("StartDate", StartDate));
            m_listParam.Add(new KeyValuePair<string, string>("EndDate", EndDate));
            m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }

        /// <summary>
        /// Queries returns by status, date field and date range, with paging, and leaves the reply
        /// for getResponseString.
        /// </summary>
        public void Return_Query(string ReturnStatus, string DateType, string StartDate, string EndDate, int Position, int Count)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Return/Query?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("ReturnStatus", ReturnStatus));
            m_listParam.Add(new KeyValuePair<string, string>("DateType", DateType));
            m_listParam.Add(new KeyValuePair<string, string>("StartDate", StartDate));
            m_listParam.Add(new KeyValuePair<string, string>("EndDate", EndDate));
            m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);


        }

        /// <summary>
        /// Requests one return record by transaction and order id.
        /// </summary>
        public void Return_Get(string TransactionId, string OrderId)
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Return/Get?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            m_listParam.Add(new KeyValuePair<string, string>("OrderId", OrderId));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

        }

        /// <summary>
        /// Files a return with a reason code and the pickup contact and address fields.
        /// ReturnReason is an integer sent as decimal text; all nine pairs are sent even when some
        /// are empty.
        /// </summary>
        public void Return_Add(string TransactionId, string OrderId, int ReturnReason,
            string ReturnReasonDesc, string ReturnPickupName, string ReturnPickupZipcode, string ReturnPickupAddress,
            string ReturnPickupMobile, string ReturnPickupSecondaryPhone)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Return/Add?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            m_listParam.Add(new KeyValuePair<string, string>("OrderId", OrderId));
            m_listParam.Add(new KeyValuePair<string, string>("ReturnReason", ReturnReason.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ReturnReasonDesc", ReturnReasonDesc));
            m_listParam.Add(new KeyValuePair<string, string>("ReturnPickupName", ReturnPickupName));
            m_listParam.Add(new KeyValuePair<string, string>("ReturnPickupZipcode", ReturnPickupZipcode));
            m_listParam.Add(new KeyValuePair<string, string>("ReturnPickupAddress", ReturnPickupAddress));
            m_listParam.Add(new KeyValuePair<string, string>("ReturnPickupMobile", ReturnPickupMobile));
            m_listParam.Add(new KeyValuePair<string, string>("ReturnPickupSecondaryPhone", ReturnPickupSecondaryPhone));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);


        }

        /// <summary>
        /// Confirms one return by transaction and order id; the reply is not parsed.
        /// </summary>
        public void Return_Confirm(string TransactionId, string OrderId)
        {


            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Return/Confirm?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            m_listParam.Add(new KeyValuePair<string, string>("OrderId", OrderId));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }


        /// <summary>
        /// Cancels one return with a free-text reason, sent URL-encoded.
        /// </summary>
        public void Return_Cancel(string TransactionId, string OrderId, string CancelReason)
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Return/Cancel?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("TransactionId", TransactionId));
            m_listParam.Add(new KeyValuePair<string, string>("OrderId", OrderId));
            m_listParam.Add(new KeyValuePair<string, string>("CancelReason", CancelReason));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }

        /// <summary>
        /// Requests the list of return reasons with no endpoint parameters, so only the key,
        /// timestamp, Format=json and signature are sent.
        /// </summary>
        public void Return_GetReasonList()
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Return/GetReasonList?";
            m_listParam = new List<KeyValuePair<string, string>>();


            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }

        /// <summary>
        /// Sends ReturnAbnormalityStatus, a date field and a date range with paging to the endpoint
        /// held in m_strURL below, and leaves the reply unparsed.
        /// </summary>
        public void ReturnAbnormality_Query(string ReturnAbnormalityStatus, string DateType,
            string StartDate, string EndDate, int Position, int Count)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Return/Query?";
            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ReturnAbnormalityStatus", ReturnAbnormalityStatus));
            m_listParam.Add(new KeyValuePair<string, string>("DateType", DateType));
            m_listParam.Add(new KeyValuePair<string, string>("StartDate", StartDate));
            m_listParam.Add(new KeyValuePair<string, string>("EndDate", EndDate));
            m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));
            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }




        /// <summary>
        /// This overload posts ReturnId, an integer reason code and a remark to the
        /// ReturnAbnormality Add endpoint. It shares the name of the query overload above and is
        /// told apart only by its parameter types.
        /// </summary>
        public void ReturnAbnormality_Query(string ReturnId, int ProductAbnormalReason, string ProductAbnormalRemark)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/ReturnAbnormality/Add?";
            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ReturnId", ReturnId));
            m_listParam.Add(new KeyValuePair<string, string>("ProductAbnormalReason", ProductAbnormalReason.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ProductAbnormalRemark", ProductAbnormalRemark));
            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }


        /// <summary>
        /// Closes one return abnormality with a remark; the reply stays in responseContent.
        /// </summary>
        public void ReturnAbnormality_Close(string ReturnAbnormalityId, string ReturnAbnormalityCloseRemark)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/ReturnAbnormality/Close?";
            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ReturnAbnormalityId", ReturnAbnormalityId));
            m_listParam.Add(new KeyValuePair<string, string>("ReturnAbnormalityCloseRemark", ReturnAbnormalityCloseRemark));
            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }

        /// <summary>
        /// Requests the list of abnormality reasons with no endpoint parameters.
        /// </summary>
        public void ReturnAbnormality_GetProductAbnormalReasonList()
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/ReturnAbnormality/GetProductAbnormalReasonList?";
            m_listParam = new List<KeyValuePair<string, string>>();

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }

        /// <summary>
        /// Queries exchanges by status, date field and date range, with paging, and does not parse
        /// the reply.
        /// </summary>
        public void Exchange_Query(string ExchangeStatus, string DateType, string StartDate, string EndDate,
    int Position, int Count)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Exchange/Query?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("ExchangeStatus", ExchangeStatus));
            m_listParam.Add(new KeyValuePair<string, string>("DateType", DateType));
            m_listParam.Add(new KeyValuePair<string, string>("StartDate", StartDate));
            m_listParam.Add(new KeyValuePair<string, string>("EndDate", EndDate));
            m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

        }

        /// <summary>
        /// Requests one exchange record by id.
        /// </summary>
        public void Exchange_Get(string ExchangeId)
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Exchange/Get?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("ExchangeId", ExchangeId));
            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);

        }

        ///<summary>
        /// 用途:商品更換配送地為 7-11 退貨，進入預想換貨流程後，由 D 端執行本 API 確認已完成貨物替換之動作。
        ///
        ///工作項目:
        ///
        ///允許執行動作條件:
        ///
        ///- 訂單狀態為進貨
        ///
        ///- 商品退貨狀態為已退貨
        ///
        ///- 該商品退貨原因為預想換貨
        ///
        ///商品退貨狀態修改為已換貨。
        ///
        ///URL路徑 :https://tw.ews.mall.yahooapis.com/stauth/v1/Exchange/Confirm
        ///
        ///認證方式 :STAuth
        ///
        ///文件格式 :XML (SOAP不需上傳文件格式)
        ///
        ///輸入參數 :ExchangeId 換貨訂單編號 String Required 該商品退貨之訂單編號，兩種情境:
        ///
        ///退貨訂單872880-000
        ///
        ///退貨訂單872880-000-1回應結果:
        ///
        ///成功：送審人相關資訊
        ///
        ///失敗：最新訊息文件+ HTTP Code ，例如：400 Bad Requestemote request
        ///
        ///</summary>

        public void Exchange_Confirm(string ExchangeId)
        {

            // Confirms one exchange by id. The only outcome information is the raw reply returned
            // through getResponseString.
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Exchange/Confirm?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("ExchangeId", ExchangeId));
            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }

        /// <summary>
        /// Closes an exchange with an integer close reason, a remark, and carrier code and tracking
        /// number. Both integers are sent as decimal text.
        /// </summary>
        public void Exchange_Close(string ExchangeId, int ExchangeCloseReason,
            string ExchangeCloseRemark, int ShippingSupplierCode, string ShippingNumber)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Exchange/Close?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("ExchangeId", ExchangeId));
            m_listParam.Add(new KeyValuePair<string, string>("ExchangeCloseReason", ExchangeCloseReason.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ExchangeCloseRemark", ExchangeCloseRemark));
            m_listParam.Add(new KeyValuePair<string, string>("ShippingSupplierCode", ShippingSupplierCode.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("ShippingNumber", ShippingNumber));



            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }


        /// <summary>
        /// Requests the status of one exchange by id.
        /// </summary>
        public void Exchange_QueryStatus(string ExchangeId)
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Exchange/QueryStatus?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("ExchangeId", ExchangeId));
            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }


        /// <summary>
        /// Requests the list of exchange close reasons with no endpoint parameters.
        /// </summary>
        public void Exchange_GetCloseReasonList()
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Exchange/GetCloseReasonList?";
            m_listParam = new List<KeyValuePair<string, string>>();
            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }

        /// <summary>
        /// Lists activities by status and type, with Position and Count paging; the reply is not
        /// parsed.
        /// </summary>
        public void Activity_GetList(string ActivityStatus, string ActivityType, int Position, int Count)
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Activity/GetList?";
            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("ActivityStatus", ActivityStatus));
            m_listParam.Add(new KeyValuePair<string, string>("ActivityType", ActivityType));
            m_listParam.Add(new KeyValuePair<string, string>("Position", Position.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("Count", Count.ToString()));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }

        /// <summary>
        /// Requests one promotion by id and leaves the reply for getResponseString.
        /// </summary>
        public void Activity_GetPromotion(string PromotionId)
        {
            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Activity/GetPromotion?";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("PromotionId", PromotionId));

            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }

        /// <summary>
        /// Requests one e-coupon by id; the raw reply is the only result.
        /// </summary>
        public void Activity_GetEcoupon(string EcouponId)
        {

            m_strURL = "https://tw.ews.mall.yahooapis.com/stauth/v1/Activity/GetEcoupon?";
            m_listParam = new List<KeyValuePair<string, string>>();



            m_listParam.Add(new KeyValuePair<string, string>("EcouponId", EcouponId));
            querystring = getQueryString(m_listParam);
            byte[] data = getMultipartData(querystring);
            m_strBoundary = invokeApi(m_strURL, data);
        }

        /// <summary>
        /// Sends one POST and returns the response body as text, or the exception message when
        /// anything in the exchange throws. The target is strUrl followed by bodypack, so the
        /// signed parameters travel in the query as well as in the body. Non-success HTTP statuses
        /// make GetResponse throw a WebException, so they also come back as message text, which
        /// returnJsonData cannot parse as JSON.
        /// </summary>
        private string invokeApi(string strUrl, byte[] data)
        {

            try
            {
                string strTargetURL = strUrl;
                // A null data array, which is what getMultipartData returns on failure, throws
                // here inside the try, so a failed signing step surfaces as an error message
                // rather than as an exception.
                int dataLength = data.Length;



                // bodypack must already hold this request's signed string. Since m_strURL ends in
                // ?, the result reads like
                // ...Get?ApiKey=K&TimeStamp=123456&CategoryId=5&Format=json&Signature= followed by
                // the hex signature.
                HttpWebRequest hwrequest = (HttpWebRequest)WebRequest.Create((strTargetURL + bodypack));
                hwrequest.Method = "POST";
                // Turning off Expect: 100-continue sends the body along with the headers instead
                // of waiting for an interim 100 reply first.
                hwrequest.ServicePoint.Expect100Continue = false;
                // KeepAlive false closes the connection after each exchange, so every call,
                // including the timestamp echo, opens a new connection.
                hwrequest.KeepAlive = false;
                // A null Proxy makes the request bypass any system-configured proxy.
                hwrequest.Proxy = null;


                hwrequest.ContentType = "charset=utf-8";
                // ContentLength must match the bytes written below exactly; writing fewer or more
                // makes the request fail.
                hwrequest.ContentLength = dataLength;


                // The body is written in one piece, and closing the stream completes it before
                // GetResponse is called.
                Stream stSend = hwrequest.GetRequestStream();
                stSend.Write(data, 0, dataLength);
                stSend.Close();


                HttpWebResponse hwResponse = (HttpWebResponse)hwrequest.GetResponse();
                // Recorded only when GetResponse returns normally; error statuses go to the catch
                // block and leave these fields at their previous values.
                m_lastStatusCode = hwResponse.StatusCode;
                m_strLastStatusDesc = hwResponse.StatusDescription;


                stSend = hwResponse.GetResponseStream();


                // The body is decoded with the encoding named in sRequestEncoding, UTF-8, whatever
                // charset the response declares.
                StreamReader stResponse = new StreamReader(stSend, Encoding.GetEncoding(sRequestEncoding));

                // responseContent is assigned only here, on success, so a failed request leaves
                // the previous body in place.
                responseContent = stResponse.ReadToEnd();
                stResponse.Close();

                stSend.Close();

                hwResponse.Close();


                return responseContent;
            }
            catch (Exception ex)
            {
                // The message is written to the console and returned in place of a body. Callers
                // cannot tell it from a real reply except that it is not valid JSON, and for the
                // echo request it simply produces an empty timestamp.
                Console.Out.WriteLine(ex.Message);
                return ex.Message;
            }
        }




        /// <summary>
        /// Get支援方法
        /// </summary>
        /// <param name="listpara"></param>
        /// <returns></returns>
        private string getQueryString(List<KeyValuePair<string, string>> listpara)
        {
            // Joins the pairs as "k=v&" and always ends with "Format=json". For example,
            // [("CategoryId","5")] gives "CategoryId=5&Format=json", and an empty list gives just
            // "Format=json". Keys are inserted as they are, values are URL-encoded, and a
            // null value gives "k=&".
            string strQueryString = string.Empty;
            foreach (KeyValuePair<string, string> KV in listpara)
            {
                strQueryString += KV.Key + "=" + WebUtility.UrlEncode(KV.Value) + "&";
            }
            // Format=json asks for the JSON replies that returnJsonData parses. getTimeStamp does
            // not go through this method, which is why its echo reply comes back as XML.
            strQueryString = strQueryString + "Format=json";
            return strQueryString;
        }



        /// <summary>
        /// Builds the signed parameter string for one request, stores it in bodypack for the URL,
        /// and returns its UTF-8 bytes for the body. Each call first performs the timestamp round
        /// trip through getTimeStamp, which clears bodypack and overwrites responseContent before
        /// the real request runs. Any exception, such as a null secret reaching Encode, is written
        /// to the console, and null is returned.
        /// </summary>
        private byte[] getMultipartData(string querystring)
        {
            try
            {

                byte[] buf;
                UTF8Encoding encoding = new System.Text.UTF8Encoding();



                string req = "";

                // The timestamp is fetched before bodypack is assigned at the end. getTimeStamp
                // clears bodypack, so running it after the assignment would erase the string built
                // here.
                string YTimeStamp = getTimeStamp();

                // Keys are re-read from SuperMallTELDATIXSetting on every request, so changed settings
                // take effect on the next call without recreating the singleton.
                YahooAPIkey();
                // The key value is concatenated without URL encoding, unlike the parameter values
                // in querystring, and the ApiKey pair always comes first.
                req = req + _strAPIKey.Key + "=" + _strAPIKey.Value + "&";



                // The resulting order is ApiKey=K&TimeStamp=123456& followed by the querystring,
                // for example CategoryId=5&Format=json. An empty timestamp still yields the
                // TimeStamp= key with nothing after it.
                req = req + "TimeStamp=" + YTimeStamp + "&";
                req += querystring;

                // The string passed to Encode must be byte-for-byte the string sent. Parameter
                // values are URL-encoded, so the signature is computed over the encoded values.
                string strSignSource = req;

                // The secret is used only as the HMAC key; the signed text itself contains no
                // secret.
                string message = Encode(strSignSource, _strshared_Secret.Value);

                // Signature is appended after signing, so it is not part of the signed text. The
                // final string ends with &Signature= and 40 hex characters.
                req = req + "&Signature=" + message;
                // Stored for invokeApi, which appends it to the URL of the request that follows.
                bodypack = req;
                // The body is UTF-8, and Encode signs the UTF-8 bytes of the same string.
                buf = encoding.GetBytes(req);

                // The same string is both appended to the URL and returned as the body bytes.
                return buf;
            }
            catch (Exception ex)
            {
                // Returning null makes the following invokeApi call fail at data.Length and return
                // an error message instead of sending.
                Console.Out.WriteLine(ex.Message);
                return null;
            }




        }



        /// <summary>
        /// Computes a Base64 HMAC-SHA1 in which both the input and the key are first turned into
        /// Base64 text of their ASCII bytes. For input ab and key k, the hashed bytes are the text
        /// YWI= and the key bytes are the text aw==. The 20-byte digest is returned as 28 Base64
        /// characters. Non-ASCII characters become ? under the ASCII encoding before anything is
        /// hashed. Encode, not this method, produces the request signatures.
        /// </summary>
        public string HMacSHA1(string strInput, string key)
        {
            byte[] byteText;
            byte[] byteKey;

            string strBase64Input = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(strInput));
            byteText = System.Text.Encoding.ASCII.GetBytes(strBase64Input);
            byteKey = System.Text.Encoding.ASCII.GetBytes(key);
            string strBase64Key = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(key));
            byteKey = System.Text.Encoding.ASCII.GetBytes(strBase64Key);

            HMACSHA1 hmac_sha1 = new HMACSHA1(byteKey);
            byteText = hmac_sha1.ComputeHash(byteText);
            // Clear releases the keyed state after the single hash computed here.
            hmac_sha1.Clear();
            return Convert.ToBase64String(byteText);

        }
        /// <summary>
        /// 轉換簡體成繁體
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public string turnGB(string input)
        {
            // Returns an empty string for empty input. Otherwise it converts the UTF-8 bytes of
            // the text to Big5 bytes and decodes them back: characters that Big5 can represent
            // return unchanged, and others are replaced by the Big5 encoder's fallback. Any
            // exception, including a platform without the Big5 code page or a null input, returns
            // the input as given.
            string strResult = string.Empty;

            if (input == "")
                return "";

            try
            {

                byte[] bytUTF8 = System.Text.Encoding.UTF8.GetBytes(input);
                // Encoding.Convert maps the bytes between the two encodings; it does not change
                // which characters the text contains beyond what the Big5 fallback replaces.
                bytUTF8 = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.GetEncoding("big5"), bytUTF8);
                strResult = System.Text.Encoding.GetEncoding("big5").GetString(bytUTF8);
            }
            catch
            {
                return input;
            }
            return strResult;
        }

        /// <summary>
        /// HMAC-SHA1 over the UTF-8 bytes of strInput with the ASCII bytes of the key. The result
        /// is 20 bytes written as 40 lowercase hex characters, for example byte 10 becomes "0a".
        /// </summary>
        public string Encode(string strInput, string sercetkey)
        {
            string message = String.Empty;
            // The key is taken as ASCII bytes, so any non-ASCII character in the secret becomes ?
            // before it reaches HMACSHA1, and two secrets differing only there sign identically. A
            // null secret throws here.
            byte[] keyByte = System.Text.Encoding.ASCII.GetBytes(sercetkey);
            HMACSHA1 hmacsha1 = new HMACSHA1(keyByte);
            // The message, by contrast, is hashed as UTF-8, so non-ASCII parameter text is signed
            // byte for byte as it is sent.
            byte[] messageBytes = System.Text.Encoding.UTF8.GetBytes(strInput);

            MemoryStream wMemory = new MemoryStream(messageBytes);


            // ComputeHash reads the MemoryStream over those bytes to its end. Aggregate then
            // concatenates the per-byte {0:x2} strings starting from an empty seed, and the last
            // lambda returns the accumulated text as is.
            message = hmacsha1.ComputeHash(wMemory).Aggregate("", (s, e) => s + String.Format("{0:x2}", e), s => s);
            return message;

        }


        #region 分類
        public class MallCategory_Get_CategoryList
        {

            private int _Count;
            public int Count
            {
                get { return _Count; }
                set { _Count = value; }
            }

            /// <summary>
            /// Stores the reference it receives, which is why the parser creates a new category
            /// object after each add.
            /// </summary>
            public void addCategory(MallCategory_Get_Category category)
             {
                 lstCategory.Add(category);
            }
             /// <summary>
             /// Public and initialized empty, so a failed call still returns a usable, empty list.
             /// </summary>
             public List<MallCategory_Get_Category> lstCategory = new List<MallCategory_Get_Category>();
        }
        /// <summary>
        /// One category entry. Every field is the reply text as copied, including IsLeaf, IsLink,
        /// Level and Sorting, which are not converted to flags or numbers.
        /// </summary>
        public class MallCategory_Get_Category
        {
            private string _Id;

            public string Id
            {
                get { return _Id; }
                set { _Id = value; }
            }
            private string _IsLeaf;

            public string IsLeaf
            {
                get { return _IsLeaf; }
                set { _IsLeaf = value; }
            }
            private string _IsLink;

            public string IsLink
            {
                get { return _IsLink; }
                set { _IsLink = value; }
            }
            private string _Level;

            public string Level
            {
                get { return _Level; }
                set { _Level = value; }
            }
            private string _Sorting;

            public string Sorting
            {
                get { return _Sorting; }
                set { _Sorting = value; }
            }
            private string _Url;

            public string Url
            {
                get { return _Url; }
                set { _Url = value; }
            }
            private string _Name;

            public string Name
            {
                get { return _Name; }
                set { _Name = value; }
            }


        }
        #endregion


        #region 分類取得
        /// <summary>
        /// Result of MallCategory_GetDetail, holding the server count and the detailed categories
        /// in reply order.
        /// </summary>
        public class MallCategory_GetDetail_CategoryList
        {
            private int _Count;
            public int Count
            {
                get { return _Count; }
                set { _Count = value; }
            }

            public void addCategory(MallCategory_GetDetail_Category category)
            {
                lstCategory.Add(category);
            }
            public List<MallCategory_GetDetail_Category> lstCategory = new List<MallCategory_GetDetail_Category>();
        }
        /// <summary>
        /// One detailed category, with its text fields and the list of attributes read from
        /// ProductAttributeList.
        /// </summary>
        public class MallCategory_GetDetail_Category
        {
            private string _Id;

            public string Id
            {
                get { return _Id; }
                set { _Id = value; }
            }
            private string _Name;

            public string Name
            {
                get { return _Name; }
                set { _Name = value; }
            }
            private string _Path;

            public string Path
            {
                get { return _Path; }
                set { _Path = value; }
            }
            private string _Url;

            public string Url
            {
                get { return _Url; }
                set { _Url = value; }
            }

            /// <summary>
            /// Appends by reference; the parser starts a new attribute after each call.
            /// </summary>
            public void addProductAttribute(MallCategory_GetDetail_ProductAttribute ProductAttribute)
            {
                lstProductAttribute.Add(ProductAttribute);
            }
            public List<MallCategory_GetDetail_ProductAttribute> lstProductAttribute = new List<MallCategory_GetDetail_ProductAttribute>();
        }
        /// <summary>
        /// One product attribute of a category. SpecList holds each Spec element as indented JSON
        /// text, as stored by the parser.
        /// </summary>
        public class MallCategory_GetDetail_ProductAttribute
        {
            private string _Name;

            public string Name
            {
                get { return _Name; }
                set { _Name = value; }
            }
            private string _IsMust;

            public string IsMust
            {
                get { return _IsMust; }
                set { _IsMust = value; }
            }
            private string _Type;

            public string Type
            {
                get { return _Type; }
                set { _Type = value; }
            }

            /// <summary>
            /// Appends the string unchanged, with no parsing or deduplication.
            /// </summary>
            public void addSpec(string Spec)
            {
                SpecList.Add(Spec);
            }
            public List<string> SpecList = new List<string>();
        }
        #endregion


        #region 商店內容分類
        /// <summary>
        /// Result of StoreCategory_Get: the server count and the store categories in reply order.
        /// </summary>
        public class StoreCategoryList
        {
            private int _Count;
            public int Count
            {
                get { return _Count; }
                set { _Count = value; }
            }

            public void addStoreCategory(StoreCategory StoreCategory)
            {
                lstStoreCategory.Add(StoreCategory);
            }
            public List<StoreCategory> lstStoreCategory = new List<StoreCategory>();
        }
        /// <summary>
        /// One store category, with Id, Path and IsDisplay kept as text.
        /// </summary>
        public class StoreCategory
        {
            private string _Id;

            public string Id
            {
                get { return _Id; }
                set { _Id = value; }
            }
            private string _Path;

            public string Path
            {
                get { return _Path; }
                set { _Path = value; }
            }
            private string _IsDisplay;

            public string IsDisplay
            {
                get { return _IsDisplay; }
                set { _IsDisplay = value; }
            }


        }
        #endregion


        #region 付款方式
        /// <summary>
        /// Result of StorePayment_Get: the server count and the payment types in reply order.
        /// </summary>
        public class PayTypeList
        {
            private int _Count;
            public int Count
            {
                get { return _Count; }
                set { _Count = value; }
            }

            public void addPayType(PayType PayType)
            {
                lstPayType.Add(PayType);
            }
            public List<PayType> lstPayType = new List<PayType>();
        }
        /// <summary>
        /// One payment type, with UserDefaultOn kept as the raw text from the reply.
        /// </summary>
        public class PayType
        {
            private string _Id;

            public string Id
            {
                get { return _Id; }
                set { _Id = value; }
            }
            private string _Name;

            public string Name
            {
                get { return _Name; }
                set { _Name = value; }
            }
            private string _UserDefaultOn;

            public string UserDefaultOn
            {
                get { return _UserDefaultOn; }
                set { _UserDefaultOn = value; }
            }


        }
        #endregion


        #region 運送方式
        /// <summary>
        /// Result of StoreShipping_Get. The list field is named LstShippingType, with a capital L,
        /// unlike the other holders.
        /// </summary>
        public class ShippingTypeList
        {
            private int _Count;
            public int Count
            {
                get { return _Count; }
                set { _Count = value; }
            }
            public void addShippingType(ShippingType ShippingType)
            {
                LstShippingType.Add(ShippingType);
            }
            public List<ShippingType> LstShippingType = new List<ShippingType>();
        }
        /// <summary>
        /// One shipping type, with FeeType and Desc kept as text.
        /// </summary>
        public class ShippingType
        {
            private string _Id;

            public string Id
            {
                get { return _Id; }
                set { _Id = value; }
            }
            private string _Name;

            public string Name
            {
                get { return _Name; }
                set { _Name = value; }
            }
            private string _UserDefaultOn;

            public string UserDefaultOn
            {
                get { return _UserDefaultOn; }
                set { _UserDefaultOn = value; }
            }
            private string _FeeType;

            public string FeeType
            {
                get { return _FeeType; }
                set { _FeeType = value; }
            }
            private string _Desc;

            public string Desc
            {
                get { return _Desc; }
                set { _Desc = value; }
            }
        }
        #endregion


        #region 商品
        /// <summary>
        /// Result of Product_GetAttachedList: the page's server count and its products.
        /// </summary>
        public class ProductList
        {
            private int _Count;
            public int Count
            {
                get { return _Count; }
                set { _Count = value; }
            }
            public void addProduct(Product Product)
            {
                lstProduct.Add(Product);
            }
            public List<Product> lstProduct = new List<Product>();
        }

        /// <summary>
        /// Product record shared by two readers. Product_GetAttachedList fills CustomizeId and
        /// CurrentStock but leaves lstSpec empty, while Product_GetMainList fills lstSpec but
        /// leaves CustomizeId and CurrentStock null.
        /// </summary>
        public class Product
        {
            private string _Id;

            public string Id
            {
                get { return _Id; }
                set { _Id = value; }
            }
            private string _CustomizeId;

            public string CustomizeId
            {
                get { return _CustomizeId; }
                set { _CustomizeId = value; }
            }
            private string _Name;

            public string Name
            {
                get { return _Name; }
                set { _Name = value; }
            }
            private string _SalePrice;

            public string SalePrice
            {
                get { return _SalePrice; }
                set { _SalePrice = value; }
            }
            private string _CostPrice;

            public string CostPrice
            {
                get { return _CostPrice; }
                set { _CostPrice = value; }
            }
            private string _CurrentStock;

            public string CurrentStock
            {
                get { return _CurrentStock; }
                set { _CurrentStock = value; }
            }



            /// <summary>
            /// Appends a spec by reference; Product_GetMainList creates a new Spec for each call.
            /// </summary>
            public void addSpec(Spec Spec)
            {
                lstSpec.Add(Spec);
            }
            public List<Spec> lstSpec = new List<Spec>();
        }

        #endregion

        #region 圖片類
        /// <summary>
        /// Image results from the upload, update and delete calls. SuccessList holds parsed
        /// entries, and PicList holds JSON text fragments from PicList.ImageName.
        /// </summary>
        public class ImageList
        {
            public void addSuccessImage(Image Image)
            {
                SuccessList.Add(Image);
            }
            public List<Image> SuccessList = new List<Image>();

            public void addFailImage(Image Image)
            {
                FailList.Add(Image);
            }
            public List<Image> FailList = new List<Image>();

            /// <summary>
            /// Stores the given text as is; the readers pass indented JSON here.
            /// </summary>
            public void addPicImage(string Image)
            {
                PicList.Add(Image);
            }
            public List<string> PicList = new List<string>();
        }

        /// <summary>
        /// One image entry whose filled fields depend on the reader. Upload and update set Name,
        /// IsMainImage and FileName; delete sets only ImageName; Product_GetMain_News sets
        /// ImageUrl, IsMainImage and Name.
        /// </summary>
        public class Image
        {
            private string _Name;

            public string Name
            {
                get { return _Name; }
                set { _Name = value; }
            }
            private string _IsMainImage;

            public string IsMainImage
            {
                get { return _IsMainImage; }
                set { _IsMainImage = value; }
            }
            private string _FileName;

            public string FileName
            {
                get { return _FileName; }
                set { _FileName = value; }
            }
            private string _ImageUrl;

            public string ImageUrl
            {
                get { return _ImageUrl; }
                set { _ImageUrl = value; }
            }
            private string _ImageName;

            public string ImageName
            {
                get { return _ImageName; }
                set { _ImageName = value; }
            }


        }
        #endregion


        #region 商品清單

        /// <summary>
        /// Result of Product_GetMainList. Products are stored in lstMain, and Count is the page's
        /// server count.
        /// </summary>
        public class MainList
        {
            private int _Count;
            public int Count
            {
                get { return _Count; }
                set { _Count = value; }
            }
            public void addProduct(Product Product)
            {
                lstMain.Add(Product);
            }
            public List<Product> lstMain = new List<Product>();
        }
        /// <summary>
        /// One product spec, with every stock figure kept as text. Product_GetAddons and
        /// Product_GetFreebies fill SaftyStock from the member named Stock.
        /// </summary>
        public class Spec
        {
            private string _Id;

            public string Id
            {
                get { return _Id; }
                set { _Id = value; }
            }
            private string _SpecDescription;

            public string SpecDescription
            {
                get { return _SpecDescription; }
                set { _SpecDescription = value; }
            }
            private string _CustomizeId;

            public string CustomizeId
            {
                get { return _CustomizeId; }
                set { _CustomizeId = value; }
            }
            private string _CurrentStock;

            public string CurrentStock
            {
                get { return _CurrentStock; }
                set { _CurrentStock = value; }
            }
            private string _SaftyStock;

            public string SaftyStock
            {
                get { return _SaftyStock; }
                set { _SaftyStock = value; }
            }

        }

        #endregion


        #region 商品查詢內容
        /// <summary>
        /// Full product record from Product_GetMain_Deprecated. Scalar fields are text, the link,
        /// dimension, spec and store-category collections are public lists, and pay and shipping
        /// ids go into private lists reachable only through their add methods.
        /// </summary>
        public class Product_Main_Deprecated
        {


            private string _CostPrice;

            public string CostPrice
            {
                get { return _CostPrice; }
                set { _CostPrice = value; }
            }
            private string _CustomizedMainProductId;

            public string CustomizedMainProductId
            {
                get { return _CustomizedMainProductId; }
                set { _CustomizedMainProductId = value; }
            }
            /// <summary>
            /// Appends by reference; the parser creates a new Linklist after each call.
            /// </summary>
            public void addLinkAddon(Linklist LinkAddon)
            {
                lstLinkAddon.Add(LinkAddon);
            }
            public List<Linklist> lstLinkAddon = new List<Linklist>();

            public void addLinkFreebie(Linklist LinkFreebie)
            {
                lstLinkFreebie.Add(LinkFreebie);
            }
            public List<Linklist> lstLinkFreebie = new List<Linklist>();

            private string _LinkGifts;

            public string LinkGifts
            {
                get { return _LinkGifts; }
                set { _LinkGifts = value; }
            }
            private string _LongDescription;

            public string LongDescription
            {
                get { return _LongDescription; }
                set { _LongDescription = value; }
            }
            private string _MallCategoryId;

            public string MallCategoryId
            {
                get { return _MallCategoryId; }
                set { _MallCategoryId = value; }
            }
            private string _MarketPrice;

            public string MarketPrice
            {
                get { return _MarketPrice; }
                set { _MarketPrice = value; }
            }
            private string _MaxBuyNum;

            public string MaxBuyNum
            {
                get { return _MaxBuyNum; }
                set { _MaxBuyNum = value; }
            }
            private string _PayTypeId;

            public string PayTypeId
            {
                get { return _PayTypeId; }
                set { _PayTypeId = value; }
            }
            /// <summary>
            /// Appends one pay-type id to the private list. The PayTypeId property above is a
            /// separate value that this method does not touch.
            /// </summary>
            public void addPayTypeId(string PayTypeId)
            {
                PayTypeIdList.Add(PayTypeId);
            }
            /// <summary>
            /// Private, so these ids can be added but not read through any member of this class.
            /// </summary>
            private List<string> PayTypeIdList = new List<string>();
            private string _ProductId;

            public string ProductId
            {
                get { return _ProductId; }
                set { _ProductId = value; }
            }
            private string _ProductName;

            public string ProductName
            {
                get { return _ProductName; }
                set { _ProductName = value; }
            }
            private string _ProductStatus;

            public string ProductStatus
            {
                get { return _ProductStatus; }
                set { _ProductStatus = value; }
            }
            private string _SalePrice;

            public string SalePrice
            {
                get { return _SalePrice; }
                set { _SalePrice = value; }
            }
            private string _SaleType;

            public string SaleType
            {
                get { return _SaleType; }
                set { _SaleType = value; }
            }
            private string _SaleTypeInfo;

            public string SaleTypeInfo
            {
                get { return _SaleTypeInfo; }
                set { _SaleTypeInfo = value; }
            }
            private string _ShippingId;

            public string ShippingId
            {
                get { return _ShippingId; }
                set { _ShippingId = value; }
            }

            /// <summary>
            /// Appends to the private ShippingIdList, which, like PayTypeIdList, has no reading
            /// member.
            /// </summary>
            public void addShippingId(string ShippingId)
            {
                ShippingIdList.Add(ShippingId);
            }
            private List<string> ShippingIdList = new List<string>();

            private string _ShortDescription;

            public string ShortDescription
            {
                get { return _ShortDescription; }
                set { _ShortDescription = value; }
            }
            private string _SpecDimension1;

            public string SpecDimension1
            {
                get { return _SpecDimension1; }
                set { _SpecDimension1 = value; }
            }
            private string _SpecDimension2;

            public string SpecDimension2
            {
                get { return _SpecDimension2; }
                set { _SpecDimension2 = value; }
            }

            public void addSpecDimension(SpecDimension SpecDimension)
            {
                lstSpecDimension.Add(SpecDimension);
            }
            public List<SpecDimension> lstSpecDimension = new List<SpecDimension>();


            /// <summary>
            /// Appends a spec record by reference to lstSpec.
            /// </summary>
            public void addSpec_Main_Deprecated(SpecMainDeprecated SpecMainDeprecated)
            {
                lstSpec.Add(SpecMainDeprecated);
            }


            public List<SpecMainDeprecated> lstSpec = new List<SpecMainDeprecated>();


            private string _SpecTypeDimension;

            public string SpecTypeDimension
            {
                get { return _SpecTypeDimension; }
                set { _SpecTypeDimension = value; }
            }

            public void addStoreCategory(string StoreCategory)
            {
                this.StoreCategoryList.Add(StoreCategory);
            }
            public List<string> StoreCategoryList = new List<string>();

            private string _VideoPath;

            public string VideoPath
            {
                get { return _VideoPath; }
                set { _VideoPath = value; }
            }


        }


        /// <summary>
        /// One linked add-on or freebie entry. Its image URLs live in a nested image_LinkAddon
        /// object that is created together with the Linklist.
        /// </summary>
        public class Linklist
        {
            private string _Id;

            public string Id
            {
                get { return _Id; }
                set { _Id = value; }
            }
            private string _Desc;

            public string Desc
            {
                get { return _Desc; }
                set { _Desc = value; }
            }


            /// <summary>
            /// Created per Linklist, so two entries never share image data unless the same Linklist
            /// is reused.
            /// </summary>
            private image_LinkAddon _Image = new image_LinkAddon();



            private string _ProductStatus;

            public string ProductStatus
            {
                get { return _ProductStatus; }
                set { _ProductStatus = value; }
            }
            private string _Title;

            public string Title
            {
                get { return _Title; }
                set { _Title = value; }
            }

            /// <summary>
            /// Overwrites both URLs on the nested object; a second call replaces the first pair.
            /// </summary>
            public void setImage(string FullSizeImageUrl, string ImageUrl)
            {
                _Image.FullSizeImageUrl = FullSizeImageUrl;
                _Image.ImageUrl = ImageUrl;
            }
            /// <summary>
            /// Returns the nested object itself, so changes made through it change this Linklist.
            /// </summary>
            public image_LinkAddon getImage()
            {
                return _Image;
            }
            /// <summary>
            /// Holds the full-size and regular image URLs of one linked entry.
            /// </summary>
            public class image_LinkAddon
            {
                private string _FullSizeImageUrl;

                public string FullSizeImageUrl
                {
                    get { return _FullSizeImageUrl; }
                    set { _FullSizeImageUrl = value; }
                }
                private string _ImageUrl;

                public string ImageUrl
                {
                    get { return _ImageUrl; }
                    set { _ImageUrl = value; }
                }



            }



        }

        /// <summary>
        /// One spec dimension. Each setDescription call appends a new Description to
        /// lstSpecDimension and also remembers it as the current one.
        /// </summary>
        public class SpecDimension
        {
            private string _Id;

            public string Id
            {
                get { return _Id; }
                set { _Id = value; }
            }


            /// <summary>
            /// Starts as an empty Description, so getDescription never returns null, even before
            /// any call.
            /// </summary>
            private Description _Description = new Description();

            /// <summary>
            /// A new Description is created on every call, so earlier entries in the list are never
            /// overwritten.
            /// </summary>
            public void setDescription(string Id, string Name)
            {
                _Description = new Description();
                _Description.Id = Id;
                _Description.Name = Name;
                lstSpecDimension.Add(_Description);
            }
            /// <summary>
            /// Returns the most recently added Description, or the initial empty one when none was
            /// added.
            /// </summary>
            public Description getDescription()
            {
                return _Description;
            }

            

            /// <summary>
            /// All descriptions of this dimension, in the order they were added.
            /// </summary>
            public List<Description> lstSpecDimension = new List<Description>();


            
            /// <summary>
            /// One description value of a dimension: its id and display name.
            /// </summary>
            public class Description
            {
                private string _Id;

                public string Id
                {
                    get { return _Id; }
                    set { _Id = value; }
                }
                private string _Name;

                public string Name
                {
                    get { return _Name; }
                    set { _Name = value; }
                }
            }
        }

        /// <summary>
        /// Spec record used by both main-product readers. It holds stock values as text and the
        /// list of dimension/description id pairs added through setDimension.
        /// </summary>
        public class SpecMainDeprecated
        {
            private string _Id;

            public string Id
            {
                get { return _Id; }
                set { _Id = value; }
            }
            private string _CurrentStock;

            public string CurrentStock
            {
                get { return _CurrentStock; }
                set { _CurrentStock = value; }
            }
            private string _CustomizedProductId;

            public string CustomizedProductId
            {
                get { return _CustomizedProductId; }
                set { _CustomizedProductId = value; }
            }


            /// <summary>
            /// Unlike SpecDimension, this starts null, so getDimension returns null until
            /// setDimension has been called once.
            /// </summary>
            private Dimension _Dimension;
            /// <summary>
            /// Creates a new Dimension on every call, appends it, and keeps it as the current one.
            /// </summary>
            public void setDimension(string Id, string Description_Id)
            {
                _Dimension = new Dimension();
                _Dimension.Id = Id;
                _Dimension.Description_Id = Description_Id;
                lstSpecDimension.Add(_Dimension);
            }
            /// <summary>
            /// Returns the last Dimension added, or null if none has been added yet.
            /// </summary>
            public Dimension getDimension()
            {
                return _Dimension;
            }

          

            /// <summary>
            /// Every dimension pair, in the order setDimension was called.
            /// </summary>
            public List<Dimension> lstSpecDimension = new List<Dimension>();
            
            private string _Stock;

            public string Stock
            {
                get { return _Stock; }
                set { _Stock = value; }
            }
            private string _SpecDescription;

            public string SpecDescription
            {
                get { return _SpecDescription; }
                set { _SpecDescription = value; }
            }
           

            /// <summary>
            /// Pairs a dimension id with the id of the chosen description.
            /// </summary>
            public class Dimension
            {
                private string _Id;

                public string Id
                {
                    get { return _Id; }
                    set { _Id = value; }
                }
                private string _Description_Id;

                public string Description_Id
                {
                    get { return _Description_Id; }
                    set { _Description_Id = value; }
                }
            }

        }


        /// <summary>
        /// Product record from Product_GetMain_News. Its link lists may hold a single null entry
        /// when the reply had none, StoreCategoryList is a text field rather than a list, and it
        /// adds an image list absent from the deprecated record.
        /// </summary>
        public class Product_GetMain_New
        {
            private string _CostPrice;

            public string CostPrice
            {
                get { return _CostPrice; }
                set { _CostPrice = value; }
            }
            private string _CustomizedMainProductId;

            public string CustomizedMainProductId
            {
                get { return _CustomizedMainProductId; }
                set { _CustomizedMainProductId = value; }
            }
            /// <summary>
            /// Appends an image by reference; the parser creates a new Image after each call.
            /// </summary>
            public void addImage(Image Image)
            {
                lstImage.Add(Image);
            }
            public List<Image> lstImage = new List<Image>();

               public string _IsTaxFree;

            public string IsTaxFree
            {
                get { return _IsTaxFree; }
                set { _IsTaxFree = value; }
            }
   
               /// <summary>
               /// Accepts null, which the parser adds when LinkAddonList is empty.
               /// </summary>
               public void addLinkAddon(Linklist LinkAddon)
            {
                lstLinkAddon.Add(LinkAddon);
            }
            public List<Linklist> lstLinkAddon = new List<Linklist>();

            /// <summary>
            /// Also accepts null, added when LinkFreebieList is empty.
            /// </summary>
            public void addLinkFreebie(Linklist LinkFreebie)
            {
                lstLinkFreebie.Add(LinkFreebie);
            }
            public List<Linklist> lstLinkFreebie = new List<Linklist>();
  private string _MallCategoryId;

            public string MallCategoryId
            {
                get { return _MallCategoryId; }
                set { _MallCategoryId = value; }
            }
            private string _MarketPrice;

            public string MarketPrice
            {
                get { return _MarketPrice; }
                set { _MarketPrice = value; }
            }
            private string _MaxBuyNum;

            public string MaxBuyNum
            {
                get { return _MaxBuyNum; }
                set { _MaxBuyNum = value; }
            }
            private string _PayTypeId;

            public string PayTypeId
            {
                get { return _PayTypeId; }
                set { _PayTypeId = value; }
            }
            /// <summary>
            /// Appends to the private PayTypeIdList, which has no reading member.
            /// </summary>
            public void addPayTypeId(string PayTypeId)
            {
                PayTypeIdList.Add(PayTypeId);
            }
            private List<string> PayTypeIdList = new List<string>();
            private string _ProductId;

            public string ProductId
            {
                get { return _ProductId; }
                set { _ProductId = value; }
            }
        
            private string _ProductStatus;

            public string ProductStatus
            {
                get { return _ProductStatus; }
                set { _ProductStatus = value; }
            }
            private string _SalePrice;

            public string SalePrice
            {
                get { return _SalePrice; }
                set { _SalePrice = value; }
            }
            private string _SaleType;

            public string SaleType
            {
                get { return _SaleType; }
                set { _SaleType = value; }
            }
            private string _SaleTypeInfo;

            public string SaleTypeInfo
            {
                get { return _SaleTypeInfo; }
                set { _SaleTypeInfo = value; }
            }
            private string _ShippingId;

            public string ShippingId
            {
                get { return _ShippingId; }
                set { _ShippingId = value; }
            }

            public void addShippingId(string ShippingId)
            {
                ShippingIdList.Add(ShippingId);
            }
            private List<string> ShippingIdList = new List<string>();

           

              public void addSpecDimension(SpecDimension SpecDimension)
            {
                lstSpecDimension.Add(SpecDimension);
            }
            public List<SpecDimension> lstSpecDimension = new List<SpecDimension>();


            /// <summary>
            /// Appends a spec record built from SpecList.
            /// </summary>
            public void addSpec_Main_new(SpecMainDeprecated SpecMainDeprecated)
            {
                lstSpec.Add(SpecMainDeprecated);
            }


            public List<SpecMainDeprecated> lstSpec = new List<SpecMainDeprecated>();


            private string _SpecTypeDimension;

            public string SpecTypeDimension
            {
                get { return _SpecTypeDimension; }
                set { _SpecTypeDimension = value; }
            }

            /// <summary>
            /// Holds the node text with double quotes removed, not parsed ids.
            /// </summary>
            private string _StoreCategoryList;

            public string StoreCategoryList
            {
                get { return _StoreCategoryList; }
                set { _StoreCategoryList = value; }
            }
            private string _LongDescription;

            public string LongDescription
            {
                get { return _LongDescription; }
                set { _LongDescription = value; }
            }
            private string _ProductName;

            public string ProductName
            {
                get { return _ProductName; }
                set { _ProductName = value; }
            }
            private string _ShortDescription;

            public string ShortDescription
            {
                get { return _ShortDescription; }
                set { _ShortDescription = value; }
            }
            private string _SpecDimension1;

            public string SpecDimension1
            {
                get { return _SpecDimension1; }
                set { _SpecDimension1 = value; }
            }
            private string _SpecDimension2;

            public string SpecDimension2
            {
                get { return _SpecDimension2; }
                set { _SpecDimension2 = value; }
            }

            private string _VideoPath;

            public string VideoPath
            {
                get { return _VideoPath; }
                set { _VideoPath = value; }
            }


        }


        /// <summary>
        /// Add-on product record from Product_GetAddons: flat text fields plus its specs.
        /// </summary>
        public class Product_GetAddon
        {
            private string _CostPrice;

            public string CostPrice
            {
                get { return _CostPrice; }
                set { _CostPrice = value; }
            }
            private string _ImageMain;

            public string ImageMain
            {
                get { return _ImageMain; }
                set { _ImageMain = value; }
            }
            private string _MarketPrice;

            public string MarketPrice
            {
                get { return _MarketPrice; }
                set { _MarketPrice = value; }
            }
            private string _ProductId;

            public string ProductId
            {
                get { return _ProductId; }
                set { _ProductId = value; }
            }
            private string _ProductName;

            public string ProductName
            {
                get { return _ProductName; }
                set { _ProductName = value; }
            }
            private string _ProductStatus;

            public string ProductStatus
            {
                get { return _ProductStatus; }
                set { _ProductStatus = value; }
            }
            private string _SalePrice;

            public string SalePrice
            {
                get { return _SalePrice; }
                set { _SalePrice = value; }
            }
            private string _ShortDescription;

            public string ShortDescription
            {
                get { return _ShortDescription; }
                set { _ShortDescription = value; }
            }

            /// <summary>
            /// Appends a spec by reference; the parser replaces its local object after each call.
            /// </summary>
            public void addSpec(Spec Spec)
            {
                lstSpec.Add(Spec);
            }
            public List<Spec> lstSpec = new List<Spec>();


        }

        /// <summary>
        /// Freebie product record from Product_GetFreebies. It has no MarketPrice or SalePrice
        /// fields.
        /// </summary>
        public class Product_GetFreebie
        {
            private string _CostPrice;

            public string CostPrice
            {
                get { return _CostPrice; }
                set { _CostPrice = value; }
            }
            private string _ImageMain;

            public string ImageMain
            {
                get { return _ImageMain; }
                set { _ImageMain = value; }
            }

            private string _ProductId;

            public string ProductId
            {
                get { return _ProductId; }
                set { _ProductId = value; }
            }
            private string _ProductName;

            public string ProductName
            {
                get { return _ProductName; }
                set { _ProductName = value; }
            }
            private string _ProductStatus;

            public string ProductStatus
            {
                get { return _ProductStatus; }
                set { _ProductStatus = value; }
            }
    
            private string _ShortDescription;

            public string ShortDescription
            {
                get { return _ShortDescription; }
                set { _ShortDescription = value; }
            }

            public void addSpec(Spec Spec)
            {
                lstSpec.Add(Spec);
            }
            public List<Spec> lstSpec = new List<Spec>();


        }

        /// <summary>
        /// Result of Product_AddSpecDimension_News: the product's Id, its spec dimensions and its
        /// specs as returned after the change.
        /// </summary>
        public class Product_AddSpecDimension_New
        {
            private string _Id;

            public string Id
            {
                get { return _Id; }
                set { _Id = value; }
            }
           
              /// <summary>
              /// Appends by reference to SpecDimensionList; the parser creates a new SpecDimension
              /// after each call.
              /// </summary>
              public void addSpecDimension(SpecDimension SpecDimension)
            {
                SpecDimensionList.Add(SpecDimension);
            }
            public List<SpecDimension> SpecDimensionList = new List<SpecDimension>();
            public void addSpec(Spec Spec)
            {
                lstSpec.Add(Spec);
            }
            public List<Spec> lstSpec = new List<Spec>();

        }
        #endregion


        #region 查詢訂單

        /// <summary>
        /// Result of Order_Querys. Count and TotalCount are the reply's text values, and
        /// Transactionlist holds the transactions in reply order.
        /// </summary>
        public class Order_Query
        {

            /// <summary>
            /// Kept as a string, unlike the int Count of the other list holders, so no conversion
            /// or range check applies.
            /// </summary>
            private string _Count;
            public string Count
            {
                get { return _Count; }
                set { _Count = value; }
            }
            private string _TotalCount;

            public string TotalCount
            {
                get { return _TotalCount; }
                set { _TotalCount = value; }
            }
            public void addTransaction(Transaction Transaction)
            {
                Transactionlist.Add(Transaction);
            }
            public List<Transaction> Transactionlist = new List<Transaction>();
        }


        /// <summary>
        /// One transaction: its id and the ids of its orders.
        /// </summary>
        public class Transaction
        {
            private string _Id;

            public string Id
            {
                get { return _Id; }
                set { _Id = value; }
            }
      
            /// <summary>
            /// Appends the order id unchanged, duplicates included.
            /// </summary>
            public void addorderId(string orderId)
            {
                 listOrder.Add(orderId);
            }
              public List<string> listOrder = new List<string>();
        }
        #endregion
    }


}
