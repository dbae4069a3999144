using System.Collections.Generic;

namespace UnionMallSync.DangDang
{
    #region 一般
    /// <summary>
    /// Listing record for one product. Most fields are strings, and several default to Chinese
    /// display values (brand, not-listed state, no warranty, no return guarantee), so a new item
    /// starts unlisted unless these are overwritten.
    /// </summary>
    public class DangDangItem
    {
        #region 重要的字段信息
        /// <summary>
        /// 条码
        /// </summary>
        public string itemBarcode;
        /// <summary>
        /// 商品名称
        /// </summary>
        public string itemName;
        /// <summary>
        /// 一级类目编号
        /// </summary>
        public string classificationCode1;
        /// <summary>
        /// 二级类目编号
        /// </summary>
        public string classificationCode2 = string.Empty;
        /// <summary>
        /// 品牌
        /// </summary>
        public string brand = "示例品牌";
        /// <summary>
        /// 印花编号
        /// </summary>
        public string brn;
        /// <summary>
        /// 型号
        /// </summary>
        public string model;
        /// <summary>
        /// 卡券
        /// </summary>
        public string attribute;
        /// <summary>
        /// 详情
        /// </summary>
        public string itemDetail;
        /// <summary>
        /// 标准价
        /// </summary>
        public string stockPrice;
        /// <summary>
        /// vip价格
        /// </summary>
        public string marketPrice;
        /// <summary>
        /// 是否显示会员价
        /// </summary>
        public string vipPriceType = "否";
        /// <summary>
        /// 商场分类编号1
        /// </summary>
        public string shopCategoryID1;
        /// <summary>
        /// 商场分类编号2
        /// </summary>
        public string shopCategoryID2;
        /// <summary>
        /// 状态
        /// </summary>
        public string itemState = "下架";

        /// <summary>
        /// 特殊颜色属性
        /// </summary>
        public string specialColrName;
        /// <summary>
        /// 特殊尺寸属性
        /// </summary>
        public string specialSizeName;
        #endregion

        /// <summary>
        /// 上架状态
        /// </summary>
        public string itemState1 = "下架";

        /// <summary>
        /// 默认颜色
        /// </summary>
        public string defaultColor;
        /// <summary>
        /// 保修
        /// </summary>
        public string guaranteeRepairType = "无";
        /// <summary>
        /// 保退
        /// </summary>
        public string guaranteeReturnType = "否";
        /// <summary>
        /// 支持顺丰快递
        /// </summary>
        public bool expresstype = false;
        /// <summary>
        /// 默认商品详情
        /// </summary>
        public string defaultDetail;
        /// <summary>
        /// 商品id
        /// </summary>
        public string itemID;
        /// <summary>
        /// 特殊属性列表
        /// </summary>
        public List<DangDangItemAttribute> SpecilaItemInfo;
        /// <summary>
        /// 图片及本地路径信息
        /// </summary>
        public DangDangItemPic ItemPicInfo;
    }
    #endregion

}
