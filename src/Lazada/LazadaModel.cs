/*
 * Data classes for marketplace API responses and upload data, plus static parsers that turn JSON
 * response text into them with Newtonsoft JObject. The parsers expect the SuccessResponse then
 * Body envelope. A missing key or a wrong token type throws inside their try blocks, and they then
 * return null instead of a partial result, so callers must treat null (failure) and an empty list
 * (nothing returned) differently. Most classes are plain mutable auto-properties; some
 * constructors create their lists up front, and the others leave them null until assigned.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnionMallSync.Lazada
{
    /// <summary>
    /// 内部实体类
    /// </summary>
    class LazadaModel
    {
    }

    /// <summary>
    /// Item属性 改由数据库表维护
    /// </summary>
    class LazadaAttributes
    {
        /// <summary>
        /// Each value is copied with JToken.ToString, so numbers and booleans are kept in their
        /// JSON text form.
        /// </summary>
        public string attributeType
        {
            get;
            set;
        }
        public string inputType
        {
            get;
            set;
        }
        public string isMandatory
        {
            get;
            set;
        }
        public string label
        {
            get;
            set;
        }
        public string name
        {
            get;
            set;
        }
        /// <summary>
        /// Set only when the response's options array has entries; otherwise it stays null rather
        /// than an empty list.
        /// </summary>
        public List<LazadaAttributesOptions> options
        {
            get;
            set;
        }

        /// <summary>
        /// 转换成Model
        /// </summary>
        /// <param name="content"></param>
        public static List<LazadaAttributes> ConvetModel(string content)
        {
            try
            {
                JObject jobject = JObject.Parse(content);
                JObject successJObject = (JObject)jobject["SuccessResponse"];
                JArray bodyJObject = (JArray)successJObject["Body"];
                List<LazadaAttributes> attributesList = new List<LazadaAttributes>();
                if (bodyJObject.Count > 0)
                {
                    foreach (JObject parserObj in bodyJObject)
                    {
                        LazadaAttributes attribute = new LazadaAttributes();
                        attribute.attributeType = parserObj["attributeType"].ToString();
                        attribute.inputType = parserObj["inputType"].ToString();
                        attribute.isMandatory = parserObj["isMandatory"].ToString();
                        attribute.label = parserObj["label"].ToString();
                        attribute.name = parserObj["name"].ToString();

                        // Each attribute must carry an options array; if the key is missing, the
                        // cast yields null, Count throws, and the whole call returns null.
                        JArray optionsArray = (JArray)parserObj["options"];
                        if (optionsArray.Count > 0)
                        {
                            attribute.options = new List<LazadaAttributesOptions>();
                            foreach (JObject opt in optionsArray)
                            {
                                LazadaAttributesOptions options = new LazadaAttributesOptions();
                                // Only each option's name is kept; any other fields in the option
                                // object are ignored.
                                options.name = opt["name"].ToString();
                                attribute.options.Add(options);
                            }
                        }
                        attributesList.Add(attribute);
                    }
                }
                return attributesList;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// attribute options 
    /// </summary>
    public class LazadaAttributesOptions
    {
        public string name
        {
            get;
            set;
        }
    }

    /// <summary>
    /// GetItem返回的数据
    /// </summary>
    public class LazadaItem
    {
        /// <summary>
        /// Creating both lists here lets callers Add without null checks; PrimaryCategoryNames is
        /// not created and stays null.
        /// </summary>
        public LazadaItem()
        {
            Attributes = new List<LazadaSelectAttribute>();
            skuList = new List<LazadaSku>();
        }

        public string PrimaryCategory
        {
            get;
            set;
        }

        public string PrimaryCategoryName
        {
            get;
            set;
        }

        /// <summary>
        /// Neither the constructor nor ConvetToModel sets this, so it stays null until a caller
        /// assigns it.
        /// </summary>
        public Dictionary<string,string> PrimaryCategoryNames
        {
            get;set;
        }

        public string SPUId
        {
            get;
            set;
        }

        public List<LazadaSelectAttribute> Attributes
        {
            get;
            set;
        }

        public List<LazadaSku> skuList
        {
            get;
            set;
        }

        /// <summary>
        /// Builds one LazadaItem per entry in Body.Products, filling only each item's skuList; the
        /// category, SPU id and attributes are left unset. A missing or empty Products array gives
        /// an empty list, and any other failure gives null.
        /// </summary>
        public static List<LazadaItem> ConvetToModel(string resutl)
        {
            try
            {
                JObject jobject = JObject.Parse(resutl);
                JObject successJObject = (JObject)jobject["SuccessResponse"];
                JObject bodyJObject = (JObject)successJObject["Body"];
                JArray productArray = (JArray)bodyJObject["Products"];

                List<LazadaItem> itemList = new List<LazadaItem>();
                if (productArray != null && productArray.Count > 0)
                {
                    foreach (JObject parserObj in productArray)
                    {
                        LazadaItem item = new LazadaItem();
                        // Replaces the list the constructor already created, so every item starts
                        // with an empty skuList.
                        item.skuList = new List<LazadaSku>();
                        // Each product must carry a Skus array; without one, Count throws and the
                        // whole call returns null.
                        JArray skuArray = (JArray)parserObj["Skus"];
                        if (skuArray.Count > 0)
                        {
                            foreach (JObject parserObject in skuArray)
                            {
                                LazadaSku sku = new LazadaSku();
                                // The value is read from either "FulfillableBySellable" or
                                // "FulfillmentBySellable", matched without regard to case.
                                JToken fulfillableToken = parserObject.GetValue("FulfillableBySellable", StringComparison.OrdinalIgnoreCase) ?? parserObject.GetValue("FulfillmentBySellable", StringComparison.OrdinalIgnoreCase);
                                if (fulfillableToken != null)
                                {
                                    sku.fulfillableBySellabel = fulfillableToken.ToString();
                                }
                                // Status, SellerSku and price are required: a missing key makes
                                // the indexer return null, ToString throws, and the entire parse
                                // returns null.
                                string Status = parserObject["Status"].ToString();
                                string SellerSku = parserObject["SellerSku"].ToString();

                                string ShopSku=string.Empty;
                                // Presence is tested by searching the SKU object's serialized JSON
                                // text for "ShopSku"; when it is not found, ShopSku stays an empty
                                // string.
                                if(parserObject.ToString().Contains("ShopSku"))
                                {
                                   ShopSku = parserObject["ShopSku"].ToString();

                                }

                                sku.Status = Status;
                                sku.price = parserObject["price"].ToString();
                                sku.SellerSku = SellerSku;
                                sku.ShopSku = ShopSku;
                                
                                // Found the same way as ShopSku; when special_price is absent,
                                // SalePrice is set to "0" rather than left null.
                                if(parserObject.ToString().Contains("special_price"))
                                {
                                    sku.SalePrice = parserObject["special_price"].ToString();
                                }
                                else
                                {
                                    sku.SalePrice = "0";
                                }

                                item.skuList.Add(sku);
                            }
                        }
                        itemList.Add(item);
                    }
                }
                return itemList;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Add Item before api
    /// </summary>
    public class LazadaSelectAttribute
    {
        /// <summary>
        /// Holds one name and value pair, both kept as strings.
        /// </summary>
        public string name
        {
            get;
            set;
        }

        public string value
        {
            get;
            set;
        }
    }
    /// <summary>
    /// sku
    /// </summary>
    public class LazadaSku
    {
        public string SellerSku
        {
            get;
            set;
        }

        public string associateSku
        {
            get;
            set;
        }


        public string ShopSku
        {
            get;
            set;
        }

        public string Status
        {
            get;
            set;
        }

        public string SalePrice
        {
            get;
            set;
        }

        public string SaleStartDate
        {
            get;
            set;
        }
        public string SaleEndDate
        {
            get;
            set;
        }

        public string color_family
        {
            get;
            set;
        }

        public string size
        {
            get;
            set;
        }

        public string quantity
        {
            get;
            set;
        }

        public string price
        {
            get;
            set;
        }

        public string package_length
        {
            get;
            set;
        }

        public string package_height
        {
            get;
            set;
        }

        public string package_weight
        {
            get;
            set;
        }

        public string package_width
        {
            get;
            set;
        }

        public string package_content
        {
            get;
            set;
        }

        /// <summary>
        /// Filled by LazadaItem.ConvetToModel from either of two response key names; it stays null
        /// when neither key is present.
        /// </summary>
        public string fulfillableBySellabel
        {
            get;
            set;
        }

        public  string tax_class { get; set; }


        /// <summary>
        /// SalePrices and OldPrices are not created by the constructor and stay null until
        /// assigned.
        /// </summary>
        public Dictionary<string,string> SalePrices
        {
            get;
            set;
        }

        public Dictionary<string, string> OldPrices
        {
            get;
            set;
        }


        /// <summary>
        /// tax_class defaults to "default" and imageList starts empty; every other field stays null
        /// until set.
        /// </summary>
        public LazadaSku()
        {
            tax_class = "default";
            imageList = new List<string>();
        }

        public List<string> imageList
        {
            get;
            set;
        }

    }

    /// <summary>
    /// 操作图片UploadItemImage接口的model实体
    /// </summary>
    public class LazadaItemImage
    {
        public string code
        {
            get;
            set;
        }


        public string imageUrl
        {
            get;
            set;
        }


        public string colorCode
        {
            get;
            set;
        }

        public string index
        {
            get;
            set;
        }

        /// <summary>
        /// Takes the URL and code from Body.Image in the response, and index and colorCode from the
        /// caller's arguments; returns null if any step fails.
        /// </summary>
        public static LazadaItemImage ConvetToImageItem(string content, string index, string colorCode)
        {
            try
            {
                LazadaItemImage lazadaitemImage = new LazadaItemImage();
                JObject jObject = JObject.Parse(content);
                JObject successJObject = (JObject)jObject["SuccessResponse"];
                JObject bodyJObject = (JObject)successJObject["Body"];
                JObject definiteItemImageJObject = (JObject)bodyJObject["Image"]; //result
                string realUrl = definiteItemImageJObject["Url"].ToString();
                string code = definiteItemImageJObject["Code"].ToString();

                lazadaitemImage.imageUrl = realUrl;
                lazadaitemImage.code = code;
                lazadaitemImage.colorCode = colorCode;
                lazadaitemImage.index = index;

                return lazadaitemImage;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// ImageList
    /// </summary>
    class LazadaImageUtil
    {
        public LazadaImageUtil()
        {
            // A list of pairs keeps insertion order and, unlike a Dictionary, allows the same key
            // more than once.
            imageList = new List<KeyValuePair<string, List<LazadaItemImage>>>();
        }

        public List<KeyValuePair<string, List<LazadaItemImage>>> imageList
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 上传时Excel中的Item
    /// </summary>
    public class LazadaUploadItem
    {
        /// <summary>
        /// There is no constructor, so rowList and lazadaskus are null until a caller assigns them.
        /// </summary>
        public string color
        {
            get;
            set;
        }

        public List<System.Data.DataRow> rowList
        {
            get;
            set;
        }

        public string colorName
        {
            get;
            set;
        }

        public string exist
        {
            get;
            set;
        }

        public string colorType
        {
            get;
            set;
        }

        public List<LazadaSku> lazadaskus
        {
            get;
            set;
        }
    }

    class LazadaUpdateProduct
    {
        public string PrimaryCategory
        {
            get;
            set;
        }

        public string SPUId
        {
            get;
            set;
        }

        public List<LazadaSelectAttribute> Attributes
        {
            get;
            set;
        }

        public List<LazadaSku> skuList
        {
            get;
            set;
        }

        /// <summary>
        /// Returns LazadaItem objects rather than LazadaUpdateProduct. Unlike
        /// LazadaItem.ConvetToModel, it copies only Status, SellerSku and ShopSku, so price and
        /// SalePrice stay null.
        /// </summary>
        public static List<LazadaItem> ConvetToModel(string resutl)
        {
            try
            {
                JObject jobject = JObject.Parse(resutl);
                JObject successJObject = (JObject)jobject["SuccessResponse"];
                JObject bodyJObject = (JObject)successJObject["Body"];
                JArray productArray = (JArray)bodyJObject["Products"];

                List<LazadaItem> itemList = new List<LazadaItem>();

                // There is no null check on Products, so a missing array makes Count throw and the
                // method returns null instead of an empty list.
                if (productArray.Count > 0)
                {
                    foreach (JObject parserObj in productArray)
                    {
                        LazadaItem item = new LazadaItem();
                        item.skuList = new List<LazadaSku>();
                        JArray skuArray = (JArray)parserObj["Skus"];

                        if (skuArray.Count > 0)
                        {
                            foreach (JObject parserObject in skuArray)
                            {
                                LazadaSku sku = new LazadaSku();
                                string Status = parserObject["Status"].ToString();
                                string SellerSku = parserObject["SellerSku"].ToString();

                                string ShopSku = string.Empty;
                                // Found by searching the object's JSON text; ShopSku is left as an
                                // empty string when that text is not found.
                                if (parserObject.ToString().Contains("ShopSku"))
                                {
                                    ShopSku = parserObject["ShopSku"].ToString();

                                }

                                sku.Status = Status;
                                sku.SellerSku = SellerSku;
                                sku.ShopSku = ShopSku;

                                item.skuList.Add(sku);
                            }
                        }
                        itemList.Add(item);
                    }
                }

                return itemList;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// 现在图片方式获取html格式
    /// </summary>
    class LazadaHtml
    {
        public string normalHtml
        {
            get;
            set;
        }

        public List<KeyValuePair<string, string>> htmlList
        {
            get;
            set;
        }

        /// <summary>
        /// htmlList starts empty, while normalHtml stays null until it is set.
        /// </summary>
        public LazadaHtml()
        {
            htmlList = new List<KeyValuePair<string, string>>();
        }
    }


    class LazadaStyleModel
    {
        public string style
        {
            get;
            set;
        }

        public List<LazadaStyleColorModel> colorList
        {
            get;
            set;
        }

        /// <summary>
        /// Pairs one style string with its colour entries; the list starts empty.
        /// </summary>
        public LazadaStyleModel()
        {
            colorList = new List<LazadaStyleColorModel>();
        }
    }

    class LazadaStyleColorModel
    {
        public string colorSku
        {
            get;
            set;
        }

        public List<string> skuList
        {
            get;
            set;
        }

        /// <summary>
        /// Each colour entry holds one colour SKU and its own list of SKU strings, which starts
        /// empty.
        /// </summary>
        public LazadaStyleColorModel()
        {
            skuList = new List<string>();
        }
    }
}
