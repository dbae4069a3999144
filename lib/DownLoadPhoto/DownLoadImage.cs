using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using Tiger.Common;
using ImageEit;

namespace DownLoadPhoto
{
    /// <summary>
    /// The product photos made for the malls (the maker's DownLoadPhoto.DownLoadImage), written from
    /// its callers: photos of a style cut to the mall's size, put on a white ground, and compressed
    /// until they are under the mall's upload limit (500,000 bytes). A made photo is saved beside
    /// its source under a name that tells the mall, style, place and size, and its path returned.
    /// </summary>
    public class DownLoadImage
    {
        /// <summary>
        /// The upload limit of the malls' picture spaces.
        /// </summary>
        public const long MaxPhotoBytes = 500 * 1000;

        private static readonly DownLoadImage instance = new DownLoadImage();

        public static DownLoadImage Instance
        {
            get { return instance; }
        }

        private static string MadePath(string srcPath, string name)
        {
            return Path.Combine(Path.GetDirectoryName(srcPath), name + ".jpg");
        }

        /// <summary>
        /// Saves the picture as a JPEG, lowering the quality by 5 from 100 until the file is under
        /// the limit (or the quality is down to 10).
        /// </summary>
        private static void SaveUnderLimit(Image img, string destPath)
        {
            int quality = 100;
            ImageChange.SaveJpeg(img, destPath, quality);
            while (new FileInfo(destPath).Length >= MaxPhotoBytes && quality > 10)
            {
                quality -= 5;
                ImageChange.SaveJpeg(img, destPath, quality);
            }
        }

        /// <summary>
        /// Compresses the photo in place until it is under the limit.
        /// </summary>
        public void CompressTaobaoPhoto(string photoPath)
        {
            using (Image img = ImageChange.LoadImage(photoPath))
            {
                SaveUnderLimit(img, photoPath);
            }
        }

        /// <summary>
        /// Writes the style's photo to destPath compressed under the limit; on a white ground when
        /// white is set. Returns destPath, or an empty string when there is no source photo.
        /// </summary>
        public string CompressTaoBaoPhoto(string styleID, string srcPath, string destPath, bool white)
        {
            if (string.IsNullOrEmpty(srcPath) || !File.Exists(srcPath))
                return string.Empty;
            using (Image img = ImageChange.LoadImage(srcPath))
            using (Bitmap bmp = ImageChange.Resize(img, img.Height, img.Width, ImageChange.ImgThumbnailType.WHBB, true))
            {
                SaveUnderLimit(white ? bmp : img, destPath);
            }
            return destPath;
        }

        /// <summary>
        /// CompressTaoBaoPhoto for the photo of a mall.
        /// </summary>
        public string CompressTaoBaoPhotoBySite(string site, string styleID, string srcPath, string destPath, bool white)
        {
            return CompressTaoBaoPhoto(styleID, srcPath, destPath, white);
        }

        /// <summary>
        /// The photo of the style (and colour) at place seqn for the mall: cut to width x height
        /// and compressed under the limit, saved as {site}_{styleColor}_{seqn}_{width}_{height}.jpg.
        /// </summary>
        public string GenTaobaoPhoto(string styleColor, string srcPath, int width, int height, int seqn, bool checkWaterMark, string site, string tbSplitStyle = "")
        {
            string destPath = MadePath(srcPath, string.Format("{0}_{1}_{2}_{3:0000}_{4:0000}", string.IsNullOrEmpty(site) ? "TAOBAO" : site, styleColor, seqn, width, height));
            return MakeCut(srcPath, destPath, width, height);
        }

        /// <summary>
        /// The style's photo at place seqn for a Taobao C2C shop (logoID names the shop), as
        /// GenTaobaoPhoto.
        /// </summary>
        public string GenTBC2CPhoto(string styleID, string srcPath, int width, int height, int seqn, bool checkWaterMark, string logoID = "")
        {
            string destPath = MadePath(srcPath, string.Format("{0}_{1}_{2}_{3:0000}_{4:0000}", string.IsNullOrEmpty(logoID) ? "TBC2C" : logoID, styleID, seqn, width, height));
            return MakeCut(srcPath, destPath, width, height);
        }

