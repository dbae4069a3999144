/*
 * Picks a product photo file from the shared photo folder for a style, colour and slot number, and
 * keeps the online store's item and SKU images in step through the Taobao open API. GetPhotoPath
 * probes fixed file-name patterns in a chain of fallbacks and swaps in a smaller 0800 or 0500
 * variant when a file reaches 500,000 bytes. For the first slot it also regenerates the image
 * through DownLoadImage, and ConvertUrl turns a share path into a web URL. GetOnSaleItems and
 * GetInventoryItems page through the store's listings and fill each item's SKUs, and both
 * image-update passes start from those two lists. API failures are logged, appended once to the
 * shared errmsg string and, when SendEmailStat is "Y", mailed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using System.IO;
using System.Collections;
using UnionMallBll;
using UnionMallEntity;
using Top.Api;

namespace UnionMallSync.TBC2CLAZADA
{
    public partial class TBC2CLAZADAProduct : Handler, ISyncProduct
    {
        //获取淘宝主图
        public string GetPhotoPath(string styleID, string colorID, int seqn, bool split = false, int nowsort = 0)
        {
            // path stays empty until some stage finds a file, and each later stage runs only while
            // it is still empty, so the order of the stages below decides which photo wins.
            string path = string.Empty;
            string st = string.Empty;

            //获取式样主图
            FileInfo NamePhotoInfo;
            // Probes the style-level files with index 0 to 4 and keeps the first that exists. When
            // split is true this loop never takes a file, so split requests always start from the
            // colour-specific search.
            for (int i = 0; i < 5; i++)
            {
                // The colour slot is filled with the literal "XX", not colorID, so these
                // candidates do not depend on the colour asked for.
                st = string.Format(@"\\photohost.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, "XX", i.ToString(), "1");
                if (File.Exists(st) && !split)
                {
                    path = st;
                    NamePhotoInfo = new FileInfo(st);
                    // 500 * 1000 is a 500,000-byte limit. A 620,000-byte 1000_1000 file is
                    // replaced by its 0800_0800_B2C name, and if that one is also at the limit, by
                    // the 0500_0500 name.
                    if (NamePhotoInfo.Length >= 500 * 1000)
                        path = string.Format(@"\\photohost.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, "XX", i.ToString(), "1");

                    // FileInfo.Length throws FileNotFoundException for a missing file, so when the
                    // 1000_1000 file is at the limit its 0800_0800_B2C counterpart has to exist on
                    // the share.
                    NamePhotoInfo = new FileInfo(path);
                    if (NamePhotoInfo.Length >= 500 * 1000)
                        path = string.Format(@"\\photohost.example\productphoto\{0}\{1}_2_{2}_{3}_0500_0500.jpg", styleID, "XX", i.ToString(), "1");

                    break;
                }
            }
            // Colour-specific search, tried in this order: index 0 then 1 with suffix 3, then
            // index 0 then 1 with suffix 1.
            if (string.IsNullOrEmpty(path))
            {
                //优先获取是模特图
                // B2C命名规则 如果尺寸1000*1000，将1000*1000裁切成为800*800命名规则，最后加"_B2C"
                st = string.Format(@"\\photohost.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "3");
                // If the index 0 file exists, st keeps pointing at it, so the File.Exists test
                // further down is false and the suffix 1 candidates are skipped.
                if (File.Exists(st))
                {
                    path = st;
                    NamePhotoInfo = new FileInfo(st);
                    if (NamePhotoInfo.Length >= 500 * 1000)
                        path = string.Format(@"\\photohost.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, colorID, "0", "3");
                }
                else
                {
                    st = string.Format(@"\\photohost.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "3");
                    if (File.Exists(st))
                    {
                        path = st;
                        NamePhotoInfo = new FileInfo(st);
                        if (NamePhotoInfo.Length >= 500 * 1000)
                            path = string.Format(@"\\photohost.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, colorID, "1", "3");
                    }
                }

                // st holds the last candidate tried above. The suffix 1 search only runs when
                // neither suffix 3 file exists; for example, with no _0_3 file st becomes the _1_3
                // name, and only if that is also missing does the _0_1 lookup start.
                if (!File.Exists(st))
                {
                    st = string.Format(@"\\photohost.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "1");
                    if (File.Exists(st))
                    {
                        path = st;
                        NamePhotoInfo = new FileInfo(st);
                        if (NamePhotoInfo.Length >= 500 * 1000)
                            path = string.Format(@"\\photohost.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, colorID, "0", "1");
                    }
                    else
                    {
                        st = string.Format(@"\\photohost.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "1");
                        if (File.Exists(st))
                        {
                            path = st;
                            NamePhotoInfo = new FileInfo(st);
                            if (NamePhotoInfo.Length >= 500 * 1000)
                                path = string.Format(@"\\photohost.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, colorID, "1", "1");
                        }
                    }
                }
                //首图为辅图的方式上传
                bool isf = UMProductBLL.Instance.ChecktaobaoFirstpicplace(styleID);
                // This store-side flag only matters for the first slot when nothing was found so
                // far; the colour's _1_2_1 file is then used.
                if ((isf) && (string.IsNullOrEmpty(path)) && (seqn == 1))//去平铺方式第一张图 
                {
                    string st_fix1 = string.Format(@"\\photohost.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, "1");
                    if (File.Exists(st_fix1))
                    {
                        path = st_fix1;
                        NamePhotoInfo = new FileInfo(st_fix1);
                        // A large _1_2_1 file falls back to the 0800 B2C name, then to the plain
                        // 0800 name. If the chosen file is missing or still 500,000 bytes or more,
                        // path is cleared and the later stages take over.
                        if (NamePhotoInfo.Length >= 500 * 1000)
                        {
                            path = string.Format(@"\\photohost.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, "1");
                            if (!File.Exists(path))
                                path = string.Format(@"\\photohost.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "1");

                            if (File.Exists(path))
                            {
                                NamePhotoInfo = new FileInfo(path);
                                if (NamePhotoInfo.Length >= 500 * 1000)
                                    path = "";
                            }
                            else
                                path = "";
                        }
                    }
                }
            }

            // In split mode seqn is the number of the tiled file, so for seqn 3 the candidate is
            // colour_1_2_3_1000_1000.jpg.
            if (string.IsNullOrEmpty(path) & split) //特殊拼接，全部辅图方式 seqn：指切割图张数
            {
                st = string.Format(@"\\photohost.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                if (File.Exists(st))//去平铺方式第一张图 
                {
                    path = st;
                    NamePhotoInfo = new FileInfo(st);
                    if (NamePhotoInfo.Length >= 500 * 1000)
                        path = string.Format(@"\\photohost.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                }
                else
                {
                    // Falls back to the first _1_2_1 file of any colour in the style folder. If
                    // there is none, the method returns an empty string at once and skips the
                    // inventory fallback below.
                    string[] stlist = Directory.GetFiles(@"\\photohost.example\productphoto\" + styleID + @"\", @"*_1_2_1_1000_1000.jpg");
                    if (stlist.Length > 0)
                    {
                        path = stlist[0];
                    }
                    else
                    {
                        path = "";
                        return path;
                    }
                }

            }
            // Last resort for all modes: walk the style's colours and take the first colour that
            // has one of its _0_1, _1_1 or _1_2_1 files.
            if (string.IsNullOrEmpty(path))
            {
                //找不到时取2of库存最多颜色的主图
                List<UmSkun> UmList = UMProductBLL.Instance.GetStyleWSInvy(styleID, TBC2CLAZADASetting.UNION_MALL_ID, 3);
                List<UmSkun> UmList2 = UMProductBLL.Instance.GetStyleColr(UmList);
                // Colours are tried in the order onhandSort gives them, so the comparer decides
                // which colour's photo is used.
                UmList2.Sort(new onhandSort());

                foreach (UmSkun Um in UmList2)
                {
                    st = string.Format(@"\\photohost.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, Um.ColorID, "0", "1");
                    if (File.Exists(st))
                    {
                        path = st;
                        NamePhotoInfo = new FileInfo(st);
                        if (NamePhotoInfo.Length >= 500 * 1000)
                            path = string.Format(@"\\photohost.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, Um.ColorID, "0", "1");
                    }
                    else
                    {
                        st = string.Format(@"\\photohost.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, Um.ColorID, "1", "1");
                        if (File.Exists(st))
                        {
                            path = st;
                            NamePhotoInfo = new FileInfo(st);
                            if (NamePhotoInfo.Length >= 500 * 1000)
                                path = string.Format(@"\\photohost.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, Um.ColorID, "1", "1");
                        }
                        else
                        {
                            st = string.Format(@"\\photohost.example\productphoto\{0}\{1}_1_{2}_{3}_1000_1000.jpg", styleID, Um.ColorID, "2", "1");
                            if (File.Exists(st))
                            {
                                path = st;
                                NamePhotoInfo = new FileInfo(st);
                                if (NamePhotoInfo.Length >= 500 * 1000)
                                    path = string.Format(@"\\photohost.example\productphoto\{0}\{1}_1_{2}_{3}_0800_0800_B2C.jpg", styleID, Um.ColorID, "2", "1");
                            }
                        }
                    }
                    // Drops a chosen 0800 B2C name that is not on disk, so the loop moves on to
                    // the next colour instead of returning a missing file.
                    if (!File.Exists(path))
                        path = "";

                    if (!string.IsNullOrEmpty(path))
                    {
                        break;
                    }
                }

            }
            // For the brand group "KID", slot 2 is handled as slot 1 and therefore goes through
            // the first-image processing below.
            string gp = Tools.Instance.CheckBrand(styleID);
            if (gp.ToUpper() == "KID" && seqn == 2)
                seqn = 1;
            // Slot 1 keeps any photo found above. Other slots mostly replace it with a
            // slot-specific file below; only the nowsort 2 branch leaves it in place, and only
            // when none of its three candidates exists.
            if (seqn == 1)
            {                //保证第一张图为模特图800大小                   
                // Same lookup as the split-mode stage: the colour's tiled file numbered seqn, then
                // any colour's _1_2_1 file, and otherwise an early empty return.
                if (string.IsNullOrEmpty(path))
                {
                    st = string.Format(@"\\photohost.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                    if (File.Exists(st))//去平铺方式第一张图 
                    {
                        path = st;
                        NamePhotoInfo = new FileInfo(st);
                        if (NamePhotoInfo.Length >= 500 * 1000)
                            path = string.Format(@"\\photohost.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                    }
                    else
                    {
                        string[] stlist = Directory.GetFiles(@"\\photohost.example\productphoto\" + styleID + @"\", @"*_1_2_1_1000_1000.jpg");
                        if (stlist.Length > 0)
                            path = stlist[0];
                        else
                        {
                            path = "";
                            return path;
                        }
                    }
                }
                // The image is opened only to read its width. Widths of 500, 800 and 1000 are
                // passed to GenTBC2CPhoto at that size, and any other width leaves path pointing
                // at the source file.
                System.Drawing.Image im = System.Drawing.Image.FromFile(path, false);
                // The source path is kept so that the size-down step below regenerates from the
                // source file rather than from the generated one.
                string path_yuanshi = path;
                if (im.Width == 500)
                {
                    path = DownLoadPhoto.DownLoadImage.Instance.GenTBC2CPhoto(styleID, path, 500, 500, seqn, true, "TBC2C");
                }
                if (im.Width == 800)
                {
                    path = DownLoadPhoto.DownLoadImage.Instance.GenTBC2CPhoto(styleID, path, 800, 800, seqn, true, "TBC2C");
                }
                if (im.Width == 1000)
                    path = DownLoadPhoto.DownLoadImage.Instance.GenTBC2CPhoto(styleID, path, 1000, 1000, seqn, true, "TBC2C");
                // Disposed before the generated file is measured and before the size-down step
                // opens the result again.
                im.Dispose();
                NamePhotoInfo = new FileInfo(path);
                // If the generated file is still 500,000 bytes or more, it is regenerated one size
                // smaller from the source: 1000 goes to 800 and 800 goes to 500. A 500-wide result
                // is kept as it is.
                if (NamePhotoInfo.Length >= 500 * 1000)//如果800的还大于500K则取小一尺码的文件处理
                {
                    im = System.Drawing.Image.FromFile(path, false);
                    if (im.Width == 1000)
                        path = DownLoadPhoto.DownLoadImage.Instance.GenTBC2CPhoto(styleID, path_yuanshi, 800, 800, seqn, true, "TBC2C");
                    else if (im.Width == 800)
                        path = DownLoadPhoto.DownLoadImage.Instance.GenTBC2CPhoto(styleID, path_yuanshi, 500, 500, seqn, true, "TBC2C");
                    im.Dispose();
                }
            }
            else
            {
                // With nowsort 0, slot 6 becomes slot 1, so it later picks up the colour's _1_2_1
                // file through the seqn branch without the resizing done for slot 1.
                if ((seqn == 6) && (nowsort == 0))
                    seqn = 1;//如果不拆平铺图，1为第一张默认获取    
                //辅助图片如果祥情页需要特定图也可以取出特定图
                if (nowsort == 5)
                {
                    // nowsort 5 takes whatever file GetSSPhotoPaht returns, or an empty string if
                    // that file does not exist.
                    st = TaobaoProduct.GetSSPhotoPaht(styleID, TBC2CLAZADASetting.UNION_MALL_ID, "", "");
                    if (File.Exists(st))
                    {
                        path = st;
                    }
                    else
                    {
                        path = string.Empty;
                    }
                }
                else if (nowsort == 2)//如果不拆平铺图，此张图用来获取详细图
                {
                    // Order for nowsort 2: index 1 then index 0 of the _x_1 files, then the second
                    // tiled file. Large files here fall back to the plain 0800_0800 name, not the
                    // _B2C one.
                    st = string.Format(@"\\photohost.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "1");
                    if (File.Exists(st))
                    {
                        path = st;
                        NamePhotoInfo = new FileInfo(st);
                        if (NamePhotoInfo.Length >= 500 * 1000)
                            path = string.Format(@"\\photohost.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "1");
                    }
                    else
                    {
                        st = string.Format(@"\\photohost.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "1");
                        if (File.Exists(st))
                        {
                            path = st;
                            NamePhotoInfo = new FileInfo(st);
                            if (NamePhotoInfo.Length >= 500 * 1000)
                                path = string.Format(@"\\photohost.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "1");
                        }
                        else
                        {
                            st = string.Format(@"\\photohost.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, "2");
                            if (File.Exists(st))
                            {
                                path = st;
                                NamePhotoInfo = new FileInfo(st);
                                if (NamePhotoInfo.Length >= 500 * 1000)
                                    path = string.Format(@"\\photohost.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "2");
                            }
                        }
                    }
                }
                else
                {
                    // Every non-KID request with nowsort other than 2 and 5 goes through this
                    // branch.
                    if (gp.ToUpper() != "KID")
                    {
                        if ((nowsort == 3) || (nowsort == 4))
                        {
                            // The ? wildcard matches exactly one character, so only tiled files
                            // numbered 0 to 9 for this colour are found.
                            string[] stlist = Directory.GetFiles(@"\\photohost.example\productphoto\" + styleID + @"\", colorID + "_1_2_?_1000_1000.jpg");
                            string ToFilePath = "";
                            // seqn is 1-based: for seqn 3 at least three matches are needed and
                            // stlist[2] is used. The index depends on the order GetFiles returns
                            // the names. With fewer matches the method returns an empty string.
                            if (stlist.Length > seqn - 1)
                            {
                                path = stlist[seqn - 1];
                                NamePhotoInfo = new FileInfo(path);
                                // Replace works on the whole path string, so the 0800_0800 file
                                // must sit next to the 1000_1000 one under the same name.
                                if (NamePhotoInfo.Length > 500 * 1000)
                                {
                                    path = path.Replace("1000_1000", "0800_0800");
                                }
                                NamePhotoInfo = new FileInfo(path);
                                if (NamePhotoInfo.Length > 500 * 1000)
                                {
                                    string tempfile = System.Guid.NewGuid().ToString();
                                    ToFilePath = (@"\\photohost.example\e-shop\photostemp\" + tempfile + ".jpg");
                                    // Quality starts at 100 and drops by 5 before each pass, so
                                    // the first pass is written at 95, the next at 90, and so on,
                                    // until the temporary file is under 500,000 bytes.
                                    int j = 100;  // 图片质量
                                    while (NamePhotoInfo.Length >= 500 * 1000)
                                    {
                                        j -= 5;
                                        DownLoadPhoto.ImageChange dc = new DownLoadPhoto.ImageChange();
                                        // Each pass re-thumbnails the 0800 file to 800 by 800, so
                                        // the quality steps do not build on one another.
                                        dc.Thumbnail(path, ToFilePath, 800, 800, j, DownLoadPhoto.ImageChange.ImgThumbnailType.H, 1);
                                        NamePhotoInfo = new FileInfo(ToFilePath);
                                    }
                                    // The compressed result overwrites the 0800 file on the share,
                                    // so later calls find the smaller file directly. The temporary
                                    // copy is then removed.
                                    File.Copy(ToFilePath, path, true);
                                    File.Delete(ToFilePath);
                                }
                            }
                            else
                            {
                                return "";
                            }
                        }
                        else
                        {
                            // seqn 6 uses the colour's first tiled photo. CompressTaoBaoPhoto
                            // writes the 0800 copy to targetPath, and that copy is returned.
                            if (seqn == 6)
                            {
                                // 通过1of // 检查尺寸
                                st = string.Format(@"\\photohost.example\productphoto\{0}\{1}_1_2_1_1000_1000.jpg", styleID, colorID);
                                if (File.Exists(st))
                                {
                                    string targetPath = string.Format(@"\\photohost.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "1");
                                    path = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, st, targetPath, false);
                                }
                                else
                                    path = string.Empty;
                            }
                            else
                            {
                                // Any other slot number uses the colour's tiled file with that
                                // number, or an empty string when it is missing.
                                st = string.Format(@"\\photohost.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                                if (File.Exists(st))//去平铺方式第一张图 
                                {
                                    path = st;
                                    NamePhotoInfo = new FileInfo(st);
                                    if (NamePhotoInfo.Length >= 500 * 1000)
                                        path = string.Format(@"\\photohost.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                                }
                                else
                                    path = string.Empty;
                            }
                        }
                    }
                    else if (gp.ToUpper() == "KID")
                    {
                        // The KID path uses the tiled file numbered seqn for every nowsort value
                        // except 2 and 5.
                        st = string.Format(@"\\photohost.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                        if (File.Exists(st))//去平铺方式第一张图 
                        {
                            path = st;
                            NamePhotoInfo = new FileInfo(st);
                            if (NamePhotoInfo.Length >= 500 * 1000)
                                path = string.Format(@"\\photohost.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                        }
                        else
                        {
                            path = string.Empty;
                        }
                    }
                }
            }

            // May be an empty string when no candidate was found.
            return path;
        }

        //上传路径为服务器上存储的photo(1)路径处理
        public string ConvertUrl(string path)
        {
            string newpath = path;
            // The share root prefix is swapped for the image site's base URL, then every backslash
            // becomes a forward slash. A null path throws here.
            newpath = path.Replace(@"\\photohost.example\", @"http://images.shop.example/").Replace("\\", "/");
            return newpath;
        }
        #region 商品Image_Title更新
        /// <summary>
        ///  更新淘宝宝贝主图
        /// </summary>
        private void ItemImageUpdate(ref string errmsg)
        {
            // On-sale listings and warehouse listings are fetched separately, and every item in
            // both lists gets its main image updated by numeric item id.
            List<Top.Api.Domain.Item> itemListonSale = GetOnSaleItems(ref errmsg);
            foreach (Top.Api.Domain.Item item in itemListonSale)
            {
                ItemImageUpdateByProp(item.NumIid, ref errmsg);
            }
            List<Top.Api.Domain.Item> itemListInventory = GetInventoryItems(ref errmsg);
            foreach (Top.Api.Domain.Item item in itemListInventory)
            {
                ItemImageUpdateByProp(item.NumIid, ref errmsg);
            }
        }

        public List<Top.Api.Domain.Item> GetOnSaleItems(ref string errmsg)
        {
            Top.Api.Request.ItemsOnsaleGetRequest request = new Top.Api.Request.ItemsOnsaleGetRequest();
            List<Top.Api.Domain.Item> itemList = new List<Top.Api.Domain.Item>();
            // Requests pages 1 to 9 at 200 items each, so at most 1,800 items. Every page is
            // requested even after a short page, and one request object is reused with only PageNo
            // changing.
            for (int pageIndex = 1; pageIndex < 10; pageIndex++)
            {
                request.Fields = "approve_status,iid,num_iid,title,nick,type,cid,pic_url,num,props,valid_thru,list_time,price,has_discount,has_invoice,has_warranty,has_showcase,modified,delist_time,postage_id,seller_cids,outer_id,input_pids,input_str,props_name,skus";
                request.PageSize = 200;
                request.PageNo = pageIndex;
                request.OrderBy = "list_time:desc";
                try
                {
                    List<Top.Api.Domain.Item> list = new List<Top.Api.Domain.Item>();
                    // A failed page is logged and reported but does not stop the loop, so the
                    // result can hold a partial item list.
                    Top.Api.Response.ItemsOnsaleGetResponse response = TaobaoClient.Instance.SyncClient.ItemsOnsaleGetExecute2(request, TBC2CLAZADASetting.UNION_MALL_NAME);
                    if (response.IsError)
                    {
                        Log("Taobao GetOnSaleItems error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                        // The trailing space in the Contains test keeps the same message from
                        // being added to errmsg twice. SubErrMsg is preferred, with ErrMsg used
                        // when it is null.
                        if (!errmsg.Contains((response.SubErrMsg ?? response.ErrMsg) + " "))
                            errmsg = errmsg + (response.SubErrMsg ?? response.ErrMsg) + " ";

                        // Mail goes only when the SendEmailStat app setting is exactly "Y". The
                        // sender, recipients and copy list come from GetEmailRole with "F", "T"
                        // and "C".
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>TBC2C 运行ItemsOnsaleGetResponse时出错:");
                            sb.AppendLine("</br>");
                            sb.AppendLine("出错信息:" + response.SubErrMsg);
                            sb.AppendLine("</br>");
                            sb.AppendLine("error code: " + response.ErrCode);
                            sb.AppendLine("</br>");
                            sb.AppendLine("详细参数: ");
                            sb.AppendLine("</br>");
                            sb.AppendLine(request.Fields);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作人: " + System.Environment.UserName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作机号: " + System.Environment.MachineName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemsOnsaleGetResponse方法时出错", sb.ToString());
                        }
                    }
                    else
                    {
                        // Items from each successful page are appended in page order, which
                        // follows list_time descending.
                        list = response.Items;
                        if (itemList == null)
                            itemList = list;
                        else
                            itemList.AddRange(list);
                    }
                }
                catch (Exception ex)
                {
                    // An exception on one page is recorded once in errmsg and logged, and the next
                    // page is still requested.
                    if (!errmsg.Contains(ex.Message))
                        errmsg = errmsg + ex.Message + " ";
                    Log(ex.Message, "F");
                }
            }
            // One extra ItemSkusGet call per item fills Skus. This loop has no try block, so an
            // exception from that call escapes to the caller.
            foreach (Top.Api.Domain.Item item in itemList)
            {

                Top.Api.Request.ItemSkusGetRequest req = new Top.Api.Request.ItemSkusGetRequest();
                req.Fields = "sku_id,outer_id,num_iid,properties,status";
                req.NumIids = item.NumIid.ToString();
                Top.Api.Response.ItemSkusGetResponse rsp = TaobaoClient.Instance.SyncClient.ItemSkusGetExecute2(req, TBC2CLAZADASetting.UNION_MALL_NAME);
                // On an error response the item keeps whatever Skus the listing call returned.
                if (!rsp.IsError)
                {
                    item.Skus = rsp.Skus;
                }
            }
            return itemList;
        }

        public List<Top.Api.Domain.Item> GetInventoryItems(ref string errmsg)
        {
            Top.Api.Request.ItemsInventoryGetRequest request = new Top.Api.Request.ItemsInventoryGetRequest();
            List<Top.Api.Domain.Item> itemList = new List<Top.Api.Domain.Item>();
            for (int pageIndex = 1; pageIndex < 10; pageIndex++)
            {
                request.Fields = "approve_status,iid,num_iid,title,nick,type,cid,pic_url,num,props,valid_thru,list_time,price,has_discount,has_invoice,has_warranty,has_showcase,modified,delist_time,postage_id,seller_cids,outer_id,props_name,input_pids,input_str";
                request.PageSize = 200;
                request.PageNo = pageIndex;
                request.OrderBy = "list_time:desc";
                try
                {

                    List<Top.Api.Domain.Item> list = new List<Top.Api.Domain.Item>();
                    // Same paging and error handling as GetOnSaleItems, but the field list has no
                    // skus, so Skus come only from the per-item SKU calls below.
                    Top.Api.Response.ItemsInventoryGetResponse response = TaobaoClient.Instance.SyncClient.ItemsInventoryGetExecute2(request, TBC2CLAZADASetting.UNION_MALL_NAME);
                    if (response.IsError)
                    {
                        Log("Taobao GetInventoryItems error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                        // Only a non-null SubErrMsg is added to errmsg here. The mail below
                        // carries no error code.
                        if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                            errmsg = errmsg + response.SubErrMsg + " ";

                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>TBC2C 运行ItemsInventoryGetResponse时出错:");
                            sb.AppendLine("</br>");
                            sb.AppendLine("出错信息:" + response.SubErrMsg);
                            sb.AppendLine("</br>");
                            sb.AppendLine("详细参数: ");
                            sb.AppendLine("</br>");
                            sb.AppendLine(request.Fields);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作人: " + System.Environment.UserName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作机号: " + System.Environment.MachineName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemsInventoryGetResponse方法时出错", sb.ToString());
                        }
                    }
                    else
                    {
                        list = response.Items;
                        if (itemList == null)
                            itemList = list;
                        else
                            itemList.AddRange(list);
                    }
                }
                catch (Exception ex)
                {
                    if (!errmsg.Contains(ex.Message))
                        errmsg = errmsg + ex.Message + " ";
                    Log(ex.Message, "F");
                }
            }
            // As in GetOnSaleItems, an error response leaves Skus unset, and an exception escapes
            // to the caller.
            foreach (Top.Api.Domain.Item item in itemList)
            {
                Top.Api.Request.ItemSkusGetRequest req = new Top.Api.Request.ItemSkusGetRequest();
                req.Fields = "sku_id,outer_id,num_iid,properties,status";
                req.NumIids = item.NumIid.ToString();
                Top.Api.Response.ItemSkusGetResponse rsp = TaobaoClient.Instance.SyncClient.ItemSkusGetExecute2(req, TBC2CLAZADASetting.UNION_MALL_NAME);
                if (!rsp.IsError)
                {
                    item.Skus = rsp.Skus;
                }
            }
            return itemList;
        }
        #endregion
        #region 淘宝SKU属性图片更新


        private void SkuImageUpdate(ref string errmsg)
        {
            // The item's outer id is passed on as the style number, so items without a matching
            // style yield no search results.
            List<Top.Api.Domain.Item> itemListonSale = GetOnSaleItems(ref errmsg);

            foreach (Top.Api.Domain.Item item in itemListonSale)
            {
                SkuImageUpdate(item.OuterId, ref errmsg);
            }
            List<Top.Api.Domain.Item> itemListInventory = GetInventoryItems(ref errmsg);
            foreach (Top.Api.Domain.Item item in itemListInventory)
            {
                SkuImageUpdate(item.OuterId, ref errmsg);
            }
        }
        /// <summary>
        ///  更新淘宝SKU属性图片
        /// </summary>
        public void SkuImageUpdate(string styleID, ref string errmsg)
        {
            // Each matching item is handled in two steps: its existing property images are
            // deleted, then one image per parsed colour is uploaded.
            List<Top.Api.Domain.Item> itemList = GetSearchItem(styleID, ref errmsg);
            foreach (Top.Api.Domain.Item item in itemList)
            {
                List<Top.Api.Domain.PropImg> imglist = item.PropImgs;
                if (imglist != null && imglist.Count > 0)
                {
                    for (int i = 0; i < imglist.Count; i++)
                    {
                        // Deletions run before any upload; a failed delete is only reported, and
                        // the upload for that item still runs.
                        SkuImageDel(item.NumIid, imglist[i].Id, ref errmsg);
                    }
                }
                string tempPropertyAlias = "";
                // && binds tighter than ||, so the alias is rebuilt from the SKUs when it is null,
                // blank, or contains none of the five markers.
                if (item.PropertyAlias == null || string.IsNullOrEmpty(item.PropertyAlias.Trim()) || !item.PropertyAlias.Contains("色") && !item.PropertyAlias.Contains("黑") && !item.PropertyAlias.Contains("白") && !item.PropertyAlias.Contains("红") && !item.PropertyAlias.Contains("1627207"))
                {
                    if (item.Skus != null)
                    {
                        for (int j = 0; j < item.Skus.Count; j++)
                        {
                            // PropertiesName is split into "pid:vid:name:value" pairs on ';', and
                            // only pairs whose text contains 颜色 are used.
                            string skis = item.Skus[j].PropertiesName;
                            string[] skis_item = skis.Split(new char[] { ';' });
                            foreach (string skisitem in skis_item)
                            {
                                if (skisitem.Contains("颜色"))
                                {
                                    string[] colorinfo = skisitem.Split(new char[] { ':' });
                                    if (colorinfo.Length > 3)
                                    {
                                        // Keeps parts 0, 1 and 3 and drops the name. For example
                                        // "10:20:颜色:01 Black" becomes "10:20:01 Black;". The
                                        // Contains test keeps each colour once.
                                        string tempcolrinfo = colorinfo[0] + ":" + colorinfo[1] + ":" + colorinfo[3] + ";";
                                        if (!tempPropertyAlias.Contains(tempcolrinfo))
                                            tempPropertyAlias += tempcolrinfo;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    tempPropertyAlias = item.PropertyAlias;
                }
                // Each entry must carry at least three colon-separated parts, since sArrayIds[2]
                // is read without a length check. The empty entry after the trailing ';' is
                // skipped.
                string[] sArray = tempPropertyAlias.Split(new char[] { ';' });

                List<IDS> identList = new List<IDS>();
                for (int i = 0; i < sArray.Length; i++)
                {
                    string[] sArrayIds = sArray[i].Split(new char[] { ':' });
                    if (!string.IsNullOrEmpty(sArray[i]))
                    {
                        //集合规则为 20518:1631512:美白红:美白;
                        if (sArrayIds[2].Length > 2)
                        {
                            bool st = false;
                            int ts = 0;
                            // A value is taken as a colour code when it is longer than two
                            // characters and either contains a space or begins with two digits.
                            // "01 Black" gives "01", "AB Red" gives "AB", and "Red" is skipped.
                            st = int.TryParse(sArrayIds[2].Substring(0, 2), out ts);
                            if (sArrayIds[2].Contains(" ") | st)
                            {
                                IDS ids = new IDS();
                                ids.ColrPID = sArrayIds[0];
                                ids.ColrVID = sArrayIds[1];
                                // Only the first two characters are kept as the colour id, which
                                // is then matched against the split-style colour list.
                                ids.ColrID = sArrayIds[2].Substring(0, 2);
                                identList.Add(ids);
                            }
                        }
                    }
                }
                string styleNO = string.Empty;string sourcestyleNO = string.Empty;string fakestyleNO = string.Empty;
             
                // A non-null result means the style is split. Its "sourcestyle", "fakestyle" and
                // "colors" entries choose the style number used for each colour's upload.
                IDictionary hs = UMProductBLL.Instance.GetSplitStyleProperty(TBC2CLAZADASetting.UNION_MALL_ID, styleID);
                if (hs!=null)
                {
                    styleNO = styleID;
                    sourcestyleNO = (string)hs["sourcestyle"];
                    fakestyleNO = ((string)hs["fakestyle"]).Trim();
                }
                else
                {
                    sourcestyleNO = styleID;
                }
                // A non-blank fakestyle wins over sourcestyle. For an unsplit style this resolves
                // to the styleID that was passed in.
                styleNO=string.IsNullOrEmpty(fakestyleNO)?sourcestyleNO:fakestyleNO;
                foreach (IDS ids in identList)
                {
                    if (hs!=null)
                    {
                        // A colour matches on FakeColor, or on SourceColor when FakeColor is
                        // empty. The matching entry's FakeStyle, or else its SourceStyle, becomes
                        // the style for the upload.
                        List<SplitColr> scs = (List<SplitColr>)hs["colors"];
                        foreach (SplitColr cs in scs)
                        {
                            string colrno = string.IsNullOrEmpty(cs.FakeColor) ? cs.SourceColor : cs.FakeColor;
                            string stylenoitem = string.IsNullOrEmpty(cs.FakeStyle) ? cs.SourceStyle : cs.FakeStyle;
                            if (ids.ColrID == colrno)
                            {
                                styleNO = stylenoitem;
                                break;
                            }
                        }
                    }

                    // The property key is sent as "pid:vid", for example "10:20" for the entry
                    // above.
                    SkuImageUpload(item.NumIid, styleNO, ids.ColrID, ids.ColrPID + ":" + ids.ColrVID, ref errmsg);
                }
            }
        }

        private void SkuImageDel(long IID, long ID, ref string errmsg)
        {
            //上传文件中三重载都不可调用SKU图片只能通过先删除后上传方式更新
            Top.Api.Request.ItemPropimgDeleteRequest request = new Top.Api.Request.ItemPropimgDeleteRequest();
            // IID is the numeric item id and ID is the property image id from the item's PropImgs.
            request.NumIid = IID;
            request.Id = ID;
            try
            {
                Top.Api.Response.ItemPropimgDeleteResponse response = TaobaoClient.Instance.SyncClient.ItemPropimgDeleteExecute2(request, TBC2CLAZADASetting.UNION_MALL_NAME);
                // Errors are logged, added once to errmsg and mailed, and never thrown, so the
                // caller goes on to the next image.
                if (response.IsError)
                {
                    Log("Taobao SkuImageDel error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                        errmsg = errmsg + response.SubErrMsg + " ";

                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>TBC2C 运行ItemPropimgDeleteResponse时出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:" + response.SubErrMsg);
                        sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: ");
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品IID= " + request.NumIid);
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品Id= " + request.Id);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + System.Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + System.Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemPropimgDeleteResponse时出错", sb.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is mailed and added to errmsg but not written to the log.
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>TBC2C 运行ItemPropimgDeleteResponse时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:" + ex.Message);
                    sb.AppendLine("</br>");
                    sb.AppendLine("详细参数: ");
                    sb.AppendLine("</br>");
                    sb.AppendLine("商品IID= " + request.NumIid);
                    sb.AppendLine("</br>");
                    sb.AppendLine("商品Id= " + request.Id);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + System.Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + System.Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemPropimgDeleteResponse时出错", sb.ToString());
                }
                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";
            }
        }
        #endregion
    }
}
