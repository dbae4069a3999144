/*
 * Finds the share-folder photo to use for a style, colour and picture position, and keeps the
 * store items' colour (SKU) images in step with those photos. GetPhotoPath works through a fixed
 * order of file-name patterns in a per-style folder and drops to a smaller rendition whenever a
 * file reaches 500000 bytes. For the main picture it also has DownLoadImage regenerate the file,
 * and ConvertUrl turns such a share path into a web address. GetOnSaleItems and GetInventoryItems
 * page through the store's item lists with the shared TaobaoClient and attach each item's SKUs.
 * SkuImageUpdate uses those lists, or a single style, to delete each item's current property
 * images and upload one image per colour code parsed from its properties. Errors from remote calls
 * are logged, added once to the caller's errmsg, and mailed when the SendEmailStat app setting is
 * "Y".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnionMallBll;
using UnionMallEntity;
using DownLoadPhoto;
using System.IO;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Domain;
using System.Drawing;
using System.Drawing.Imaging;
using System.Configuration;

namespace UnionMallSync.TBC2C
{
    public partial class TBC2CProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Returns a full share path or an empty string. The general stages only fill photopath
        /// while it is still empty, so the first stage that finds a file wins. The position stage
        /// at the end can still replace that result: seqn 1 regenerates the file, and for other
        /// seqn values the nowsort and brand branches look up their own file, most of them
        /// overwriting the earlier value. split skips the "XX" stage and turns on the
        /// sequence-numbered lookup, and nowsort picks the branch used when seqn is not 1.
        /// </summary>
        public string GetPhotoPath(string styleID, string colorID, int seqn, bool split = false, int nowsort = 0)
        {
            string photopath = string.Empty;
            string path = string.Empty;
            //先传款号+XX+[0,1,2,3,4]这种格式的图片
            for (int i = 0; i < 5; i++)
            {
                // Tries the colour-neutral "XX" names with index 0 to 4, and the first one that
                // exists ends the loop. When split is true nothing from this loop is kept, though
                // File.Exists is still evaluated on each pass.
                path = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, "XX", i.ToString(), "1");
                if (File.Exists(path) && !split)
                {
                    photopath = path;
                    FileInfo fl = new FileInfo(path);
                    // Size rule used throughout: a file of 500000 bytes or more is swapped for the
                    // 0800 rendition of the same name, and here a second check can drop further to
                    // the 0500 rendition. That second FileInfo reads the 0800 path, so the 0800
                    // file must exist whenever the 1000 file is that large, because Length throws
                    // on a missing file.
                    if (fl.Length >= 500000)
                        photopath = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, "XX", i.ToString(), "1");
                    fl = new FileInfo(photopath);
                    if (fl.Length >= 500000)
                        photopath = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_2_{2}_{3}_0500_0500.jpg", styleID, "XX", i.ToString(), "1");
                    break;
                }
            }
            // Colour-specific fallback, run only when the "XX" stage found nothing. It tries the
            // _3 names with index 0 and then 1, and then the _1 names with index 0 and then 1.
            if (string.IsNullOrEmpty(photopath))
            {
                //取2_0的图
                path = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "3");
                if (File.Exists(path))
                {
                    photopath = path;
                    FileInfo fl = new FileInfo(path);
                    if (fl.Length >= 500000)
                        photopath = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, colorID, "0", "3");
                }
                else
                {
                    path = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "3");
                    if (File.Exists(path))
                    {
                        photopath = path;
                        FileInfo fl = new FileInfo(path);
                        if (fl.Length >= 500000)
                            photopath = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, colorID, "1", "3");
                    }
                }
                // path holds the last name tried above, so this test is true only when neither _3
                // name exists. If the index-0 _3 file exists, path still points to it and the _1
                // names are never tried.
                if (!File.Exists(path))
                {
                    path = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "1");
                    if (File.Exists(path))
                    {
                        photopath = path;
                        FileInfo fl = new FileInfo(path);
                        if (fl.Length >= 500000)
                            photopath = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, colorID, "0", "1");
                    }
                    else
                    {
                        path = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "1");
                        if (File.Exists(path))
                        {
                            photopath = path;
                            FileInfo fl = new FileInfo(path);
                            if (fl.Length >= 500000)
                                photopath = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, colorID, "1", "1");
                        }
                    }
                }

                //特殊取图 只有side
                bool bisfirstpicplace = UMProductBLL.Instance.ChecktaobaoFirstpicplace(styleID);
                // For a style flagged by ChecktaobaoFirstpicplace, picture 1 with nothing found
                // yet tries the colour's _1_2_1 file. A large file steps down to the 0800_B2C name
                // and then to the plain 0800 name. If neither of those exists, or the one found is
                // still 500000 bytes or more, photopath is cleared so the later stages keep
                // searching.
                if (bisfirstpicplace)
                {
                    if (string.IsNullOrEmpty(photopath) && seqn == 1)
                    {
                        path = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, "1");
                        if (File.Exists(path))
                        {
                            photopath = path;
                            FileInfo fl = new FileInfo(path);
                            if (fl.Length >= 500000)
                            {
                                photopath = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, "1");
                                if (!File.Exists(photopath)) photopath = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "1");
                                if (File.Exists(photopath))
                                {
                                    fl = new FileInfo(photopath);
                                    if (fl.Length >= 500000) photopath = "";
                                }
                                else
                                    photopath = "";
                            }
                        }
                    }
                }

            }
            //只要一张图的直接取报关图
            if (string.IsNullOrEmpty(photopath) & split)
            {
                // With split set and still nothing found, the colour's file for this sequence
                // number is used; for seqn 3 that is the _1_2_3 name. Failing that, any file in
                // the style folder matching the _1_2_1 pattern is taken, whatever its colour. If
                // there is none, the method returns an empty string at once and skips every later
                // stage.
                path = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                if (File.Exists(path))
                {
                    photopath = path;
                    FileInfo fl = new FileInfo(path);
                    if (fl.Length >= 500000)
                        photopath = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                }
                else
                {
                    // Directory.GetFiles returns names in no guaranteed order, so when several
                    // colours match, the file taken is whichever the file system lists first.
                    string[] pics = System.IO.Directory.GetFiles(@"\\imagesrv.example\productphoto\" + styleID + @"\", "*_1_2_1_1000_1000.jpg");
                    if (pics.Length > 0)
                    {
                        photopath = pics[0];
                    }
                    else
                    {
                        photopath = "";
                        return photopath;
                    }
                }
            }
            //取不到值的话从inv表里取图片  选取seq=1的图片
            if (string.IsNullOrEmpty(photopath))
            {
                // Last general fallback. The style's inventory rows for this mall are reduced to
                // colours by GetStyleColr and ordered by onhandSort. Each colour is then tried in
                // turn against the _2_0_1, _2_1_1 and _1_2_1 names. The colorID argument plays no
                // part in this stage.
                List<UmSkun> umskuns = UMProductBLL.Instance.GetStyleWSInvy(styleID, TBC2CSetting.UNION_MALL_ID, 3);
                List<UmSkun> colors = UMProductBLL.Instance.GetStyleColr(umskuns);
                colors.Sort(new onhandSort());
                foreach (UmSkun uk in colors)
                {
                    path = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, uk.ColorID, "0", "1");
                    if (File.Exists(path))
                    {
                        photopath = path;
                        FileInfo fl = new FileInfo(path);
                        if (fl.Length >= 500000)
                            photopath = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, uk.ColorID, "0", "1");
                    }
                    else
                    {
                        path = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, uk.ColorID, "1", "1");
                        if (File.Exists(path))
                        {
                            photopath = path;
                            FileInfo fl = new FileInfo(path);
                            if (fl.Length >= 500000)
                                photopath = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, uk.ColorID, "1", "1");
                        }
                        else
                        {
                            path = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_1_{2}_{3}_1000_1000.jpg", styleID, uk.ColorID, "2", "1");      //加一个判断指定颜色的编号
                            if (File.Exists(path))
                            {
                                photopath = path;
                                FileInfo fl = new FileInfo(path);
                                if (fl.Length >= 500000)
                                    photopath = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_1_{2}_{3}_0800_0800_B2C.jpg", styleID, uk.ColorID, "2", "1");
                            }
                        }
                    }
                    // The name chosen can be an 0800 rendition that does not exist. In that case
                    // it is cleared and the next colour is tried, and the loop stops at the first
                    // colour whose chosen file exists.
                    if (!File.Exists(photopath)) photopath = "";
                    if (!string.IsNullOrEmpty(photopath)) break;

                }
            }

            // The brand is compared after ToUpper, so "kid" in any case matches. The same brand
            // value also selects the KID branch further down.
            string brand = Tools.Instance.CheckBrand(styleID);
            if (brand.ToUpper() == "KID" && seqn == 2) seqn = 1;       //大类是KID的将2也并入1

            if (seqn == 1)     //图片序号是1的时候
            {
                // For the main picture, an empty path gets one more try: first the colour's _1_2_1
                // file, then any _1_2_1 file in the style folder. If neither exists, the method
                // returns an empty string before any image is opened.
                if (string.IsNullOrEmpty(photopath))
                {
                    path = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                    if (File.Exists(path))
                    {
                        photopath = path;
                        FileInfo fl = new FileInfo(path);
                        if (fl.Length >= 500000)
                            photopath = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                    }
                    else
                    {
                        string[] pics = System.IO.Directory.GetFiles(@"\\imagesrv.example\productphoto\" + styleID + @"\", "*_1_2_1_1000_1000.jpg");
                        if (pics.Length > 0)
                            photopath = pics[0];
                        else
                        {
                            photopath = "";
                            return photopath;
                        }
                    }
                }
                // photopath must name an existing file here, since Image.FromFile throws
                // otherwise. The width read from it only chooses the GenTBC2CPhoto size; a width
                // of 800, for instance, regenerates the picture at 800 x 800. seqn, the flag true
                // and the "TBC2C" logo ID are passed through unchanged.
                Image img = Image.FromFile(photopath, false);       //取商品宝贝主图
                // The source path is kept because photopath is about to be replaced by the
                // generated file, and the size step-down below must start again from the source.
                string originpicpath = photopath;
                // Only widths of exactly 500, 800 or 1000 are passed to GenTBC2CPhoto. Any other
                // width keeps the share path unchanged. The Image is disposed once its width
                // has been read, so the file is not left locked.
                if (img.Width == 500)
                {
                    photopath = DownLoadImage.Instance.GenTBC2CPhoto(styleID, photopath, 500, 500, seqn, true, logoID: "TBC2C");     //如果原图尺寸为500的话还要继续做压缩方法
                }
                if (img.Width == 800)
                {
                    photopath = DownLoadImage.Instance.GenTBC2CPhoto(styleID, photopath, 800, 800, seqn, true, logoID: "TBC2C"); //如果原图尺寸为800的话还要继续做压缩方法
                }
                if (img.Width == 1000) photopath = DownLoadImage.Instance.GenTBC2CPhoto(styleID, photopath, 1000, 1000, seqn, true, logoID: "TBC2C");   //如果图片为原图
                img.Dispose();

                FileInfo fls = new FileInfo(photopath);
                // If the generated file is still 500000 bytes or more, it is regenerated once more
                // from originpicpath at the next smaller size. A generated width of 1000 becomes
                // 800 x 800 and a width of 800 becomes 500 x 500. Any other width, 500 included,
                // is kept as it is, and there is no third attempt.
                if (fls.Length >= 500000)
                {
                    img = Image.FromFile(photopath, false);
                    if (img.Width == 1000)
                        photopath = DownLoadImage.Instance.GenTBC2CPhoto(styleID, originpicpath, 800, 800, seqn, true, logoID: "TBC2C");
                    else if (img.Width == 800)
                        photopath = DownLoadImage.Instance.GenTBC2CPhoto(styleID, originpicpath, 500, 500, seqn, true, logoID: "TBC2C");
                    img.Dispose();
                }
            }
            else              //图片序号不是1的时候
            {
                // In this branch, picture 6 with nowsort 0 is numbered as picture 1. For a non-KID
                // style it then takes the colour's _1_2_1 file below. The picture-6 detail branch
                // is therefore reached only when nowsort is none of 0, 2, 3, 4 and 5.
                if (seqn == 6 && nowsort == 0) seqn = 1;
                if (nowsort == 5)                                                   //直接从路径里获取
                {
                    // nowsort 5 ignores colorID and seqn. The path comes from
                    // TaobaoProduct.GetSSPhotoPaht with empty last arguments, and it replaces
                    // whatever the earlier stages found, or clears it if that file is missing.
                    path = TaobaoProduct.GetSSPhotoPaht(styleID, TBC2CSetting.UNION_MALL_ID, "", "");
                    if (File.Exists(path))
                    {
                        photopath = path;
                    }
                    else
                    {
                        photopath = string.Empty;
                    }

                }
                else if (nowsort == 2)
                {
                    // nowsort 2 tries the _2_1_1, _2_0_1 and then _1_2_2 names. Large files here
                    // step down to the plain 0800 name rather than the _B2C one. If none of the
                    // three exists, photopath keeps the value the earlier stages left.
                    path = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "1");// 路径图片
                    if (File.Exists(path))
                    {
                        photopath = path;
                        FileInfo fl = new FileInfo(path);
                        if (fl.Length >= 500000)
                            photopath = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "1");
                    }
                    else
                    {
                        path = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "1");
                        if (File.Exists(path))
                        {
                            photopath = path;
                            FileInfo fl = new FileInfo(path);
                            if (fl.Length >= 500000)
                                photopath = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "1");
                        }
                        else
                        {
                            path = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, "2");
                            if (File.Exists(path))
                            {
                                photopath = path;
                                FileInfo fl = new FileInfo(path);
                                if (fl.Length >= 500000)
                                    photopath = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "2");
                            }
                        }
                    }

                }
                else if (brand.ToUpper() != "KID")
                {
                    //处理指定位置的方法
                    if (nowsort == 3 || nowsort == 4)     //如果是取pc  手机端详情 按序号取图
                    {
                        string[] pics = null;
                        // Lists this colour's _1_2_ files through the one-position wildcard, and
                        // seqn counts from 1 into that list, so seqn 3 takes the third name
                        // returned. The list comes back in file-system order.
                        pics = System.IO.Directory.GetFiles(@"\\imagesrv.example\productphoto\" + styleID + @"\", colorID + "_1_2_?_1000_1000.jpg"); //根据图片获取相应的图片  按照序号
                        if (pics.Length > seqn - 1)      //如果存在对应seqn的图片
                        {
                            photopath = pics[seqn - 1];
                            FileInfo fls = new FileInfo(photopath);
                            // The test here is >, not >=, so a file of exactly 500000 bytes is
                            // kept as it is. The 0800 name is made by text replacement, and that
                            // file must exist because its length is read next.
                            if (fls.Length > 500000)    //文件过大时取800的图
                            {
                                photopath = photopath.Replace(@"1000_1000", @"0800_0800");
                            }
                            fls = new FileInfo(photopath);
                            if (fls.Length > 500000)
                            {
                                // Shrinks the 0800 file until it is under 500000 bytes. Each pass
                                // lowers quality by 5 and rewrites a GUID-named temp file from
                                // photopath at 800 x 800, so the first pass uses quality 95, the
                                // second 90, and so on. The temp file then overwrites photopath
                                // and is deleted, which changes the share's 0800 file in place.
                                string tmpfilename = System.Guid.NewGuid().ToString();
                                string tmppath = @"\\imagesrv.example\e-shop\photostemp\" + tmpfilename + ".jpg";
                                int quality = 100;
                                while (fls.Length >= 500000)
                                {
                                    quality = quality - 5;
                                    ImageChange img = new ImageChange();
                                    img.Thumbnail(photopath, tmppath, 800, 800, quality, ImageChange.ImgThumbnailType.LockImage, 1);
                                    fls = new FileInfo(tmppath);
                                }
                                File.Copy(tmppath, photopath, true);
                                File.Delete(tmppath);
                            }
                        }
                        else
                        {
                            return "";                  //当不过存在该序列图片返回预空
                        }
                    }
                    else
                    {
                        if (seqn == 6)       //取另外一张详情图
                        {
                            // Picture 6 starts from the colour's _1_2_1 file and passes it to
                            // CompressTaoBaoPhoto together with the 0800 name and false. A missing
                            // source file gives an empty string.
                            path = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_1_2_1_1000_1000.jpg", styleID, colorID);
                            if (File.Exists(path))
                            {
                                string nowpic = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "1");

                                // The 0800 copy that CompressTaoBaoPhoto writes is returned.
                                photopath = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path, nowpic, false);
                            }
                            else
                            {
                                photopath = string.Empty;
                            }
                        }
                        else
                        {
                            // Any other sequence number uses the colour's _1_2_{seqn} file; for
                            // seqn 4 that is the _1_2_4 name, stepping to 0800_B2C at 500000
                            // bytes. A missing file gives an empty string even when an earlier
                            // stage had found one.
                            path = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                            if (File.Exists(path))
                            {
                                photopath = path;
                                FileInfo fl = new FileInfo(path);
                                if (fl.Length >= 500000)
                                    photopath = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                            }
                            else
                            {
                                photopath = string.Empty;
                            }
                        }
                    }

                }
                else    //处理类别为KID的方法
                {
                    // KID styles apply the same _1_2_{seqn} rule for every nowsort other than 2
                    // and 5. They get no per-position file listing and no picture-6 handling.
                    path = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                    if (File.Exists(path))
                    {
                        photopath = path;
                        FileInfo fl = new FileInfo(path);
                        if (fl.Length >= 500000)
                            photopath = string.Format(@"\\imagesrv.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                    }
                    else
                    {
                        photopath = string.Empty;
                    }
                }
            }
            return photopath;
        }

        /// <summary>
        /// Maps a share path to its web address: the image-server share prefix is replaced by the
        /// image host's http base, and every backslash becomes a forward slash. A path without that
        /// prefix only has its slashes flipped.
        /// </summary>
        public string ConvertUrl(string path)
        {
            string newpath = path;
            newpath = path.Replace(@"\\imagesrv.example\", "http://images.shop.example/").Replace(@"\", @"/");
            return newpath;
        }

        /// <summary>
        /// Runs ItemImageUpdateByProp by NumIid for every on-sale item and then for every inventory
        /// item. Each list is fetched in full before its loop starts, and errors from both fetches
        /// collect in the same errmsg.
        /// </summary>
        private void ItemImageUpdate(ref string errmsg)
        {
            List<Item> items = GetOnSaleItems(ref errmsg);

            foreach (Item it in items)
            {
                ItemImageUpdateByProp(it.NumIid, ref errmsg);
            }

            List<Item> items1 = GetInventoryItems(ref errmsg);
            foreach (Item it in items1)
            {
                ItemImageUpdateByProp(it.NumIid, ref errmsg);
            }
        }

        /// <summary>
        /// Reads the on-sale list in pages 1 to 9 of 200 items, newest listing first, so at most
        /// 1800 items come back. A failed page is logged, noted in errmsg and mailed if enabled,
        /// and the loop carries on with the next page. The same request object is reused, and only
        /// PageNo changes between pages.
        /// </summary>
        public List<Item> GetOnSaleItems(ref string errmsg)
        {
            ItemsOnsaleGetRequest req = new ItemsOnsaleGetRequest();
            List<Item> tl = new List<Item>();
            for (int i = 1; i < 10; i++)
            {
                req.Fields = "approve_status,iid,num_iid,title,nick,type,cid,pic_url,num,props,valid_thru,list_time,price,has_discount,has_invoice,has_warranty,has_showcase,modified,delist_time,postage_id,seller_cids,outer_id,input_pids,input_str,props_name,skus";
                req.PageSize = 200;
                req.PageNo = i;
                req.OrderBy = "list_time:desc";      //按照上架时间排序
                try
                {
                    List<Item> tli = new List<Item>();
                    ItemsOnsaleGetResponse rsp = TaobaoClient.Instance.SyncClient.ItemsOnsaleGetExecute2(req, TBC2CSetting.UNION_MALL_NAME);
                    if (rsp.IsError)
                    {
                        Log("Taobao GetOnSaleItems error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                        // SubErrMsg is preferred over ErrMsg. The trailing space is part of the
                        // duplicate check, so a message already present in errmsg is not added
                        // again.
                        if (!errmsg.Contains((rsp.SubErrMsg ?? rsp.ErrMsg) + " ")) errmsg += (rsp.SubErrMsg ?? rsp.ErrMsg) + " ";
                        // The mail goes to the lists GetEmailRole returns for the "F", "T" and "C"
                        // roles of this mall. Its body carries the error text and code, the
                        // requested fields, and the current user and machine names.
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder stb = new StringBuilder();
                            stb.AppendLine("<span>TBC2C 运行ItemsOnsaleGetResponse时出错:");
                            stb.AppendLine(@"</br>");
                            stb.AppendLine(@"出错信息:" + rsp.SubErrMsg);
                            stb.AppendLine(@"</br>");
                            stb.AppendLine(@"error code: " + rsp.ErrCode);
                            stb.AppendLine(@"</br>");
                            stb.AppendLine(@"详细参数: ");
                            stb.AppendLine(@"</br>");
                            stb.AppendLine(@"" + req.Fields);
                            stb.AppendLine(@"</br>");
                            stb.AppendLine(@"操作人: " + Environment.UserName);
                            stb.AppendLine(@"</br>");
                            stb.AppendLine(@"操作机号: " + Environment.MachineName);
                            stb.AppendLine(@"</br>");
                            stb.AppendLine(@"</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemsOnsaleGetResponse方法时出错", stb.ToString());
                        }
                    }

                    else
                    {
                        tli = rsp.Items;
                        if (tl == null) tl = tli;
                        else tl.AddRange(tli);
                    }

                }
                catch (Exception ex)
                {
                    if (!errmsg.Contains(ex.Message))
                        errmsg += ex.Message + " ";
                    Log(ex.Message, "F");
                }
            }

            // After paging, each item's SKUs are fetched with a separate call and stored on
            // Item.Skus. A failed SKU response leaves Skus as the list call set it. Exceptions
            // from these calls are not caught and reach the caller.
            foreach (Item itm in tl)
            {
                ItemSkusGetRequest reqs = new ItemSkusGetRequest();

                reqs.Fields = "sku_id,outer_id,num_iid,properties,status";
                reqs.NumIids = itm.NumIid.ToString();
                ItemSkusGetResponse rs = TaobaoClient.Instance.SyncClient.ItemSkusGetExecute2(reqs, TBC2CSetting.UNION_MALL_NAME);
                if (!rs.IsError)
                {
                    itm.Skus = rs.Skus;
                }
            }

            return tl;
        }

        /// <summary>
        /// Uses the same paging, error handling and SKU attachment as GetOnSaleItems, but for the
        /// inventory item list. Its field list has no skus, so Skus is filled only by the per-item
        /// call. A failure is added to errmsg only when SubErrMsg is set, and the mail leaves out
        /// the error code.
        /// </summary>
        public List<Item> GetInventoryItems(ref string errmsg)
        {
            ItemsInventoryGetRequest req = new ItemsInventoryGetRequest();
            List<Item> tl = new List<Item>();
            for (int i = 1; i < 10; i++)
            {
                req.Fields = "approve_status,iid,num_iid,title,nick,type,cid,pic_url,num,props,valid_thru,list_time,price,has_discount,has_invoice,has_warranty,has_showcase,modified,delist_time,postage_id,seller_cids,outer_id,props_name,input_pids,input_str";
                req.PageSize = 200;
                req.PageNo = i;
                req.OrderBy = "list_time:desc";
                try
                {
                    List<Item> tli = new List<Item>();
                    ItemsInventoryGetResponse rsp = TaobaoClient.Instance.SyncClient.ItemsInventoryGetExecute2(req, TBC2CSetting.UNION_MALL_NAME);
                    if (rsp.IsError)
                    {
                        Log("Taobao GetInventoryItems error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                        if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg + " ";
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder stb = new StringBuilder();
                            stb.AppendLine("<span>TBC2C 运行ItemsInventoryGetResponse时出错:");
                            stb.AppendLine(@"</br>");
                            stb.AppendLine(@"出错信息:" + rsp.SubErrMsg);
                            stb.AppendLine(@"</br>");
                            stb.AppendLine(@"详细参数: ");
                            stb.AppendLine(@"</br>");
                            stb.AppendLine(@"" + req.Fields);
                            stb.AppendLine(@"</br>");
                            stb.AppendLine(@"操作人: " + Environment.UserName);
                            stb.AppendLine(@"</br>");
                            stb.AppendLine(@"操作机号: " + Environment.MachineName);
                            stb.AppendLine(@"</br>");
                            stb.AppendLine(@"</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemsInventoryGetResponse方法时出错", stb.ToString());
                        }
                    }

                    else
                    {
                        tli = rsp.Items;
                        if (tl == null) tl = tli;
                        else tl.AddRange(tli);
                    }

                }
                catch (Exception ex)
                {
                    if (!errmsg.Contains(ex.Message))
                        errmsg += ex.Message + " ";
                    Log(ex.Message, "F");
                }
            }
            foreach (Item itm in tl)
            {
                ItemSkusGetRequest reqs = new ItemSkusGetRequest();

                reqs.Fields = "sku_id,outer_id,num_iid,properties,status";
                reqs.NumIids = itm.NumIid.ToString();
                ItemSkusGetResponse rs = TaobaoClient.Instance.SyncClient.ItemSkusGetExecute2(reqs, TBC2CSetting.UNION_MALL_NAME);
                if (!rs.IsError)
                {
                    itm.Skus = rs.Skus;
                }
            }
            return tl;
        }

        /// <summary>
        /// Re-uploads colour images for every on-sale item and then every inventory item, using
        /// each item's OuterId as the style ID. Each occurrence of an OuterId starts a full pass,
        /// so a style that appears more than once is processed more than once.
        /// </summary>
        private void SkuImageUpdate(ref string errmsg)
        {
            List<Item> items = GetOnSaleItems(ref errmsg);

            foreach (Item it in items)
            {
                SkuImageUpdate(it.OuterId, ref errmsg);
            }

            List<Item> items1 = GetInventoryItems(ref errmsg);
            foreach (Item it in items1)
            {
                SkuImageUpdate(it.OuterId, ref errmsg);
            }
        }
        /// <summary>
        /// For each item GetSearchItem finds for the style, every existing property image is
        /// deleted and then one image per parsed colour code is uploaded. A null list ends the
        /// call, and an empty list does nothing.
        /// </summary>
        public void SkuImageUpdate(string styleID, ref string errmsg)
        {
            List<Item> itemlist = GetSearchItem(styleID, ref errmsg, true);
            if (itemlist == null)
                return;
            else
                foreach (Item item in itemlist)
                {
                    //先删除

                    //如果出错的标记如下： 出错信息:当前无此权限对该方法进行操作. 如果已购买该权限请重新登录授权一次 或者记录错误信息反馈给淘宝App开发团队
                    //很可能是当前卖家没有sku图片的评估权限  

                    List<PropImg> propimgs = item.PropImgs;
                    if (propimgs != null && propimgs.Count > 0)
                    {
                        for (int i = 0; i < propimgs.Count; i++)
                        {
                            // Old images are removed image by image before any upload: first from
                            // the item by the property-image Id, then from image space by the same
                            // Id as a string. imgUrl only receives SpaceImageDel's output and is
                            // not read afterwards.
                            SkuImageDel(item.NumIid, propimgs[i].Id, ref errmsg);   //将SKUImage原来的图片删除
                            string imgUrl = string.Empty;
                            SpaceImageDel(propimgs[i].Id.ToString(), ref imgUrl, styleID);//将空间图片删除
                        }
                    }
                    //根据itemlist获得所有的颜色细码表

                    //获取颜色值 判断是属性颜色还是属性别名颜色
                    string propertys = "";
                    // PropertyAlias is used as the colour source only when it is not blank and
                    // contains one of the listed colour characters or 1627207. Otherwise the
                    // colour entries are rebuilt from each SKU's PropertiesName.
                    if (string.IsNullOrWhiteSpace(item.PropertyAlias) || !(item.PropertyAlias.Contains("色") || item.PropertyAlias.Contains("黑") || item.PropertyAlias.Contains("白") || item.PropertyAlias.Contains("红") || item.PropertyAlias.Contains("1627207")))
                    {
                        if (item.Skus != null)
                        {
                            for (int i1 = 0; i1 < item.Skus.Count; i1++)
                            {
                                string namecolr = item.Skus[i1].PropertiesName;
                                //解析出颜色
                                string[] propss = namecolr.Split(';');
                                foreach (string sd in propss)
                                {
                                    if (sd.Contains("颜色"))
                                    {
                                        // A part such as "10:20:颜色:01 白色" has four fields, and
                                        // fields 0, 1 and 3 give "10:20:01 白色;". The Contains
                                        // check keeps one entry per colour across all SKUs, and
                                        // parts with fewer than four fields are skipped.
                                        string[] valueps = sd.Split(':');
                                        if (valueps.Length > 3)
                                        {
                                            string npro = valueps[0] + ":" + valueps[1] + ":" + valueps[3] + ";";
                                            if (!propertys.Contains(npro))  propertys += npro;
                                        }
                                    }
                                }

                            }
                        }
                    }
                    else
                    {
                        propertys = item.PropertyAlias;
                    }

                    // An entry becomes an IDS only when its name is longer than two characters and
                    // either contains a space or starts with two digits. "10:20:01 白色" gives
                    // ColrID "01", while a two-character name, or a name like "AB-red" with no
                    // space, is dropped. Empty entries, such as the one after the trailing ';',
                    // are skipped.
                    string[] colrs = propertys.Split(';');
                    List<IDS> ids = new List<IDS>();
                    for (int i = 0; i < colrs.Length; i++)
                    {
                        string[] url = colrs[i].Split(':');
                        if (!string.IsNullOrEmpty(colrs[i])) 
                        {
                            if (url[2].Length > 2)       //有的商品颜色由两位  短横杠 颜色/花色 组成
                            {
                                bool isnumber = false;
                                int numb = 0;
                                isnumber = int.TryParse(url[2].Substring(0, 2), out numb);
                                if (url[2].Contains(" ") | isnumber)
                                {
                                    IDS id = new IDS();
                                    id.ColrPID = url[0];
                                    id.ColrVID = url[1];
                                    id.ColrID = url[2].Substring(0, 2);  //取颜色值前两位,如"01 白色"中的"01"
                                    ids.Add(id);
                                }
                            }
                        }
                    }
                    //从fakestyle中取出styleID

                    string childrenstyle = string.Empty;
                    string sourcestyle = string.Empty;
                    string faketyle = string.Empty;
                    string styleid = string.Empty;
                    // GetSplitStyleProperty returns null for a style that is not split; otherwise
                    // its "sourcestyle", "fakestyle" and "colors" entries are read. The upload
                    // style starts as the trimmed fakestyle when set, else the source style. For a
                    // style that is not split, that is styleID itself.
                    IDictionary splitstatus = UMProductBLL.Instance.GetSplitStyleProperty(TBC2CSetting.UNION_MALL_ID, styleID);
                    if (splitstatus != null)
                    {
                        childrenstyle = styleID;
                        sourcestyle = (string)splitstatus["sourcestyle"];
                        faketyle = ((string)splitstatus["fakestyle"]).Trim();
                    }
                    else
                    {
                        sourcestyle = styleID;
                    }
                    styleid = string.IsNullOrEmpty(faketyle) ? sourcestyle : faketyle;
                    // For a split style, each colour looks for the SplitColr whose effective
                    // colour (FakeColor, else SourceColor) equals its two-character code, and
                    // uploads under that entry's effective style. styleid is not reset per colour.
                    // A colour with no match therefore keeps the style set by the last match, or
                    // the starting style if nothing has matched yet.
                    foreach (IDS cl in ids)
                    {
                        if (splitstatus != null)
                        {
                            foreach (SplitColr sc in (List<SplitColr>)splitstatus["colors"])
                            {
                                string fakecolr = string.IsNullOrEmpty(sc.FakeColor) ? sc.SourceColor : sc.FakeColor;
                                string fakesty = string.IsNullOrEmpty(sc.FakeStyle) ? sc.SourceStyle : sc.FakeStyle;
                                if (cl.ColrID == fakecolr)
                                {
                                    styleid = fakesty;
                                    break;
                                }
                            }
                        }


                        // The property passed is the "pid:vid" pair from the parsed entry, for
                        // example "10:20", and the colour code picks the photo.
                        SkuImageUpload(item.NumIid, styleid, cl.ColrID, cl.ColrPID + ":" + cl.ColrVID, ref errmsg);
                    }
                }
        }

        /// <summary>
        /// Deletes one property image (ID) from item IID through the shared TaobaoClient. An error
        /// response is logged, its SubErrMsg is added once to errmsg when present, and it is mailed
        /// if enabled. An exception is mailed and its message added to errmsg, but it is not
        /// logged. Nothing is returned, so callers carry on whether or not the delete worked.
        /// </summary>
        private void SkuImageDel(long IID, long ID, ref string errmsg)
        {
            ItemPropimgDeleteRequest req = new ItemPropimgDeleteRequest();
            req.NumIid = IID;
            req.Id = ID;
            try
            {
                ItemPropimgDeleteResponse rsp = TaobaoClient.Instance.SyncClient.ItemPropimgDeleteExecute2(req, TBC2CSetting.UNION_MALL_NAME);
                if (rsp.IsError)
                {
                    Log("Taobao SkuImageDel error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                    if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg + " ";
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder stb = new StringBuilder();
                        stb.AppendLine("<span>TBC2C 运行ItemPropimgDeleteResponse时出错:");
                        stb.AppendLine(@"</br>");
                        stb.AppendLine(@"出错信息:" + rsp.SubErrMsg);
                        stb.AppendLine(@"</br>");
                        stb.AppendLine(@"详细参数: ");
                        stb.AppendLine(@"</br>");
                        stb.AppendLine(@"商品IID= " + req.NumIid);
                        stb.AppendLine(@"</br>");
                        stb.AppendLine(@"商品Id= " + req.Id);
                        stb.AppendLine(@"</br>");
                        stb.AppendLine(@"操作人:" + Environment.UserName);
                        stb.AppendLine(@"</br>");
                        stb.AppendLine(@"操作机号:" + Environment.MachineName);
                        stb.AppendLine(@"</br>");
                        stb.AppendLine(@"</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemPropimgDeleteResponse时出错", stb.ToString());
                    }
                }


            }
            catch (Exception ex)
            {
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder stb = new StringBuilder();
                    stb.AppendLine("<span>TBC2C 运行ItemPropimgDeleteResponse时出错:");
                    stb.AppendLine(@"</br>");
                    stb.AppendLine(@"出错信息:" + ex.Message);
                    stb.AppendLine(@"</br>");
                    stb.AppendLine(@"详细参数: ");
                    stb.AppendLine(@"</br>");
                    stb.AppendLine(@"商品IID= " + req.NumIid);
                    stb.AppendLine(@"</br>");
                    stb.AppendLine(@"商品Id= " + req.Id);
                    stb.AppendLine(@"</br>");
                    stb.AppendLine(@"操作人:" + Environment.UserName);
                    stb.AppendLine(@"</br>");
                    stb.AppendLine(@"操作机号:" + Environment.MachineName);
                    stb.AppendLine(@"</br>");
                    stb.AppendLine(@"</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemPropimgDeleteResponse时出错", stb.ToString());
                }
                if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
            }


        }

    }
}
