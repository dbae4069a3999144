using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace ImageEit
{
    /// <summary>
    /// Pictures made smaller for the malls (the maker's ImageEit.ImageChange), written from its
    /// callers: Thumbnail reads a picture, brings it to the size by the thumbnail type and saves it
    /// as a JPEG of the given quality. The size is given height first, then width; a size of 0
    /// takes its value from the other one.
    /// </summary>
    public class ImageChange
    {
        /// <summary>
        /// How the picture is brought to the size.
        /// </summary>
        public enum ImgThumbnailType
        {
            /// <summary>Kept within height and width, in its own proportions.</summary>
            AUTO,
            /// <summary>Kept within height and width, in its own proportions.</summary>
            BestSize,
            /// <summary>Cut: filled to exactly height x width, what lies outside cut off evenly.</summary>
            CUT,
            /// <summary>Cut: filled to exactly height x width, what lies outside cut off evenly.</summary>
            Cut,
            /// <summary>Kept within height and width and put at the left (top) of a white height x width canvas.</summary>
            FIXLEFT,
            /// <summary>The given height, the width in proportion.</summary>
            H,
            /// <summary>Kept within height and width and put in the middle of a white height x width canvas.</summary>
            LockImage,
            /// <summary>The given width, the height in proportion.</summary>
            W,
            /// <summary>Kept within height and width, in its own proportions.</summary>
            WH,
            /// <summary>Kept within height and width and put in the middle of a white height x width canvas.</summary>
            WHBB,
            /// <summary>The given width, the height in proportion.</summary>
            WIDTH
        }

        public bool Thumbnail(string srcPath, string destPath, int height, int width, int quality, ImgThumbnailType type)
        {
            return Thumbnail(srcPath, destPath, height, width, quality, type, 1);
        }

        /// <summary>
        /// Makes the thumbnail; with background 1 a canvas is white, with 0 it is left transparent
        /// (black in a JPEG).
        /// </summary>
        public bool Thumbnail(string srcPath, string destPath, int height, int width, int quality, ImgThumbnailType type, int background)
        {
            Bitmap result;
            using (Image src = LoadImage(srcPath))
            {
                result = Resize(src, height, width, type, background != 0);
            }
            using (result)
            {
                SaveJpeg(result, destPath, quality);
            }
            return true;
        }

        /// <summary>
        /// Reads the picture without keeping the file open, so that it may be written over.
        /// </summary>
        public static Image LoadImage(string path)
        {
            using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(path)))
            using (Image img = Image.FromStream(ms))
            {
                return new Bitmap(img);
            }
        }

        /// <summary>
        /// The picture brought to the size by the type.
        /// </summary>
        public static Bitmap Resize(Image src, int height, int width, ImgThumbnailType type, bool white)
        {
            if (width <= 0) width = height;
            if (height <= 0) height = width;
            int w, h;
            switch (type)
            {
                case ImgThumbnailType.W:
                case ImgThumbnailType.WIDTH:
                    w = width;
                    h = Math.Max(1, (int)Math.Round((double)src.Height * width / src.Width));
                    return Draw(src, w, h, new Rectangle(0, 0, w, h), white);
                case ImgThumbnailType.H:
                    h = height;
                    w = Math.Max(1, (int)Math.Round((double)src.Width * height / src.Height));
                    return Draw(src, w, h, new Rectangle(0, 0, w, h), white);
                case ImgThumbnailType.Cut:
                case ImgThumbnailType.CUT:
                    {
                        double scale = Math.Max((double)width / src.Width, (double)height / src.Height);
                        w = (int)Math.Ceiling(src.Width * scale);
                        h = (int)Math.Ceiling(src.Height * scale);
                        return Draw(src, width, height, new Rectangle((width - w) / 2, (height - h) / 2, w, h), white);
                    }
                default:
                    {
                        double scale = Math.Min((double)width / src.Width, (double)height / src.Height);
                        w = Math.Max(1, (int)Math.Round(src.Width * scale));
                        h = Math.Max(1, (int)Math.Round(src.Height * scale));
                        if (type == ImgThumbnailType.FIXLEFT)
                            return Draw(src, width, height, new Rectangle(0, 0, w, h), white);
                        if (type == ImgThumbnailType.WHBB || type == ImgThumbnailType.LockImage)
                            return Draw(src, width, height, new Rectangle((width - w) / 2, (height - h) / 2, w, h), white);
                        return Draw(src, w, h, new Rectangle(0, 0, w, h), white);
                    }
            }
        }

        private static Bitmap Draw(Image src, int canvasWidth, int canvasHeight, Rectangle place, bool white)
        {
            Bitmap bmp = new Bitmap(canvasWidth, canvasHeight);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(white ? Color.White : Color.Transparent);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.DrawImage(src, place);
            }
            return bmp;
        }

        /// <summary>
        /// Saves the picture as a JPEG of the quality (1 to 100).
        /// </summary>
        public static void SaveJpeg(Image img, string destPath, long quality)
        {
            ImageCodecInfo jpeg = null;
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
                if (codec.MimeType == "image/jpeg")
                    jpeg = codec;
            EncoderParameters ep = new EncoderParameters(1);
            ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, Math.Max(1L, Math.Min(100L, quality)));
            string dir = Path.GetDirectoryName(Path.GetFullPath(destPath));
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            // Through a stream that System.IO opens: MONO_IOMAP maps its path, libgdiplus would take it as written.
            using (FileStream fs = new FileStream(destPath, FileMode.Create, FileAccess.Write))
                img.Save(fs, jpeg, ep);
        }
    }
}
