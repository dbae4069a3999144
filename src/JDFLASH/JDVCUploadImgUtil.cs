using System.Collections.Generic;

namespace UnionMallSync.JDFLASH
{
    /// <summary>
    /// 主图上传缓存：the image paths already uploaded for a colour (the first 13 characters of the
    /// SKU), so that the other SKUs of the colour reuse them within one run.
    /// </summary>
    public class JDVCUploadImgUtil
    {
        private static Dictionary<string, string> skuModels = new Dictionary<string, string>();

        /// <summary>
        /// Empties the cache at the start of a run.
        /// </summary>
        public static void initUtil()
        {
            lock (skuModels)
            {
                skuModels.Clear();
            }
        }

        public static void SaveSkuModel(string skuModel, string path)
        {
            lock (skuModels)
            {
                skuModels[skuModel] = path;
            }
        }

        /// <summary>
        /// The cached path, or "" when none.
        /// </summary>
        public static string GetImgPath(string skuModel)
        {
            lock (skuModels)
            {
                string path;
                return skuModels.TryGetValue(skuModel, out path) ? path : string.Empty;
            }
        }
    }
}
