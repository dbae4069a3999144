/*
 * Wraps the Suning open-platform SDK for the mall sync. A lazily created singleton holds one
 * shared client, built from SuNingOSSetting on first use, and each public method fills one SDK
 * request and sends it through that client. The method then either hands back the SDK reply or
 * list, or folds respError into a Response with ErrCode, IsError and ErrMsg. Paged queries fetch
 * page 1, read pageTotal from that reply's head, then request pages 2 to pageTotal in order,
 * appending each good page. Many failures are mailed through Tools.Instance.ErrSendMail under the
 * mall id, often skipping the "biz.handler.data-get:no-result" code, and some calls retry: listing
 * once after ten seconds, electronic-sheet creation up to four times with two-second waits, order
 * lookups up to five times with no wait.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using UnionMallSync.SuNingOS;


using suning_api_sdk;
using suning_api_sdk.Logger;
using suning_api_sdk.Models;
using suning_api_sdk.Models.CustomItemModel;
using suning_api_sdk.Models.CustomSaleoffModel;
using suning_api_sdk.Models.CustomOtoModel;
using suning_api_sdk.Models.CustomSelfmarketModel;
using suning_api_sdk.Models.CustomTransactionModel;
using suning_api_sdk.BizResponse.CustomCustomResponse;
using suning_api_sdk.BizResponse.CustomItemResponse;
using suning_api_sdk.BizResponse.CustomSaleoffResponse;
using suning_api_sdk.BizResponse.CustomInventoryResponse;
using suning_api_sdk.BizResponse.CustomOtoResponse;
using suning_api_sdk.BizResponse.CustomFactoryorderResponse;
using suning_api_sdk.BizResponse.CustomSelfmarketResponse;
using suning_api_sdk.BizResponse.CustomTransactionResponse;
using suning_api_sdk.BizRequest;
using suning_api_sdk.BizRequest.CustomItemRequest;
using suning_api_sdk.BizRequest.CustomSaleoffRequest;
using suning_api_sdk.BizRequest.CustomCustomRequest;
using suning_api_sdk.BizRequest.CustomInventoryRequest;
using suning_api_sdk.BizRequest.CustomOtoRequest;
using suning_api_sdk.BizRequest.CustomFactoryorderRequest;
using suning_api_sdk.BizRequest.CustomSelfmarketRequest;
using suning_api_sdk.BizRequest.CustomTransactionRequest;


using System.Net.Mail;
using System.Web;
using static UnionMallSync.SuNingOS.SuNingOSApics;

namespace UnionMallSync.SuNingOS
{
    /// <summary>
    /// Derives from Handler, whose Log method records the category lookup failures and the
    /// order-list exceptions below. The object handed out by Instance is shared, so its cached
    /// client and errRsp are shared by every caller that uses it.
    /// </summary>
    public class SuNingOSAPI : Handler
    {
        /// <summary>
        /// The lock wraps both the null check and the creation, so callers racing on first access
        /// all receive the same object. Every later read still takes the lock before returning the
        /// stored instance.
        /// </summary>
        public static SuNingOSAPI Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new SuNingOSAPI();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Stays null until Instance is first read and is never reset afterwards by this class.
        /// </summary>
        private static SuNingOSAPI instance = null;
        /// <summary>
        /// Dedicated lock object for Instance; being private and readonly, no code outside this
        /// class can lock on it or replace it.
        /// </summary>
        private static readonly object padlock = new object();

        /// <summary>
        /// Backing field for TopClient; null means the next TopClient read builds a default client.
        /// </summary>
        private ISuningClient _topClient;

        /// <summary>
        /// Rows requested per page by most paged queries, so pageTotal from their first reply
        /// counts pages of 50. SaleOffItemInventoryGet hides it with a local value of 20.
        /// </summary>
        private const int _pageSize = 50;
        /// <summary>
        /// Holds the last lookup failure built by GetItemParameters or GetCategory. Each failure
        /// replaces it and successes leave it as it was, so after a successful call it can still
        /// describe a failure from an earlier one.
        /// </summary>
        private Response errRsp;

        /// <summary>
        /// Every request in this class except picture upload goes through this property. The client
        /// is created on first read with the endpoint, app key and secret read from SuNingOSSetting
        /// at that moment, so later changes to those settings are only picked up after null is
        /// assigned here.
        /// </summary>
        public ISuningClient TopClient
        {
            get
            {
                if (_topClient == null)
                {
                    // Turns on SDK debug logging just before the first default client is created;
                    // it is not set at all if a client is assigned through the setter before any
                    // read.
                    SuningLogger.IsLogDebug = true; 
                    _topClient = new DefaultSuningClient(SuNingOSSetting.TOP_INTERFACE_URL, SuNingOSSetting.APP_KEY, SuNingOSSetting.APP_SERCET);
                }
                return _topClient;
            }
            // Assigning replaces the client for all later calls on this object; assigning null
            // makes the next read build a fresh default client.
            set
            {
                _topClient = value;
            }
        }
        /// <summary>
            /// 使用尺寸
            /// </summary>
            /// <param name="category"></param>
            /// <returns></returns>
            public List<UseSize> GetUserSizes(string category)
            {
                // Builds a new list on every call, so callers may change it freely. Three category
                // codes get nine entries, code R4402001 gets four centimetre sizes, and every
                // other value, null included, falls through to the 54-entry default list.
                // Comparison is exact and case-sensitive, so "r4402001" gets the default list.
                // Every UseSize gets an empty string as its second argument.
                List<UseSize> useSizes = new List<UseSize>();
                if (category == "R9001233" || category == "R9010486" || category == "R9010487")
                {
                    useSizes.Add(new UseSize(@"31-34", ""));
                    useSizes.Add(new UseSize(@"35-38", ""));
                    useSizes.Add(new UseSize(@"39-42", ""));
                    useSizes.Add(new UseSize(@"43-46", ""));
                    useSizes.Add(new UseSize(@"均码", ""));
                    useSizes.Add(new UseSize(@"13-15", ""));
                    useSizes.Add(new UseSize(@"16-18", ""));
                    useSizes.Add(new UseSize(@"19-21", ""));
                    useSizes.Add(new UseSize(@"22-24", ""));
                    return useSizes;
                }
                // Tested only after the first three codes, but the codes differ, so the order of
                // the two checks does not change any result.
                if (category == "R4402001")
                {
                    useSizes.Add(new UseSize(@"110cm", ""));
                    useSizes.Add(new UseSize(@"115cm", ""));
                    useSizes.Add(new UseSize(@"120cm", ""));
                    useSizes.Add(new UseSize(@"125cm", ""));
                    return useSizes;
                }
                // Default list; entries are added in the order written and none are removed, so
                // all 54 values reach the caller in exactly this sequence.
                useSizes.Add(new UseSize(@"XXS", ""));
                useSizes.Add(new UseSize(@"XS", ""));
                useSizes.Add(new UseSize(@"S", ""));
                useSizes.Add(new UseSize(@"M", ""));
                useSizes.Add(new UseSize(@"L", ""));
                useSizes.Add(new UseSize(@"XL", ""));
                useSizes.Add(new UseSize(@"XXL", ""));
                useSizes.Add(new UseSize(@"XXXL", ""));
                useSizes.Add(new UseSize(@"均码", ""));
                useSizes.Add(new UseSize(@"160/80(XS)", ""));
                useSizes.Add(new UseSize(@"160/80(XXS)", ""));
                useSizes.Add(new UseSize(@"165/85B", ""));
                useSizes.Add(new UseSize(@"165/85A", ""));
                useSizes.Add(new UseSize(@"160/84(XS)", ""));
                useSizes.Add(new UseSize(@"165/88B", ""));
                useSizes.Add(new UseSize(@"170/90A", ""));
                useSizes.Add(new UseSize(@"170/90B", ""));
                useSizes.Add(new UseSize(@"165/88A", ""));
                useSizes.Add(new UseSize(@"170/92A", ""));
                useSizes.Add(new UseSize(@"170/92B", ""));
                useSizes.Add(new UseSize(@"175/95A", ""));
                useSizes.Add(new UseSize(@"175/95B", ""));
                useSizes.Add(new UseSize(@"175/96A", ""));
                useSizes.Add(new UseSize(@"180/100B", ""));
                useSizes.Add(new UseSize(@"180/100A", ""));
                useSizes.Add(new UseSize(@"175/96B", ""));
                useSizes.Add(new UseSize(@"185/104B", ""));
                useSizes.Add(new UseSize(@"185/105A", ""));
                useSizes.Add(new UseSize(@"185/105B", ""));
                useSizes.Add(new UseSize(@"185/104A", ""));
                useSizes.Add(new UseSize(@"190/104", ""));
                useSizes.Add(new UseSize(@"37码", ""));
                useSizes.Add(new UseSize(@"195/112", ""));
                useSizes.Add(new UseSize(@"36(S)码", ""));
                useSizes.Add(new UseSize(@"38码", ""));
                useSizes.Add(new UseSize(@"39码", ""));
                useSizes.Add(new UseSize(@"40码", ""));
                useSizes.Add(new UseSize(@"41码", ""));
                useSizes.Add(new UseSize(@"42码", ""));
                useSizes.Add(new UseSize(@"45(XXL)码", ""));
                useSizes.Add(new UseSize(@"43码", ""));
                useSizes.Add(new UseSize(@"46码", ""));
                useSizes.Add(new UseSize(@"44码", ""));
                useSizes.Add(new UseSize(@"47(XXL)码", ""));
                useSizes.Add(new UseSize(@"52码", ""));
                useSizes.Add(new UseSize(@"165/84", ""));
                useSizes.Add(new UseSize(@"170/88", ""));
                useSizes.Add(new UseSize(@"175/92", ""));
                useSizes.Add(new UseSize(@"54码", ""));
                useSizes.Add(new UseSize(@"48码", ""));
                useSizes.Add(new UseSize(@"XXXXXL", ""));
                useSizes.Add(new UseSize(@"50码", ""));
                useSizes.Add(new UseSize(@"46(XXL)码", ""));
                useSizes.Add(new UseSize(@"180/96", ""));
                return useSizes;
            }
            /// <summary>
            /// 使用颜色
            /// </summary>
            /// <returns></returns>
            public List<UseColor> GetUserColors()
            {
                // Returns a new list of 23 colour names on each call, each with an empty second
                // argument. Nothing depends on input, so every call yields the same values in the
                // same order.
                List<UseColor> UseColors = new List<UseColor>();
                UseColors.Add(new UseColor(@"红色", ""));
                UseColors.Add(new UseColor(@"黄色", ""));
                UseColors.Add(new UseColor(@"蓝色", ""));
                UseColors.Add(new UseColor(@"紫色", ""));
                UseColors.Add(new UseColor(@"绿色", ""));
                UseColors.Add(new UseColor(@"白色", ""));
                UseColors.Add(new UseColor(@"黑色", ""));
                UseColors.Add(new UseColor(@"天蓝色", ""));
                UseColors.Add(new UseColor(@"巧克力色", ""));
                UseColors.Add(new UseColor(@"深紫色", ""));
                UseColors.Add(new UseColor(@"军绿色", ""));
                UseColors.Add(new UseColor(@"深蓝色", ""));
                UseColors.Add(new UseColor(@"卡其色", ""));
                UseColors.Add(new UseColor(@"金色", ""));
                UseColors.Add(new UseColor(@"酒红色", ""));
                UseColors.Add(new UseColor(@"深灰色", ""));
                UseColors.Add(new UseColor(@"米色", ""));
                UseColors.Add(new UseColor(@"银色", ""));
                UseColors.Add(new UseColor(@"灰色", ""));
                UseColors.Add(new UseColor(@"褐色", ""));
                UseColors.Add(new UseColor(@"粉色", ""));
                UseColors.Add(new UseColor(@"棕色", ""));
                UseColors.Add(new UseColor(@"橙色", ""));
                return UseColors;
            }
        #region 图片服务

        /// <summary>
        /// 图片上传
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public Response PicAdd(string url)
        {
            // Sends the given path as filePath through the shared client. On success the Response
            // goes back as newly constructed, with nothing set here. On error ErrCode and ErrMsg
            // come from respError, a null error_msg turning into an empty string. The picture
            // address in the reply is not passed on, so callers that need it use PicAddII.
            Response rsp = new Response();
            PicAddRequest request = new PicAddRequest();
            request.filePath = url;

            PicAddResponse response = TopClient.Execute(request);
            if (response.respError != null)
            {
                rsp.ErrCode = response.respError.error_code;
                rsp.IsError = true;
                rsp.ErrMsg = response.respError.error_msg == null ? string.Empty : response.respError.error_msg;
            }
            return rsp;
        }

        /// <summary>
        /// 图片上传-Url
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string PicAddII(string url)
        {
            // Returns exactly what PicAddIII returns, including the empty string on any upload
            // failure.
            string picUrl = string.Empty;

            picUrl = PicAddIII(url);

            return picUrl;
        }

        /// <summary>
        /// insertUploadIamge runs before the upload, and updateUploadIamge runs only after a
        /// non-empty address comes back, so a failed upload leaves only the first call's effect.
        /// The file goes out as a multipart request. Returns the platform's picture address, or an
        /// empty string when respError is set or the address is empty. No error is mailed or logged
        /// here.
        /// </summary>
        public string PicAddIII(string url)
        {
            string picUrl = string.Empty;
            SuNingOSProduct producttool = new SuNingOSProduct();
            producttool.insertUploadIamge(url);
            string serverUrl = "https://open.suning.com/api/http/sopRequest";
            string appKey = SuNingOSSetting.APP_KEY;
            string appSecret = SuNingOSSetting.APP_SERCET;
            NPicAddRequest picAddRequest = new NPicAddRequest();
            picAddRequest.SetPicFileData(url);
            // Uses its own client with a fixed endpoint and MultiPartExecute rather than TopClient
            // and Execute, so a client assigned through TopClient does not affect picture uploads.
            DefaultSuningClient client = new DefaultSuningClient(serverUrl, appKey, appSecret);
            NPicAddResponse picResponse = client.MultiPartExecute(picAddRequest);
            if (picResponse.respError != null) //response表示发送HTTP请求后，服务端响应的结果                 
            {
                picUrl = string.Empty;
            }
            else 
            {
                picUrl = picResponse.picUrl;
                // An error-free reply with an empty address is returned as empty and skips the
                // record update.
                if (!string.IsNullOrEmpty(picUrl))
                {
                    producttool.updateUploadIamge(url, picUrl);
                }
            } 
            return picUrl;
        }

        /// <summary>
        /// 查询苏宁我的易购商品列表(HTTP方式)
        /// </summary>
        /// <param name="categoryCode">类目编码</param>
        /// <returns></returns>
        public string SearchSaleOffItemsII(string categoryCode)
        {
            // Calls the batch library query through HttpUtil with a hand-built JSON body instead
            // of the SDK request types. Brand code comes from settings and category from the
            // argument, with empty time and status filters. Only page 1 with 50 rows is requested,
            // and the raw reply text is returned unparsed and unchecked, so the caller must read
            // any error out of the JSON itself.
            string result = string.Empty;
            HttpUtil httpUtil = new HttpUtil();
            string method = "suning.saleoff.mylibarybatch.query";
            string body = "{\"sn_request\": {\"sn_body\": {\"queryMylibarybatch\": {\"brandCode\": \"" + SuNingOSSetting.BrandCode + "\",\"categoryCode\":\"" + categoryCode + "\",\"endTime\":\"\",\"startTime\":\"\",\"status\":\"\",\"pageNo\":\"1\",\"pageSize\":\"50\"}}}}";
            string response = httpUtil.invokeApi(method, body);
            result = response;
            return result;
        }

        /// <summary>
        /// 图片删除
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public Response PicDel(string url)
        {
            // Same pattern as PicAdd: deletes by picture address and reports only respError, a
            // null message becoming an empty string.
            Response rsp = new Response();
            PicDeleteRequest request = new PicDeleteRequest();
            request.picUrl = url;

            PicDeleteResponse response = TopClient.Execute(request);
            if (response.respError != null)
            {
                rsp.ErrCode = response.respError.error_code;
                rsp.IsError = true;
                rsp.ErrMsg = response.respError.error_msg == null ? string.Empty : response.respError.error_msg;
            }
            return rsp;
        }

        #endregion 图片服务

        #region 商品服务

        #region 查询商品信息

        /// <summary>
        /// 查询商品信息列表
        /// </summary>
        /// <param name="brandCode"></param>
        /// <param name="categoryCode"></param>
        /// <returns></returns>
        public List<ProductQuery> SearchIitems(string brandCode, string categoryCode)
        {
            // Requests page 1 only, so at most 50 products come back even when more match.
            // respError is not checked; the caller receives the reply's product list as it stands.
            ProductQueryRequest request = new ProductQueryRequest();
            request.brandCode = brandCode;
            request.categoryCode = categoryCode;
            request.pageNo = 1;
            request.pageSize = _pageSize;
            ProductQueryResponse response = TopClient.Execute(request);
            return response.product;
        }

        /// <summary>
        /// 商品查询
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns></returns>
        public ProductGetResponse SearchProduct(string productCode)
        {
            // Returns the SDK reply as is; the caller must check respError itself.
            ProductGetRequest request = new ProductGetRequest();
            request.productCode = productCode;

            ProductGetResponse response = TopClient.Execute(request);
            return response;
        }

        /// <summary>
        /// 商品详情查询
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns></returns>
        public ProductdetailQueryResponse SearchProductDeatail(string productCode)
        {
            // Same as SearchProduct but against the detail query; there is no error handling here.
            ProductdetailQueryRequest request = new ProductdetailQueryRequest();
            request.productCode = productCode;

            ProductdetailQueryResponse response = TopClient.Execute(request);
            return response;
        }
        #endregion 查询商品信息


        #region 查询单品信息

        /// <summary>
        /// 查询单品信息列表
        /// </summary>
        /// <param name="categoryCode"></param>
        /// <param name="brandCode"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public List<ItemQuery> SearchItems(string categoryCode, string brandCode, string status)
        {
            // First page only, 50 rows at most. status is passed through unchanged, and respError
            // is not checked before the item list is returned.
            ItemQueryRequest request = new ItemQueryRequest();
            request.categoryCode = categoryCode;
            request.brandCode = brandCode;
            request.status = status;
            request.pageNo = 1;
            request.pageSize = _pageSize;
            ItemQueryResponse response = TopClient.Execute(request);
            return response.item;
        }

        /// <summary>
        /// 单品查询
        /// </summary>
        /// <param name="productCode">商品编码</param>
        /// <param name="itemCode">单品编码</param>
        /// <returns></returns>
        public ItemGetResponse SearchItem(string productCode, string itemCode)
        {
            // Product name and title go out as empty strings, so the lookup rests on productCode
            // and itemCode alone. The reply is returned unchecked.
            ItemGetRequest request = new ItemGetRequest();
            request.productCode = productCode;
            request.productName = string.Empty;
            request.itemCode = itemCode;
            request.cmTitle = string.Empty;

            ItemGetResponse response = TopClient.Execute(request);
            return response;
        }

        #endregion 查询单品信息

        #region 查询商品销售信息

        /// <summary>
        /// 商品销售信息查询 TopItemSales
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns></returns>
        public ItemcontentsQueryResponse SearchSaleOffItem(string productCode)
        {
            // Returns the sales-content reply unchecked for the caller to inspect.
            ItemcontentsQueryRequest request = new ItemcontentsQueryRequest();
            request.productCode = productCode;

            ItemcontentsQueryResponse response = TopClient.Execute(request);
            return response;
        }

        /// <summary>
        /// 查询苏宁我的易购（根据商品名称获得当前初始编码）
        /// </summary>
        /// <param name="itemCode"></param>
        /// <returns></returns>
        public List<QueryMylibary> SearchSaleOffItemII(string productName, string cmTitle = "", string productCode = "", string itemCode = "")
        {
            // Queries the library by name, title, product code or item code, all passed through as
            // given apart from the special case below. A null reply gives an empty list; otherwise
            // the reply's list is returned as is, without looking at respError.
            MylibaryQueryRequest request = new MylibaryQueryRequest();

            #region 佐丹奴T恤男装简约素色竹节棉修身短袖T恤01027204002
            // One fixed code string is swapped for a full product name before sending; every other
            // productName goes out unchanged.
            if (productName == "01027204002")
            {
                productName = "佐丹奴T恤男装简约素色竹节棉修身短袖T恤01027204002";
            }
            #endregion 佐丹奴T恤男装简约素色竹节棉修身短袖T恤01027204002

            request.itemCode = itemCode;
            request.productName = productName;
            request.cmTitle = cmTitle;
            request.productCode = productCode;

            MylibaryQueryResponse response = TopClient.Execute(request);

            List<QueryMylibary> queryMylibarys = new List<QueryMylibary>();
            if (response != null)
            {
                queryMylibarys = response.queryMylibary;
            }

            return queryMylibarys;
        }

        /// <summary>
        /// 查询苏宁我的易购商品列表(到批次的商品列表)
        /// </summary>
        /// <param name="categoryCode">类目编码</param>
        /// <returns></returns>
        public List<QueryMylibarybatch> SearchSaleOffItems(string categoryCode, string status = "")
        {
            // Gathers every page of the batch library query for the configured brand and the given
            // category and status. If page 1 fails, the error is mailed and an empty list is
            // returned. After page 1, each failed or null page is mailed and skipped, so the
            // result can miss rows without the return value showing it. Example: pageTotal 3 with
            // page 2 failing gives the rows of pages 1 and 3, up to 100 of them, and one mail.
            List<QueryMylibarybatch> queryMylibarybatchs = new List<QueryMylibarybatch>();
            MylibarybatchQueryRequest request = new MylibarybatchQueryRequest();
            request.brandCode = SuNingOSSetting.BrandCode;
            // A null or empty category is sent as an empty string on page 1.
            if (!string.IsNullOrEmpty(categoryCode))
            {
                request.categoryCode = categoryCode;
            }
            else
            {
                request.categoryCode = "";
            }
            request.endTime = "";
            request.startTime = "";
            request.status = status;
            request.pageNo = 1;
            request.pageSize = _pageSize;

            MylibarybatchQueryResponse response = TopClient.Execute(request);
            if (response.respError != null)
            {
                // The mail carries the reply's JSON, the error code and message, and the category
                // as parameter, under a title starting with the mall id.
                Tools.Instance.ErrSendMail(new Response(response.ToJson(), "", "", response.respError.error_code, response.respError.error_msg == null ? string.Empty : response.respError.error_msg, categoryCode, SuNingOSSetting.UNION_MALL_ID + " SearchSaleOffItems Error", true), SuNingOSSetting.UNION_MALL_ID);
            }
            else
            {
                queryMylibarybatchs.AddRange(response.queryMylibarybatch);
                ResponseHead RespHead = response.respHead;

                // Starts at 2 because page 1 is already in the list; a pageTotal of 0 or 1 makes
                // no further requests.
                for (int i = 2; i <= RespHead.pageTotal; i++)
                {
                    // Each later page uses a freshly built request with the same filters and only
                    // pageNo changed.
                    request = new MylibarybatchQueryRequest();
                    request.brandCode = SuNingOSSetting.BrandCode;
                    request.categoryCode = categoryCode;
                    request.endTime = "";
                    request.startTime = "";
                    request.status = status;
                    request.pageNo = i;
                    request.pageSize = _pageSize;
                    response = TopClient.Execute(request);
                    // A null reply on a later page is mailed with code "-1" and then skipped, like
                    // an error reply.
                    if (response != null)
                    {
                        if (response.respError == null)
                        {
                            queryMylibarybatchs.AddRange(response.queryMylibarybatch);
                        }
                        else
                        {
                            Tools.Instance.ErrSendMail(new Response(response.ToJson(), "", "", response.respError.error_code, response.respError.error_msg == null ? string.Empty : response.respError.error_msg, categoryCode, SuNingOSSetting.UNION_MALL_ID + " SearchSaleOffItems Error", true), SuNingOSSetting.UNION_MALL_ID);
                        }
                    }
                    else
                    {
                        Tools.Instance.ErrSendMail(new Response("", "", "", "-1", "Error null", categoryCode, SuNingOSSetting.UNION_MALL_ID + " SearchSaleOffItems Error", true), SuNingOSSetting.UNION_MALL_ID);
                    }
                }
            }

            return queryMylibarybatchs;
        }

        /// <summary>
        /// 苏宁我的易购-库存更新
        /// </summary>
        /// <param name="request">库存更新请求</param>
        /// <returns></returns>
        public Response SaleOffItemInventoryUpdate(FactoryinventoryModifyRequest request)
        {
            // Sends the caller's request unchanged. On error it sets ErrCode, IsError, ErrMsg and
            // a MailTitle but sends no mail; mailing is left to the caller.
            Response rsp = new Response();
            FactoryinventoryModifyResponse response = TopClient.Execute(request);
            if (response.respError != null)
            {
                rsp.ErrCode = response.respError.error_code;
                rsp.IsError = true;
                rsp.ErrMsg = response.respError.error_msg == null ? string.Empty : response.respError.error_msg;
                rsp.MailTitle = "SaleOffItemInventoryUpdate Error";
            }

            return rsp;
        }

        /// <summary>
        /// 查询苏宁我的易购-库存查询
        /// </summary>
        /// <param name="err">错误处理</param>
        /// <returns></returns>
        public List<QueryFactoryinventory> SaleOffItemInventoryGet(ref Response err)
        {
            // Collects every page of factory inventory for one warehouse, 20 rows per page. err is
            // replaced with a new Response at the start, so anything the caller put there is lost.
            // A page-1 failure is mailed and yields an empty list. A later page that fails or
            // comes back null is skipped and recorded in err, which keeps only the last such
            // failure. Example: pageTotal 4 with page 3 failing returns pages 1, 2 and 4, up to 60
            // rows, with err.IsError true.
            List<QueryFactoryinventory> QueryFactoryinventorys = new List<QueryFactoryinventory>();
            // This local hides the class-wide 50, so pageTotal here counts pages of 20.
            int _pageSize = 20;
            err = new Response();

            FactoryinventoryQueryRequest Request = new FactoryinventoryQueryRequest();
            Request.pageNo = 1;
            Request.pageSize = _pageSize;
            // The warehouse code is fixed, so inventory in any other warehouse is never requested.
            Request.warehouseCode = "00001";
            FactoryinventoryQueryResponse Response = TopClient.Execute(Request);     
                 
            if (Response.respError != null)
            {
                err.ErrCode = Response.respError.error_code;
                err.IsError = true;
                err.ErrMsg = Response.respError.error_msg == null ? string.Empty : Response.respError.error_msg;
                err.MailTitle = "SaleOffItemInventoryGet Error";
                Tools.Instance.ErrSendMail(err, SuNingOSSetting.UNION_MALL_ID);
            }
            else
            {
                // Cleared only when page 1 succeeds; a later page failure flips IsError back to
                // true and it stays so.
                err.ErrCode = string.Empty;
                err.IsError = false;
                err.ErrMsg = string.Empty;

                QueryFactoryinventorys.AddRange(Response.queryFactoryinventory);
                ResponseHead RespHead = Response.respHead;

                for (int i = 2; i <= RespHead.pageTotal; i++) 
                {
                    Request = new FactoryinventoryQueryRequest();
                    Request.pageNo = i;
                    Request.pageSize = _pageSize;
                    Request.warehouseCode = "00001";
                    Response = TopClient.Execute(Request);
                    // A null reply on a later page sets err, mails it, and the loop moves on to
                    // the next page.
                    if (Response == null)
                    {
                        err.IsError = true;
                        err.ErrMsg = "response is null";
                        err.ErrCode = "response is null";
                        err.MailTitle = SuNingOSSetting.UNION_MALL_ID+ " SaleOffItemInventoryGet Err";
                        err.Parameter = string.Empty;
                        Tools.Instance.ErrSendMail(err, SuNingOSSetting.UNION_MALL_ID);
                    }
                    else
                    {
                        if (Response.respError == null)
                        {
                            QueryFactoryinventorys.AddRange(Response.queryFactoryinventory);
                        }
                        else
                        {
                            err.IsError = true;
                            err.ErrMsg = Response.respError.error_msg == null ? string.Empty : Response.respError.error_msg;
                            err.ErrCode = Response.respError.error_code;
                            err.MailTitle = SuNingOSSetting.UNION_MALL_ID + " SaleOffItemInventoryGet Err";
                            err.Parameter = string.Empty;
                            // A no-result code on a later page still marks err as failed but is
                            // not mailed.
                            if (err.ErrCode != "biz.handler.data-get:no-result")
                            {
                                Tools.Instance.ErrSendMail(err, SuNingOSSetting.UNION_MALL_ID);
                            }
                        }
                    } 
                }
            }
            return QueryFactoryinventorys;
        }
        #endregion 查询商品销售信息
        #region 单品销售信息

        /// <summary>
        /// 单品销售信息列表
        /// </summary>
        /// <param name="saleStatus"></param>
        /// <returns></returns>
        public List<ItemSaleParams> SearchItemSale(string saleStatus)
        {
            // First page only for the given sale status, at most 50 rows; respError is not
            // checked.
            ItemsaleQueryRequest request = new ItemsaleQueryRequest();
            request.saleStatus = saleStatus;
            request.pageNo = 1;
            request.pageSize = _pageSize;
            ItemsaleQueryResponse response = TopClient.Execute(request);
            return response.itemSale;
        }

        #endregion 单品销售信息

        #region 增加商品销售信息

        /// <summary>
        /// 增加商品销售信息
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public Response ItemContentsAdd(ItemcontentsAddRequest item)
        {
            // Sends an add-sales-content request through the shared client and maps respError into
            // the returned Response, a null message becoming an empty string.
            Response rsp = new Response();
            ItemcontentsAddRequest request = new ItemcontentsAddRequest();
            request.sellPoint = "商品买点";
            request.freightTemplateId = "";
            request.introduction = "";
            request.afterSaleServiceDec = "一年保修";
            request.saleSet = "1";
            request.saleDate = "2016-09-30";
            request.productCode = "102652866";
            request.itemCode = "789123";
            request.price = "5.00";
            request.invQty = "10";
            request.alertQty = "5";
            request.assortCode = "11111111";
            request.sourceCountry = "11111111";

            request.productCode = "104007723";
            request.itemCode = "561";
            request.price = "50.00";
            request.invQty = "100";
            request.alertQty = "10";
            request.cmTitle = "商家商品标题";
            request.supplierImg1Url = "http://1.jpg...";
            request.supplierImg2Url = "http://2.jpg...";
            request.supplierImg3Url = "http://3.jpg...";
            request.supplierImg4Url = "http://4.jpg...";
            request.supplierImg5Url = "http://5.jpg...";
            request.supplierImg1Url = "http://1.jpg...";
            
            ItemcontentsAddResponse response = TopClient.Execute(request);            
            if (response.respError != null)
            {
                rsp.ErrCode = response.respError.error_code;
                rsp.IsError = true;
                rsp.ErrMsg = response.respError.error_msg == null ? string.Empty : response.respError.error_msg;
            }
            return rsp;
        }

        /// <summary>
        /// 商品新增
        /// </summary>
        /// <returns></returns>
        public Response ItemAdd()
        {
            // Sends a product-add request and reports only its error state in the returned
            // Response, a null message becoming an empty string.
            Response rsp = new Response();
            suning_api_sdk.BizRequest.CustomItemRequest.ItemAddRequest request = new suning_api_sdk.BizRequest.CustomItemRequest.ItemAddRequest();
            request.categoryCode = "R2701001";//类目ID
            request.brandCode = "01119686001";//品牌编码
            request.productName = "大衣";//商品名称
            request.sellPoint = "销量高";//商品买点
            request.freightTemplateId = "2da499d40cda4389817273ab0affdbed";//运费模板
            request.itemCode = "naikeabc";//商家内码
            request.price = "100";//商品价格
            request.invQty = "100";
            request.alertQty = "100";
            request.introduction = "好品质好商品";
            request.afterSaleServiceDec = "7天内包退换";
            request.saleSet = "0";
            request.saleDate = "2013-09-15";
            request.assortCode = "11111111";
            request.sourceCountry = "11111111";
            request.itemCode = "naikeabc";//商家内码
            request.price = "1";//商品价格
            request.invQty = "1";
            request.alertQty = "1";
            request.supplierImg2Url = "http://2.jpg...";
            request.supplierImg3Url = "http://3.jpg...";
            request.supplierImg4Url = "http://4.jpg...";
            request.supplierImg5Url = "http://5.jpg...";
            request.supplierImg1Url = "http://1.jpg...";
            request.cmTitle = "商品标题";
            request.barpic = "(条形码图片地址)";

            suning_api_sdk.BizResponse.CustomItemResponse.ItemAddResponse response = TopClient.Execute(request);
            if (response.respError != null)
            {
                rsp.ErrCode = response.respError.error_code;
                rsp.IsError = true;
                rsp.ErrMsg = response.respError.error_msg == null ? string.Empty : response.respError.error_msg;
            }
            return rsp;
        }

        #endregion 增加商品销售信息

        #region 苏宁我的易购-商品上架
        /// <summary>
        /// Sends the caller's listing request and reports the outcome. The introduction field is
        /// blanked on the caller's own object before sending, so the caller sees that change
        /// afterwards. JsonResponse holds the reply's applyCode even when the reply carries an
        /// error. An error code containing "sys.controller.access-degrade:001" gets one retry after
        /// ten seconds. Any other error, or a failed retry, is filled in with the item code as
        /// styleID and mailed.
        /// </summary>
        public Response SaleOffItemAdd(suning_api_sdk.BizRequest.CustomSaleoffRequest.ItemAddRequest request)
        {
            Response rsp = new Response();

            #region 特殊字符过滤

            request.introduction = "";

            #endregion 特殊字符过滤



            suning_api_sdk.BizResponse.CustomSaleoffResponse.ItemAddResponse response = TopClient.Execute(request);
            string json = request.ToJson();
            rsp.JsonResponse = response.applyCode;
            if (response.respError != null)
            {
                if (response.respError.error_code.Contains(@"sys.controller.access-degrade:001"))
                {
                    // Busy-waits ten seconds by comparing tick counts while DoEvents keeps the
                    // Windows Forms message queue moving. The thread stays occupied for the whole
                    // wait, and UI event handlers may run in between.
                    DateTime _dt = DateTime.Now.AddSeconds(10);
                    while (DateTime.Now.Ticks < _dt.Ticks)
                    {
                        System.Windows.Forms.Application.DoEvents();
                    }
                    // If this retry succeeds, rsp keeps its constructed error fields and only
                    // JsonResponse is refreshed with the new applyCode.
                    response = TopClient.Execute(request);
                    rsp.JsonResponse = response.applyCode;
                    if (response.respError != null)
                    {
                        rsp.ErrCode = response.respError.error_code;
                        rsp.IsError = true;
                        rsp.ErrMsg = response.respError.error_msg == null ? string.Empty : response.respError.error_msg;
                        rsp.MailTitle = SuNingOSSetting.UNION_MALL_ID + " SaleOffItemAdd  Err";
                        rsp.Parameter = "SaleOffItemAdd|styleID:" + request.itemCode;
                        Tools.Instance.ErrSendMail(rsp, SuNingOSSetting.UNION_MALL_ID);
                    }

                }
                else
                {
                    rsp.ErrCode = response.respError.error_code;
                    rsp.IsError = true;
                    rsp.ErrMsg = response.respError.error_msg == null ? string.Empty : response.respError.error_msg;
                    rsp.MailTitle = SuNingOSSetting.UNION_MALL_ID + " SaleOffItemAdd  Err";
                    rsp.Parameter = "SaleOffItemAdd|styleID:" + request.itemCode;
                    Tools.Instance.ErrSendMail(rsp, SuNingOSSetting.UNION_MALL_ID);
                }
            }
            else
            {
                rsp.ErrCode = string.Empty;
                rsp.IsError = false;
                rsp.ErrMsg = string.Empty;
            }

            return rsp;
        }

        #endregion 苏宁我的易购-商品上架

        #region 苏宁我的易购-商品修改
        /// <summary>
        /// Sends the caller's modify request unchanged and reports only respError, a null message
        /// becoming an empty string; nothing is mailed.
        /// </summary>
        public Response SaleOffItemModify(CmmdtyinfoModifyRequest request)
        {
            Response rsp = new Response();
            CmmdtyinfoModifyResponse response = TopClient.Execute(request);
            if (response.respError != null)
            {
                rsp.ErrCode = response.respError.error_code;
                rsp.IsError = true;
                rsp.ErrMsg = response.respError.error_msg == null ? string.Empty : response.respError.error_msg;
            }
            return rsp;
        }

        #endregion 苏宁我的易购-商品修改

        #region 获取苏宁自定义类目
        /// <summary>
        /// Queries brands for the fixed category R4402001 with empty brand code and name, page 1
        /// only. Only the error state is returned; on success the Response comes back as
        /// constructed.
        /// </summary>
        public Response GetBrandCode()
        {
            Response rsp = new Response();

            NewbrandQueryRequest request = new NewbrandQueryRequest();
            request.brandCode = "";
            request.brandName = "";
            request.categoryCode = "R4402001";
            request.pageNo = 1;
            request.pageSize = _pageSize;

            NewbrandQueryResponse response = TopClient.Execute(request);
            if (response.respError != null)
            {
                rsp.ErrCode = response.respError.error_code;
                rsp.IsError = true;
                rsp.ErrMsg = response.respError.error_msg == null ? string.Empty : response.respError.error_msg;
            }
            return rsp;
        }

        #endregion 获取苏宁自定义类目
        #region 获取苏宁详情模板
        /// <summary>
        /// Returns the reply's module list for the category without looking at respError.
        /// </summary>
        public List<ModuleTempletGetModuleRes> GetDetailModels(string categoryCode)
        {
            ModuleTempletGetRequest request = new ModuleTempletGetRequest();
            request.categoryCode = categoryCode;
            ModuleTempletGetResponse response = TopClient.Execute(request);
            return response.module;
        }
        #endregion 获取苏宁详情模板

        #region 获取商品库存
        /// <summary>
        /// 获取商品库存
        /// </summary>
        /// <param name="productCode">商家商品编码</param>
        /// <param name="itemCode">商家内码</param>
        /// <returns>商品库存</returns>
        public InventoryGetResponse GetItemInventory(string productCode, string itemCode)
        {
            // Returns the raw inventory reply; the caller checks respError.
            InventoryGetRequest request = new InventoryGetRequest();
            request.productCode = productCode;
            request.itemCode = itemCode;
            InventoryGetResponse rep = TopClient.Execute(request);
            return rep;
        }
        #endregion 获取商品库存

        #region 更改商品库存
        /// <summary>
        /// 更改商品库存
        /// </summary>
        /// <param name="productCode">商家商品编码</param>
        /// <param name="itemCode">商家内码</param>
        /// <param name="invAddrId">仓库代码</param>
        /// <param name="Qty">库存数</param>
        /// <param name="invType">库存类型</param>
        /// <returns>修改商品库存</returns>
        public InventoryModifyResponse ModifyItemInventory(string productCode, string itemCode, string invAddrId, int Qty, string invType)
        {
            // Qty goes out as its decimal text in destInvNum, so 12 becomes "12". The reply is
            // returned unchecked.
            InventoryModifyRequest request = new InventoryModifyRequest();
            request.productCode = productCode;
            request.itemCode = itemCode;
            request.invAddrId = invAddrId;
            request.destInvNum = Qty.ToString();
            request.invType = invType;
            InventoryModifyResponse rep = TopClient.Execute(request);
            return rep;
        }
        #endregion

        #region 获取平行仓库存
        /// <summary>
        /// 获取平行仓库存
        /// </summary>
        /// <param name="invCode">库存来源</param>
        /// <param name="productCode">商家商品编码</param>
        /// <param name="itemCode">商家内码</param>
        /// <returns>库存数量</returns>
        public ParallelinventoryGetResponse GetParallelInventory(string invCode, string productCode, string itemCode = "")
        {
            // itemCode defaults to an empty string and is sent as such when omitted; the reply is
            // returned unchecked.
            ParallelinventoryGetRequest request = new ParallelinventoryGetRequest();
            request.invCode = invCode;
            request.productCode = productCode;
            request.itemCode = itemCode;
            ParallelinventoryGetResponse rep = TopClient.Execute(request);
            return rep;
        }
        #endregion

        #region 更改平行仓库存
        /// <summary>
        /// 更改平行仓库存
        /// </summary>
        /// <param name="invCode">商家库存编码</param>
        /// <param name="productCode">商家商品编码</param>
        /// <param name="itemCode">商家内码</param>
        /// <param name="Onhand">实物库存数</param>
        /// <returns>修改状态</returns>
        public Response ModifyParallelInventory(string invCode, string productCode, string itemCode, int Onhand)
        {
            // Onhand is sent as decimal text in destInvNum, so 7 becomes "7". Only respError is
            // reported back, a null message becoming an empty string.
            Response rsp = new Response();
            ParallelinventoryModifyRequest request = new ParallelinventoryModifyRequest();
            request.invCode = invCode;
            request.productCode = productCode;
            request.itemCode = itemCode;
            request.destInvNum = Onhand.ToString();
            ParallelinventoryModifyResponse response = TopClient.Execute(request);
            if (response.respError != null)
            {
                rsp.ErrCode = response.respError.error_code;
                rsp.IsError = true;
                rsp.ErrMsg = response.respError.error_msg == null ? string.Empty : response.respError.error_msg;
            }
            return rsp;
        }
        #endregion
        /// <summary>
        /// Passes the item id string and the configured supplier code as given and returns the
        /// reply unchecked.
        /// </summary>
        public OrderAddResponse GetExpressNo(string orderItemIds)
        {
            OrderAddRequest request = new OrderAddRequest();
            request.orderItemIds = orderItemIds;
            request.supplierCode = SuNingOSSetting.supplierCode;
            OrderAddResponse response = TopClient.Execute(request);
            return response;
        }

        #endregion

        #region 获取未处理赔付单列表
        /// <summary>
        /// 获取未处理赔付单列表
        /// </summary>
        /// <param name="beginTime">起始时间（商品状态为“申请退货”时必传）</param>
        /// <param name="endTime">结束时间（商品状态为“申请退货”时必传）</param>
        /// <param name="dealStatus">赔付单处理状态（02：驳回退拒单 ； 11：商家申请退货； 12：苏宁同意退拒单;）</param>
        /// <param name="err">错误处理</param>
        /// <returns>List<SNRefundOrder></returns>
        public List<SNRefundOrder> GetRefundTradeList(string beginTime, string endTime, string dealStatus, ref Response err)
        {
            // Pages through rejected-order records for the time range and deal status with the
            // configured supplier code. err is written to, not replaced, so the caller must pass a
            // non-null Response. A page-1 failure sets err and returns an empty list. Later failed
            // pages are skipped and recorded in err, which keeps the last one. Failures other than
            // the no-result code are mailed.
            List<SNRefundOrder> SNRefundDataTable = new List<SNRefundOrder>();
            List<QueryRejected> QueryRejecteds = new List<QueryRejected>();

            RejectedQueryRequest request = new RejectedQueryRequest(); //创建API对应的request类
            request.beginTime = beginTime;
            request.dealStatus = dealStatus;
            request.endTime = endTime;
            request.pageNo = 1;
            request.pageSize = _pageSize;
            request.supplierCode = SuNingOSSetting.supplierCode;
            RejectedQueryResponse response = TopClient.Execute(request);
            if (response.respError != null)
            {
                err.IsError = true;
                err.ErrMsg = response.respError.error_msg == null ? string.Empty : response.respError.error_msg;
                err.ErrCode = response.respError.error_code;
                err.MailTitle = SuNingOSSetting.UNION_MALL_ID + " GetRefundTradeList Err";
                err.Parameter = "beginTime:" + beginTime + " endTime:" + endTime + " dealStatus:" + dealStatus;
                if (err.ErrCode != "biz.handler.data-get:no-result")
                { Tools.Instance.ErrSendMail(err, SuNingOSSetting.UNION_MALL_ID); }
            }
            else
            {
                // Cleared only when page 1 succeeds; a later page failure sets it back to true.
                err.IsError = false;

                ResponseHead RespHead = response.respHead;

                QueryRejecteds.AddRange(response.queryRejected);

                for (int i = 2; i <= RespHead.pageTotal; i++)
                {
                    // The same request object is reused for each later page; of its fields, only
                    // pageNo takes a new value.
                    request.beginTime = beginTime;
                    request.dealStatus = dealStatus;
                    request.endTime = endTime;
                    request.pageNo = i;
                    request.pageSize = _pageSize;
                    request.supplierCode = SuNingOSSetting.supplierCode;
                    response = TopClient.Execute(request);

                    if (response.respError == null)
                    {
                        QueryRejecteds.AddRange(response.queryRejected);

                    }
                    else
                    {
                        err.IsError = true;
                        err.ErrMsg = response.respError.error_msg == null ? string.Empty : response.respError.error_msg;
                        err.ErrCode = response.respError.error_code;
                        err.MailTitle = SuNingOSSetting.UNION_MALL_ID + " GetRefundTradeList Err";
                        // The page number is added to the parameters so the mail shows which page
                        // failed; no separator precedes "pageNo".
                        err.Parameter = "beginTime:" + beginTime + " endTime:" + endTime + " dealStatus:" + dealStatus + "pageNo:" + i.ToString();
                        if (err.ErrCode != "biz.handler.data-get:no-result") 
                        { Tools.Instance.ErrSendMail(err, SuNingOSSetting.UNION_MALL_ID); }
                    }
                }
            }
            // Each fetched row becomes a return order, its fields taken over by name.
            SNRefundDataTable.AddRange(Newtonsoft.Json.JsonConvert.DeserializeObject<List<SNRefundOrder>>(Newtonsoft.Json.JsonConvert.SerializeObject(QueryRejecteds,
                new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore })));

            // If page 1 failed, the list is empty and the outcome is found only in err.
            return SNRefundDataTable;

        }

        #endregion

        #region 查询订单
        /// <summary>
        /// 查询订单详情
        /// </summary>
        /// <param name="orderCode">订单ID</param>
        /// <returns></returns>
        public suning_api_sdk.BizResponse.CustomTransactionResponse.OrderGetResponse GetOrder(string orderCode)
        {
            // Returns the order detail reply unchecked.
            suning_api_sdk.BizRequest.CustomTransactionRequest.OrderGetRequest request = new suning_api_sdk.BizRequest.CustomTransactionRequest.OrderGetRequest();
            request.orderCode = orderCode;
            suning_api_sdk.BizResponse.CustomTransactionResponse.OrderGetResponse response = TopClient.Execute(request);
            return response;
        }

        /// <summary>
        /// 订单查询
        /// </summary>
        /// <param name="startTime">查询起始时间</param>
        /// <param name="endTime">查询结束时间</param>
        /// <param name="orderStatus">查询条件订单状态（15：等待付款；10：已付款/等待发货；05：确认收货/待发货；30：商品已送出；45：确认收货；55：交易成功；59：交易成功(已完成)；40：交易关闭(已过退货期，不能再次申请退款退货)；60：交易关闭(未付款订单)；99：订单全部商品关闭）</param>
        /// <returns></returns>
        public List<OrderQuery> GetOrders(DateTime startTime, DateTime endTime, string orderStatus)
        {
            // Only the date part of each bound is sent, so a startTime at 23:30 covers its whole
            // day. Page 1 only, 50 rows at most, and respError is not checked.
            OrderQueryRequest request = new OrderQueryRequest();
            request.startTime = startTime.ToString("yyyy-MM-dd");
            request.endTime = endTime.ToString("yyyy-MM-dd");
            request.orderStatus = orderStatus;
            request.pageNo = 1;
            request.pageSize = _pageSize;
            OrderQueryResponse response = TopClient.Execute(request);
            return response.orderQuery;
        }

        /// <summary>
        /// 订单编码查询
        /// </summary>
        /// <param name="startTime">查询起始时间</param>
        /// <param name="endTime">查询结束时间</param>
        /// <param name="orderStatus">查询条件订单状态（15：等待付款；10：已付款/等待发货；05：确认收货/待发货；30：商品已送出；45：确认收货；55：交易成功；59：交易成功(已完成)；40：交易关闭(已过退货期，不能再次申请退款退货)；60：交易关闭(未付款订单)；99：订单全部商品关闭）</param>
        /// <returns></returns>
        public List<string> GetOrderCodes(DateTime startTime, DateTime endTime, string orderStatus)
        {
            // Dates are sent without time of day and no paging is set. The reply's code list is
            // returned without checking respError.
            suning_api_sdk.BizRequest.CustomTransactionRequest.OrdercodeQueryRequest request = new suning_api_sdk.BizRequest.CustomTransactionRequest.OrdercodeQueryRequest();
            request.startTime = startTime.ToString("yyyy-MM-dd");
            request.endTime = endTime.ToString("yyyy-MM-dd");
            request.orderStatus = orderStatus;
            suning_api_sdk.BizResponse.CustomTransactionResponse.OrdercodeQueryResponse response = TopClient.Execute(request);
            return response.orderCode;
        }

        /// <summary>
        /// 增量订单编码查询
        /// </summary>
        /// <param name="startTime">查询起始时间</param>
        /// <param name="endTime">查询结束时间</param>
        /// <param name="orderStatus">查询条件订单状态（15：等待付款；10：已付款/等待发货；05：确认收货/待发货；30：商品已送出；45：确认收货；55：交易成功；59：交易成功(已完成)；40：交易关闭(已过退货期，不能再次申请退款退货)；60：交易关闭(未付款订单)；99：订单全部商品关闭）</param>
        /// <returns></returns>
        public List<OrderQuery> GetIncrementalOrders(DateTime startTime, DateTime endTime, string orderStatus)
        {

            // orderStatus is sent as the order-line status filter. Dates go out without time of
            // day, page 1 only, and the reply is unchecked.
            suning_api_sdk.BizRequest.CustomTransactionRequest.OrdQueryRequest request = new suning_api_sdk.BizRequest.CustomTransactionRequest.OrdQueryRequest();
            request.startTime = startTime.ToString("yyyy-MM-dd");
            request.endTime = endTime.ToString("yyyy-MM-dd");
            request.orderLineStatus = orderStatus;
            request.pageNo = 1;
            request.pageSize = _pageSize;
            suning_api_sdk.BizResponse.CustomTransactionResponse.OrdQueryResponse response = TopClient.Execute(request);

            return response.orderQuery;
        }
        #endregion 查询订单

        #region 发货
        /// <summary>
        /// 发货
        /// </summary>
        /// <param name="orderCode"></param>
        /// <param name="expressNo"></param>
        /// <param name="expressCompanyCode"></param>
        /// <param name="deliveryTime"></param>
        /// <returns></returns>
        public Response OrderDeliverySend(string orderCode, string expressNo, string expressCompanyCode, DateTime deliveryTime)
        {
            // deliveryTime is sent as yyyy-MM-dd HH:mm:ss in 24-hour form, so 2:05 pm becomes
            // 14:05:00. On error ErrMsg is copied as is, so here it may be null, unlike in the
            // other methods.
            Response rsp = new Response();
            OrderdeliveryAddRequest request = new OrderdeliveryAddRequest();
            request.orderCode = orderCode;
            request.expressNo = expressNo;
            request.expressCompanyCode = expressCompanyCode;
            request.deliveryTime = deliveryTime.ToString("yyyy-MM-dd HH:mm:ss");
            OrderdeliveryAddResponse response = TopClient.Execute(request);
            if (response.respError != null)
            {
                rsp.ErrCode = response.respError.error_code;
                rsp.IsError = true;
                rsp.ErrMsg = response.respError.error_msg;
            }
            return rsp;
        }
        #endregion 发货

        #region 查询苏宁我的易购订单
        /// <summary>
        /// 苏宁我的易购订单列表查询
        /// </summary>
        /// <param name="orderStatus">订单状态（05：待发货、10:已付款、15：等待付款、DP：待配货）</param>
        /// <returns></returns>
        public List<QueryOrd> GetSellOffOrders(string orderStatus)
        {
            // Lists order items in the given status from 25 days ago up to now for the configured
            // supplier. A page-1 error yields an empty list and later page errors are skipped, all
            // without mail or log.
            List<QueryOrd> queryOrds = new List<QueryOrd>();

            suning_api_sdk.BizRequest.CustomSelfmarketRequest.OrdQueryRequest request = new suning_api_sdk.BizRequest.CustomSelfmarketRequest.OrdQueryRequest();

            DateTime dateTime = DateTime.Now;
            // The window runs from exactly 25 days before now to now, both read from the local
            // clock at call time.
            dateTime = dateTime.AddDays(-25);
            string startTime = dateTime.ToString("yyyy/MM/dd HH: mm:ss");

            dateTime = DateTime.Now;
            string endTime = dateTime.ToString("yyyy/MM/dd HH: mm:ss");

            request.orderItemStatus = orderStatus;
            request.pageNo = 1;
            request.pageSize = _pageSize;
            request.startTime = startTime;
            request.endTime = endTime;
            request.supplierCode = SuNingOSSetting.supplierCode;
            suning_api_sdk.BizResponse.CustomSelfmarketResponse.OrdQueryResponse response = TopClient.Execute(request);
            // Read before the error check, but only used when page 1 succeeded.
            ResponseHead RespHead = response.respHead;
            if (response.respError == null)
            {
                queryOrds.AddRange(response.queryOrd);

                // Same request object reused, with pages fetched one after another.
                for (int i = 2; i <= RespHead.pageTotal; i++)
                {
                    request.orderItemStatus = orderStatus;
                    request.pageNo = i;
                    request.pageSize = _pageSize;
                    request.startTime = startTime;
                    request.endTime = endTime;
                    request.supplierCode = SuNingOSSetting.supplierCode;
                    response = TopClient.Execute(request);
                    if (response.respError == null)
                    {
                        queryOrds.AddRange(response.queryOrd);

                    }
                    else
                    {
                    }
                }

            }
            return queryOrds;
        }
        public List<Order> GetSellOffOrdersII(string orderStatus)
        {
            // Lists order codes in the given status over the last two days and wraps each in an
            // Order with only deal_code set. Page 1 is tried up to five times; later pages are
            // tried once and their failures skipped silently. Any exception outside the retry loop
            // is mailed and logged with the "F" flag, and the orders gathered so far are still
            // returned.
            string errMsg = string.Empty;

            List<Order> Orders = new List<Order>();

            // Starts as an empty reply object, so the catch block has an object to serialise even
            // if no call returned.
            suning_api_sdk.BizResponse.CustomSelfmarketResponse.OrdercodeQueryResponse response = new suning_api_sdk.BizResponse.CustomSelfmarketResponse.OrdercodeQueryResponse();

            try
            {
                suning_api_sdk.BizRequest.CustomSelfmarketRequest.OrdercodeQueryRequest request = new suning_api_sdk.BizRequest.CustomSelfmarketRequest.OrdercodeQueryRequest();

                DateTime dateTime = DateTime.Now;
                // Two-day window on the local clock, formatted with seconds.
                dateTime = dateTime.AddDays(-2);

                string startTime = dateTime.ToString("yyyy-MM-dd HH:mm:ss");

                dateTime = DateTime.Now;
                string endTime = dateTime.ToString("yyyy-MM-dd HH:mm:ss");

                request.startTime = startTime;
                request.endTime = endTime;
                request.orderStatus = orderStatus;
                request.pageNo = 1;
                request.pageSize = _pageSize;
                request.supplierCode = SuNingOSSetting.supplierCode;

                #region 异常处理

                // Counts failed attempts; a success or the fifth failure ends the loop. Example:
                // errors on attempts 1 and 2 and success on 3 leave counter at 2 and isRight true.
                // errMsg keeps the last failure's text for the mail.
                bool isRight = false;
                int counter = 0;
                while (!isRight && counter < 5)
                {
                    try
                    {
                        response = TopClient.Execute(request);
                        if (response.respError != null)
                        {
                            errMsg = response.respError.error_msg;
                            counter += 1;
                        }
                        else
                        {
                            isRight = true;
                            errMsg = "";
                        }
                    }
                    catch (Exception ex)
                    {
                        counter += 1;
                        errMsg = ex.Message.ToString();
                    }
                }

                #endregion 异常处理

                // Taken from the last reply of the retry loop, so a reply that still carries an
                // error decides the branch below.
                ResponseHead RespHead = response.respHead;

                if (response.respError == null)
                {
                    // Only the order code is copied; every other Order field stays at its default.
                    foreach (QueryOrdercode qc in response.queryOrdercode)
                    {
                        Order order = new Order();
                        order.deal_code = qc.orderCode;
                        Orders.Add(order);
                    }

                    for (int i = 2; i <= RespHead.pageTotal; i++)
                    {
                        request.orderStatus = orderStatus;
                        request.pageNo = i;
                        request.pageSize = _pageSize;
                        request.startTime = startTime;
                        request.endTime = endTime;
                        request.supplierCode = SuNingOSSetting.supplierCode;
                        response = TopClient.Execute(request);
                        if (response.respError == null)
                        {
                            foreach (QueryOrdercode qc in response.queryOrdercode)
                            {
                                Order order = new Order();
                                order.deal_code = qc.orderCode;
                                Orders.Add(order);
                            }
                        }
                        else
                        {

                        }
                    }
                }
                else
                {
                    // A failure after the retries is mailed unless its code is the no-result one.
                    if (response.respError.error_code != "biz.handler.data-get:no-result")
                    {
                        Tools.Instance.ErrSendMail(new Response(response.ToJson(), errMsg, response.respError.error_code, response.respError.error_code, response.respError.error_msg, @"GetSellOffOrdersII:" + orderStatus, SuNingOSSetting.UNION_MALL_ID + "下载订单列表失败", true), SuNingOSSetting.UNION_MALL_ID);
                    }

                }
            }
            catch (Exception ex)
            {
                // Builds the mail from the last reply held, with the last retry message or error
                // text joined to the exception text by a bar.
                Tools.Instance.ErrSendMail(new Response(response.ToJson() == null ? "" : response.ToJson(), errMsg, "", "", response.respError == null || response.respError.error_msg == null ? errMsg + "|" + ex.Message : response.respError.error_msg + "|" + ex.Message, @"GetSellOffOrdersII:" + orderStatus, SuNingOSSetting.UNION_MALL_ID + "下载订单列表失败", true), SuNingOSSetting.UNION_MALL_ID);
                // The same failure also goes to the Handler log with the "F" flag.
                base.Log(SuNingOSSetting.UNION_MALL_ID + "下载订单列表失败。错误信息：" + errMsg + "|" + ex.Message, @"F");
            }


            return Orders;

        }

        /// <summary>
        /// 苏宁我的易购订单详情
        /// </summary>
        /// <param name="orderID">订单编码</param>
        /// <returns></returns>
        public suning_api_sdk.BizResponse.CustomSelfmarketResponse.OrderGetResponse GetSaleOffOrder(string orderID)
        {
            // The request is built once and reused unchanged for every attempt below.
            suning_api_sdk.BizRequest.CustomSelfmarketRequest.OrderGetRequest request = new suning_api_sdk.BizRequest.CustomSelfmarketRequest.OrderGetRequest();
            request.orderCode = orderID;
            request.supplierCode = SuNingOSSetting.supplierCode;
            suning_api_sdk.BizResponse.CustomSelfmarketResponse.OrderGetResponse response = new suning_api_sdk.BizResponse.CustomSelfmarketResponse.OrderGetResponse();

            #region 异常处理
            string errMsg = string.Empty;
            bool isRight = false;
            int counter = 0;
            // Up to five attempts are made with no pause between them. A null reply, an error
            // reply and an exception each count as one failure. The caller always gets the last
            // reply, which may carry respError, or be null if no attempt returned a usable
            // reply.
            while (!isRight && counter < 5)
            {
                try
                {
                    response = TopClient.Execute(request);
                    if (response == null || response.respError != null)
                    {
                        counter += 1;
                        errMsg = response == null ? orderID + "请求订单明细返回结果为空" : response.respError.error_msg;
                    }
                    else
                    {
                        isRight = true;
                        errMsg = "";
                    }
                }
                catch (Exception ev)
                {
                    errMsg = ev.ToString();
                    counter += 1;
                }
            }
            #endregion 异常处理

            // If all five attempts threw, response is still the empty reply object created above.
            // It is replaced by null so callers do not take it for a real, error-free order.
            if (!isRight && response != null && response.respError == null)
            {
                response = null;
            }

            return response;
        }
        #endregion 查询苏宁我的易购订单

        #region 发货

        /// <summary>
        /// 苏宁我的易购发货
        /// </summary>
        /// <param name="orderID">订单编码</param>
        /// <returns></returns>
        public Response sendSellOffOrder(string orderID, string expressNo, string expressCompCode, string orderRefer)
        {
            // Splits the comma-separated order item ids and skips empty pieces, so "A,,B," handles
            // A and B. For each id it creates an electronic sheet, then reacts to the reply's
            // error code. Messages accumulate across ids into one Response, and IsError is set at
            // the end if any code was appended.
            Response rsp = new Response();

            string[] arrOrderId = orderID.Split(',');

            foreach (string str_orderId in arrOrderId)
            {

                // A trailing comma or ",," produces empty pieces, which are skipped without any
                // request.
                if (str_orderId.Length == 0)
                {
                    continue;
                }

                bool isRight = false;
                int counter = 0;
                // The empty reply object is kept if all four attempts return null, so the
                // respError check below reads this object rather than a null.
                ElectronicsheetAddResponse response = new ElectronicsheetAddResponse();
                // Up to four attempts. Only a null reply counts as a failure and triggers a
                // two-second wait; any non-null reply, with or without respError, stops the loop.
                // Exceptions from Execute are not caught here and end the whole method.
                while (!isRight && counter < 4)
                {
                    ElectronicsheetAddRequest request = new ElectronicsheetAddRequest();
                    request.orderItemNo = str_orderId;
                    request.supplierCode = SuNingOSSetting.supplierCode;
                    ElectronicsheetAddResponse localRes = TopClient.Execute(request);
                    if (localRes == null)
                    {
                        isRight = false;
                        counter++;

                        // Busy wait that keeps pumping Windows Forms messages, as in
                        // SaleOffItemAdd.
                        DateTime _dt = DateTime.Now.AddSeconds(2);
                        while (_dt.Ticks > System.DateTime.Now.Ticks)
                        {
                            Application.DoEvents();
                        }
                    }
                    else
                    {
                        isRight = true;
                        response = localRes;
                    }
                }

                // After four null replies the id is noted as failed, and the empty reply object
                // then goes through the error checks below.
                if (!isRight)
                {
                    rsp.ErrCode = rsp.ErrCode + "发货失败";
                    rsp.ErrMsg = rsp.ErrMsg + "订单" + str_orderId + "发货返回结果为空";
                }

                if (response.respError != null)
                {
                    // Codes are matched by substring, and "117" is tested before "113", so a code
                    // containing both takes this branch. Here the delivery is updated with the
                    // given express number and company instead. If that update fails, ErrCode is
                    // overwritten with the update's result rather than appended to.
                    if (response.respError.error_code.Contains("117"))
                    {
                        OrderDeliverModifyRequest request = new OrderDeliverModifyRequest();
                        request.orderItemId = str_orderId;
                        request.expressNo = expressNo;
                        request.expressCompCode = expressCompCode;
                        request.supplierCode = SuNingOSSetting.supplierCode;
                        OrderDeliverModifyResponse modifyResponse = TopClient.Execute(request);

                        if (modifyResponse.respError != null)
                        {
                            rsp.ErrCode = modifyResponse.result;
                        }

                    }
                    else if (response.respError.error_code.Contains("113"))
                    {
                        // Looks up the whole order by orderRefer, not by the item id, to find out
                        // why the sheet was refused.
                        suning_api_sdk.BizRequest.CustomSelfmarketRequest.OrderGetRequest request = new suning_api_sdk.BizRequest.CustomSelfmarketRequest.OrderGetRequest();
                        request.orderCode = orderRefer;
                        request.supplierCode = SuNingOSSetting.supplierCode;
                        suning_api_sdk.BizResponse.CustomSelfmarketResponse.OrderGetResponse orderResponse = TopClient.Execute(request);

                        // Statuses 20, 21 and 30 are tagged as already shipped; the order reply's
                        // respError is not consulted in this branch.
                        if (orderResponse.status == "20" || orderResponse.status == "21" || orderResponse.status == "30") //已送货
                        {
                            // ErrCode is left alone only when it already equals the bare tag;
                            // otherwise the tag is appended with a bar, so "" becomes "订单已发货|".
                            if (rsp.ErrCode == "订单已发货")
                            {
                                rsp.ErrCode = "订单已发货";
                            }
                            else
                            {
                                rsp.ErrCode = rsp.ErrCode + "订单已发货|";
                            }
                            // Each id adds its own status text to ErrMsg, so the message lists
                            // every id handled in this branch.
                            rsp.ErrMsg = rsp.ErrMsg + "订单" + str_orderId + "状态：" + orderResponse.status;
                        }
                        else if (orderResponse.status == "40") //交易关闭
                        {
                            if (rsp.ErrCode == "订单已关闭")
                            {
                                rsp.ErrCode = "订单已关闭";
                            }
                            else
                            {
                                rsp.ErrCode = rsp.ErrCode + "订单已关闭|";
                            }
                            rsp.ErrMsg = rsp.ErrMsg + "订单" + str_orderId + "状态：" + orderResponse.status;
                        }
                        else
                        {
                            if (orderResponse.respError != null)
                            {
                                // Error codes containing "Order delivered!" are not reported.
                                if (!orderResponse.respError.error_code.Contains("Order delivered!"))
                                {
                                    rsp.ErrCode = rsp.ErrCode + orderResponse.respError.error_code;
                                    rsp.ErrMsg = rsp.ErrMsg + orderResponse.respError.error_msg;
                                }
                            }
                            else
                            {
                                // No error and an unhandled status: a failure tag and the status
                                // go into the messages.
                                rsp.ErrCode += "发货失败";
                                rsp.ErrMsg = rsp.ErrMsg + "订单状态：" + orderResponse.status;
                            }
                        }
                    }
                    else
                    {
                        // Any other sheet error is appended unless its code contains "Order
                        // delivered!".
                        if (!response.respError.error_code.Contains("Order delivered!"))
                        {
                            rsp.ErrCode = rsp.ErrCode + response.respError.error_code;
                            rsp.ErrMsg = rsp.ErrMsg + response.respError.error_msg;
                        }
                    }
                }
            }
            // One flag covers the whole batch: a code from any single id marks the result as
            // failed even when other ids succeeded, and ErrMsg shows which ids were involved.
            if (rsp.ErrCode.Length > 0)
            {
                rsp.IsError = true;
            }

            return rsp;
        }
        #endregion 发货

        #region 查询类目属性
        /// <summary>
        /// 查询类目属性
        /// </summary>
        /// <param name="CategoryCode">类目编码</param>
        /// <returns></returns>
        public List<ItemparametersQuery> GetItemParameters(string CategoryCode)
        {
            // Collects every page of property definitions for the category on target channel "1".
            // Unlike most lists here, a page-1 failure returns null rather than an empty list,
            // after logging, storing the message in errRsp and mailing it. Later page failures are
            // skipped silently.
            List<ItemparametersQuery> itemParameterss = new List<ItemparametersQuery>();
            ItemparametersQueryRequest request = new ItemparametersQueryRequest();
            request.pageNo = 1;
            request.pageSize = _pageSize;
            request.categoryCode = CategoryCode;
            request.targetChannel = "1";
            ItemparametersQueryResponse response = TopClient.Execute(request);
            // Read before the error check, but only used when page 1 succeeded.
            ResponseHead RespHead = response.respHead;

            if (response.respError == null)
            {
                itemParameterss.AddRange(response.itemParameters);

                // Same request object reused; only pageNo changes between pages.
                for (int i = 2; i <= RespHead.pageTotal; i++)
                {
                    request.pageNo = i;
                    request.pageSize = _pageSize;
                    request.categoryCode = CategoryCode;
                    response = TopClient.Execute(request);
                    if (response.respError == null)
                    {
                        itemParameterss.AddRange(response.itemParameters);

                    }
                    else
                    {
                    }
                }
                return itemParameterss;
            }
            else
            {
                // Logged with the "F" flag before errRsp is rebuilt with the same text in all four
                // message fields.
                Log("找不到Category " + CategoryCode + "的propertys", "F");
                errRsp = new Response();
                errRsp.IsError = true;
                errRsp.ErrCode = "找不到Category " + CategoryCode + "的propertys";
                errRsp.ErrMsg = "找不到Category " + CategoryCode + "的propertys";
                errRsp.SubErrCode = "找不到Category " + CategoryCode + "的propertys";
                errRsp.SubErrMsg = "找不到Category " + CategoryCode + "的propertys";
                if (errRsp.IsError)
                {
                    Tools.Instance.ErrSendMail(errRsp, SuNingOSSetting.UNION_MALL_ID);
                }

                return null;
            }
        }
        #endregion 查询类目属性

        #region 查询苏宁类目
        /// <summary>
        /// 查询苏宁类目
        /// </summary>
        /// <param name="categoryName">categoryName</param>
        /// <returns></returns>
        public List<CategoryQuery> GetCategory(string categoryName)
        {
            // Collects every page of categories matching the name, with the same failure pattern
            // as GetItemParameters: null on a page-1 failure after the log, errRsp and mail, and
            // silent skips for later pages.
            List<CategoryQuery> CategoryQuerys = new List<CategoryQuery>();
            CategoryQueryRequest request = new CategoryQueryRequest();
            request.categoryName = categoryName;
            request.pageNo = 1;
            request.pageSize = _pageSize;

            CategoryQueryResponse response = TopClient.Execute(request);
            // Read before the error check, but only used when page 1 succeeded.
            ResponseHead RespHead = response.respHead;

            if (response.respError == null)
            {
                CategoryQuerys.AddRange(response.category);

                for (int i = 2; i <= RespHead.pageTotal; i++)
                {
                    request.categoryName = categoryName;
                    request.pageNo = i;
                    request.pageSize = _pageSize;

                    response = TopClient.Execute(request);
                    if (response.respError == null)
                    {
                        CategoryQuerys.AddRange(response.category);

                    }
                    else
                    {
                    }
                }
                return CategoryQuerys;
            }
            else
            {
                Log("找不到Category " + categoryName, "F");
                errRsp = new Response();
                errRsp.IsError = true;
                errRsp.ErrCode = "找不到Category" + categoryName;
                errRsp.ErrMsg = "找不到Category" + categoryName;
                errRsp.SubErrCode = "找不到Category" + categoryName;
                errRsp.SubErrMsg = "找不到Category" + categoryName;
                if (errRsp.IsError)
                {
                    Tools.Instance.ErrSendMail(errRsp, SuNingOSSetting.UNION_MALL_ID);
                }
                return null;
            }
        }
        #endregion 查询苏宁类目
    }
}
