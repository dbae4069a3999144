using System.Configuration;
using System.Data;

namespace UnionMallBll
{
    /// <summary>
    /// Settings of the maker's UnionMallBll, written from their callers.
    /// </summary>
    public partial class UMTools
    {
        /// <summary>
        /// The ERP database (eshop); app.config's connectionStrings name it.
        /// </summary>
        public static string tiger13eshopconn = ConfigurationManager.ConnectionStrings["tiger13eshopconn"].ConnectionString;

        /// <summary>
        /// The modules of a mall description: each names one block of the description html
        /// (its name is the key of the html page, its number the key of the description web service).
        /// </summary>
        public enum taobaoDescModules
        {
            Product = 1,
            Pictorial,
            FitFitting,
            DescParameters,
            Recommend,
            Custom,
            Diy,
            Detail,
            Uinfo,
            Uimg,
            Upic,
            Ufit,
            Upm,
            Usys,
            Uim2,
            base_product,
            product_photos,
            product_details,
            model_photos,
            modelPicture,
            mobliedesc,
            color,
            size,
            sizechart,
            sizeTable,
            lxc,
            jiaju,
            suit,
            title,
            picture,
            photoshow,
            effect,
            detail,
            detailPic,
            zoom,
            intro,
            attention,
            buyerNote,
            noticeList,
            basicList,
            bannerList,
            you_like,
            mainhtml,
            imgUrl,
            productUrl,
            matchStyle,
            PCprocductParameters,
            PCGoodsDisplay,
            MobileSample,
            ProcuctPhoto,
            Size,
            ItemInfo,
            CustomView,
            CustomList,
            DetailsList,
            ViewList,
            SmallSnapshots,
            ProductImage,
            RelatedRecommend,
            DedicatedZone
        }

        /// <summary>
        /// The kinds of photo of a style colour: spsm the item's small picture, sthb the long picture.
        /// </summary>
        public enum photoModules
        {
            spsm = 1,
            sthb
        }

        /// <summary>
        /// The kinds of special text kept for a style on a site: its title or its selling point.
        /// </summary>
        public enum taobaoTitleSpecialType
        {
            title = 0,
            sellpoint = 1
        }

        /// <summary>
        /// Copies the rows of a query result into a typed table, column by column of the same name.
        /// </summary>
        internal static void FillTable(DataTable table, DataTable source)
        {
            foreach (DataRow r in source.Rows)
            {
                DataRow row = table.NewRow();
                foreach (DataColumn c in source.Columns)
                {
                    if (table.Columns.Contains(c.ColumnName) && r[c] != System.DBNull.Value)
                        row[c.ColumnName] = r[c];
                }
                table.Rows.Add(row);
            }
        }
    }
}
