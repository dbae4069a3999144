/*
 * Finds and prepares listing pictures in a shared product-photo folder tree, and deletes or
 * adjusts SKUs of live Taobao listings through the Top API client. GetPhotoPath750 tries a fixed
 * order of candidate file names for one picture slot. It then writes a shrunk copy into the
 * style's "taobao" subfolder, and for the first slot it hands that copy to
 * DownLoadImage.GenTaobaoPhoto. GetSourcePhoto, GetQTPhoto and GetSSPhotoPaht are static lookups
 * of the same kind for other picture types. Both SkuDel overloads call ItemSkuDeleteExecute and
 * count a "sku record not found" sub-error as success; errors are logged, and mailed when the
 * SendEmailStat app setting is "Y". The overload that takes a SKU list calls GetItem and
 * LastSkuUpdate before one retry, and it bumps the instance member Del, which carries over between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Configuration;
using System.IO;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Domain;
using UnionMallBll;
using UnionMallEntity;
using UnionMallSync;
using DownLoadPhoto;
using ImageEit;
using ImageChange = ImageEit.ImageChange;
using VirtualWare;
using Microsoft.Office.Interop.Excel;

namespace UnionMallSync
{
    public partial class TaobaoProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Resolves the source image for picture slot seqn of a style and colour, and returns "" at
        /// several points when no candidate exists. Candidates are tried in this order: watermarked
        /// files (when the watermark check allows), colour files with suffix 3 and then suffix 1,
        /// and the colour's or any colour's _1_2_ file. A per-slot override follows for every seqn
        /// except 1. The chosen file is then resized into taobao\p{seqn}.jpg.
        /// </summary>
        public string GetPhotoPath750(string site, string styleID, string colorID, int seqn, bool split = false, string tbsplitstyle = "")
        {
            // path holds the candidate being probed and path2 the chosen source. Every probe
            // writes path2 only after File.Exists confirms the candidate, so an empty path2 always
            // means nothing has been found yet.
            string path2 = string.Empty;
            string path = string.Empty;
            FileInfo thisFileinfo;

            #region 优先取完整水印线上图
            //查看线上全链接水印图
            bool splitcolor = false;
            // CheckXXWaterMark also sets splitcolor through its out parameter. Because && binds
            // tighter than ||, this block runs when the check passed and split is false, or
            // whenever splitcolor is true. For example, checkxxprice=true, split=true and
            // splitcolor=false skips the block.
            bool checkxxprice = DownLoadImage.Instance.CheckXXWaterMark(site, styleID, tbsplitstyle, out splitcolor);
            if (checkxxprice && !split || splitcolor)
            {
                if (splitcolor)
                {
                    // The index counts down from 4 to 0, so the highest-numbered file that exists
                    // wins. If YY files with 2 and 4 in that position both exist, the one with 4
                    // is taken.
                    for (int j = 4; j >= 0; j--)
                    {
                        path = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, "YY", j.ToString(), "1");
                        if (File.Exists(path))
                        {
                            path2 = path;
                            break;
                        }
                    }
                }
                // The XX files are tried only when no YY file was taken. This includes the case
                // where splitcolor was false and the YY loop never ran.
                if (path2.Length == 0)
                {
                    for (int j = 4; j >= 0; j--)
                    {
                        path = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, "XX", j.ToString(), "1");
                        if (File.Exists(path) && (!split || splitcolor))
                        {
                            path2 = path;
                            break;
                        }
                    }
                }
                // Last watermark-branch fallback: the colour's own suffix-3 file, side 0 first and
                // then side 1.
                if (string.IsNullOrEmpty(path2))
                {
                    path = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "3");
                    if (File.Exists(path))
                    {
                        path2 = path;
                    }
                    else
                    {
                        path = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "3");
                        if (File.Exists(path))
                        {
                            path2 = path;
                        }
                    }
                }
            }
            #endregion 优先取带水印线上图

            // CheckBrand's result is compared to "KID" without regard to case, both here and in
            // the per-slot override further down.
            string mcode = Tools.Instance.CheckBrand(styleID);

            #region 参照淘宝，童装前端显示序列相差1级
            // For KID styles, slot 2 is treated as slot 1. It then takes the slot-1 paths, is
            // written to p1.jpg, and goes through GenTaobaoPhoto at the end.
            if (mcode.ToUpper() == "KID" && seqn == 2)
                seqn = 1;
            #endregion
            // With no watermarked file, the colour's suffix-3 files are tried first and then its
            // suffix-1 files.
            if (string.IsNullOrEmpty(path2))
            {
                path = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "3");
                if (File.Exists(path))
                {
                    path2 = path;
                }
                else
                {
                    path = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "3");
                    if (File.Exists(path))
                    {
                        path2 = path;
                    }
                }
                // This tests path, the last candidate probed, and not path2. If either suffix-3
                // file existed, path points at an existing file and the suffix-1 probes are
                // skipped. If neither existed, path is the missing side-1 file and the suffix-1
                // probes run.
                if (!File.Exists(path))
                {
                    path = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "1");
                    if (File.Exists(path))
                    {
                        path2 = path;
                    }
                    else
                    {
                        path = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "1");
                        if (File.Exists(path))
                        {
                            path2 = path;
                        }
                    }
                }
                // ChecktaobaoFirstpicplace switches on an extra first-slot fallback to the
                // colour's _1_2_1 file. It is used only when nothing has been found yet and seqn
                // is 1.
                bool toggle = UMProductBLL.Instance.ChecktaobaoFirstpicplace(styleID);
                if (toggle && string.IsNullOrEmpty(path2) && seqn == 1)
                {
                    path = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, "1");
                    if (File.Exists(path))
                    {
                        path2 = path;
                    }
                }
            }

            // Here the colour's _1_2_{seqn} file is tried, then any colour's _1_2_1 file in the
            // style folder. If neither exists the method returns "". Directory.GetFiles does not
            // guarantee an order, so with several colours the file taken from index 0 can differ
            // between runs.
            if (string.IsNullOrEmpty(path2))
            {
                path = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                if (File.Exists(path))
                {
                    path2 = path;
                }
                else
                {
                    string[] filestamp = System.IO.Directory.GetFiles(@"\\files.example\productphoto\" + styleID + @"\", "*_1_2_1_1000_1000.jpg");
                    if (filestamp.Length > 0)
                    {
                        path2 = filestamp[0];
                    }
                    else
                    {
                        path2 = "";
                        return path2;
                    }
                }

            }

            #region 随选颜色情况
            if (string.IsNullOrEmpty(path2))
            {
                List<UmSkun> list_Updateskun = UMProductBLL.Instance.GetStyleWSInvy(styleID, site, 3);
                List<UmSkun> list_Colors = UMProductBLL.Instance.GetStyleColr(list_Updateskun);
                list_Colors.Sort(new onhandSort());
                foreach (UmSkun item_color in list_Colors)
                {
                    path = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, item_color.ColorID, "0", "1");
                    if (File.Exists(path))//只有正面图
                    {
                        path2 = path;
                    }
                    else
                    {
                        path = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, item_color.ColorID, "1", "1");
                        if (File.Exists(path))//只有背面图
                        {
                            path2 = path;
                        }
                        else
                        {
                            path = string.Format(@"\\files.example\productphoto\{0}\{1}_1_{2}_{3}_1000_1000.jpg", styleID, item_color.ColorID, "2", "1");
                            if (File.Exists(path))//只有侧面图
                            {
                                path2 = path;
                            }
                        }
                    }
                    if (!File.Exists(path2))
                        path2 = "";
                    if (!string.IsNullOrEmpty(path2))
                    {
                        break;
                    }
                }
            }
            #endregion

            // For slot 1 the path chosen above stands; every other slot goes through the override
            // below, which can replace it.
            if (seqn == 1)//第一张路径检测
            {
                if (string.IsNullOrEmpty(path2))
                {
                    path = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                    if (File.Exists(path))
                    {
                        path2 = path;
                    }
                    else
                    {
                        string[] filestamp = System.IO.Directory.GetFiles(@"\\files.example\productphoto\" + styleID + @"\", "*_1_2_1_1000_1000.jpg");
                        if (filestamp.Length > 0)
                        {
                            path2 = filestamp[0];
                        }
                        else
                        {
                            path2 = "";
                            return path2;
                        }
                        if (path2 == "")
                            return path2;
                    }
                }
            }
            else
            {
                // Slot 6 is remapped to 1 only after the search, so it takes the _1_2_1 override
                // below and is written to p1.jpg. Because seqn is then 1, it also goes through
                // GenTaobaoPhoto at the end.
                if (seqn == 6) seqn = 1;
                // Slot 2 prefers the colour's side-1, suffix-1 file. Failing that it takes the
                // side-0 file, then the colour's _1_2_2 file. If none exists, path2 keeps the
                // source found earlier.
                if (seqn == 2)
                {
                    path = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "1");
                    if (!File.Exists(path))
                    {
                        path = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "1");
                        if (File.Exists(path))
                        {
                            path2 = path;
                        }
                        else
                        {
                            path = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, "2");
                            if (File.Exists(path))
                            {
                                path2 = path;
                            }
                        }
                    }
                    else
                    {
                        path2 = path;
                    }
                }
                else
                {
                    if (mcode.ToUpper() != "KID")
                    {
                        // Non-KID slot 5 uses the colour's _1_2_1 file when present and otherwise
                        // keeps the earlier source.
                        if (seqn == 5)
                        {
                            path = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_1_1000_1000.jpg", styleID, colorID);
                            if (File.Exists(path))
                            {
                                path2 = path;
                            }
                        }
                        else if (seqn == 3 || seqn == 4)
                        {
                            // The ? wildcard matches a single character, so the pattern lists the
                            // colour's one-digit _1_2_ variants. Slot 3 takes index 2 and slot 4
                            // takes index 3. With fewer matches than seqn the method returns "".
                            // The position depends on GetFiles order, which .NET does not
                            // guarantee.
                            string[] filestamp = System.IO.Directory.GetFiles(@"\\files.example\productphoto\" + styleID + @"\", colorID + "_1_2_?_1000_1000.jpg");
                            if (filestamp.Length > seqn - 1)
                            {
                                path2 = filestamp[seqn - 1];
                            }
                            else
                            {
                                path2 = "";
                                return path2;
                            }
                        }
                        else
                        {
                            // Other non-KID slots try the 1000×1000 file and then the 0800×0800
                            // one. If neither exists, the earlier source is kept.
                            path = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                            if (File.Exists(path))
                            {
                                path2 = path;
                            }
                            else
                            {
                                path = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, seqn);
                                if (File.Exists(path))
                                {
                                    path2 = path;
                                }
                            }
                        }
                    }
                    else
                    {
                        // KID styles take only the 1000×1000 _1_2_{seqn} file for the remaining
                        // slots.
                        path = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                        if (File.Exists(path))
                        {
                            path2 = path;
                        }
                    }
                }
            }

            //300K处理
            #region 300K处理
            path = @"\\files.example\productphoto\" + styleID + @"\taobao\p" + seqn + ".jpg";

            // Each call makes two temporary file names from a new GUID, so calls running at the
            // same time do not overwrite each other's intermediate files.
            string guid = System.Guid.NewGuid().ToString();
            string path_temp = @"\\files.example\e-shop\photostemp\" + guid + ".jpg";
            string path_temp1 = @"\\files.example\e-shop\photostemp\" + guid + "1.jpg";
            string file = @"\\files.example\productphoto\" + styleID + @"\taobao\";
            // The per-style taobao folder is created on first use. Without it, the File.Copy or
            // Edit into p{seqn}.jpg would have nowhere to write.
            if (!Directory.Exists(file))
            {
                Directory.CreateDirectory(file);
            }
            // key is the JPEG quality passed to Thumbnail. It starts at 100 and drops by 5 on each
            // pass of the size loop.
            int key = 100;
            thisFileinfo = new FileInfo(path2);
            ImageChange imageChange = new ImageChange();
            ImageEditorNew imageEditorNew = new ImageEditorNew();
            // The limit is 500 * 1000 = 500,000 bytes. Each pass resizes the original source again
            // to 750×1000 and re-encodes it at the next lower quality, so only the quality changes
            // between passes. A 700,000-byte source is tried at 95, then 90, and so on, until the
            // output is under 500,000 bytes.
            if (thisFileinfo.Length >= 500 * 1000)
            {
                while (thisFileinfo.Length >= 500 * 1000)
                {
                    key = key - 5;
                    imageEditorNew.Edit(path2, path_temp, 750, 1000, false); //缩小
                    imageChange.Thumbnail(path_temp, path_temp1, 1000, 750, key, ImageChange.ImgThumbnailType.WIDTH, 1);
                    thisFileinfo = new FileInfo(path_temp1);
                }
                // The last in-limit result overwrites any earlier p{seqn}.jpg, and both temporary
                // files are removed afterwards.
                File.Copy(path_temp1, path, true);
                File.Delete(path_temp);
                File.Delete(path_temp1);
            }
            else
            {
                // A source already under the limit is only resized to 750×1000, straight into the
                // destination.
                imageEditorNew.Edit(path2, path, 750, 1000, false); //缩小
            }
            // Only slot 1 returns GenTaobaoPhoto's result, built from the resized copy with
            // styleID+colorID as key and the watermark flag from the start of the method. Every
            // other slot returns the chosen source path, not the resized copy written to
            // p{seqn}.jpg.
            if (seqn == 1)
            {
                path2 = DownLoadImage.Instance.GenTaobaoPhoto(string.Concat(styleID, colorID), path, 750, 1000, seqn, checkxxprice, site, tbsplitstyle);
            }
            #endregion
            return path2;
        }

        public void GetVideoList()
        {

        }

        /// <summary>
        /// Returns the style's zz_0800_0800.png when the folder has one. Otherwise it passes the
        /// colour's _1_2_1 1000×1000 file to GenTBwhitepic at 800×800 and returns that call's
        /// result, or "" when that file is missing as well.
        /// </summary>
        public static string GetSourcePhoto(string styleID, string color)
        {
            string path2 = "";
            string[] filestamp = null;

            filestamp = Directory.GetFiles(@"\\files.example\productphoto\" + styleID + @"\", "zz_0800_0800.png");
            if (filestamp.Length == 0)
            {
                filestamp = Directory.GetFiles(@"\\files.example\productphoto\" + styleID + @"\", color + "_1_2_1_1000_1000.jpg");
                if (filestamp.Length > 0)
                    path2 = filestamp[0];
                else
                {
                    path2 = "";
                    return path2;
                }

                if (!string.IsNullOrEmpty(path2))
                {
                    path2 = DownLoadImage.Instance.GenTBwhitepic(styleID, path2, 800, 800, 1, TaobaoSetting.UNION_MALL_ID);
                }
            }
            else
                path2 = filestamp[0];

            return path2;
        }
        /// <summary>
        /// Only type 1 searches for files; any other type returns "". It takes the last match among
        /// the colour's one-digit _1_2_ variants and falls back to smaller sizes while the file is
        /// 500,000 bytes or more.
        /// </summary>
        public static string GetQTPhoto(string styleID, string parentStyleID, string color, int type)
        {
            string path2 = "";
            string[] filestamp = null;
            FileInfo thisFileinfo;
            if (type == 1)
            {
                // filestamp[filestamp.Length - 1] takes the last entry GetFiles returned. That
                // entry depends on the order the file system reports, not on the digit in the
                // name.
                filestamp = Directory.GetFiles(@"\\files.example\productphoto\" + styleID + @"\", color + "_1_2_?_1000_1000.jpg");
                if (filestamp.Length > 0)
                    path2 = filestamp[filestamp.Length - 1];
                else
                {
                    path2 = "";
                    return path2;
                }
                thisFileinfo = new FileInfo(path2);
                // When the 1000×1000 file is too large, the 0800 file is tried, then the 0800_B2C
                // variant. If neither exists the method returns "".
                if (thisFileinfo.Length >= 500 * 1000)
                {
                    filestamp = Directory.GetFiles(@"\\files.example\productphoto\" + styleID + @"\", color + "_1_2_?_0800_0800.jpg");
                    if (filestamp.Length > 0)
                        path2 = filestamp[filestamp.Length - 1];
                    else
                    {
                        filestamp = Directory.GetFiles(@"\\files.example\productphoto\" + styleID + @"\", color + "_1_2_?_0800_0800_B2C.jpg");
                        if (filestamp.Length > 0)
                            path2 = filestamp[filestamp.Length - 1];
                        else
                        {
                            path2 = "";
                            return path2;
                        }
                    }
                    thisFileinfo = new FileInfo(path2);
                    // The 0500×0500 file is the final step down and is returned without any size
                    // check. For example, 600,000 bytes at 1000 and 550,000 bytes at 0800 lead to
                    // the 0500 file whatever its size.
                    if (thisFileinfo.Length >= 500 * 1000)
                    {
                        filestamp = Directory.GetFiles(@"\\files.example\productphoto\" + styleID + @"\", color + "_1_2_?_0500_0500.jpg");
                        if (filestamp.Length > 0)
                            path2 = filestamp[filestamp.Length - 1];
                        else
                        {
                            path2 = "";
                            return path2;
                        }
                    }
                }
            }

            return path2;
        }

        /// <summary>
        /// 得到淘宝添加SS图相关的材料信息
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public static string GetSSPhotoPaht(string styleID, string site, string defaultColor = "", string tbsplitStyle = "")
        {
            string path = string.Empty;
            string path2 = string.Empty;
            // path2 starts as the plain 800×1200 SS file. That is also the cache candidate when no
            // watermark is needed.
            path2 = string.Format(@"\\files.example\productphoto\{0}\SS_0800_1200.jpg", styleID);
            FileInfo thisFilein;
            bool toggle = false;//图片最后是否需要加水印
            // The watermark check is keyed on the split style when one is given, otherwise on the
            // style. Either way defaultColor is appended and "1200" and site are passed.
            if (tbsplitStyle.Length > 0)
                toggle = UMProductBLL.Instance.checkwartermark(tbsplitStyle + defaultColor, "1200", site);
            else
                toggle = UMProductBLL.Instance.checkwartermark(styleID + defaultColor, "1200", site);

            if (toggle)
            {
                // Sites other than TAOBAO get the result of GenTBC2CPhoto. For TAOBAO the cached
                // B2CII file is used as the candidate, with "_SP" before the extension for split
                // styles: for example SS_0800_1200_B2CII.jpg becomes SS_0800_1200_B2CII_SP.jpg.
                if (site.ToUpper() != "TAOBAO")
                {
                    path2 = DownLoadImage.Instance.GenTBC2CPhoto(styleID, path2, 800, 1200, 1, true, site);
                }
                else
                {
                    path2 = string.Format(@"\\files.example\productphoto\{0}\SS_0800_1200_B2CII.jpg", styleID);
                    if (tbsplitStyle.Length > 0)
                        path2 = string.Format(@"\\files.example\productphoto\{0}\SS_0800_1200_B2CII.jpg", styleID).Replace(".jpg", "_SP.jpg");
                }
                path = path2;
            }

            if (File.Exists(path2))//线上缓存图路径
            {
                thisFilein = new FileInfo(path2);
                DateTime dtime = thisFilein.CreationTime;//缓存图文件创建日期
                // The candidate is reused only if it is at most 510,000 bytes and was created less
                // than 30 seconds ago. Otherwise the picture is built again from the plain SS
                // file. For example, a 400,000-byte file created 10 seconds ago is returned as it
                // is, while the same file at 40 seconds old is rebuilt.
                if (thisFilein.Length <= 510000 && dtime.AddSeconds(30) > DateTime.Now)//在原基础上多加30秒
                {
                    path = path2;
                }
                else
                {
                    path2 = string.Format(@"\\files.example\productphoto\{0}\SS_0800_1200.jpg", styleID);
                    // Rebuilding always starts from the plain SS_0800_1200.jpg, whichever
                    // candidate was rejected, and returns GenTaobaoPhoto's path.
                    path = DownLoadImage.Instance.GenTaobaoPhoto(styleID + defaultColor, path2, 800, 1200, 1, true, site, tbsplitStyle);
                }
            }
            else
            {
                path2 = string.Format(@"\\files.example\productphoto\{0}\SS_0800_1200.jpg", styleID);
                path = DownLoadImage.Instance.GenTaobaoPhoto(styleID + defaultColor, path2, 800, 1200, 1, true, site, tbsplitStyle);
            }
            return path;
        }

        /// <summary>
        /// Deletes the SKU with properties props from listing IID and returns whether the caller
        /// may treat it as gone. It returns true on success, on the "sku record not found"
        /// sub-error, and on three exact exception messages after itemDelisting is called; anything
        /// else returns false. Exception messages are added to errmsg; API error responses are not.
        /// </summary>
        public bool SkuDel(long IID, string props, int num, string sku, ref string errmsg)
        {
            ItemSkuDeleteRequest req = new ItemSkuDeleteRequest();
            req.NumIid = IID;
            req.Properties = props;
            req.ItemNum = num;
            try
            {
                // The app secret and session are looked up again on every call through
                // GetSecretBySQL and GetSessoinBySQL for UNION_MALL_ID.
                ItemSkuDeleteResponse response = TaobaoClient.Instance.SyncClient.ItemSkuDeleteExecute(req, TaobaoSetting.UNION_MALL_NAME, TaobaoSetting.TOP_INTERFACE_URL, TaobaoSetting.APP_KEY, TaobaoSetting.GetSecretBySQL(TaobaoSetting.UNION_MALL_ID), TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                if (response.IsError)
                {
                    //ItemSkuDeleteResponse返回错误，都是在Skun为NO的时候出现报错，
                    //忽略他们

                    if (response.SubErrMsg.Contains("您所传入的属性找不到对应的sku记录"))
                        return true;
                    // Other API errors are logged with level "F" before the optional mail.
                    Log("Taobao SkuDel error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");

                    // Mail goes out only when the SendEmailStat setting is exactly "Y". Sender,
                    // recipient and copy lists come from GetEmailRole with "F", "T" and "C".
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {

                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>淘宝 运行ItemSkuDeleteResponse时出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:" + response.SubErrMsg);
                        sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: ");
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品SKU= " + sku);
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品IID= " + req.NumIid);
                        sb.AppendLine("</br>");
                        // A sub-error that mentions suggested height (size) adds a hint to the
                        // mail telling staff to fill in that extended attribute for the style.
                        if (response.SubErrMsg.Contains("建议身高(尺码)"))
                        {
                            sb.AppendLine("TIPS: " + "请在EO上对该款的扩展属性中的淘宝相关的“建议身高尺码”填选完整");
                            sb.AppendLine("</br>");

                        }
                        sb.AppendLine("商品属性: " + req.Properties);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemSkuDeleteResponse时出错", sb.ToString());
                    }
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // errmsg collects each distinct exception message once: a message it already
                // contains is not added again.
                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                Log(IID + " -- " + ex.Message, "F");
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {

                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>淘宝 运行ItemSkuDeleteResponse时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:" + ex.Message);
                    sb.AppendLine("</br>");
                    sb.AppendLine("详细参数: ");
                    sb.AppendLine("</br>");
                    sb.AppendLine("商品SKU= " + sku);
                    sb.AppendLine("</br>");
                    sb.AppendLine("商品IID= " + req.NumIid);
                    sb.AppendLine("</br>");
                    sb.AppendLine("商品属性: " + req.Properties);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemSkuDeleteResponse时出错", sb.ToString());
                }
                // These three messages must match exactly; any other wording falls through to
                // false. The mail has already been sent by this point, so delisting does not stop
                // the notification.
                if (ex.Message == "isv.item-update-service-error:FORBIDDEN_QUANTITY_ZERO_ERROR:上架的数量必须大于0" || ex.Message == "isv.invalid-parameter:sku-properties:您所传入的属性找不到对应的sku记录" || ex.Message == "isv.item-update-service-error:IC_CHECKSTEP_SPU_NOT_EXIST:您发布的商品无对应产品，请登录“淘宝网”先行发布产品")
                {
                    itemDelisting(IID, sku, ref errmsg);//尝试着下架
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Same as the overload above, except for two things. When the marketplace refuses because
        /// the remaining quantity would be zero, it refreshes skus from the listing, moves stock
        /// onto another SKU, and tries the delete once more.
        /// </summary>
        public bool SkuDel(long IID, string props, int num, string sku, ref List<Sku> skus, ref string errmsg)
        {
            // Unlike the other overload, skus is replaced by the listing's current SKUs whenever
            // the zero-quantity refusal occurs. This happens even when the retry fails.
            ItemSkuDeleteRequest req = new ItemSkuDeleteRequest();
            req.NumIid = IID;
            req.Properties = props;
            req.ItemNum = num;
            try
            {
                ItemSkuDeleteResponse response = TaobaoClient.Instance.SyncClient.ItemSkuDeleteExecute(req, TaobaoSetting.UNION_MALL_NAME, TaobaoSetting.TOP_INTERFACE_URL, TaobaoSetting.APP_KEY, TaobaoSetting.GetSecretBySQL(TaobaoSetting.UNION_MALL_ID), TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                if (response.IsError)
                {
                    //ItemSkuDeleteResponse返回错误，都是在Skun为NO的时候出现报错，
                    //忽略他们

                    if (response.SubErrMsg.Contains("您所传入的属性找不到对应的sku记录"))
                        return true;

                    // Only after LastSkuUpdate succeeds is the delete retried, once; its result
                    // decides.
                    if (response.SubErrMsg.Contains("上架的数量必须大于0"))
                    {
                        // GetItem reloads the listing so that LastSkuUpdate sees current
                        // quantities rather than the caller's copy.
                        Item it = GetItem(IID, ref  errmsg);
                        skus = it.Skus;
                        bool b = LastSkuUpdate(IID, props, num, sku, skus, ref  errmsg);//运行完SkuDel 剩下最后一个Skun时，增量更新保持库存不变
                        if (b)
                        {
                            response = TaobaoClient.Instance.SyncClient.ItemSkuDeleteExecute(req, TaobaoSetting.UNION_MALL_NAME, TaobaoSetting.TOP_INTERFACE_URL, TaobaoSetting.APP_KEY, TaobaoSetting.GetSecretBySQL(TaobaoSetting.UNION_MALL_ID), TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                            // The retry's verdict is final. A "not found" sub-error also counts as
                            // success here, since the SKU is gone either way. If LastSkuUpdate
                            // fails, false is returned with no retry, log or mail from this
                            // method.
                            b = !response.IsError || response.SubErrMsg.Contains("您所传入的属性找不到对应的sku记录");
                        }

                        return b;
                    }


                    // Del is a member, not a local, so it keeps counting across calls. Once Del
                    // exceeds 2, this and every later error response return true instead of false.
                    // If Del starts at 0, the first two errors return false and the third returns
                    // true.
                    Del++;
                    Log("Taobao SkuDel error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");


                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {

                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>淘宝 运行ItemSkuDeleteResponse时出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:" + response.SubErrMsg);
                        sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: ");
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品SKU= " + sku);
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品IID= " + req.NumIid);
                        sb.AppendLine("</br>");
                        if (response.SubErrMsg.Contains("建议身高(尺码)"))
                        {
                            sb.AppendLine("TIPS: " + "请在EO上对该款的扩展属性中的淘宝相关的“建议身高尺码”填选完整");
                            sb.AppendLine("</br>");

                        }
                        sb.AppendLine("商品属性: " + req.Properties);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemSkuDeleteResponse时出错", sb.ToString());
                    }
                    if (Del > 2)
                        return true;

                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                Log(IID + " -- " + ex.Message, "F");
                // This overload logs exceptions but sends no mail for them, unlike the one above.
                // The three exact messages still lead to itemDelisting and true.
                if (ex.Message == "isv.item-update-service-error:FORBIDDEN_QUANTITY_ZERO_ERROR:上架的数量必须大于0" || ex.Message == "isv.invalid-parameter:sku-properties:您所传入的属性找不到对应的sku记录" || ex.Message == "isv.item-update-service-error:IC_CHECKSTEP_SPU_NOT_EXIST:您发布的商品无对应产品，请登录“淘宝网”先行发布产品")
                {
                    itemDelisting(IID, sku, ref errmsg);//尝试着下架
                    return true;
                }

                return false;
            }


        }

        /// <summary>
        /// 增量更新在售商品price属性值 目的为保持库存不变
        /// </summary>
        /// <param name="iid"></param>
        /// <param name="props"></param>
        /// <param name="num"></param>
        /// <param name="sku"></param>
        /// <param name="errmsg"></param>
        /// <returns></returns>
        private bool LastSkuUpdate(long iid, string props, int num, string sku, List<Sku> skus, ref string errmsg)
        {

            // Finds the first SKU whose OuterId differs from sku and whose Quantity is 0, and sets
            // that SKU's quantity to num using its own properties, price and outer id. The stock
            // of the SKU being deleted thus moves onto a sibling. If no SKU qualifies, the request
            // is sent with empty properties, price and outer id. Returns true only when the update
            // call is accepted.
            int succountNum = 0;
            int errcountNum = 0;
            string properties = string.Empty;
            string price = string.Empty;
            string outerId = string.Empty;
            foreach (Sku sb in skus)
            {
                if (sb.OuterId != sku && sb.Quantity == 0)
                {
                    properties = sb.Properties;
                    price = sb.Price;
                    outerId = sb.OuterId;
                    break;
                }
            }

            ItemSkuUpdateRequest req = new ItemSkuUpdateRequest();
            req.NumIid = iid;
            req.OuterId = outerId;
            req.Quantity = num;
            req.Properties = properties;
            req.Price = price;

            try
            {
                ItemSkuUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemSkuUpdateExecute(req, TaobaoSetting.UNION_MALL_NAME, TaobaoSetting.TOP_INTERFACE_URL, TaobaoSetting.APP_KEY, TaobaoSetting.GetSecretBySQL(TaobaoSetting.UNION_MALL_ID), TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                if (response.IsError)
                {

                    // SubErrMsg is checked for null before the errmsg deduplication, because
                    // Contains on the accumulated text needs a non-null argument.
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";

                    // errcountNum is a local that starts at 0, so the first error response in this
                    // call always passes this part of the test.
                    if (errcountNum == 0 && ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {

                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>淘宝 运行LastSkuUpdate时出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:" + response.SubErrMsg);
                        sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: ");
                        sb.AppendLine("</br>");
                        // The mail reports the first 11 characters of the first SKU's outer id in
                        // the refreshed list, not the sku argument.
                        sb.AppendLine("商品SKU= " + skus[0].OuterId.Substring(0, 11));
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品IID= " + req.NumIid);
                        sb.AppendLine("</br>");
                        // This hint covers the refusal of a direct quantity change: after the
                        // delete, the other SKUs' stock would sum to zero.
                        if (response.SubErrMsg.Contains("宝贝含有销售属性，不能直接修改商品数量"))
                        {
                            sb.AppendLine("TIPS: " + "运行SkuDel方法删除Skun后,该款式其他Skuns的总库存之和为0，上架数量不能少于0");
                            sb.AppendLine("</br>");
                        }

                        sb.AppendLine("操作人:" + Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        errcountNum++;
                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行LastSkuUpdate时出错", sb.ToString());

                    }
                }
                else
                {
                    succountNum++;
                }
            }
            catch (Exception ex)
            {
                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";

                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {

                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>淘宝 运行LastSkuUpdate时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:" + ex.Message);
                    sb.AppendLine("</br>");
                    sb.AppendLine("详细参数: ");
                    sb.AppendLine("</br>");
                    sb.AppendLine("商品SKU= " + skus[0].OuterId.Substring(0, 11));
                    sb.AppendLine("</br>");
                    sb.AppendLine("商品IID= " + req.NumIid);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");

                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行LastSkuUpdate时出错", sb.ToString());
                }

                // An exception always returns false, after errmsg is updated and the optional mail
                // is sent.
                return false;
            }
            // succountNum is 1 only when the single update call succeeded, so this returns exactly
            // that outcome.
            if (succountNum != 0)
                return true;
            else
                return false;

        }

        /// <summary>
        /// Runs the on-sale stock update and then the warehouse stock update, each in its own try
        /// so that a failure in the first does not skip the second. The returned text joins success
        /// phrases and exception messages in order. If the first throws "X" and the second
        /// succeeds, it returns "X" followed by the warehouse success phrase.
        /// </summary>
        public string UpdateInvy_All(ref string errmsg)
        {
            string flag = string.Empty;
            try
            {
                UpdateOnsaleInvy(ref errmsg);
                flag = "更新在售款式库存成功";
            }
            catch (Exception ex)
            {
                flag += ex.Message;
                Log(flag, "F");
            }

            try
            {
                UpdateDelistingInvy(ref errmsg);
                flag += "更新仓库库存成功";
            }
            catch (Exception ex)
            {
                flag += ex.Message;
                Log(flag, "F");
            }

            return flag;
        }

        /// <summary>
        /// 淘宝商品特价处理
        /// 取Eorder中已确认的特价款
        /// </summary>
        public void GetAllTagPrice()
        {
            string msg = string.Empty;
            string Site = TaobaoSetting.UNION_MALL_ID;
            List<string> updatelist = new List<string>();
            // Both on-sale and in-warehouse listings are checked, and msg is shared by the two
            // fetch calls. Each listing's OuterId is treated as the style id for the tag-price
            // lookup.
            List<Item> items_onsale = GetOnSaleItems(ref msg);//获取线上所有在售线上商品
            foreach (Item onsaleitem in items_onsale)//循环线上在售商品
            {
                string currentprice = onsaleitem.Price;
                string tbstyleid = onsaleitem.OuterId;
                string isOnSale = "Y";

                // GetMallTagPrice gets the site, style, on-sale flag "Y" and current listing
                // price. A result of 1 adds the style to updatelist.
                int i = Tools.Instance.GetMallTagPrice(Site, tbstyleid, isOnSale, currentprice);
                if (i == 1)//价格不相等时进行处理
                {
                    updatelist.Add(tbstyleid);
                }
            }

            List<Item> items_inStore = GetInventoryItems(ref msg);//获取线上所有仓库中商品
            foreach (Item onsaleitem in items_inStore)//循环线上仓库中商品
            {
                string currentprice = onsaleitem.Price;
                string tbstyleid = onsaleitem.OuterId;
                string isOnSale = "N";

                // The same check for warehouse listings, with the on-sale flag "N".
                int i = Tools.Instance.GetMallTagPrice(Site, tbstyleid, isOnSale, currentprice);
                if (i == 1)//价格不相等时进行处理
                {
                    updatelist.Add(tbstyleid);
                }
            }
        }
    }
}
