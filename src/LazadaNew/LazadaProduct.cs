/*
 * Wraps the marketplace's product calls in one class. Reads go through /products/get or
 * /category/attributes/get and unwrap the JSON "data" field with Newtonsoft. Writes build an XML
 * string and post it as the single "payload" parameter. Every request ends in Call, which runs the
 * inherited Client with the inherited AccessToken and returns the body or null. Write methods
 * reach Call through Send, which turns that into a bool. ProductXml, Images and Element assemble
 * the payloads, skipping empty values so one builder serves full listings, text-only updates and
 * price changes.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using Lazop.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnionMallSync.LazadaNew.Bean;

namespace UnionMallSync.LazadaNew
{
    /// <summary>
    /// 商品接口（/products/get, /product/create, /product/update, /product/price_quantity/update,
    /// /images/set, /product/remove, /image/migrate, /category/attributes/get）。
    /// The calls that LazadaNewProduct makes, signed and sent in the way of LazadaOrder.
    /// Failures come back in the ref message, not as exceptions.
    /// </summary>
    public class LazadaProduct : LazadaBase
    {
        /// <summary>
        /// The market goes to the base class, which supplies the Client and AccessToken that Call
        /// uses.
        /// </summary>
        public LazadaProduct(string market) : base(market)
        {
        }

        /// <summary>
        /// 按状态取最近 days 天更新过的商品
        /// </summary>
        public LazadaProductBean GetProducts(string filter, int days, ref string errMsg)
        {
            LazopRequest request = new LazopRequest("/products/get");
            request.SetHttpMethod("GET");
            request.AddApiParameter("filter", filter);
            // The cut-off is local now minus days, written with the local UTC offset from zzz, for
            // example +08:00; days = 7 asks for products updated in the last week.
            request.AddApiParameter("update_after", DateTime.Now.AddDays(-days).ToString("yyyy-MM-ddTHH:mm:sszzz"));
            return ReadProducts(request, ref errMsg);
        }

        /// <summary>
        /// 按 SellerSku 列表取商品
        /// </summary>
        public LazadaProductBean GetProducts(List<string> skuList, string filter, ref string errMsg)
        {
            LazopRequest request = new LazopRequest("/products/get");
            request.SetHttpMethod("GET");
            request.AddApiParameter("filter", filter);
            // The SKU list travels as a JSON array, for example ["A1","B2"].
            request.AddApiParameter("sku_seller_list", JsonConvert.SerializeObject(skuList));
            return ReadProducts(request, ref errMsg);
        }

        /// <summary>
        /// 分页（每页 50 条）读完全部商品
        /// </summary>
        private LazadaProductBean ReadProducts(LazopRequest request, ref string errMsg)
        {
            // Collects every page; total_products is overwritten by each page, so the last page
            // read decides it.
            LazadaProductBean all = new LazadaProductBean();
            all.products = new List<Product>();
            // The page size is set once here, and the stop test below compares against the same
            // 50.
            request.AddApiParameter("limit", "50");
            while (true)
            {
                // The offset is the number of products gathered so far: 0, then 50, then 100.
                request.AddApiParameter("offset", all.products.Count.ToString());
                string body = Call(request, ref errMsg);
                // A failed page throws away the pages already read; the caller gets null, not a
                // partial list.
                if (body == null)
                {
                    return null;
                }
                // An answer without "data", or a page with no products, ends the loop and returns
                // what was gathered.
                JToken data = JObject.Parse(body)["data"];
                LazadaProductBean page = data == null ? null : data.ToObject<LazadaProductBean>();
                if (page == null || page.products == null || page.products.Count == 0)
                {
                    return all;
                }
                all.products.AddRange(page.products);
                all.total_products = page.total_products;
                int total;
                // Example: with total "120" the pages hold 50, 50 and 20, and the short third page
                // stops the loop. With total "100" the count reaches 100 after two pages, so no
                // third call is made. If total_products is not a number, only a short or empty
                // page ends the loop.
                if (page.products.Count < 50 || (int.TryParse(page.total_products, out total) && all.products.Count >= total))
                {
                    return all;
                }
            }
        }

        /// <summary>
        /// 类目属性，出错时返回 null
        /// </summary>
        public List<LazadaCategoryAttributes> GetCategoryAttributes(string cateID, ref string errMsg)
        {
            LazopRequest request = new LazopRequest("/category/attributes/get");
            request.SetHttpMethod("GET");
            request.AddApiParameter("primary_category_id", cateID);
            string body = Call(request, ref errMsg);
            if (body == null)
            {
                return null;
            }
            // A body without "data" gives null just like an error, but errMsg is then left as it
            // was.
            JToken data = JObject.Parse(body)["data"];
            return data == null ? null : data.ToObject<List<LazadaCategoryAttributes>>();
        }

        /// <summary>
        /// 上传图片，返回 Lazada 的图片地址；失败返回空串。
        /// Only a picture reachable by URL can be sent (as /image/migrate): the SDK stand-in posts
        /// form fields and has no file upload, so a local path comes back empty with errMsg set.
        /// </summary>
        public string UploadImage(string imagePath, ref string errMsg)
        {
            // The test also accepts https. A null path throws here, before any request is made.
            if (!imagePath.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                errMsg = "UploadImage: " + imagePath + " is not a URL";
                return string.Empty;
            }
            // A null from MigrateImage becomes the empty string, so callers test a single value.
            return MigrateImage(imagePath, ref errMsg) ?? string.Empty;
        }

        /// <summary>
        /// 由公网图片地址迁移图片，返回 Lazada 的图片地址；失败返回 null
        /// </summary>
        public string MigrateImage(string imageUrl, ref string errMsg)
        {
            LazopRequest request = new LazopRequest("/image/migrate");
            // The URL is escaped, so a query string such as ?x=1&y=2 is sent as &amp; and keeps
            // the XML well formed.
            request.AddApiParameter("payload", "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><Request><Image><Url>" + SecurityElement.Escape(imageUrl) + "</Url></Image></Request>");
            string body = Call(request, ref errMsg);
            if (body == null)
            {
                return null;
            }
            // If the answer lacks data.image.url, the result is null while errMsg stays unchanged.
            JToken url = JObject.Parse(body).SelectToken("data.image.url");
            return url == null ? null : url.ToString();
        }

        /// <summary>
        /// Create and full update send the same payload: category, associated SKU, attributes,
        /// every SKU field and images.
        /// </summary>
        public bool CreateProduct(Product pt, string associateSku, ref string message)
        {
            return Send("/product/create", ProductXml(pt, associateSku, true, true), ref message);
        }

        public bool UpdateProperty(Product pt, string associateSku, ref string message)
        {
            return Send("/product/update", ProductXml(pt, associateSku, true, true), ref message);
        }

        /// <summary>
        /// Attributes and SKU fields but no images, so the pictures already on the listing are not
        /// touched.
        /// </summary>
        public bool UpdateProductHtml(Product pt, ref string message)
        {
            return Send("/product/update", ProductXml(pt, null, true, false), ref message);
        }

        /// <summary>
        /// No attributes and no images: only the capitalised price, sale and quantity fields of
        /// each SKU.
        /// </summary>
        public bool UpdateProductPrice(Product pt, ref string message)
        {
            return Send("/product/price_quantity/update", ProductXml(pt, null, false, false), ref message);
        }

        /// <summary>
        /// An SKU with an empty quantity still goes out as a Sku element holding only its
        /// SellerSku.
        /// </summary>
        public bool UpdateProductQuantity(List<Sku> skus, ref string message)
        {
            StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><Request><Product><Skus>");
            foreach (Sku sku in skus)
            {
                xml.Append("<Sku>");
                Element(xml, "SellerSku", sku.SellerSku);
                Element(xml, "Quantity", sku.quantity);
                xml.Append("</Sku>");
            }
            xml.Append("</Skus></Product></Request>");
            return Send("/product/price_quantity/update", xml.ToString(), ref message);
        }

        /// <summary>
        /// 每个 SKU 的图片（MainImage, Image2..Image5 或 imageList）
        /// </summary>
        public bool SetImages(Product pt, ref string message)
        {
            StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><Request><Product><Skus>");
            foreach (Sku sku in pt.skus)
            {
                xml.Append("<Sku>");
                Element(xml, "SellerSku", sku.SellerSku);
                Images(xml, sku);
                xml.Append("</Sku>");
            }
            xml.Append("</Skus></Product></Request>");
            // Each SKU's images come from Images, the same rule the product payload uses.
            return Send("/images/set", xml.ToString(), ref message);
        }

        public bool RemoveProduct(List<string> skuList, ref string message)
        {
            LazopRequest request = new LazopRequest("/product/remove");
            request.AddApiParameter("seller_sku_list", JsonConvert.SerializeObject(skuList));
            // Success is any non-error answer. Unlike Send, message is left unchanged on success.
            return Call(request, ref message) != null;
        }

        /// <summary>
        /// 商品报文：类目、关联 SKU、属性（uploadAttrs）与各 SKU 的字段；不带属性时为改价报文
        /// （SKU 的价格、促销价与促销时间）。SalePrice/SaleStartDate/SaleEndDate 在上新报文中
        /// 为 special_price/special_from_date/special_to_date。
        /// </summary>
        public static string ProductXml(Product pt, string associateSku, bool withAttributes, bool withImages)
        {
            // Static, so a payload can be built and inspected without a client or token.
            StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><Request><Product>");
            if (withAttributes)
            {
                Element(xml, "PrimaryCategory", pt.primary_category);
                Element(xml, "AssociatedSku", associateSku);
                xml.Append("<Attributes>");
                // With no uploadAttrs the Attributes element is written empty. Keys become element
                // names as they are; only values are escaped.
                if (pt.uploadAttrs != null)
                {
                    foreach (KeyValuePair<string, string> attr in pt.uploadAttrs)
                    {
                        Element(xml, attr.Key, attr.Value);
                    }
                }
                xml.Append("</Attributes>");
            }
            xml.Append("<Skus>");
            foreach (Sku sku in pt.skus)
            {
                xml.Append("<Sku>");
                Element(xml, "SellerSku", sku.SellerSku);
                // The full listing uses lower-case names and special_* for the sale fields. The
                // else branch uses the price-update names for the same Sku properties.
                if (withAttributes)
                {
                    Element(xml, "color_family", sku.color_family);
                    Element(xml, "size", sku.size);
                    Element(xml, "quantity", sku.quantity);
                    Element(xml, "price", sku.price);
                    Element(xml, "special_price", sku.SalePrice);
                    Element(xml, "special_from_date", sku.SaleStartDate);
                    Element(xml, "special_to_date", sku.SaleEndDate);
                    Element(xml, "package_length", sku.package_length);
                    Element(xml, "package_height", sku.package_height);
                    Element(xml, "package_width", sku.package_width);
                    Element(xml, "package_weight", sku.package_weight);
                    Element(xml, "package_content", sku.package_content);
                    Element(xml, "tax_class", sku.tax_class);
                }
                else
                {
                    // /product/price_quantity/update 的字段名
                    Element(xml, "Quantity", sku.quantity);
                    Element(xml, "Price", sku.price);
                    Element(xml, "SalePrice", sku.SalePrice);
                    Element(xml, "SaleStartDate", sku.SaleStartDate);
                    Element(xml, "SaleEndDate", sku.SaleEndDate);
                }
                if (withImages)
                {
                    Images(xml, sku);
                }
                xml.Append("</Sku>");
            }
            xml.Append("</Skus></Product></Request>");
            return xml.ToString();
        }

        private static void Images(StringBuilder xml, Sku sku)
        {
            // A non-empty imageList wins. Otherwise the five named fields are used in order,
            // skipping empty ones, so MainImage and Image3 alone give two Image elements in that
            // order.
            List<string> images = sku.imageList;
            if (images == null || images.Count == 0)
            {
                images = new List<string>();
                foreach (string image in new string[] { sku.MainImage, sku.Image2, sku.Image3, sku.Image4, sku.Image5 })
                {
                    if (!string.IsNullOrEmpty(image))
                    {
                        images.Add(image);
                    }
                }
            }
            // The Images element is written even when no picture is found.
            xml.Append("<Images>");
            foreach (string image in images)
            {
                Element(xml, "Image", image);
            }
            xml.Append("</Images>");
        }

        /// <summary>
        /// An empty value is left out.
        /// </summary>
        private static void Element(StringBuilder xml, string name, string value)
        {
            // Skipping null and empty values keeps unset fields out of the payload instead of
            // sending blanks. Escape turns & < > and quotes into entities.
            if (!string.IsNullOrEmpty(value))
            {
                xml.Append("<").Append(name).Append(">").Append(SecurityElement.Escape(value)).Append("</").Append(name).Append(">");
            }
        }

        private bool Send(string apiName, string payload, ref string message)
        {
            LazopRequest request = new LazopRequest(apiName);
            request.AddApiParameter("payload", payload);
            string body = Call(request, ref message);
            if (body != null)
            {
                // On success the whole answer body replaces message, so a caller gets raw JSON
                // from both outcomes.
                message = body;
            }
            return body != null;
        }

        /// <summary>
        /// The answer's body, or null with message set to the error body or the exception text.
        /// </summary>
        private string Call(LazopRequest request, ref string message)
        {
            try
            {
                // Network and client errors throw here and are caught below, so they come back as
                // a null result too.
                LazopResponse response = this.Client.Execute(request, AccessToken);
                if (!response.IsError())
                {
                    return response.Body;
                }
                // An error answer keeps its body as the message.
                message = response.Body;
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return null;
        }
    }
}
