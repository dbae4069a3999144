using System;
using System.Drawing;
using System.IO;
using ImageEit;

namespace DownLoadPhoto
{
    /// <summary>
    /// Pictures brought to a size with a logo (the maker's DownLoadPhoto.ImageEditorNew), written from
    /// its callers.
    /// </summary>
    public class ImageEditorNew
    {
        public void Edit(string srcPath, string destPath, int width, int height, bool cut)
        {
            Edit(srcPath, destPath, width, height, cut, false, null);
        }

        /// <summary>
        /// Saves the picture at exactly width x height (cut to fill it, or kept whole in white
        /// margins) and, when a logo file is given, draws the logo at the top left.
        /// </summary>
        public void Edit(string srcPath, string destPath, int width, int height, bool cut, bool sharpen, string logoPath)
        {
            using (Image src = ImageChange.LoadImage(srcPath))
            using (Bitmap bmp = ImageChange.Resize(src, height, width, cut ? ImageChange.ImgThumbnailType.Cut : ImageChange.ImgThumbnailType.WHBB, true))
            {
                if (!string.IsNullOrEmpty(logoPath) && File.Exists(logoPath))
                {
                    using (Image logo = ImageChange.LoadImage(logoPath))
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.DrawImage(logo, new Rectangle(0, 0, Math.Min(logo.Width, width), Math.Min(logo.Height, height)));
                    }
                }
                ImageChange.SaveJpeg(bmp, destPath, 100);
            }
        }
    }
}
