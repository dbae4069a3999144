/*
 * Picks the image file on the shared product photo store for one picture slot (seqn) of a style
 * and color. It tries a fixed ladder of file-name patterns under the style's folder and returns
 * the first hit, or an empty string. GetPhotoPath passes each hit through
 * DownLoadImage.Instance.CompressTaoBaoPhoto, and for slot 1 also through GenTaobaoPhoto, so its
 * result is normally a derived file. GetPhotoPathTemp walks a shorter form of the same ladder and
 * hands back source paths. Both use Tools.Instance.CheckBrand to pick slot rules, and GetPhotoPath
 * also consults UMProductBLL for first-picture placement and per-site inventory colors. Neither
 * method keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Security.AccessControl;

using UnionMallBll;
using UnionMallEntity;

using DownLoadPhoto;

namespace UnionMallSync
{
    public partial class TaobaoProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Runs fallback stages, each only while photopath is still empty, then applies
        /// slot-specific rules that can replace what the stages found. Example, seqn 3 on a non-KID
        /// brand: earlier stages may fill photopath, but the slot branch then globs
        /// {colorID}_1_2_?_1000_1000.jpg and takes the third match, or returns an empty string if
        /// there are fewer than three. split limits the watermark stage to watermarked styles;
        /// tbsplitstyle goes to the watermark check and to GenTaobaoPhoto.
        /// </summary>
        public static string GetPhotoPath(string site, string styleID, string colorID, int seqn,bool split = false, string tbsplitstyle = "")
        {
            // Running result; an empty value is what lets each later fallback stage run.
            string photopath = string.Empty;

            // Holds the last candidate probed; the stage-two check further down reads it to learn
            // whether the _3 sources were missing.
            string rawphotopath = string.Empty;

            // Set through the out parameter of CheckXXWaterMark and reused as the gate for the YY
            // search.
            bool isWatermark = false;

            ///判断喜喜网是否有白红水印

            if ((DownLoadImage.Instance.CheckXXWaterMark(site, styleID, tbsplitstyle, out isWatermark) && (!split|isWatermark)))
            {
                // This stage runs only when CheckXXWaterMark returns true and either split is
                // false or the style is watermarked. Watermarked styles first search YY files from
                // index 4 down to 0, so the highest existing index wins: if _2_4_ is missing and
                // _2_3_ exists, _2_3_ is taken.
                if (isWatermark)
                    for (int i = 4;i >= 0;i--)
                    {
                        rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, "YY", i.ToString(), "1");
                        if (File.Exists(rawphotopath))
                        {
                            photopath = rawphotopath;
                            break;
                        }
                    }

                // XX files are searched in the same descending order only when no YY file was
                // found, which includes every style without a watermark.
                if (photopath.Length == 0)
                    for (int i = 4; i >= 0; i--)
                    {

                        rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, "XX", i.ToString(), "1");
                        // Inside this block the split/watermark condition already holds, so file
                        // existence alone decides the match.
                        if (File.Exists(rawphotopath) && (!split | isWatermark))
                        {
                            photopath = rawphotopath;
                            break;
                        }
                    }

                // Compresses the chosen file onto its own path. The call is made even when neither
                // search matched. An empty return moves on to the color's own _2_0_3 source, then
                // _2_1_3, each written to its 0800 name.
                photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, photopath, photopath, false);
                if (string.IsNullOrEmpty(photopath))
                {
                    rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "3");
                    if (File.Exists(rawphotopath))
                    {
                        string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "3");
                        photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, dstpath, false);
                    }
                    else
                    {
                        rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "3");
                        if (File.Exists(rawphotopath))
                        {
                            string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "3");
                            photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, dstpath, false);
                        }
                    }
                }
            }

            // brand is used again by the slot branches below. A KID slot 2 is turned into slot 1,
            // so it gets the slot-1 finishing with GenTaobaoPhoto.
            string brand = Tools.Instance.CheckBrand(styleID);
            if (brand.ToUpper() == "KID" && seqn == 2)
                seqn = 1;

            // Stage two runs whether or not the watermark stage was entered. It tries the color's
            // _2_0_3 source, then _2_1_3, and each compresses to its 0800 name.
            if (string.IsNullOrEmpty(photopath))
            {
                rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "3");
                if (File.Exists(rawphotopath))
                {
                    string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "3");
                    photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, dstpath, false);
                }
                else
                {
                    rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "3");
                    if (File.Exists(rawphotopath))
                    {
                        string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "3");
                        photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, dstpath, false);
                        List<FileSystemRights> accessRules = new List<FileSystemRights>(); 
                        // If reading the access rules of the compressed result throws, the 0800
                        // file is compressed onto itself again and photopath takes that return
                        // value. The collected rights do not affect the result.
                        try
                        {
                            // 调用目录安全性GetAccessControl()方法获取访问权限     
                            DirectorySecurity directorySecurity = System.IO.Directory.GetAccessControl(photopath, AccessControlSections.All);
                            AuthorizationRuleCollection rules = directorySecurity.GetAccessRules(true, true, typeof(System.Security.Principal.NTAccount));
                            foreach (FileSystemAccessRule rule in rules)
                            {
                                accessRules.Add(rule.FileSystemRights);//获取文件权限     
                            }
                        }
                        catch (Exception)
                        {
                            photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, dstpath, dstpath, false);
                        }

                    }

                }
                // rawphotopath still names the last _3 candidate. The _2_0_1 and _2_1_1 pair is
                // therefore tried only when neither _3 source existed. If a _3 source existed but
                // compression returned empty, this step is skipped.
                if (!File.Exists(rawphotopath))
                {
                    rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "1");
                    if (File.Exists(rawphotopath))
                    {
                        string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "1");
                        photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, dstpath, false);
                    }
                    else
                    {
                        rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "1");
                        if (File.Exists(rawphotopath))
                        {
                            string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "1");
                            photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, dstpath, false);
                        }
                    }
                }

                // A true result enables a slot-1-only fallback to the color's _1_2_1 source when
                // nothing has been found so far.
                bool boo = UMProductBLL.Instance.ChecktaobaoFirstpicplace(styleID);

                if (boo && string.IsNullOrEmpty(photopath) && seqn == 1)
                {
                    rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, "1");
                    if (File.Exists(rawphotopath))
                    {
                        string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, "1");
                        // When photopath is not an existing file, the target switches from the B2C
                        // name to the plain 0800 name.
                        if (!File.Exists(photopath))
                        {
                            dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "1");
                        }
                        photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, dstpath, false);

                    }
                }
            }

            // Stage three first tries the slot's own _1_2_{seqn} source into a B2C name. Failing
            // that, it takes the first file in the style folder matching *_1_2_1_1000_1000.jpg,
            // which may belong to any color.
            if (string.IsNullOrEmpty(photopath))
            {
                rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                if (File.Exists(rawphotopath))
                {
                    string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                    photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, dstpath, false);
                }
                else
                {
                    // No match ends the method with an empty string for every slot. The inventory
                    // stage and the slot branches then never run.
                    string[] urlArr = Directory.GetFiles(string.Format(@"\\photoserver.example\productphoto\{0}\", styleID), "*_1_2_1_1000_1000.jpg");
                    if (urlArr.Length > 0)
                    {
                        rawphotopath = urlArr[0]; //返回第一个红白水印，
                    }
                    else
                    {
                        photopath = "";
                        return photopath;
                    }

                    // The file found by the glob is compressed onto its own path, not into a 0800
                    // or B2C name.
                    photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, rawphotopath, false);
                }
            }

            if (string.IsNullOrEmpty(photopath))
            {
                // Stage four walks the colors from the site's inventory list, fetched with 3 as
                // the last argument and ordered by onhandSort. The first color that yields an
                // existing file wins.
                List<UmSkun> list = UMProductBLL.Instance.GetStyleWSInvy(styleID, site, 3);

                List<UmSkun> colorList = UMProductBLL.Instance.GetStyleColr(list);

                colorList.Sort(new onhandSort());

                foreach (UmSkun colorItem in colorList)
                {
                    // Per color the order is _2_0_1, then _2_1_1, then _1_2_1. The first two go to
                    // 0800 names.
                    rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorItem.ColorID, "0", "1");
                    if (File.Exists(rawphotopath))
                    {
                        string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorItem.ColorID, "0", "1");
                        photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, dstpath, false);
                    }
                    else
                    {
                        rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorItem.ColorID, "1", "1");
                        if (File.Exists(rawphotopath))
                        {
                            string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorItem.ColorID, "1", "1");
                            photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, dstpath, false);
                        }
                        else
                        {
                            rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_{2}_{3}_1000_1000.jpg", styleID, colorItem.ColorID, "2", "1");
                            if (File.Exists(rawphotopath))
                            {
                                // The _1_2_1 source is written to a _1_1_1 B2C name, not to the
                                // _1_2_1 pattern the other B2C targets use.
                                string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_{2}_{3}_0800_0800_B2C.jpg", styleID, colorItem.ColorID, "1", "1");
                                photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, dstpath, false);
                            }
                        }
                    }

                    // A result that is not an existing file is cleared, so the loop goes on to the
                    // next color instead of stopping on a bad path.
                    if (!File.Exists(photopath))
                        photopath = "";
                    if (!string.IsNullOrEmpty(photopath))
                    {
                        break;
                    }
                }

            }

            // Reused for size checks in both the slot-1 and the slot 3/4 branches.
            FileInfo file;

            // Slot 1 always gets a finishing pass. If still empty, it repeats stage three's lookup
            // and returns an empty string when that lookup fails.
            if (seqn == 1)
            {
                if (string.IsNullOrEmpty(photopath))
                {
                    rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                    if (File.Exists(rawphotopath))
                    {
                        string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                        photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, dstpath, false);
                    }
                    else
                    {
                        string[] urlArr = Directory.GetFiles(string.Format(@"\\photoserver.example\productphoto\{0}\", styleID), "*_1_2_1_1000_1000.jpg");
                        if (urlArr.Length > 0)
                        {
                            rawphotopath = urlArr[0];   //返回第一个红白水印
                        }
                        else
                        {
                            photopath = "";
                            return photopath;
                        }
                        photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, rawphotopath, false);
                        // An empty compression result ends the method here, before the image is
                        // opened.
                        if (photopath == "")
                            return photopath;
                    }
                }
                if (string.IsNullOrEmpty(photopath))
                    return photopath;
                // The image is opened only to read its width. It is disposed at once because
                // Image.FromFile holds the file open until then, and GenTaobaoPhoto works on the
                // same path.
                Image img500 = Image.FromFile(photopath, false);
                int imgWidth = img500.Width;
                img500.Dispose();
                string imgex = photopath;
                // Only widths 500, 800 and 1000 regenerate, each at a square size equal to the
                // width and keyed by styleID + colorID. Any other width keeps the compressed path
                // unchanged.
                if (imgWidth == 500)
                {
                    photopath = DownLoadImage.Instance.GenTaobaoPhoto(styleID + colorID, photopath, 500, 500, seqn, true, site, tbsplitstyle);
                }
                if (imgWidth == 800)
                {
                    photopath = DownLoadImage.Instance.GenTaobaoPhoto(styleID + colorID, photopath, 800, 800, seqn, true, site, tbsplitstyle);
                }
                if (imgWidth == 1000)
                    photopath = DownLoadImage.Instance.GenTaobaoPhoto(styleID + colorID, photopath, 1000, 1000, seqn, true, site, tbsplitstyle);
                file = new FileInfo(photopath);
                // Files of 512000 bytes or more get a further CompressTaobaoPhoto pass on the same
                // path. The return value is not taken, so photopath stays as it is.
                if (file.Length >= 512000)
                {
                    DownLoadImage.Instance.CompressTaobaoPhoto(photopath);
                }
            }
            else
            {
                // Slot 6 is treated as slot 1 only from here on. The slot-1 finishing above is
                // bypassed, and a non-KID brand reaches the generic branch, which looks for
                // _1_2_1.
                if (seqn == 6) seqn = 1;

                // Slot 2 order is _2_1_1, then _2_0_1, then _1_2_2. Each writes to its 0800 name.
                // If none exists, the earlier-stage result is kept.
                if (seqn == 2)
                {
                    //优先顺序：第一张的模特红白水印，白底照片，非模特带红白水印
                    rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "1");
                    if (File.Exists(rawphotopath))
                    {
                        string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "1");
                        photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, dstpath, false);
                    }
                    else
                    {
                        rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "1");
                        if (File.Exists(rawphotopath))
                        {
                            string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "1");
                            photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, dstpath, false);
                        }
                        else
                        {
                            rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, "2");
                            if (File.Exists(rawphotopath))
                            {
                                string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "2");
                                photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, dstpath, false);
                            }
                        }
                    }
                }
                else if (brand.ToUpper() != "KID")
                {
                    // Non-KID slot 5 reuses the color's _1_2_1 source, compressed to the _1_2_1
                    // 0800 name.
                    if (seqn == 5)
                    {
                        rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_1_1000_1000.jpg", styleID, colorID);
                        if (File.Exists(rawphotopath))
                        {
                            string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "1");
                            photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, dstpath, false);
                        }
                    }
                    else if ((seqn == 3 || seqn == 4))
                    {
                        // Slots 3 and 4 pick by position: ? matches one character, and slot 3
                        // needs at least three matches and takes index 2. Positions follow the
                        // order Directory.GetFiles returns.
                        string[] urlArr = Directory.GetFiles(string.Format(@"\\photoserver.example\productphoto\{0}\", styleID), colorID + "_1_2_?_1000_1000.jpg");
                        if (urlArr.Length > (seqn - 1))
                        {
                            photopath = urlArr[seqn - 1];

                            file = new FileInfo(photopath);
                            // Files over 500000 bytes are compressed to the same name with
                            // 1000_1000 replaced by 0800_0800. If that call returns empty, the
                            // 0800 name is used anyway.
                            if (file.Length > 500000)
                            {
                                string dstpath = photopath.Replace("1000_1000", "0800_0800");
                                string tmppath = dstpath;
                                photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, photopath, dstpath, false);

                                if (photopath == "")
                                    photopath = tmppath;

                            }
                            if (photopath != "")
                            {
                                file = new FileInfo(photopath);
                                if (file.Length > 500000)
                                {
                                    string tmpName = System.Guid.NewGuid().ToString();
                                    string dstpath = @"\\photoserver.example\e-shop\photostemp\" + tmpName + ".jpg";

                                    int value = 100;
                                    // Each pass lowers quality by 5 (95, 90, 85, ...) and
                                    // re-encodes photopath at 800x800 into a GUID temp file. For
                                    // example, 520000 bytes at 95 followed by 480000 at 90 stops
                                    // after two passes. The temp file then overwrites photopath
                                    // and is deleted.
                                    while (file.Length >= 500000)
                                    {
                                        value = value - 5;
                                        ImageChange imageChange = new ImageChange();
                                        imageChange.Thumbnail(photopath, dstpath, 800, 800, value, ImageChange.ImgThumbnailType.WH, 1);
                                        file = new FileInfo(dstpath);
                                    }
                                    File.Copy(dstpath, photopath, true);
                                    File.Delete(dstpath);
                                }
                            }
                        }
                        else
                        {
                            // Fewer matches than the slot number gives an empty result, even if an
                            // earlier stage had found a file.
                            photopath = "";
                            return photopath;
                        }
                    }
                    else
                    {
                        // Other non-KID slots try the _1_2_{seqn} 1000 source, then the
                        // _1_2_{seqn} 0800 file, and both compress to the B2C name.
                        rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                        if (File.Exists(rawphotopath))
                        {
                            string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                            photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, dstpath, false);
                        }
                        else
                        {
                            rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, seqn);
                            if (File.Exists(rawphotopath))
                            {
                                string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                                photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, dstpath, false);
                            }
                        }
                    }
                }
                else
                {
                    // KID slots other than 1 and 2 try only the _1_2_{seqn} 1000 source into the
                    // B2C name.
                    rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                    if (File.Exists(rawphotopath))
                    {
                        string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                        photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, rawphotopath, dstpath, false);
                    }
                }
            }

            // When a slot branch finds no file, the earlier-stage result is returned unchanged.
            return photopath;
        }

        /// <summary>
        /// Follows the same slot rules as GetPhotoPath but returns the source paths as found,
        /// without compressing or regenerating them. The only exception is slots 3 and 4 over
        /// 500000 bytes, which are recompressed to their 0800 name.
        /// </summary>
        public string GetPhotoPathTemp(string styleID, string colorID, int seqn)
        {
            string photopath = string.Empty;

            string rawphotopath = string.Empty;

            FileInfo file;

            bool isWatermark = false;

            // Same KID remap as GetPhotoPath, so a KID slot 2 is handled as slot 1.
            string brand = Tools.Instance.CheckBrand(styleID);
            if (brand.ToUpper() == "KID" && seqn == 2)
                seqn = 1;

            // photopath is still empty here, so this block always runs. It seeds the result with
            // the slot's _1_2_{seqn} source, or else the first any-color *_1_2_1 match.
            if (string.IsNullOrEmpty(photopath))
            {
                rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                if (File.Exists(rawphotopath))
                {
                    string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                    photopath = rawphotopath;
                }
                else
                {
                    string[] urlArr = Directory.GetFiles(@"\\photoserver.example\productphoto\" + styleID + @"\", "*_1_2_1_1000_1000.jpg"); 
                    if (urlArr.Length > 0)
                    {
                        rawphotopath = urlArr[0];    //返回第一个红白水印
                    }
                    else
                    {
                        photopath = "";
                        // No seed file at all returns an empty string for every slot.
                        return photopath;
                    }
                    photopath = rawphotopath;
                }
            }

            // Slot 6 becomes slot 1 and, for non-KID brands, looks for _1_2_1 in the generic
            // branch.
            if (seqn == 6) seqn = 1;

            // Same slot-2 order as GetPhotoPath: _2_1_1, then _2_0_1, then _1_2_2, each returned
            // as the source path.
            if (seqn == 2)
            {
                //优先顺序：第一张的模特红白水印，白底照片，非模特带红白水印
                rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "1");
                if (File.Exists(rawphotopath))
                {
                    string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "1");
                    photopath = rawphotopath;
                }
                else
                {
                    rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "1");
                    if (File.Exists(rawphotopath))
                    {
                        string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "1");
                        photopath = rawphotopath;
                    }
                    else
                    {
                        rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, "2");
                        if (File.Exists(rawphotopath))
                        {
                            string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "2");
                            photopath = rawphotopath;
                        }
                    }
                }
            }
            else if (brand.ToUpper() != "KID")
            {
                // Non-KID slot 5 returns the color's _1_2_1 source if it exists, otherwise the
                // seed.
                if (seqn == 5)
                {
                    rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_1_1000_1000.jpg", styleID, colorID);
                    if (File.Exists(rawphotopath))
                    {
                        string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "1");
                        photopath = rawphotopath;
                    }
                }
                else if ((seqn == 3 || seqn == 4))
                {
                    // Same positional pick as GetPhotoPath: slot 4 needs four matches and takes
                    // index 3, in Directory.GetFiles order.
                    string[] urlArr = Directory.GetFiles(@"\\photoserver.example\productphoto\" + styleID + @"\", colorID + "_1_2_?_1000_1000.jpg");
                    if (urlArr.Length > (seqn - 1))
                    {
                        photopath = urlArr[seqn - 1]; 

                        file = new FileInfo(photopath);
                        if (file.Length > 500000)
                        {
                            string dstpath = photopath.Replace("1000_1000", "0800_0800");
                            string tmppath = dstpath;
                            if (photopath == "")
                                photopath = tmppath;
                        }
                        if (photopath != "")
                        {
                            file = new FileInfo(photopath);
                            if (file.Length > 500000)
                            {
                                string tmpName = System.Guid.NewGuid().ToString();
                                string dstpath = @"\\photoserver.example\e-shop\photostemp\" + tmpName + ".jpg";

                                int value = 100;
                                // Re-encodes the original at a quality lowered by 5 each pass
                                // until the GUID temp file is under 500000 bytes. The temp file
                                // then goes to the 0800 name, and the source file is kept.
                                while (file.Length >= 500000)
                                {
                                    value = value - 5;
                                    ImageChange imageChange = new ImageChange();
                                    imageChange.Thumbnail(photopath, dstpath, 800, 800, value, ImageChange.ImgThumbnailType.WH, 1);
                                    file = new FileInfo(dstpath);
                                }
                                photopath = photopath.Replace("1000_1000", "0800_0800");
                                File.Copy(dstpath, photopath, true);
                                File.Delete(dstpath);
                            }
                        }
                    }
                    else
                    {
                        // Too few matches discards the seed and returns an empty string.
                        photopath = "";
                        return photopath;
                    }
                }
                else
                {
                    // Other non-KID slots return the _1_2_{seqn} 1000 source, else the matching
                    // 0800 file.
                    rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                    if (File.Exists(rawphotopath))
                    {
                        string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                        photopath = rawphotopath;
                    }
                    else
                    {
                        rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, seqn);
                        if (File.Exists(rawphotopath))
                        {
                            string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                            photopath = rawphotopath;
                        }
                    }
                }
            }
            else
            {
                // KID slots other than 1 and 2 return only the _1_2_{seqn} 1000 source when it
                // exists.
                rawphotopath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                if (File.Exists(rawphotopath))
                {
                    string dstpath = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                    photopath = rawphotopath;
                }
            }

            // If no slot rule matched, the seed stands. For example, non-KID slot 5 without its
            // own _1_2_1 returns the first *_1_2_1 match of another color.
            return photopath;
        }
    }
}