        private static string MakeCut(string srcPath, string destPath, int width, int height)
        {
            using (Image img = ImageChange.LoadImage(srcPath))
            using (Bitmap bmp = ImageChange.Resize(img, height, width, ImageChange.ImgThumbnailType.Cut, true))
            {
                SaveUnderLimit(bmp, destPath);
            }
            return destPath;
        }

        /// <summary>
        /// The style's photo kept whole on a width x height ground, white (type 1) or transparent
        /// (type 2, saved as PNG), as {site}_{style}_white_{width}_{height}.
        /// </summary>
        public string GenTBwhitepic(string styleID, string srcPath, int width, int height, int type, string site)
        {
            using (Image img = ImageChange.LoadImage(srcPath))
            using (Bitmap bmp = ImageChange.Resize(img, height, width, ImageChange.ImgThumbnailType.WHBB, type != 2))
            {
                string name = string.Format("{0}_{1}_white_{2:0000}_{3:0000}", site, styleID, width, height);
                if (type == 2)
                {
                    string png = Path.Combine(Path.GetDirectoryName(srcPath), name + ".png");
                    using (FileStream fs = new FileStream(png, FileMode.Create, FileAccess.Write))
                        bmp.Save(fs, System.Drawing.Imaging.ImageFormat.Png);
                    return png;
                }
                string destPath = MadePath(srcPath, name);
                SaveUnderLimit(bmp, destPath);
                return destPath;
            }
        }

        /// <summary>
        /// Saves the picture cut to width x height at destPath.
        /// </summary>
        public void GenImage(string srcPath, string destPath, int width, int height)
        {
            using (Image img = ImageChange.LoadImage(srcPath))
            using (Bitmap bmp = ImageChange.Resize(img, height, width, ImageChange.ImgThumbnailType.Cut, true))
            {
                ImageChange.SaveJpeg(bmp, destPath, 100);
            }
        }

        /// <summary>
        /// true when the mall shows the style with the XX (watermarked detail) photos, as the ERP's
        /// list of watermarked styles (esxxwm) says.
        /// </summary>
        public bool CheckXXWaterMark(string site, string styleID)
        {
            bool splitColor;
            return CheckXXWaterMark(site, styleID, string.Empty, out splitColor);
        }

        /// <summary>
        /// As above, for the split style of a mobile/computer description (tbSplitStyle); splitColor
        /// is true when a colour is set for it (the style then has the split-colour YY photos).
        /// </summary>
        public bool CheckXXWaterMark(string site, string styleID, string tbSplitStyle, out bool splitColor)
        {
            splitColor = false;
            DataTable dt = DBClient.GetDBData("select wmcolr from esxxwm where wmsite = @site and wmstyl = @style and (wmsplt = @split or wmsplt = '') order by wmsplt desc",
                new SqlParameter[] { new SqlParameter("@site", site ?? ""), new SqlParameter("@style", styleID ?? ""), new SqlParameter("@split", tbSplitStyle ?? "") }, DBClient.DefaultConnection).Tables[0];
            if (dt.Rows.Count == 0)
                return false;
            splitColor = dt.Rows[0]["wmcolr"] != DBNull.Value && dt.Rows[0]["wmcolr"].ToString().Trim().Length > 0;
            return true;
        }
    }

    /// <summary>
    /// ImageEit's ImageChange under the DownLoadPhoto name, with the JPEG save that the photo tools
    /// use.
    /// </summary>
    public class ImageChange : ImageEit.ImageChange
    {
        /// <summary>
        /// Saves the picture as a JPEG of the quality.
        /// </summary>
        public void SaveJepgWithIM(Image image, string destPath, int quality)
        {
            SaveJpeg(image, destPath, quality);
        }
    }

    /// <summary>
    /// JPEG re-encoding (the maker's ImageMagic), written from its callers.
    /// </summary>
    public class ImageMagic
    {
        private static readonly ImageMagic instance = new ImageMagic();

        public static ImageMagic Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Saves the picture again as a JPEG of the quality.
        /// </summary>
        public void ConvertImage(string srcPath, string destPath, int quality)
        {
            using (Image img = ImageEit.ImageChange.LoadImage(srcPath))
            {
                ImageEit.ImageChange.SaveJpeg(img, destPath, quality);
            }
        }
    }
}
