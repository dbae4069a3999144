using System;
using System.Drawing;
using System.IO;
using ImageEit;

namespace Tiger.EShop.Controller
{
    /// <summary>
    /// Pictures brought to a size (the maker's Tiger.EShop.Controller.ImageEditor), written from its callers.
    /// </summary>
    public class ImageEditor
    {
        /// <summary>
        /// How the picture is drawn at its new size.
        /// </summary>
        public enum PictureEditMode
        {
            Bilinear,
            Bicubic,
            NearestNeighbor
        }

        public void Edit(string srcPath, string destPath, int width, int height, bool cut, bool sharpen)
        {
            Edit(srcPath, destPath, width, height, cut, sharpen, PictureEditMode.Bicubic);
        }

        /// <summary>
        /// Saves the picture at exactly width x height: cut to fill it (cut) or kept whole in the
        /// middle of white margins; sharpen is not done here.
        /// </summary>
        public void Edit(string srcPath, string destPath, int width, int height, bool cut, bool sharpen, PictureEditMode mode)
        {
            using (Image src = ImageChange.LoadImage(srcPath))
            using (Bitmap bmp = ImageChange.Resize(src, height, width, cut ? ImageChange.ImgThumbnailType.Cut : ImageChange.ImgThumbnailType.WHBB, true))
            {
                ImageChange.SaveJpeg(bmp, destPath, 100);
            }
        }
    }
}
