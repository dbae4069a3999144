/*
 * Plain data holders for one product listing. PPITEM gathers the listing's text, prices, category
 * ids, shipping, guarantee and region settings, with defaults set in the field initializers, plus
 * lists of ProductImage, StockImage and StockItem objects. Callers create a PPITEM, overwrite the
 * fields they need and add entries to its lists; nothing here validates or sends the data.
 * OnsaleStyle has no members.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace UnionMallSync
{
    public class PPITEM
    {
        public string productCode;//商品编号
        public string localCode;
        public string metaclass_id = String.Empty;//一级类目，表示该商品所属分类，例如电子书包，OP 系统内置默认分类
        public string name = String.Empty;//限 60 个字符，商品名称 
        public string detail_desc = String.Empty;//商品详情 

        /// <summary>
        /// Initialised to an empty list so callers can add images without creating the list first.
        /// </summary>
        public List<ProductImage> imageList = new List<ProductImage>();//商品图片
        public int market_price  = 0;//商品市场价 

        public int price = 0;//商品价格 ，10元为单位，否则5元将显示为0.5元
        public int qqDiscount = 10000;
        public int qqDiscount1 = 9474;
        /// <summary>
        /// A non-generic Hashtable, so keys and values are typed as object and need a cast when
        /// read back; it starts empty.
        /// </summary>
        public IDictionary properties = new Hashtable();//商品属性,最多设置20个属性，否则API调用失败
        public int buy_limit = 0;//单笔限量 
        public string custom_class_id = String.Empty;//二级类目，表示该商品所属分类，例如语文，OP 系统内置默认分类
        public string shippingfee_template_id = "10";//运费模板，可以定义不同的运费模板供选择
        public int flag_invoice = 1;//发票标记，枚举值：FLAG_INVOICE_YES，FLAG_INVOICE_NO
        public List<StockItem> stockList = new List<StockItem>();
        public List<StockImage> stockimageList = new List<StockImage>();
        /// <summary>
        /// 1209600 equals 14 × 86400, so the value is in seconds.
        /// </summary>
        public int valid_duration = 1209600;//商品有效周期 ，商品自动下架时间，设置为14天
        public int auto_reload = 1;//是否自动上架，枚举值：AR_YES，AR_NO,设为自动上架
        public string item_state = "IS_FOR_SALE";//商品上下架状态，枚举值：IS_FOR_SALE，OFF_SALE
        public int guarantee_genuine = 1;//是否保证正品，枚举值：IS_GUARANTEED, NOT_GUARANTEED
        public int guarantee_7day = 1;//七日无理由退换货，枚举值：IS_GUARANTEED, NOT_GUARANTEED
        public int guarantee_14day = 1;//是否保障包退换，枚举值：IS_GUARANTEED, NOT_GUARANTEED
        public int cityID = 2801;//城市ID,2801北京 ，市级ID，对应商户所在城市。见Op-Errors 的市级表格 
        public int provinceId = 28;//省级ID，对应商户所在省份。见附录OP-Errors 的省级表格 
        public string arrt=String.Empty;


    }

    public partial class ProductImage
    {
        /// <summary>
        /// Set only by the constructor; ImagePath has no setter, so the path cannot change after
        /// construction.
        /// </summary>
        private string _imagePath;

        public string ImagePath
        {
            get { return _imagePath; }
        }

        public ProductImage(string imagePath)
        {
            this._imagePath = imagePath;
        }

        public string ToString()
        {
            return this._imagePath;
        }
    }
    /// <summary>
    /// Pairs an image path with a colour; both fields are public and stay writable after
    /// construction.
    /// </summary>
    public class StockImage
    {
        public string _imagePath;
        public string _color;
        public StockImage(string imagePath, string color)
        {
            this._imagePath = imagePath;
            this._color = color;

        }
    }
    public class StockItem
    {
        public string Sku;
        public string ColorDesc;
        public string SizeDesc;
        public int Price;
        public int Stock;
        public Guid TimeStamp;

        /// <summary>
        /// Leaves TimeStamp at Guid's default value; use the six-argument overload to set it.
        /// </summary>
        public StockItem(string sku, string colorDesc, string sizeDesc,
            int price, int stock)
        {
            this.Sku = sku;
            this.ColorDesc = colorDesc;
            this.SizeDesc = sizeDesc;
            this.Price = price;
            this.Stock = stock;

        }
        public StockItem(string sku, string colorDesc, string sizeDesc,
          int price, int stock, Guid timestamp)
        {
            this.Sku = sku;
            this.ColorDesc = colorDesc;
            this.SizeDesc = sizeDesc;
            this.Price = price;
            this.Stock = stock;
            this.TimeStamp = timestamp;
        }
    }
    /// <summary>
    /// 在售商品信息
    /// </summary>
    public class OnsaleStyle
    {
       
    }
}
