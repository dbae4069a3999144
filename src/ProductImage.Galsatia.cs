namespace UnionMallSync
{
    public partial class ProductImage
    {
        /// <summary>
        /// "1" the main image, "0" the others (set by ZouGalsatiaProduct before the upload).
        /// </summary>
        public string imageType;
    }
}
