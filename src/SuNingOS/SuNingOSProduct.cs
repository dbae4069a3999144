/*
 * Pushes a style's listing data and stock levels to a marketplace through SuNingOSAPI, and pulls
 * inventory back into the database. itemAdd builds and submits a complete listing. ItemModify
 * rewrites the text, images and detail modules of a listing that already exists. UpdateOnhand
 * picks UpdateSkuQuantity for a single SKU or updateStyleInvy for a whole style, and both end in
 * SkuUpdate. Descriptions pass through CheckHtml, which swaps matched image links for uploaded
 * ones and records each mapping through stored procedures so a link found again can be reused.
 * ExportExcel and MergeCell write DataTables to workbooks through Excel interop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnionMallBll;
using UnionMallEntity;
using System.Collections;
using Tiger.Common;
using LeFeng.POP.OpenAPI;
using System.Data;
using System.Threading;
using Newtonsoft.Json.Linq;
using suning_api_sdk.BizRequest.CustomSaleoffRequest;
using suning_api_sdk.BizRequest.CustomOtoRequest;

namespace UnionMallSync.SuNingOS
{
    /// <summary>
    /// Implements ISyncProduct for this marketplace. Of the interface members, only
    /// UpdateOnhand(string) does work. The other public methods here carry the listing, stock and
    /// export logic and can be called directly.
    /// </summary>
    public class SuNingOSProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Receives the error code that updateStyleInvy writes back by ref. UpdateSkuQuantity takes
        /// it by ref but leaves it unchanged. Because it is an instance field shared by every
        /// UpdateOnhand call on this object, each call overwrites what the previous one left.
        /// </summary>
        private string Errmsg = string.Empty;

        #region ISyncProduct 成员

        /// <summary>
        /// Each interface member that only throws NotSupportedException means the operation isn't
        /// offered for this channel. A caller that reaches one gets the exception instead of a
        /// silent no-op.
        /// </summary>
        public void DownloadSku()
        {
            throw new NotSupportedException();
        }

        public void DownloadSku(string type)
        {
            throw new NotSupportedException();
        }

        public void FreeShipping()
        {
            throw new NotSupportedException();
        }

        public void FreeShipping(string styleID)
        {
            throw new NotSupportedException();
        }

        public string GetHtml(string styleID)
        {
            throw new NotSupportedException();
        }

        public string GetImgUrl(string filename, string name)
        {
            throw new NotSupportedException();
        }

        public System.Collections.IDictionary GetStylItem(string styleID)
        {
            throw new NotSupportedException();
        }

        public void Shipping()
        {
            throw new NotSupportedException();
        }

        public void Shipping(string styleID)
        {
            throw new NotSupportedException();
        }

        public void UpdateCategory(string styleID)
        {
            throw new NotSupportedException();
        }

        public void UpdateDesc()
        {
            throw new NotSupportedException();
        }

        public void UpdateDesc(string styleID)
        {
            throw new NotSupportedException();
        }

        public void UpdateImage(string styleID)
        {
            throw new NotSupportedException();
        }

        public void UpdateImageByProp(string styleID)
        {
            throw new NotSupportedException();
        }

        public void UpdateImageByProp()
        {
            throw new NotSupportedException();
        }

        public void UpdateOnhand()
        {
            throw new NotSupportedException();
        }

        public void UpdateOnhand(string styleID)
        {

            // Dispatch is decided purely by length. A 15-character ID is handled as one SKU code,
            // and UpdateSkuQuantity reads its first 11 characters as the style. Any other length
            // is handled as a style, and every stocked SKU of every matching listing is pushed. A
            // null ID throws on Length before anything is sent.
            if (styleID.Length == 15)
            {
                // With increment "2", the stock path sends each SKU's Onhand unchanged rather than
                // one less. The same "2" is forwarded to SkuUpdate as invType.
                UpdateSkuQuantity(styleID, "2", ref Errmsg);
            }
            else
            {
                updateStyleInvy(styleID, "2", ref Errmsg);
            }
        }

        public void UpdatePrice()
        {
            throw new NotSupportedException();
        }

        public void UpdatePrice(string styleID)
        {
            throw new NotSupportedException();
        }

        public void UpdateProperties(string styleID)
        {
            throw new NotSupportedException();
        }

        public void UploadProduct()
        {
            throw new NotSupportedException();
        }

        public void UploadProduct(string styleID)
        {

            throw new NotSupportedException();
        }

        #endregion



        /// <summary>
        /// 添加商品
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public Response itemAdd(string styleID)
        {

            #region 初始化
            // Gathers category, title, selling point, description, images, detail modules, SKU
            // children and properties, then submits them in one SaleOffItemAdd call. Validation
            // failures return a Response with IsError set instead of throwing. This path only logs
            // them, and mail is left to callers such as updateStyleInvy.
            Response response = new Response();
            ItemAddRequest request = new ItemAddRequest();
            string appMethodName = request.GetAppMethod();

            ///更新分类
            string ApiCategoryId = UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(SuNingOSSetting.UNION_MALL_ID, styleID);
            // An empty category is turned into "999" so that the single check below rejects both a
            // style with no mapping and one mapped to "999".
            if (String.IsNullOrEmpty(ApiCategoryId))
            {
                ApiCategoryId = "999";
            }

            if (ApiCategoryId == "999")
            {
                Log(styleID + "没有选择" + SuNingOSSetting.UNION_MALL_NAME + "Category", "F");
                response.IsError = true;
                response.ErrMsg = "itemAdd 没有选择" + SuNingOSSetting.UNION_MALL_NAME + "Category";
                response.MailTitle = "itemAdd 没有选择" + SuNingOSSetting.UNION_MALL_NAME + "Category";
                response.Parameter = styleID;
                return response;
            }


            string salePrice, costprice, title, shortTitle, parentProdId, description, style_color;
            // The price is formatted with two decimals; for example, 199.5 becomes "199.50".
            // costprice is the same string, and it is what request.price receives.
            salePrice = UMProductBLL.Instance.GetstyleOriPrice(SuNingOSSetting.UNION_MALL_ID, styleID).ToString("f2");
            costprice = salePrice;
            title = string.Empty;
            parentProdId = string.Empty;
            style_color = string.Empty;
            description = string.Empty;
            shortTitle = string.Empty;

            // The back-order date is used only by GetTitle when the fallback title is built.
            string backdate = UnionMallBll.UMProductBLL.Instance.GetStyleBackOrderDate(styleID);
            ///临时商品标题
            if (String.IsNullOrEmpty(title))
            {
                title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(SuNingOSSetting.UNION_MALL_ID, styleID, 0, 0);
            }

            ///读取商品中文标题
            if (String.IsNullOrEmpty(title))
            {
                // The fallback title is the title head, the style name and the first eight
                // characters of styleID, so the ID must have at least eight characters. GetTitle
                // then reworks that text together with the prices, the back-order date and the ID.
                title = UMProductBLL.Instance.GetStyleTitleHead(styleID, SuNingOSSetting.UNION_MALL_ID) + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
                title = Tools.Instance.GetTitle(SuNingOSSetting.UNION_MALL_ID, title, salePrice, costprice, backdate, styleID);
            }

            ///备案标题
            parentProdId = UMProductBLL.Instance.GetStyleTitleHead(styleID, SuNingOSSetting.UNION_MALL_ID) + UMProductBLL.Instance.GetStyleName(styleID) + styleID;

            ///商品图颜色
            if (String.IsNullOrEmpty(style_color))
                style_color = UnionMallBll.UMProductBLL.Instance.GetStyleSetting(SuNingOSSetting.UNION_MALL_ID, styleID, "UpdateImage");
            // The picture colour comes from the style's "UpdateImage" setting first. If that is
            // empty, the style's default colour is used. Every main image below is looked up in
            // this colour.
            if (String.IsNullOrEmpty(style_color))
                style_color = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            ///商品详细描述
            description = UMProductBLL.GetHtmlDesc(SuNingOSSetting.UNION_MALL_ID, styleID, "", "", true);

            // CheckHtml sets exists when an image upload returned nothing. In that case a second
            // pass gives the links still left one more try, and the text from the second pass is
            // kept whatever its outcome.
            bool exists = false;
            description = CheckHtml(description, ref exists);
            if (exists)
                description = CheckHtml(description, ref exists);
            // The description is sent as Base64 of its UTF-8 bytes. The same string goes into
            // request.introduction and into the product-details detail module.
            byte[] descriptionBytes = System.Text.Encoding.UTF8.GetBytes(description);
            string introduction = System.Convert.ToBase64String(descriptionBytes);

            ///卖点
            if (String.IsNullOrEmpty(shortTitle))
            {
                // The selling-point lookups use the first 11 characters of styleID, so a shorter
                // ID throws here.
                shortTitle = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(SuNingOSSetting.UNION_MALL_ID, styleID.Substring(0, 11), 1, 0);
            }
            if (String.IsNullOrEmpty(shortTitle))
            {
                string styleDesc = UMProductBLL.Instance.GetStyleDesc(styleID.Substring(0, 11));
                // A description within 60 units, as measured by Tools.GetLength, is used whole.
                // "\r\n" is removed before lone "\r" and "\n" so that each Windows line break
                // disappears as a pair. A longer description is cut by GetSellPoint to 60 instead.
                if (Tools.Instance.GetLength(styleDesc) <= 60)
                {
                    shortTitle = styleDesc;
                    shortTitle = shortTitle.Replace("\r\n", "");
                    shortTitle = shortTitle.Replace("\r", "");
                    shortTitle = shortTitle.Replace("\n", "");
                }
                else
                {
                    shortTitle = Tools.Instance.GetSellPoint(styleDesc, 60);
                }
            }
            // This final cap also covers a selling point that came from GetStyleTitleSpecial, so
            // sellPoint stays within 60 by GetLength's measure whatever its source.
            if (Tools.Instance.GetLength(shortTitle) > 60)
            {
                shortTitle = Tools.Instance.GetSellPoint(shortTitle, 60);
            }
            #endregion

            // productName and itemCode both carry styleID. request.price gets costprice, which
            // equals the formatted sale price.
            request.categoryCode = ApiCategoryId;
            request.brandCode = SuNingOSSetting.BrandCode;
            request.cmTitle = title;
            request.sellPoint = shortTitle;
            request.price = costprice;
            request.productName = styleID;
            request.introduction = introduction;
            request.itemCode = styleID;

            ///商品图
            string imagesrc1 = Tools.GetPhotoPath(SuNingOSSetting.UNION_MALL_ID, styleID, style_color, 1, false, "");
            string imagesrc2 = Tools.GetPhotoPath(SuNingOSSetting.UNION_MALL_ID, styleID, style_color, 2, false, "");
            string imagesrc3 = Tools.GetPhotoPath(SuNingOSSetting.UNION_MALL_ID, styleID, style_color, 3, false, "");
            string imagesrc4 = Tools.GetPhotoPath(SuNingOSSetting.UNION_MALL_ID, styleID, style_color, 4, false, "");
            string imagesrc5 = Tools.GetPhotoPath(SuNingOSSetting.UNION_MALL_ID, styleID, style_color, 5, false, "");
            string svpic = Tools.GetPhotoPPWWZZ(SuNingOSSetting.UNION_MALL_ID, styleID, style_color, UMTools.photoModules.spsm.ToString());
            string ltpic = Tools.GetPhotoPPWWZZ(SuNingOSSetting.UNION_MALL_ID, styleID, style_color, UMTools.photoModules.sthb.ToString());

            // Each local path is uploaded by PicAddII one after another. The returned strings go
            // into the request unchanged, so an empty return leaves that image field empty.
            imagesrc1 = SuNingOSAPI.Instance.PicAddII(imagesrc1);

            imagesrc2 = SuNingOSAPI.Instance.PicAddII(imagesrc2);

            imagesrc3 = SuNingOSAPI.Instance.PicAddII(imagesrc3);

            imagesrc4 = SuNingOSAPI.Instance.PicAddII(imagesrc4);

            imagesrc5 = SuNingOSAPI.Instance.PicAddII(imagesrc5);

            svpic = SuNingOSAPI.Instance.PicAddII(svpic);

            ltpic = SuNingOSAPI.Instance.PicAddII(ltpic);

            request.supplierImg1Url = imagesrc1;
            request.supplierImg2Url = imagesrc2;
            request.supplierImg3Url = imagesrc3;
            request.supplierImg4Url = imagesrc4;
            request.supplierImg5Url = imagesrc5;
            // svpic fills barpic here and is also reused as barpicX on every child item built
            // below.
            request.barpic = svpic;
            request.ltpic = ltpic;

            List<suning_api_sdk.Models.CustomSaleoffModel.ItemAddDetailModuleReq> detailModules = new List<suning_api_sdk.Models.CustomSaleoffModel.ItemAddDetailModuleReq>();
            // Detail-module templates depend on the category. When the lookup returns null, the
            // request gets an empty module list.
            List<suning_api_sdk.Models.CustomItemModel.ModuleTempletGetModuleRes> modules = SuNingOSAPI.Instance.GetDetailModels(ApiCategoryId);
            if (modules != null)
            {
                foreach (suning_api_sdk.Models.CustomItemModel.ModuleTempletGetModuleRes module in modules)
                {
                    suning_api_sdk.Models.CustomSaleoffModel.ItemAddDetailModuleReq detailModule = new suning_api_sdk.Models.CustomSaleoffModel.ItemAddDetailModuleReq();
                    detailModule.moduleId = module.moduleId;
                    detailModule.moduleName = module.moduleName;
                    // num is the second '_'-separated part of moduleId; for example, "m_3" gives
                    // "3". A moduleId without '_' throws IndexOutOfRangeException.
                    detailModule.num = module.moduleId.Split(new char[] { '_' })[1];
                    detailModule.type = "cat_mod";
                    // Only the module named "商品详情" (product details) carries the Base64
                    // description. Every other module is sent with empty content.
                    if (module.moduleName == "商品详情")
                    {
                        detailModule.content = introduction;
                    }
                    else
                    {
                        detailModule.content = "";
                    }
                    detailModules.Add(detailModule);
                }
            }
            request.detailModule = detailModules;

            #region 获取skun
            List<suning_api_sdk.Models.CustomSaleoffModel.ItemAddChildItemReq> childItems = new List<suning_api_sdk.Models.CustomSaleoffModel.ItemAddChildItemReq>();
            // Only SKUs that GetStyleWSInvy returns for this style become child items.
            List<UmSkun> onhandSkuns = UMProductBLL.Instance.GetStyleWSInvy(styleID, SuNingOSSetting.UNION_MALL_ID, 2);
            // The colour and size pools are changed inside the loop below. An SKU's ColorID or
            // SizeID is written into the first free entry, so later SKUs with the same colour or
            // size find that entry already claimed.
            List<UseColor> useColors = SuNingOSAPI.Instance.GetUserColors();
            List<UseSize> useSizes = SuNingOSAPI.Instance.GetUserSizes(ApiCategoryId);
            foreach (UmSkun onhandSku in onhandSkuns)
            {
                suning_api_sdk.Models.CustomSaleoffModel.ItemAddChildItemReq childitem = new suning_api_sdk.Models.CustomSaleoffModel.ItemAddChildItemReq();
                // Each SKU's own picture is image position 6 in that SKU's colour. It is uploaded
                // separately from the style images.
                string skuPic = Tools.GetPhotoPath(SuNingOSSetting.UNION_MALL_ID, onhandSku.StyleID, onhandSku.ColorID, 6, false, "");
                skuPic = SuNingOSAPI.Instance.PicAddII(skuPic);
                childitem.itemCodeX = onhandSku.SkunID;
                childitem.supplierImgAUrl = skuPic;
                childitem.barpicX = svpic;
                childitem.barcode = onhandSku.Barcode;
                // priceX is the SKU's own price, not the style-level costprice used for
                // request.price.
                childitem.priceX = onhandSku.Price;
                List<suning_api_sdk.Models.CustomSaleoffModel.ItemAddParsXReq> parsX = new List<suning_api_sdk.Models.CustomSaleoffModel.ItemAddParsXReq>();
                suning_api_sdk.Models.CustomSaleoffModel.ItemAddParsXReq parX;

                ///颜色属性
                UseColor useColor = useColors.Find(color => color.UseColorID == onhandSku.ColorID);
                if (useColor == null)
                {
                    foreach (UseColor color in useColors)
                    {
                        if (String.IsNullOrEmpty(color.UseColorID))
                        {
                            parX = new suning_api_sdk.Models.CustomSaleoffModel.ItemAddParsXReq();
                            parX.parCodeX = "G00000";
                            parX.parValueX = color.ColorName;
                            parsX.Add(parX);
                            color.UseColorID = onhandSku.ColorID;
                            break;
                        }
                    }
                }
                else
                {
                    parX = new suning_api_sdk.Models.CustomSaleoffModel.ItemAddParsXReq();
                    parX.parCodeX = "G00000";
                    parX.parValueX = useColor.ColorName;
                    parsX.Add(parX);
                }

                ///尺码属性
                UseSize useSize = useSizes.Find(size => size.UseSizeID == onhandSku.SizeID);
                if (useSize == null)
                {
                    foreach (UseSize size in useSizes)
                    {
                        if (String.IsNullOrEmpty(size.UseSizeID))
                        {
                            parX = new suning_api_sdk.Models.CustomSaleoffModel.ItemAddParsXReq();
                            parX.parCodeX = GetSizePropertyValue(ApiCategoryId);
                            parX.parValueX = size.SizeName;
                            if (!String.IsNullOrEmpty(parX.parCodeX))
                            {
                                parsX.Add(parX);
                            }
                            size.UseSizeID = onhandSku.SizeID;
                            break;
                        }
                    }
                }
                else
                {
                    parX = new suning_api_sdk.Models.CustomSaleoffModel.ItemAddParsXReq();
                    parX.parCodeX = GetSizePropertyValue(ApiCategoryId);
                    parX.parValueX = useSize.SizeName;
                    if (!String.IsNullOrEmpty(parX.parCodeX))
                    {
                        parsX.Add(parX);
                    }
                }

                // Two properties are added for every SKU whatever the mappings gave: G00001 holds
                // ColorID followed by the trimmed colour name, and G00002 holds the size name. A
                // null ColorName throws on Trim.
                parX = new suning_api_sdk.Models.CustomSaleoffModel.ItemAddParsXReq();
                parX.parCodeX = "G00001";
                parX.parValueX = onhandSku.ColorID + onhandSku.ColorName.Trim();
                parsX.Add(parX);
                parX = new suning_api_sdk.Models.CustomSaleoffModel.ItemAddParsXReq();
                parX.parCodeX = "G00002";
                parX.parValueX = onhandSku.SizeName;
                parsX.Add(parX);
                // The count reaches four only when both a colour and a size property were added
                // next to the two fixed ones. An SKU whose colour or size found no free entry, or
                // whose category yields an empty size code, is left out of childItem without any
                // log.
                if (parsX.Count >= 4)
                {
                    childitem.parsX = parsX;
                    childItems.Add(childitem);
                }
            }
            request.childItem = childItems;
            #endregion

            ///商品自身属性
            DataTable props = UnionMallBll.UMPropertyBLL.Instance.GetSuNingProductProps(styleID, SuNingOSSetting.UNION_MALL_ID);
            List<suning_api_sdk.Models.CustomSaleoffModel.ItemAddParsReq> pars = new List<suning_api_sdk.Models.CustomSaleoffModel.ItemAddParsReq>();
            foreach (DataRow prop in props.Rows)
            {
                suning_api_sdk.Models.CustomSaleoffModel.ItemAddParsReq par = new suning_api_sdk.Models.CustomSaleoffModel.ItemAddParsReq();
                par.parCode = prop["propcd"].ToString();
                par.parValue = prop["prtncd"].ToString();
                pars.Add(par);
            }
            request.pars = pars;
            // A single packing-list line, "服装" (clothing) with quantity "1", is sent for every
            // style.
            request.packingList = new List<suning_api_sdk.Models.CustomSaleoffModel.ItemAddPackingListReq>();
            request.packingList.Add(new suning_api_sdk.Models.CustomSaleoffModel.ItemAddPackingListReq
            {
                packingListName = "服装",
                packingListQty = "1"
            });
            // The API result is returned as it is. itemAdd neither logs nor mails on an API error.
            response = SuNingOSAPI.Instance.SaleOffItemAdd(request);//执行上款接口
            return response;
        }

        public Response ItemModify(string styleID)
        {
            // Rewrites the title, selling point, description, images and detail modules of a style
            // that is already listed. Errors are mailed through Tools.ErrSendMail before
            // returning.
            Response response = new Response();
            ///声明单品修改请求元语子类
            CmmdtyinfoModifyRequest request = new CmmdtyinfoModifyRequest();
            string productCode = string.Empty;
            // A null result means the style isn't listed. That case is logged, mailed and returned
            // before any other work. Otherwise the first listing's productCode identifies the
            // listing to modify.
            var onhandlist = SuNingOSAPI.Instance.SearchSaleOffItemII(styleID, "", "", "");

            if (onhandlist == null)
            {
                Log(styleID + "在" + SuNingOSSetting.UNION_MALL_NAME + "没有上款", "F");
                response.IsError = true;
                response.ErrMsg = styleID + "在" + SuNingOSSetting.UNION_MALL_NAME + "没有上款";
                response.MailTitle = "更改款式资料出错 " + styleID + "在" + SuNingOSSetting.UNION_MALL_NAME + "没有上款";
                response.Parameter = styleID;
                Tools.Instance.ErrSendMail(response, SuNingOSSetting.UNION_MALL_ID);
                return response;
            }
            productCode = onhandlist[0].productCode;

            ///更新分类
            string ApiCategoryId = UMCategoryBLL.Instance.GetItemDefaultCategory(SuNingOSSetting.UNION_MALL_ID, styleID);
            // This is the same category gate as in itemAdd, except that the error is also mailed
            // here.
            if (String.IsNullOrEmpty(ApiCategoryId))
            {
                ApiCategoryId = "999";
            }

            if (ApiCategoryId == "999")
            {
                Log(styleID + "没有选择" + SuNingOSSetting.UNION_MALL_NAME + "Category", "F");
                response.IsError = true;
                response.ErrMsg = "itemAdd 没有选择" + SuNingOSSetting.UNION_MALL_NAME + "Category";
                response.MailTitle = "itemAdd 没有选择" + SuNingOSSetting.UNION_MALL_NAME + "Category";
                response.Parameter = styleID;
                Tools.Instance.ErrSendMail(response, SuNingOSSetting.UNION_MALL_ID);
                return response;
            }


            string salePrice, costprice, title, shortTitle, parentProdId, description;
            salePrice = UMProductBLL.Instance.GetstyleOriPrice(SuNingOSSetting.UNION_MALL_ID, styleID).ToString("f2");
            costprice = salePrice;
            title = string.Empty;
            shortTitle = string.Empty;
            parentProdId = string.Empty;
            description = string.Empty;

            string backdate = UnionMallBll.UMProductBLL.Instance.GetStyleBackOrderDate(styleID);
            ///临时商品标题
            if (String.IsNullOrEmpty(title))
            {
                title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(SuNingOSSetting.UNION_MALL_ID, styleID, 0, 0);
            }

            ///读取商品中文标题
            if (String.IsNullOrEmpty(title))
            {
                title = UMProductBLL.Instance.GetStyleTitleHead(styleID, SuNingOSSetting.UNION_MALL_ID) + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
                title = Tools.Instance.GetTitle(SuNingOSSetting.UNION_MALL_ID, title, salePrice, costprice, backdate, styleID);
            }

            ///备案标题
            parentProdId = UMProductBLL.Instance.GetStyleTitleHead(styleID, SuNingOSSetting.UNION_MALL_ID) + UMProductBLL.Instance.GetStyleName(styleID) + styleID;


            ///商品图
            string style_color = UnionMallBll.UMProductBLL.Instance.GetStyleSetting(SuNingOSSetting.UNION_MALL_ID, styleID, "UpdateImage");
            if (String.IsNullOrEmpty(style_color))
                style_color = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            ///商品详细描述
            description = UMProductBLL.GetHtmlDesc(SuNingOSSetting.UNION_MALL_ID, styleID, "", "", true);


            // The two-pass image upload is the same as in itemAdd.
            bool exists = false;
            description = CheckHtml(description, ref exists);
            if (exists)
                description = CheckHtml(description, ref exists);
            byte[] descriptionBytes = System.Text.Encoding.UTF8.GetBytes(description);
            string introduction = System.Convert.ToBase64String(descriptionBytes);

            ///卖点
            if (String.IsNullOrEmpty(shortTitle))
            {
                shortTitle = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(SuNingOSSetting.UNION_MALL_ID, styleID.Substring(0, 11), 1, 0);
            }
            if (String.IsNullOrEmpty(shortTitle))
            {
                string styleDesc = UMProductBLL.Instance.GetStyleDesc(styleID.Substring(0, 11));
                if (Tools.Instance.GetLength(styleDesc) <= 60)
                {
                    shortTitle = styleDesc;
                    shortTitle = shortTitle.Replace("\r\n", "");
                    shortTitle = shortTitle.Replace("\r", "");
                    shortTitle = shortTitle.Replace("\n", "");
                }
                else
                {
                    shortTitle = Tools.Instance.GetSellPoint(styleDesc, 60);
                }
            }
            if (Tools.Instance.GetLength(shortTitle) > 60)
            {
                shortTitle = Tools.Instance.GetSellPoint(shortTitle, 60);
            }

            // This request sets no category, brand, price or property fields. Only the fields
            // assigned here and below are sent.
            request.cmTitle = title;
            request.sellPoint = shortTitle;
            request.introduction = introduction;
            request.itemCode = styleID;
            request.productCode = productCode;

            string imagesrc1 = Tools.GetPhotoPath(SuNingOSSetting.UNION_MALL_ID, styleID, style_color, 1, false, "");
            string imagesrc2 = Tools.GetPhotoPath(SuNingOSSetting.UNION_MALL_ID, styleID, style_color, 2, false, "");
            string imagesrc3 = Tools.GetPhotoPath(SuNingOSSetting.UNION_MALL_ID, styleID, style_color, 3, false, "");
            string imagesrc4 = Tools.GetPhotoPath(SuNingOSSetting.UNION_MALL_ID, styleID, style_color, 4, false, "");
            string imagesrc5 = Tools.GetPhotoPath(SuNingOSSetting.UNION_MALL_ID, styleID, style_color, 5, false, "");
            string svpic = Tools.GetPhotoPPWWZZ(SuNingOSSetting.UNION_MALL_ID, styleID, style_color, UMTools.photoModules.spsm.ToString());
            string ltpic = Tools.GetPhotoPPWWZZ(SuNingOSSetting.UNION_MALL_ID, styleID, style_color, UMTools.photoModules.sthb.ToString());

            imagesrc1 = SuNingOSAPI.Instance.PicAddII(imagesrc1);

            imagesrc2 = SuNingOSAPI.Instance.PicAddII(imagesrc2);

            imagesrc3 = SuNingOSAPI.Instance.PicAddII(imagesrc3);

            imagesrc4 = SuNingOSAPI.Instance.PicAddII(imagesrc4);

            imagesrc5 = SuNingOSAPI.Instance.PicAddII(imagesrc5);

            svpic = SuNingOSAPI.Instance.PicAddII(svpic);

            ltpic = SuNingOSAPI.Instance.PicAddII(ltpic);

            // Image fields are lettered A to E here and take positions 1 to 5 in order.
            request.supplierImgAUrl = imagesrc1;
            request.supplierImgBUrl = imagesrc2;
            request.supplierImgCUrl = imagesrc3;
            request.supplierImgDUrl = imagesrc4;
            request.supplierImgEUrl = imagesrc5;
            request.ltpic = ltpic;

            List<suning_api_sdk.Models.CustomSaleoffModel.CmmdtyinfoModifyDetailModuleReq> detailModules = new List<suning_api_sdk.Models.CustomSaleoffModel.CmmdtyinfoModifyDetailModuleReq>();
            List<suning_api_sdk.Models.CustomItemModel.ModuleTempletGetModuleRes> modules = SuNingOSAPI.Instance.GetDetailModels(ApiCategoryId);
            // The ?? gives foreach an empty list, so a null template lookup just yields no
            // modules.
            foreach (suning_api_sdk.Models.CustomItemModel.ModuleTempletGetModuleRes module in modules ?? new List<suning_api_sdk.Models.CustomItemModel.ModuleTempletGetModuleRes>())
            {
                suning_api_sdk.Models.CustomSaleoffModel.CmmdtyinfoModifyDetailModuleReq detailModule = new suning_api_sdk.Models.CustomSaleoffModel.CmmdtyinfoModifyDetailModuleReq();
                detailModule.moduleId = module.moduleId;
                detailModule.moduleName = module.moduleName;
                detailModule.num = module.moduleId.Split(new char[] { '_' })[1];
                detailModule.type = "cat_mod";
                if (module.moduleName == "商品详情")
                {
                    detailModule.content = introduction;
                }
                else
                {
                    detailModule.content = "";
                }
                detailModules.Add(detailModule);
            }
            request.detailModule = detailModules;
            // childItem is sent as an empty list, so no SKU data is built by this method.
            request.childItem = new List<suning_api_sdk.Models.CustomSaleoffModel.CmmdtyinfoModifyChildItemReq>();
            request.packingList = new List<suning_api_sdk.Models.CustomSaleoffModel.CmmdtyinfoModifyPackingListReq>();
            request.packingList.Add(new suning_api_sdk.Models.CustomSaleoffModel.CmmdtyinfoModifyPackingListReq
            {
                packingListName = "服装",
                packingListQty = "1"
            });

            response = SuNingOSAPI.Instance.SaleOffItemModify(request);//执行修改接口



            // ErrSendMail is called with every response from the modify call, successful or not.
            Tools.Instance.ErrSendMail(response, SuNingOSSetting.UNION_MALL_ID);
            return response;
        }

        /// <summary>
        /// Sends one SKU's quantity as a single commodity line in warehouse "00001". onhand is
        /// passed through as given. With increment "1" and Onhand 0, the caller's arithmetic
        /// produces "-1", and that is what gets sent. invType defaults to "1".
        /// </summary>
        public Response SkuUpdate(string skunID, string onhand, string invType = "1")
        {
            Response response = new Response();

            FactoryinventoryModifyRequest request = new FactoryinventoryModifyRequest();
            request.invType = invType;
            List<suning_api_sdk.Models.CustomOtoModel.FactoryinventoryModifyCommodityListReq> commodityList = new List<suning_api_sdk.Models.CustomOtoModel.FactoryinventoryModifyCommodityListReq>();
                suning_api_sdk.Models.CustomOtoModel.FactoryinventoryModifyCommodityListReq item = new suning_api_sdk.Models.CustomOtoModel.FactoryinventoryModifyCommodityListReq();
                item.warehouseCode = "00001";
                item.inventory = onhand;
                item.supplierCommodity = skunID;
                commodityList.Add(item);
            
            request.commodityList = commodityList;
            response = SuNingOSAPI.Instance.SaleOffItemInventoryUpdate(request);


            return response;
        }

        /// <summary>
        /// 更新库存 
        /// </summary>
        /// <param name="skunID"></param>
        /// <param name="increment"></param>
        /// <param name="errmsg"></param>
        /// <returns></returns>
        public Response UpdateSkuQuantity(string skunID, string increment, ref string errmsg)
        {
            // The first 11 characters of skunID select the style. All stocked SKUs for that style
            // and channel are loaded, and only the one whose SkunID equals skunID is pushed.
            Response response = new Response();
            string StyleID = skunID.Substring(0, 11);
            List<UnionMallBll.UmSkun> skuns = UMProductBLL.Instance.GetStyleWSInvyBySuNing(StyleID, SuNingOSSetting.UNION_MALL_ID, 2, SuNingOSSetting.UNION_MALL_CHANNELID);



            Log(SuNingOSSetting.UNION_MALL_ID + "更新库存:" + skunID);
            // When the list is empty, the SKU is pushed as "0" with invType "2" and that is
            // logged. When the list has SKUs but none matches, nothing is sent and the fresh
            // Response is returned.
            if (skuns.Count > 0)
            {
                bool exists = false;
                foreach (UnionMallBll.UmSkun item in skuns)
                {
                    string onhand = "0";
                    // With increment "1" the quantity is reduced by one, so Onhand 5 sends "4".
                    // Any other value sends 5 as it is. The value is computed for every item but
                    // used only for the match.
                    if (increment == "1")
                    {
                        onhand = (item.Onhand - 1).ToString();
                    }
                    else
                    {
                        onhand = (item.Onhand).ToString();
                    }
                    if (item.SkunID == skunID)
                    {

                        response = SkuUpdate(item.SkunID, onhand, increment);
                        exists = true;
                        break;
                    }
                }
            }
            else
            {
                response = SkuUpdate(skunID, "0", "2");
                Log(skunID + "在" + SuNingOSSetting.UNION_MALL_NAME + "更新库存为0", "F");
            }



            Log("结算:" + skunID);
            // On error, MailTitle is prefixed and Parameter set before mailing. Both branches then
            // return the same response.
            if (response.IsError)
            {
                response.MailTitle = "UpdateSkuQuantity-->" + response.MailTitle;
                response.Parameter = "skunID:" + skunID;
                Tools.Instance.ErrSendMail(response, SuNingOSSetting.UNION_MALL_ID);
                return response;
            }
            return response;
        }



        public Response DownLoadSkuInventory()
        {
            // Pulls the full inventory list and writes one row per commodity through the
            // Um_Get_OnhandSku procedure. The API call fills response by ref, and that response is
            // returned.
            List<suning_api_sdk.Models.CustomOtoModel.QueryFactoryinventory> invs = new List<suning_api_sdk.Models.CustomOtoModel.QueryFactoryinventory>();
             Response response = new Response();
             invs = SuNingOSAPI.Instance.SaleOffItemInventoryGet(ref response);
             foreach (suning_api_sdk.Models.CustomOtoModel.QueryFactoryinventory inv in invs)
             {
                 string commodityName = inv.commodityName;
                 string supplierCommodity = inv.supplierCommodity;
                 string commodityCode = inv.commodityCode;
                 // int.Parse throws on a non-numeric imsInventory and stops the loop, so rows
                 // after it aren't stored. tmpLockQty instead falls back to 0 through TryParse.
                 int onhand = int.Parse(inv.imsInventory);
                 int lockqty = 0;
                 int.TryParse(inv.tmpLockQty, out lockqty);
                 DateTime inventoryDate;
                 // An inventoryDate that DateTime.Parse rejects is replaced by a fixed fallback
                 // date, so the row is still stored.
                 try
                 {
                     inventoryDate = DateTime.Parse(inv.inventoryDate);
                 }
                 catch (Exception)
                 {
                     inventoryDate = new DateTime(1980, 1, 1);
                 }

                 // String arguments are quoted, with single quotes doubled by EscapeSql, and
                 // commodityName goes in as an N'' Unicode literal. The numbers go in unquoted.
                 // The date is formatted by the current thread culture.
                 string sql = string.Format(@"Um_Get_OnhandSku N'{0}','{1}','{2}',{3},{4},'{5}'", EscapeSql(commodityName), EscapeSql(supplierCommodity), EscapeSql(commodityCode), onhand, lockqty, inventoryDate);

                 DBClient.NonQuery(sql);
             }
            return response;
        }


        /// <summary>
        /// Writes an inventory list to a workbook named from the current time with "yyyyMMddhhmm",
        /// under a fixed folder that is created when missing. A file with that name is deleted
        /// first, and the column order follows the QueryFactoryinventory fields.
        /// </summary>
        public void ConvertItemToExcel(List<suning_api_sdk.Models.CustomOtoModel.QueryFactoryinventory> items)
        {
            string ckdt = DateTime.Now.ToString("yyyyMMddhhmm");
            string ckexname = ckdt + ".xlsx";
            if (!System.IO.Directory.Exists(@"d:\unionmall\SUNING\"))
            {
                System.IO.Directory.CreateDirectory(@"d:\unionmall\SUNING\");
            }

            string savepath = @"d:\unionmall\SUNING\" + ckexname;
            if (System.IO.File.Exists(savepath))
            {
                System.IO.File.Delete(savepath);
            }
            DataTable skudt = new DataTable();
            skudt.Columns.Add("商品名称");
            skudt.Columns.Add("商家商品编码");
            skudt.Columns.Add("商品编码");
            skudt.Columns.Add("商品库存数量");
            skudt.Columns.Add("临时锁定库存数量");
            skudt.Columns.Add("库存更新日期");


            for (int k = 0; k < items.Count; k++)
            {
                DataRow skudr = skudt.NewRow();
                skudr[0] = items[k].commodityName;
                skudr[1] = items[k].supplierCommodity;
                skudr[2] = items[k].commodityCode;
                skudr[3] = items[k].imsInventory;
                skudr[4] = items[k].tmpLockQty;
                skudr[5] = items[k].inventoryDate;
                skudt.Rows.Add(skudr);
            }
            // The two-argument ExportExcel writes every value as text and forces column 2, the
            // supplier code, to text format.
            ExportExcel(skudt, savepath);
        }


        /// <summary>
        /// 根据type ：1 :导出款下面的商品信息
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="savePath"></param>
        private void ExportExcel(DataTable dt, string savePath, string type)
        {
            // Only type "1" is handled. Any other type returns without creating a workbook.
            switch (type)
            {
                case "1":
                    // Needs Excel installed for the interop objects. The thread culture stays
                    // en-US from here until the save, then the saved culture is restored.
                    Microsoft.Office.Interop.Excel.Application Excel = new Microsoft.Office.Interop.Excel.ApplicationClass();
                    if (Excel == null)
                    {
                        return;
                    }
                    System.Globalization.CultureInfo currentCI = Thread.CurrentThread.CurrentCulture;

                    Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                    Microsoft.Office.Interop.Excel.Workbooks excelDocs = Excel.Workbooks;
                    Microsoft.Office.Interop.Excel.Workbook excelDoc = excelDocs.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);

                    Microsoft.Office.Interop.Excel.Worksheet mySheet = (Microsoft.Office.Interop.Excel.Worksheet)excelDoc.Worksheets[1];
                    Microsoft.Office.Interop.Excel.Range range;
                    long totalCount = dt.Rows.Count;
                    long rowRead = 0;
                    float percent = 0;
                    object miss = Type.Missing;

                    totalCount = dt.Rows.Count;
                    rowRead = 0;
                    percent = 0;
                    // Header cells in row 1 get grey fill (ColorIndex 15), text format, width 20
                    // and centring. The third column (i == 2), which is Url in
                    // ExportIncrementStyle, is widened to 60.
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        mySheet.Cells[1, i + 1] = dt.Columns[i].ColumnName;
                        range = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[1, i + 1];
                        range.Interior.ColorIndex = 15;
                        range.NumberFormat = "@";
                        range.NumberFormatLocal = "@";
                        range.ColumnWidth = 20;
                        range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                        range.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
                        if (i == 2)
                            range.ColumnWidth = 60;
                    }
                    // Data cells in columns 1 and 4 are set to text format "@" before values are
                    // written, so IDs stay as typed strings and keep leading zeros.
                    for (int k = 0; k < dt.Rows.Count; k++)
                    {
                        range = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[k + 2, 1];
                        range.NumberFormat = "@";
                        range.NumberFormatLocal = "@";
                        range = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[k + 2, 4];
                        range.NumberFormat = "@";
                        range.NumberFormatLocal = "@";
                    }
                    // Data starts at row 2, below the header. If a write throws, the value is
                    // written again with every "=" removed, because text starting with "=" is read
                    // by Excel as a formula.
                    for (int r = 0; r < dt.Rows.Count; r++)
                    {
                        for (int j = 0; j < dt.Columns.Count; j++)
                        {
                            try
                            {
                                mySheet.Cells[r + 2, j + 1] = dt.Rows[r][j].ToString();
                            }
                            catch
                            {
                                mySheet.Cells[r + 2, j + 1] = dt.Rows[r][j].ToString().Replace("=", "");
                            }
                        }
                        rowRead++;
                        percent = ((float)(100 * rowRead)) / totalCount;

                    }
                    //合并单元格...
                    MergeCell(ref mySheet, 1, dt.Rows.Count + 1, "A");
                    MergeCell(ref mySheet, 1, dt.Rows.Count + 1, "B");
                    MergeCell(ref mySheet, 1, dt.Rows.Count + 1, "C");
                    // The sheet is saved before the culture is restored and the workbook closed
                    // without saving again. Quit then ends the Excel instance.
                    mySheet.SaveAs(savePath);

                    Thread.CurrentThread.CurrentCulture = currentCI;
                    mySheet.Select(System.Type.Missing);
                    excelDoc.Close(false, miss, miss);
                    Excel.Quit();
                    Excel = null;
                    break;
            }
        }
        /// <summary>
        /// 合并单元格
        /// </summary>
        /// <param name="mySheet">要求合并的Sheet</param>
        /// <param name="startLine">合并单元格的开始行</param>
        /// <param name="recCount">总计录数</param>
        /// <param name="col">要求合并的单元格列名</param>
        private void MergeCell(ref Microsoft.Office.Interop.Excel.Worksheet mySheet, int startLine, int recCount, string col)
        {
            // Scans a column from startLine and merges each run of cells with equal trimmed text.
            // The merged range is cleared and its text rewritten into the top cell, but only for
            // columns A, B or C.
            string preCellContent = ((Microsoft.Office.Interop.Excel.Range)mySheet.get_Range(col + startLine.ToString(), col + startLine.ToString())).Text.ToString();
            Microsoft.Office.Interop.Excel.Range rang;

            string nextCellContent = "";
            bool isLast = false;
            // The outer loop ends only through isLast, which is set when the inner scan reaches
            // the final row. The range therefore needs at least two rows, and ExportIncrementStyle
            // only exports when it has data rows.
            for (int row = startLine; row <= recCount + startLine - 1 && isLast == false; )
            {

                // For example, with A1 header, A2 "S1", A3 "S1" and A4 "S2": A1 differs from A2,
                // so the scan moves to row 2. A3 equals A2, so A2:A3 is merged. A4 differs and is
                // the last row, so isLast ends the scan.
                for (int nextrow = row + 1; nextrow <= recCount + startLine - 1; nextrow++)
                {
                    rang = (Microsoft.Office.Interop.Excel.Range)mySheet.get_Range(col + nextrow.ToString(), col + nextrow.ToString());
                    nextCellContent = ((Microsoft.Office.Interop.Excel.Range)mySheet.get_Range(col + nextrow.ToString(), col + nextrow.ToString())).Text.ToString().Trim();
                    if (nextrow == (recCount + startLine - 1))
                        isLast = true;
                    if (nextCellContent.Trim() == preCellContent.Trim())
                    {
                        // Each equal cell widens the merge from the run's first row to nextrow.
                        // Clearing first keeps the merge to a single value, which is then
                        // rewritten at the top.
                        rang = (Microsoft.Office.Interop.Excel.Range)mySheet.get_Range(col + row.ToString(), col + nextrow.ToString());
                        rang.ClearContents();
                        rang.MergeCells = true;
                        if (col == "A")
                            mySheet.Cells[row, 1] = preCellContent;
                        else if (col == "B")
                            mySheet.Cells[row, 2] = preCellContent;
                        else if (col == "C")
                            mySheet.Cells[row, 3] = preCellContent;
                    }
                    else
                    {
                        // A different value starts a new run at nextrow, and the outer loop
                        // continues from there.
                        row = nextrow;
                        preCellContent = ((Microsoft.Office.Interop.Excel.Range)mySheet.get_Range(col + nextrow.ToString(), col + nextrow.ToString())).Text.ToString();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A simpler export with no alignment and no merging. Header cells get grey fill, text
        /// format and width 20. The thread culture switches to en-US while building and is restored
        /// after SaveAs.
        /// </summary>
        protected void ExportExcel(DataTable skuDt, string savePath)
        {
            Microsoft.Office.Interop.Excel.Application Excel = new Microsoft.Office.Interop.Excel.ApplicationClass();
            if (Excel == null)
            {
                return;
            }
            System.Globalization.CultureInfo currentCI = Thread.CurrentThread.CurrentCulture;

            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            Microsoft.Office.Interop.Excel.Workbooks excelDocs = Excel.Workbooks;
            Microsoft.Office.Interop.Excel.Workbook excelDoc = excelDocs.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);

            Microsoft.Office.Interop.Excel.Worksheet mySheet = (Microsoft.Office.Interop.Excel.Worksheet)excelDoc.Worksheets[1];
            Microsoft.Office.Interop.Excel.Range range;
            long totalCount = skuDt.Rows.Count;
            long rowRead = 0;
            float percent = 0;
            object miss = Type.Missing;
            totalCount = skuDt.Rows.Count;
            rowRead = 0;
            percent = 0;
            for (int i = 0; i < skuDt.Columns.Count; i++)
            {
                mySheet.Cells[1, i + 1] = skuDt.Columns[i].ColumnName;
                range = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[1, i + 1];
                range.Interior.ColorIndex = 15;
                range.NumberFormat = "@";
                range.NumberFormatLocal = "@";
                range.ColumnWidth = 20;
                if (i == 6)
                    range.ColumnWidth = 70;
            }
            // Column 2 of each data row is set to text format before writing, to keep the supplier
            // commodity codes exactly as stored.
            for (int k = 0; k < skuDt.Rows.Count; k++)
            {
                range = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[k + 2, 2];
                range.NumberFormat = "@";
                range.NumberFormatLocal = "@";
            }
            // The same "="-stripping retry as in the three-argument overload applies to values
            // that Excel rejects.
            for (int r = 0; r < skuDt.Rows.Count; r++)
            {
                for (int j = 0; j < skuDt.Columns.Count; j++)
                {
                    try
                    {
                        mySheet.Cells[r + 2, j + 1] = skuDt.Rows[r][j].ToString();
                    }
                    catch
                    {
                        mySheet.Cells[r + 2, j + 1] = skuDt.Rows[r][j].ToString().Replace("=", "");
                    }
                }
                rowRead++;
                percent = ((float)(100 * rowRead)) / totalCount;

            }
            mySheet.SaveAs(savePath);


            Thread.CurrentThread.CurrentCulture = currentCI;
            mySheet.Select(System.Type.Missing);
            excelDoc.Close(false, miss, miss);
            Excel.Quit();
            Excel = null;
        }
        /// <summary>
        /// 更新款式库存
        /// </summary>
        /// <param name="styleID"></param>
        public void updateStyleInvy(string styleID, string increment, ref string errmsg)
        {
            // Longer IDs are cut to 11 characters, so a SKU code also resolves to its style. Every
            // listing found for that style is visited, and styleID takes each listing's itemCode
            // for the SKU lookup.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);
            var onhandlist = SuNingOSAPI.Instance.SearchSaleOffItemII(styleID, "", "", "");
            Response res = new Response();
            if (onhandlist != null)
            {
                foreach (var onhand in onhandlist)
                {
                    styleID = onhand.itemCode;
                    List<UnionMallBll.UmSkun> skuns = UMProductBLL.Instance.GetStyleWSInvyBySuNing(styleID, SuNingOSSetting.UNION_MALL_ID, 2, SuNingOSSetting.UNION_MALL_CHANNELID);

                    // Each stocked SKU is pushed with the same increment rule as
                    // UpdateSkuQuantity, one less for "1". Only the last SkuUpdate response is
                    // kept in res.
                    foreach (UnionMallBll.UmSkun skun in skuns)
                    {
                        string onhandstr = "0";
                        if (increment == "1")
                        {
                            onhandstr = (skun.Onhand - 1).ToString();
                        }
                        else
                        {
                            onhandstr = (skun.Onhand).ToString();
                        }
                        res = SkuUpdate(skun.SkunID, onhandstr, increment);
                    }

                }
            }
            else
            {
                ///如果平台上没有这个款,则调用上款接口
                res = itemAdd(styleID);
                if (res.IsError)
                {
                    Tools.Instance.ErrSendMail(res, SuNingOSSetting.UNION_MALL_ID);
                }
            }


            // errmsg gets the ErrCode of the last response. When listings exist but hold no
            // stocked SKUs, that is the ErrCode of the Response created above.
            errmsg = res.ErrCode;
        }

        /// <summary>
        /// 根据款号或者货号，条码 查询商品所有信息
        /// </summary>
        public Response SearchItem(string productCode)
        {

            Response response = new Response();
            var itemContents = SuNingOSAPI.Instance.SearchSaleOffItem(productCode);

            return response;
        }


        /// <summary>
        /// Builds a four-column table of style, colour, URL and SKU from the first table of
        /// GenIncrementStyleBySuNing. It is saved as styleID.xlsx in a fixed folder, and any
        /// existing file of that name is replaced.
        /// </summary>
        public Response ExportIncrementStyle(string styleID)
        {
            Response response = new Response();
            try
            {
                DataSet ds = UMProductBLL.Instance.GenIncrementStyleBySuNing(styleID);
                string ckexname = styleID + ".xlsx";
                if (!System.IO.Directory.Exists(@"d:\unionmall\SUNING\"))
                {
                    System.IO.Directory.CreateDirectory(@"d:\unionmall\SUNING\");
                }

                string savepath = @"d:\unionmall\SUNING\" + ckexname;
                if (System.IO.File.Exists(savepath))
                {
                    System.IO.File.Delete(savepath);
                }
                DataTable skudt = new DataTable();
                skudt.Columns.Add("款号");
                skudt.Columns.Add("颜色");
                skudt.Columns.Add("Url");
                skudt.Columns.Add("Sku");

                for (int k = 0; k < ds.Tables[0].Rows.Count; k++)
                {
                    DataRow skudr = skudt.NewRow();
                    skudr[0] = ds.Tables[0].Rows[k]["style"].ToString();
                    skudr[1] = ds.Tables[0].Rows[k]["colorname"].ToString();
                    skudr[2] = ds.Tables[0].Rows[k]["colorUrl"].ToString();
                    skudr[3] = ds.Tables[0].Rows[k]["sku"].ToString();

                    skudt.Rows.Add(skudr);
                }
                // The export runs only when rows exist. This keeps MergeCell from getting a range
                // of the header row alone.
                if (skudt.Rows.Count > 0)
                {
                    ExportExcel(skudt, savepath, "1");
                }
                response.IsError = false;
                response.ErrMsg = string.Empty;
                response.ErrCode = string.Empty;

            }
            catch (Exception ex)
            {
                response.IsError = true;
                response.ErrMsg = ex.Message;
                response.ErrCode = string.Empty;
            }
            return response;
        }


        /// <summary>
        /// Lists the listings of a category. For each one, the style-level code mapping is stored
        /// with the mall ID and the listing's status. Each child item of each matching listing is
        /// then stored with the channel ID and status "0".
        /// </summary>
        public void DownloadProductCode(string categoryCode)
        {
            List<suning_api_sdk.Models.CustomSaleoffModel.QueryMylibarybatch> skcs = SuNingOSAPI.Instance.SearchSaleOffItems(categoryCode, "");
            foreach (var skc in skcs)
            {
                var onhandlist = SuNingOSAPI.Instance.SearchSaleOffItemII(skc.itemCode, "", "", "");

                UMProductBLL.Instance.GetSku(SuNingOSSetting.UNION_MALL_ID, skc.itemCode, skc.productCode, skc.status);
                if (onhandlist != null)
                {
                    foreach (var item in onhandlist)
                    {
                        foreach (var it in item.childItem)
                        {
                            UMProductBLL.Instance.GetSku(SuNingOSSetting.UNION_MALL_CHANNELID, skc.itemCode, it.itemCode, skc.productCode, it.productCode, "0");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a category code to the property code that carries the size value. Codes not listed
        /// get "G99007"; for example, "R9001233" gives "G99013". "R4402006" gives an empty string,
        /// and then itemAdd adds no size property, so the four-property rule drops every SKU of
        /// that category.
        /// </summary>
        public string GetSizePropertyValue(string categoryCode)
        {

            string sizeName = "G99007";

            if (categoryCode == "R9001208" ||
                categoryCode == "R9001209" ||
                categoryCode == "R9001210" ||
                categoryCode == "R9001211" ||
                categoryCode == "R9007726" ||
                categoryCode == "R9010471" ||
                categoryCode == "R9010472" ||
                categoryCode == "R9010473" ||
                categoryCode == "R9010495")
            {
                return "G99009";
            }
            else if (categoryCode == "R9001191" ||
                categoryCode == "R9001192" ||
                categoryCode == "R9001194")
            {
                return "G99008";
            }
            else if (categoryCode == "R9000475" ||
                categoryCode == "R9001230" ||
                categoryCode == "R9001232" ||
                categoryCode == "R9001234" ||
                categoryCode == "R9001236" ||
                categoryCode == "R9001237" ||
                categoryCode == "R9010476" ||
                categoryCode == "R9010477" ||
                categoryCode == "R9010478" ||
                categoryCode == "R9010479" ||
                categoryCode == "R9010484" ||
                categoryCode == "R9010485" ||
                categoryCode == "R9010488" ||
                categoryCode == "R9010489" ||
                categoryCode == "R9010490" ||
                categoryCode == "R9010491" ||
                categoryCode == "R9010500")
            {
                return "G99012";
            }
            else if (categoryCode == "R9001233" ||
                categoryCode == "R9010486" ||
                categoryCode == "R9010487")
            {
                return "G99013";
            }
            else if (categoryCode == "R4402001")
            {
                return "G99017";
            }
            else if (categoryCode == "R4402006")
            {
                return "";
            }
            return sizeName;
        }
        /// <summary>
        /// Strips five listed words from the HTML. Every image link that matches the pattern is
        /// recorded through insertUploadIamge and looked up with getImagesrc. A stored mapping
        /// replaces the link directly, and otherwise the file is uploaded with PicAddII and the
        /// mapping saved.
        /// </summary>
        public string CheckHtml(string html, ref bool exists)
        {
            SuNingOSApics.HttpUtil util = new SuNingOSApics.HttpUtil();
            string APIName = "suning.custom.npic.add";
            ///去掉介绍中的敏感字
            html = html.Replace("卓越", "");
            html = html.Replace("淘宝", "");
            html = html.Replace("京东", "");
            html = html.Replace("天猫", "");
            html = html.Replace("凡客", "");

            #region 正则表达式
            // The alternation is (?:\.jpg|gif), so a link ending in "gif" matches even without a
            // dot before it, and IgnoreCase also accepts upper-case extensions.
            string pattern = @"http://(images|www).e-selbevo.com\S*[^'""\s>](?:\.jpg|gif)";
            System.Text.RegularExpressions.Regex containingJsFile =
          new System.Text.RegularExpressions.Regex(
            pattern,
            System.Text.RegularExpressions.RegexOptions.IgnoreCase
          );
            System.Text.RegularExpressions.MatchCollection results = containingJsFile.Matches(html);

            // Without any matching link, the HTML is returned with only the word removal applied.
            if (results.Count < 1)
                return html;

            foreach (System.Text.RegularExpressions.Match item in results)
            {
                string giourl = item.ToString();
                // The link is recorded for every match before the lookup, including a link that
                // already has a mapping or repeats within the same description.
                insertUploadIamge(item.ToString());
                string snurl = getImagesrc(giourl);//判断itmg是否已经存在
                // String.Replace swaps every occurrence of the link at once. A later repeat of the
                // same link finds the mapping that was just stored.
                if (snurl != "")
                    html = html.Replace(giourl, snurl);
                else
                {
                    // Without a stored mapping, the web URL is rewritten to a file-share path,
                    // with "%20" turned back into a space, and the picture is uploaded from there.
                    // An empty upload result sets exists; otherwise the link is swapped and the
                    // mapping stored.
                    giourl = giourl.Replace("/", @"\");
                    giourl = giourl.Replace("http:\\\\images.e-selbevo.com", @"\\fileserver.example");
                    giourl = giourl.Replace("http:\\\\www.e-selbevo.com", @"\\fileserver.example");
                    // After the host swap, the materiel\GIO\CN\workpage folder chain is shortened
                    // to workpage, so the upload reads from that folder directly.
                    giourl = giourl.Replace(@"materiel\GIO\CN\workpage", "workpage");
                    giourl = giourl.Replace("%20", " ");
                    string picurl = SuNingOSAPI.Instance.PicAddII(giourl);
                    if (string.IsNullOrEmpty(picurl))
                        exists = true;
                    else
                    {
                        html = html.Replace(item.ToString(), picurl);
                        updateUploadIamge(item.ToString(), picurl);
                    }
                }
            }

            #endregion
            return html;
        }

        /// <summary>
        /// Follows the same word removal, matching and mapping steps as CheckHtml. The difference
        /// is the upload: the file bytes are read through Tools.GetBytesByImagePath and posted as
        /// Base64 to the API named in APIName through HttpUtil.invokeApi.
        /// </summary>
        public string CheckHtmlII(string html, ref bool exists)
        {
            #region 详细请求接口
            SuNingOSApics.HttpUtil util = new SuNingOSApics.HttpUtil();
            string APIName = "suning.custom.npic.add";
            html = html.Replace("卓越", "");
            html = html.Replace("淘宝", "");
            html = html.Replace("京东", "");
            html = html.Replace("天猫", "");
            html = html.Replace("凡客", "");
            #region 正则表达式
            string pattern = @"http://(images|www).e-selbevo.com\S*[^'""\s>](?:\.jpg|gif)";
            System.Text.RegularExpressions.Regex containingJsFile =
          new System.Text.RegularExpressions.Regex(
            pattern,
            System.Text.RegularExpressions.RegexOptions.IgnoreCase
          );
            System.Text.RegularExpressions.MatchCollection results = containingJsFile.Matches(html);

            if (results.Count < 1)
                return html;

            foreach (System.Text.RegularExpressions.Match item in results)
            {
                string giourl = item.ToString();
                insertUploadIamge(item.ToString());
                string snurl = getImagesrc(giourl);//判断itmg是否已经存在
                if (snurl != "")
                    html = html.Replace(giourl, snurl);
                else
                {
                    giourl = giourl.Replace("/", @"\");
                    giourl = giourl.Replace("http:\\\\images.e-selbevo.com", @"\\fileserver.example");
                    giourl = giourl.Replace("http:\\\\www.e-selbevo.com", @"\\fileserver.example");
                    giourl = giourl.Replace(@"materiel\GIO\CN\workpage", "workpage");
                    giourl = giourl.Replace("%20", " ");
                    byte[] buffer = Tools.GetBytesByImagePath(giourl);
                    string base64Str = System.Convert.ToBase64String(buffer);
                    // The JSON envelope is built by concatenation. This works because Base64
                    // output holds only letters, digits, '+', '/' and '=', none of which need
                    // escaping in a JSON string.
                    string bizStr = "{\"sn_request\": {\"sn_body\": {\"addNPic\": {\"picContent\": \"" + base64Str + "\" }}}}";
                    string imageStr = util.invokeApi(APIName, bizStr);
                    // A reply containing "picUrl" is walked through sn_responseContent, sn_body
                    // and addNPic, and the value is passed through Tools.Analysis. An empty result
                    // leaves the link unchanged without setting exists. A reply without "picUrl"
                    // sets exists.
                    if (imageStr.Contains("picUrl"))
                    {
                        JObject imageObj = (JObject)JObject.Parse(imageStr)["sn_responseContent"];
                        imageObj = (JObject)imageObj["sn_body"];
                        imageObj = (JObject)imageObj["addNPic"];
                        string picurl = Tools.Instance.Analysis(imageObj["picUrl"].ToString());
                        if (picurl != "")
                        {
                            html = html.Replace(item.ToString(), picurl);
                            updateUploadIamge(item.ToString(), picurl);
                        }
                    }
                    else
                        exists = true;

                }
            }
            #endregion
            #endregion

            return html;
        }

        public void insertUploadIamge(string giourl)
        {
            // Records a source link through the SN_insertUploadIamge procedure, with quotes
            // escaped so the link stays inside its literal.
            string sql = "SN_insertUploadIamge '" + EscapeSql(giourl) + "'";

            Tiger.Common.DBClient.NonQuery(sql);


        }

        public void updateUploadIamge(string giourl, string snurl)
        {
            // Stores the uploaded URL against the source link. Later getImagesrc calls then return
            // it, and the file isn't uploaded again.
            string sql = "SN_updateUploadIamge '" + EscapeSql(giourl) + "','" + EscapeSql(snurl) + "'";
            Tiger.Common.DBClient.NonQuery(sql);
        }
        public string getImagesrc(string giourl)
        {
            string sql = "SN_getImagesrc '" + EscapeSql(giourl) + "'";
            // The scalar is turned into text. CheckHtml and CheckHtmlII read an empty string as
            // "no mapping stored yet".
            return Tiger.Common.DBClient.GetScalar(sql).ToString();

        }

        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value stays inside a quoted SQL literal; for
            // example, O'Neil becomes O''Neil. Null comes back as null, which string concatenation
            // turns into empty text.
            return value == null ? null : value.Replace("'", "''");
        }


    }
}
