/*
 * Signs and posts requests to the marketplace seller API, rebuilds product description HTML from
 * style data and image files, and wraps stored-procedure lookups for categories, SKUs and
 * attributes. A request starts as a parameter dictionary, is sorted by key, turned into a query by
 * BuildQuery and signed by SHA256Encrypt with the market key; the Signature is then appended and
 * PostRequest or PostRequestByImage sends it, with the caller retrying on timeout text. Gethtml
 * fetches a style's JSON and hands off to SetLazadaHtmlBySealPhotos or
 * SetLazadaHtmlByColorDetails, which replace lazadaHtml.htmlList with one head+images+foot entry
 * per color. ChangHtmlLink and UploadFile check the static TestTime. Request builders share
 * _timeout, and most failures come back as text rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security;
using System.Net;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using System.Web;
using Tiger.Common;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using UnionMallBll;

namespace UnionMallSync.Lazada
{
    /// <summary>
    /// Works as a singleton: the constructor is private and callers go through the static instance
    /// field.
    /// </summary>
    class LazadaWebUtil
    {
        /// <summary>
        /// 图片上传的启用时间
        /// </summary>
        public static DateTime TestTime = new DateTime(2018, 1, 24);
        /// <summary>
        /// 共用的工具
        /// </summary>
        public static readonly LazadaWebUtil instance = new LazadaWebUtil();
        /// <summary>
        /// HttpWebRequest.Timeout is in milliseconds, so 200000 gives 200 seconds; PostRequest,
        /// PostRequestByImage and GetWebRequest all apply it.
        /// </summary>
        private int _timeout = 200000;
        private LazadaWebUtil()
        {
        }
        /// <summary>
        /// 3 LazadaPHUrl market：MY/SG/TH/ID/PH
        /// </summary>
        /// <param name="market">MY/SG/TH/ID/PH</param>
        public string GetKey(string market)
        {
            // Matching is exact and case-sensitive, so "my", null or any other code falls to
            // default and yields string.Empty as the signing key.
            switch (market)
            {
                case "MY":
                    return LazadaSetting.MY_key;
                case "SG":
                    return LazadaSetting.SG_key;
                case "TH":
                    return LazadaSetting.TH_key;
                case "ID":
                    return LazadaSetting.ID_key;

                case "PH":
                    return LazadaSetting.PH_key;

                default:
                    return string.Empty;
            }
        }

        public string GetURL(string market)
        {
            // Same market mapping as GetKey, for the base endpoint. An unknown market yields an
            // empty URL, so PostRequest builds "?query", WebRequest.Create throws, and the calling
            // MakeReuqestByPost returns its "error:" text.
            switch (market)
            {
                case "MY":
                    return LazadaSetting.MYURL;
                case "SG":
                    return LazadaSetting.SGURL;
                case "TH":
                    return LazadaSetting.THURL;
                case "ID":
                    return LazadaSetting.IDURL;

                case "PH":
                    return LazadaSetting.PHURL;

                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// 执行post 3
        /// </summary>
        public string MakeReuqestByPost(string market, string actionName, List<KeyValuePair<string, string>> extentParams)
        {

            // The custom format copies "T" literally, and zzzz writes the local UTC offset with a
            // colon, for example +08:00. BuildQuery later uppercases the encoded form of this
            // value.
            string date = DateTime.Now.ToString(@"yyyy-MM-ddTHH:mm:sszzzz");

            Dictionary<string, string> sParaTemp = new Dictionary<string, string>();

            sParaTemp.Add("Action", actionName);
            sParaTemp.Add("Format", LazadaSetting.format);
            sParaTemp.Add("Timestamp", date);
            sParaTemp.Add("UserID", LazadaSetting.userID);
            sParaTemp.Add("Version", LazadaSetting.version);

            if (extentParams != null && extentParams.Count > 0)
            {
                foreach (KeyValuePair<string, string> p in extentParams)
                {
                    // Dictionary.Add throws ArgumentException on a repeated key, including one of
                    // the five fixed names. This happens before the try, so the exception reaches
                    // the caller.
                    sParaTemp.Add(p.Key, p.Value);
                }
            }
            // The signed string must list parameters in ascending key order, so the sort has to
            // come before BuildQuery builds the text that gets signed.
            sParaTemp = sParaTemp.OrderBy(p => p.Key).ToDictionary(o => o.Key, o => o.Value);
            // The HMAC covers exactly the text PostRequest will send, because both use BuildQuery.
            // Pairs with an empty name or value are left out of both.
            string sign = SHA256Encrypt(BuildQuery(sParaTemp), GetKey(market));
            // Added only after signing, so Signature is not part of its own input; PostRequest
            // sends it with the other parameters.
            sParaTemp.Add("Signature", sign);

            try
            {
                // A null body makes PostRequest send the POST with parameters in the URL only.
                string result = PostRequest(GetURL(market), sParaTemp, null);

                int x = 0;
                // Retries at most 20 times, so 21 attempts in all, and reuses the same Timestamp
                // and Signature each time. PostRequest turns every exception into text starting
                // with 超时 (timeout), so any transport failure also triggers a retry here.
                while ((result.ToLower().Contains("time out") || result.ToLower().Contains("unexpected internal error")) || result.Contains("超时"))
                {
                    if (x == 20)
                    {
                        break;
                    }
                    result = this.PostRequest(GetURL(market), sParaTemp, null);
                    x++;

                }

                return result;
            }
            catch (Exception ex)
            {
                // Callers detect failure by looking for "error" in the returned text.
                string result = "error:" + ex.ToString();
                return result;
            }
        }

        /// <summary>
        /// 执行post 3
        /// </summary>
        public string MakeReuqestByPost(string actionName, List<KeyValuePair<string, string>> extentParams)
        {

            string date = DateTime.Now.ToString(@"yyyy-MM-ddTHH:mm:sszzzz");

            Dictionary<string, string> sParaTemp = new Dictionary<string, string>();

            sParaTemp.Add("Action", actionName);
            sParaTemp.Add("Format", LazadaSetting.format);
            sParaTemp.Add("Timestamp", date);
            sParaTemp.Add("UserID", LazadaSetting.userID);
            sParaTemp.Add("Version", LazadaSetting.version);

            if (extentParams != null && extentParams.Count > 0)
            {
                foreach (KeyValuePair<string, string> p in extentParams)
                {
                    sParaTemp.Add(p.Key, p.Value);
                }
            }
            sParaTemp = sParaTemp.OrderBy(p => p.Key).ToDictionary(o => o.Key, o => o.Value);
            // The key is fixed to the MY market whatever data the caller passes.
            string sign = SHA256Encrypt(BuildQuery(sParaTemp), LazadaSetting.MY_key);
            sParaTemp.Add("Signature", sign);

            try
            {
                string result = PostRequest(LazadaSetting.MYURL, sParaTemp, null);

                int x = 0;
                while ((result.ToLower().Contains("time out") || result.ToLower().Contains("unexpected internal error")) || result.Contains("超时"))
                {
                    if (x == 20)
                    {
                        break;
                    }
                    result = this.PostRequest(LazadaSetting.MYURL, sParaTemp, null);
                    x++;

                }

                return result;
            }
            catch (Exception ex)
            {
                string result = "error:" + ex.ToString();
                return result;
            }
        }

        /// <summary>
        /// 处理富文本中 图片路径问题
        /// </summary>
        /// <param name="market"></param>
        /// <param name="htmlContent"></param>
        public void ChangHtmlLink(string market, ref string htmlContent)
        {
            // Matches links that start with the image-host prefix and end in ".jpg" or the letters
            // "gif" (the dot belongs only to the jpg branch), ignoring case. Quotes, whitespace
            // and '>' cannot end a match.
            string pattern = @"http://images.shop.example\S*[^'""\s>](?:\.jpg|gif)";

            Regex r = new Regex(pattern, RegexOptions.IgnoreCase);

            // All matches are collected before any rewrite. A repeated link is therefore processed
            // once per occurrence, even though the first Replace already rewrote every copy.
            MatchCollection mc = r.Matches(htmlContent);

            if (mc.Count > 0)
            {
                for (int i = 0; i < mc.Count; i++)
                {
                    Match m = mc[i];
                    string p = m.ToString();
                    string spicName = p;
                    string url = string.Empty;
                    spicName = spicName.Replace("/", "\\");
                    spicName = spicName.Replace("http:\\\\images.shop.example", "\\\\fileserver.example");

                    string LazadaNewUrl;
                    // Before TestTime nothing is uploaded and the UNC path itself is used as the
                    // new value.
                    if (DateTime.Now < TestTime)
                    {
                        LazadaNewUrl = spicName;
                    }
                    else
                    {
                        LazadaNewUrl = instance.UploadFile("UploadImage", spicName);
                    }

                    // An empty result or one containing "error" (case-insensitive) leaves that
                    // link as it was.
                    if (LazadaNewUrl.Length == 0 || LazadaNewUrl.ToLower().Contains("error"))
                    {
                    }
                    else
                    {
                        // Before TestTime the whole htmlContent is replaced by the first match's
                        // UNC path and the method stops, so later matches are not looked at.
                        if (DateTime.Now < TestTime)
                        {
                            htmlContent = LazadaNewUrl;
                            return;
                        }
                        // The upload response is parsed into an image item whose position is the
                        // 1-based match index; a null item leaves the link unchanged.
                        LazadaItemImage lazadaNewUrl = LazadaItemImage.ConvetToImageItem(LazadaNewUrl, (i + 1).ToString(),"");
                        if (lazadaNewUrl!=null)
                        {
                            string newURl = lazadaNewUrl.imageUrl;
                            // string.Replace rewrites every occurrence of the matched URL, not
                            // just this match.
                            htmlContent = htmlContent.Replace(p, newURl);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// 3 将官网上的货品详情页迁移到Lazada上
        /// </summary>
        public string Gethtml(LazadaHtml lazdaHtml, string market, string langID, string styleID, bool isHK, ref string hightlight)
        {
            // Used as the pixel width for head, foot and image divs; SetLazadaHtml* later turns
            // "750px" into "100%".
            string oldWidth = "750";
            #region MyRegion
            string url = string.Empty;
            if (!isHK)
            {
                // Non-HK styles insert the market code into the service path; HK styles use the
                // shared path. Query values are appended without URL encoding.
                url = "https://appsite.shop.example/AppSite" + market + "/SVC/AppsFunc.svc/rest/GetStyle?";
            }
            else
            {
                url = "https://appsite.shop.example/SVC/AppsFunc.svc/rest/GetStyle?";
            }
            url = url + "styleID=" + styleID + "&";
            url = url + "langID=" + langID + "&";
            url = url + "customerToken=" + "00000000-0000-0000-0000-000000000000" + "";
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "GET";
            req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            req.KeepAlive = true;
            // This sets a process-wide default that affects every later request to a new endpoint,
            // not just this one.
            ServicePointManager.Expect100Continue = false;
            // GetResponse throws WebException on network errors and HTTP error statuses. No try
            // surrounds it, so these exceptions reach the caller.
            HttpWebResponse response = (HttpWebResponse)req.GetResponse();
            Stream stream = response.GetResponseStream();
            StreamReader streamReader = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
            string destination = streamReader.ReadToEnd();
            streamReader.Close();
            response.Close();

            // Exact text comparison: a style the service does not know returns the string "null"
            // and leaves lazdaHtml and hightlight unchanged.
            if (destination == "{\"GetStyleResult\":null}")
            {
                return "null";
            }
            JObject jo = JObject.Parse(destination);
            JObject jo2 = (JObject)jo["GetStyleResult"];
            string highlight = jo2["Description"].ToString();

            //截取overview
            if (highlight.Contains(">"))
            {
                // The text after the last '>' is removed wherever it appears, then the listed tags
                // and the lowercase word "overview" are stripped. Example: "<p>Soft</p>Overview
                // text" loses "Overview text" and becomes "Soft".
                var arr = highlight.Split('>');

                var overview = arr[arr.Length - 1];
                if (overview.Length > 0)
                {
                    highlight = highlight.Replace(overview, "");
                }

                // The result goes to the ref parameter hightlight, which is distinct from the
                // local highlight. Only the exact lowercase tag spellings listed are removed.
                hightlight = highlight.Replace("<p>", "").Replace("</p>", "").Replace("<b>", "").Replace("</b>", "").Replace("<br>", "").Replace("</br>", "").Replace("</ br>", "").Replace("overview", "");
            }
            else
            {
                // With no '>' the whole description gets the same tag stripping and is returned
                // through hightlight.
                hightlight = highlight.Replace("<p>", "").Replace("</p>", "").Replace("<b>", "").Replace("</b>", "").Replace("<br>", "").Replace("</br>", "").Replace("</ br>", "").Replace("overview", "");
            }

            // An empty SealPhotos array selects the color-detail file search; otherwise the seal
            // photos drive the images.
            JArray SealPhotosArray = (JArray)jo2["SealPhotos"];
            List<string> imageUrls = new List<string>();

            if (SealPhotosArray.Count == 0)
            {

                SetLazadaHtmlByColorDetails(oldWidth, styleID, lazdaHtml, jo2);
            }
            else
            {
                foreach (var sealPhotos in SealPhotosArray)
                {
                    // The explicit string conversion reads each JSON token as its string value.
                    var url1 = ((String)sealPhotos);
                    var s_url = url1.ToString();

                    // Keeps only the photos whose file exists on the share. If none survive, the
                    // seal-photo builder still runs and gets an empty image section.
                    if (GetUrlError(s_url))
                    {
                        imageUrls.Add(s_url);
                    }
                }
                SetLazadaHtmlBySealPhotos(market, lazdaHtml, styleID, oldWidth, imageUrls);
            }

            // The response is already closed after reading; closing again has no effect.
            response.Close();
            // "Y" tells the caller that lazdaHtml.htmlList was rebuilt; "null" marks a missing
            // style.
            return "Y";
            #endregion
        }

        /// <summary>
        /// 测试SealPhotos的图片是否存在 如果有返回true
        /// </summary>
        /// <param name="curl"></param>
        /// <returns></returns>
        private bool GetUrlError(string curl)
        {
            // Maps a seal-photo URL to its UNC path. File.Exists returns false rather than
            // throwing for missing, inaccessible or malformed paths.
            string strTemp = curl.Replace("http://images.shop.example/", "\\\\fileserver.example\\").Replace("/", "\\");
            if (File.Exists(strTemp))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 用sealphotos 设置富文本
        /// </summary>
        /// <param name="lazadahtml"></param>
        /// <param name="styeID"></param>
        /// <param name="width"></param>
        /// <param name="imageUrls"></param>
        public void SetLazadaHtmlBySealPhotos(string market, LazadaHtml lazadahtml, string styeID, string width, List<String> imageUrls)
        {
            // The image section is built once and shared by every color entry.
            StringBuilder sb = new StringBuilder();
            foreach (var tempurl in imageUrls)
            {
                string newIcon = ChangedSmallImageByUrl(tempurl);
                //增加div属性
                sb.Append("<div style=\"width: " + width + "px\">");
                sb.Append("<img src=\"" + tempurl + "\" style=\"width:" + width + "px;\">");
                sb.Append("</div>");
            }
            string midconnten = sb.ToString();
            // Image links in the shared section are rewritten once, with uploads after TestTime,
            // before any color is handled.
            ChangHtmlLink(market, ref midconnten);

            List<KeyValuePair<string, string>> htmlList = new List<KeyValuePair<string, string>>();
            // Only the keys of the existing htmlList are used, as color codes; their values are
            // thrown away. The new list keeps the same order and count.
            foreach (KeyValuePair<string, string> head in lazadahtml.htmlList)
            {
                string colorStr = head.Key;
                string htmlHead = GetHtmlHead(styeID, width + "px");
                string htmlFoot = GetHtmlFoot(colorStr, styeID, width + "px");
                // Head and foot are rewritten separately for each color, so their images are
                // uploaded again for every color.
                ChangHtmlLink(market, ref htmlHead);
                ChangHtmlLink(market, ref htmlFoot);
                string finalHtml = htmlHead + midconnten + htmlFoot;
                // The Chinese font list is replaced by arial in the whole assembled page.
                finalHtml = finalHtml.Replace("微软雅黑, 宋体", "arial");
                // Fixed widths become fluid; this also rewrites the "750px" styles this method put
                // on each image div.
                if (finalHtml.Contains("880px")) { finalHtml = finalHtml.Replace("880px", "100%"); }
                if (finalHtml.Contains("750px")) { finalHtml = finalHtml.Replace("750px", "100%"); }
                htmlList.Add(new KeyValuePair<string, string>(colorStr, finalHtml));
            }

            // Replaces the caller's list object with the new one instead of editing it in place.
            lazadahtml.htmlList = htmlList;
        }

        /// <summary>
        /// 重新定位小图片的路径
        /// </summary>
        /// <param name="oriImageUrl"></param>
        /// <returns></returns>
        public string ChangedSmallImageByUrl(string oriImageUrl)
        {
            try
            {
                // Example: a URL ending productphoto/ST1/C1_2_a_0800_1000.jpg gives style ST1,
                // name C1_2_a_0800_1000, last two parts 0800 and 1000, and prefix C1_2_a_. The
                // method then searches ST1's folder for *C1_2_a_*.
                string tempFolderPath = @"\\fileserver.example\productphoto\";

                string tempUrl = oriImageUrl;
                tempUrl = tempUrl.Replace(@"http://images.shop.example/productphoto/", "");
                string[] strArrTempUrl = tempUrl.Split('/');
                string styleID = strArrTempUrl[0];
                string imgName = strArrTempUrl[1];
                imgName = imgName.Replace(".jpg", "");
                imgName = imgName.Replace(".png", "");
                string[] temp = imgName.Split('_');
                string size_end_2 = temp[temp.Length - 1];
                string size_end_1 = temp[temp.Length - 2];

                // Removes the trailing size pair, including its separating underscore, leaving the
                // shared name prefix that sibling files of other sizes also start with.
                string prefixImgName = imgName.Replace(size_end_1 + "_" + size_end_2, "");


                // Both size parts must be integers: a non-numeric part throws FormatException, and
                // a URL without a '/' after the prefix throws IndexOutOfRange. Either way the
                // catch returns the original URL.
                int int_size_end_1 = Convert.ToInt32(size_end_1);
                int int_size_end_2 = Convert.ToInt32(size_end_2);

                //根据foldpath      filename筛选所有的小图片
                string srcFolderPath = tempFolderPath + styleID;
                string srcFileName = "*" + prefixImgName + "*";
                string tempNewURl = "";

                //尝试用0750图片
                if (Directory.Exists(srcFolderPath))
                {
                    // Takes the first file, in the order GetFiles returns them, whose name
                    // continues with "0750" after the prefix, and turns it back into an image-host
                    // URL.
                    string[] tempImgList = Directory.GetFiles(srcFolderPath, srcFileName);
                    if (tempImgList.Length > 0)
                    {
                        foreach (var item in tempImgList)
                        {
                            var tempItem = item.Replace(@"\\fileserver.example\productphoto\" + styleID + @"\" + prefixImgName, "");

                            bool isNormalImg = tempItem.StartsWith("0750");
                            if (isNormalImg == true)
                            {
                                string newIconUrl = item.Replace(@"\\fileserver.example\productphoto\" + styleID + @"\", "http://images.shop.example/productphoto/" + styleID + @"/");

                                return newIconUrl;
                            }
                        }
                    }
                }
                // Reached when the folder is missing, nothing matches, or no 0750 file exists; the
                // input URL comes back unchanged.
                return oriImageUrl;

            }
            catch (Exception ex)
            {
                return oriImageUrl;
            }

        }
        /// <summary>
        /// 3
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="width"></param>
        public string GetHtmlHead(string styleID, string width)
        {
            // Returns whatever the business layer's GetOldSize builds for the style and width
            // string, such as "750px". A new business object is created on each call.
            UnionMallBll.ProductHtmlDesc bll = new UnionMallBll.ProductHtmlDesc();
            string htmlStr = bll.GetOldSize(styleID, width);
            return htmlStr;
        }
        /// <summary>
        /// 3
        /// </summary>
        /// <param name="width"></param>
        /// <param name="styleID"></param>
        /// <param name="lazadaHtml"></param>
        /// <param name="styleObj"></param>
        public void SetLazadaHtmlByColorDetails(string width, string styleID, LazadaHtml lazadaHtml, JObject styleObj)
        {
            List<KeyValuePair<string, string>> htmlList = new List<KeyValuePair<string, string>>();


            // Each color aims for at least minCount "_2_" images, topped up from "_1_" files. If
            // at least LeastCount "_1_" files exist, LeastCount plus the shortfall are taken;
            // otherwise all of them are. Example: 1 "_2_" file and 8 "_1_" files give a shortfall
            // of 1, so 6 "_1_" files are added, 7 images in all.
            int minCount = 2;
            int LeastCount = 5;
            foreach (KeyValuePair<string, string> head in lazadaHtml.htmlList)
            {
                List<string> fileNameList = new List<string>();
                string colorStr = head.Key;
                string folderPath = @"\\fileserver.example\productphoto\" + styleID;
                // In these patterns '?' stands for one character and '*' for any run. The "_2_"
                // pattern allows text after 1000, while the "_1_" pattern must end exactly in
                // 0800_1000.jpg.
                string destFilename = colorStr + "_2_?_*_0800_1000*.jpg";

                string DefaultFileNmae = colorStr + "_1_?_*_0800_1000.jpg";
                // Directory.GetFiles throws DirectoryNotFoundException when the style folder is
                // missing; nothing here catches it.
                string[] tempArr = Directory.GetFiles(folderPath, destFilename);
                foreach (var item in tempArr)
                {
                    fileNameList.Add(item);
                }
                //需要从 DefaultFileNmae里 获取image 的数量
                int count = 0;
                if (minCount - fileNameList.Count >= 1)
                {
                    count = minCount - fileNameList.Count;
                }

                string[] tempArrDefaultFileNmae = Directory.GetFiles(folderPath, DefaultFileNmae);
                if (tempArrDefaultFileNmae.Length < LeastCount)
                {
                    foreach (var item in tempArrDefaultFileNmae)
                    {
                        fileNameList.Add(item);
                    }

                }
                else
                {
                    if (count > 0)
                    {
                        // Takes LeastCount plus the shortfall when enough default files exist;
                        // otherwise all of them.
                        if (tempArrDefaultFileNmae.Length >= LeastCount + count)
                        {
                            for (int i = 0; i < LeastCount + count; i++)
                            {
                                fileNameList.Add(tempArrDefaultFileNmae[i]);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < tempArrDefaultFileNmae.Length; i++)
                            {
                                fileNameList.Add(tempArrDefaultFileNmae[i]);
                            }
                        }
                    }
                    else
                    {
                        // No shortfall: exactly LeastCount default files, which is always possible
                        // because this branch needs at least that many.
                        for (int i = 0; i < LeastCount; i++)
                        {
                            fileNameList.Add(tempArrDefaultFileNmae[i]);
                        }
                    }

                }



                List<string> imgUrlList = new List<string>();
                foreach (var item in fileNameList)
                {
                    // Turns each UNC path back into an image-host URL by swapping the share root
                    // and turning backslashes into slashes.
                    string temp = item.Replace(@"\\fileserver.example", "http://images.shop.example").Replace("\\", "/");
                    imgUrlList.Add(temp);
                }

                StringBuilder sb = new StringBuilder();
                foreach (string item in imgUrlList)
                {
                    sb.Append("<div style=\"width: " + width + "px\">");
                    sb.Append("<img src=\"" + item + "\" style=\"width:" + width + "px;\">");
                    // Unlike the seal-photo layout, each image div here is followed by a line
                    // break.
                    sb.Append("</div></br>");
                }
                // Head and foot come straight from the business layer. This path does not run
                // ChangHtmlLink, so its image links keep their image-host URLs.
                string htmlHead = GetHtmlHead(styleID, width + "px");
                string htmlFoot = GetHtmlFoot(colorStr, styleID, width + "px");
                string finalHtml = htmlHead + sb.ToString() + htmlFoot;
                finalHtml = finalHtml.Replace("微软雅黑, 宋体", "arial");
                if (finalHtml.Contains("880px")) { finalHtml = finalHtml.Replace("880px", "100%"); }
                if (finalHtml.Contains("750px")) { finalHtml = finalHtml.Replace("750px", "100%"); }
                KeyValuePair<string, string> kp = new KeyValuePair<string, string>(colorStr, finalHtml);
                htmlList.Add(kp);
            }
            // Like the seal-photo path, this replaces the caller's list with one entry per
            // existing color key.
            lazadaHtml.htmlList = htmlList;
        }

        public string GetImageByLargetIcon(string styleID, string largeIcon)
        {
            // Example: a large icon ending C1_.jpg gives core mark C1. The method then looks for
            // C1_* and picks the first file whose first number after "C1_" is at least 1000, for
            // example C1_1000_1250.jpg.
            string[] strArrTemp = largeIcon.Split('/');
            string coremark = strArrTemp[strArrTemp.Length - 1].Replace("_.jpg", "");

            string folderPath = @"\\fileserver.example\productphoto\" + styleID;
            string destFilename = coremark + "_*";

            string[] fileNameList = Directory.GetFiles(folderPath, destFilename);
            string fileNameResult = string.Empty;
            if (fileNameList.Length > 0)
            {
                foreach (string item in fileNameList)
                {
                    string temp = string.Empty;

                    temp = item.Replace(@"\\fileserver.example\productphoto\" + styleID + @"\" + coremark + "_", "");

                    temp = temp.Replace(".jpg", "");
                    string[] strTemp = temp.Split('_');
                    // Convert.ToInt16 throws on non-numeric parts or values above 32767. Nothing
                    // catches this, so such a file name stops the whole call.
                    int temp1 = Convert.ToInt16(strTemp[0]);
                    int temp2 = Convert.ToInt16(strTemp[1]);
                    if (temp1 >= 1000)
                    {
                        fileNameResult = item;
                        break;
                    }
                }


            }
            // When nothing qualifies, the result stays empty and the replacements leave it empty.
            fileNameResult = fileNameResult.Replace(@"\\fileserver.example", @"http://images.shop.example");
            fileNameResult = fileNameResult.Replace("\\", "/");
            return fileNameResult;
        }
        /// <summary>
        /// 3
        /// </summary>
        /// <param name="color"></param>
        /// <param name="styleID"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        private string GetHtmlFoot(string color, string styleID, string width)
        {
            // Returns the business layer's detail-image HTML for one color of the style at the
            // given width.
            UnionMallBll.ProductHtmlDesc bll = new UnionMallBll.ProductHtmlDesc();
            string htmlStr = bll.GetProductDetailImage(color, styleID, width);
            return htmlStr;
        }

        /// <summary>
        /// 3 执行post
        /// </summary>
        public string MakeReuqestByPost(string market, string actionName, string bodyData)
        {

            string date = DateTime.Now.ToString(@"yyyy-MM-ddTHH:mm:sszzzz");

            Dictionary<string, string> sParaTemp = new Dictionary<string, string>();

            sParaTemp.Add("Action", actionName);
            sParaTemp.Add("Format", LazadaSetting.format);
            sParaTemp.Add("Timestamp", date);
            sParaTemp.Add("UserID", LazadaSetting.userID);
            sParaTemp.Add("Version", LazadaSetting.version);

            sParaTemp = sParaTemp.OrderBy(p => p.Key).ToDictionary(o => o.Key, o => o.Value);
            string sign = SHA256Encrypt(BuildQuery(sParaTemp), GetKey(market));
            sParaTemp.Add("Signature", sign);

            try
            {
                string result = PostRequest(GetURL(market), sParaTemp, bodyData);
                int x = 0;
                // Retries only when the first response lacks "SuccessResponse". The test for
                // "Unexpected internal error" is case-sensitive here, and PostRequest's 超时
                // exception prefix is not among the triggers.
                if (!result.Contains("SuccessResponse"))
                {
                    while ((result.ToLower().Contains("time out") || result.Contains("Unexpected internal error")) || result.Contains("SYSTEM_EXCEPTION"))
                    {
                        // At most 10 retries, 11 attempts in all.
                        if (x == 10)
                        {
                            break;
                        }
                        result = this.PostRequest(GetURL(market), sParaTemp, bodyData);
                        // A retry response that mentions both SellerSku and "exist" is returned at
                        // once instead of continuing the loop.
                        if (result.Contains("SellerSku") && result.Contains("exist"))
                        {
                            return result;
                        }
                        x++;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                string result = "error:" + ex.ToString();
                // On an exception this overload returns string.Empty, not the "error:" text the
                // other overloads return.
                return string.Empty;
            }
        }

        /// <summary>
        /// 是否Lazada 的Cate
        /// </summary>
        /// <param name="cateid"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsInCate(string cateid, string name)
        {
            // SqlEscape keeps each argument inside its quoted literal, and the N prefix passes
            // name as Unicode. The procedure must return at least one row, since Rows[0] throws
            // otherwise.
            string sql = string.Format("lazadaCheckIsInCate '{0}',N'{1}'", SqlEscape(cateid), SqlEscape(name));
            DataTable dt = DBClient.GetDBData(sql).Tables[0];
            string result = dt.Rows[0]["result"].ToString();
            if (result == "Y")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 取得预设的类目
        /// </summary>
        /// <param name="cateid"></param>
        /// <returns></returns>
        public string GetParentCate(string cateid, string site)
        {
            // Returns the cateID column of the first row the procedure returns for the category
            // and site.
            string sql = string.Format("UMProduct_lazada_GetFatherCate '{0}','{1}'", SqlEscape(cateid), SqlEscape(site));
            DataTable dt = DBClient.GetDBData(sql).Tables[0];
            return dt.Rows[0]["cateID"].ToString();
        }

        #region 非多线程下载
        /// <summary>
        ///向Lazada上传图片 3
        /// </summary>
        /// <param name="actionName"></param>
        /// <param name="imageUrl"></param>
        public string UploadFile(string actionName, string imageUrl)
        {
            // Before TestTime the input path comes back unchanged and nothing is sent.
            string date;
            Dictionary<string, string> sParaTemp;
            string sign;
            byte[] iamgeByte;
            if (DateTime.Now<TestTime)
            {
                return imageUrl;
            }
            date = DateTime.Now.ToString(@"yyyy-MM-ddTHH:mm:sszzzz");

            sParaTemp = new Dictionary<string, string>();
            sParaTemp.Add("Action", actionName);
            sParaTemp.Add("Format", LazadaSetting.format);
            sParaTemp.Add("Timestamp", date);
            sParaTemp.Add("UserID", LazadaSetting.userID);
            sParaTemp.Add("Version", LazadaSetting.version);

            sParaTemp = sParaTemp.OrderBy(p => p.Key).ToDictionary(o => o.Key, o => o.Value);
            // Always signs with the MY key and posts to the MY URL; the market ChangHtmlLink knows
            // is not passed in.
            sign = SHA256Encrypt(BuildQuery(sParaTemp), LazadaSetting.MY_key);
            sParaTemp.Add("Signature", sign);
            // Called before the try, so any exception from reading the image goes straight to the
            // caller.
            iamgeByte = Tools.GetBytesByImagePath(imageUrl);

            try
            {
                string result = PostRequestByImage(LazadaSetting.MYURL, sParaTemp, iamgeByte);

                int x = 0;
                // Retries at most 5 times, also treating an empty response as a failure.
                while (string.IsNullOrEmpty(result) || result.ToLower().Contains("time out") || result.ToLower().Contains("unexpected internal error"))
                {
                    if (x == 5)
                    {
                        break;
                    }
                    result = PostRequestByImage(LazadaSetting.MYURL, sParaTemp, iamgeByte);
                    x++;
                }
                return result;
            }
            catch (Exception ex)
            {
                string result = "error:" + ex.ToString();
                // A WebException without a response, rethrown by PostRequestByImage, or any other
                // exception ends up here and yields string.Empty.
                return string.Empty;
            }
        }
        #endregion      

        #region 取得某款款色下面所有的Sku

        /// <summary>
        /// 3取得某款款色下面所有的Sku
        /// </summary>
        /// <param name="styleColor"></param>
        /// <returns></returns>
        public string GetExistSku(string styleColor, string site)
        {
            // Returns the existSku column of the first row for the style-color and site.
            string sql = "UMProduct_lazada_GetExistSku '" + SqlEscape(styleColor) + "','" + SqlEscape(site) + "'";
            DataTable dt = DBClient.GetDBData(sql).Tables[0];
            return dt.Rows[0]["existSku"].ToString();
        }

        #endregion

        #region POST图片   3
        /// <summary>
        /// POST图片
        /// </summary>
        /// <param name="url"></param>
        /// <param name="path"></param>
        /// <returns>服务器端返回的第一行</returns>
        private string PostFile(string url, string path)
        {
            // Sends one file as a multipart form part named "file", using the text after the last
            // backslash of path as the file name.
            Encoding encoding = Encoding.UTF8;
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader r = new BinaryReader(fileStream);

            int pos = path.LastIndexOf("\\");
            string fileName = path.Substring(pos + 1);

            //边界符
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
            byte[] beginBoundary = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

            //组织表单的头部信息
            StringBuilder sbHeader = new StringBuilder();
            sbHeader.Append("--");
            sbHeader.Append(boundary);
            sbHeader.Append("\r\n");
            sbHeader.Append("Content-Disposition: form-data; name=");
            sbHeader.Append("\"file\"");
            sbHeader.Append("; filename = ");
            sbHeader.Append("\"" + fileName + "\"");
            sbHeader.Append("\r\n");
            sbHeader.Append("Content-Type: ");

            sbHeader.Append("application/octet-stream");
            sbHeader.Append("\r\n");
            sbHeader.Append("\r\n");

            string strPostHeader = sbHeader.ToString();
            byte[] postHeaderBytes = Encoding.UTF8.GetBytes(strPostHeader);

            HttpWebRequest httpReq = (HttpWebRequest)HttpWebRequest.Create(new Uri(url));
            httpReq.Method = "POST";
            // With write buffering turned off, ContentLength must be set before writing and must
            // equal the bytes actually written.
            httpReq.AllowWriteStreamBuffering = false;
            // 300000 ms, so five minutes.
            httpReq.Timeout = 300000;
            httpReq.ContentType = "multipart/form-data; boundary=" + boundary;
            // Counts the part header, the raw file bytes and the closing boundary line, which are
            // exactly the three writes below.
            long length = fileStream.Length + postHeaderBytes.Length + beginBoundary.Length;
            long fileLength = fileStream.Length;
            httpReq.ContentLength = length;

            try
            {
                int bufferSize = 4096;

                //发送流
                byte[] bytes = new byte[bufferSize];
                long sumLength = 0;
                DateTime beginTime = DateTime.Now;

                // The first chunk is read before the request stream is opened; the loop writes it
                // and then reads the next, stopping when Read returns 0.
                int size = r.Read(bytes, 0, bufferSize);

                Stream stream = httpReq.GetRequestStream();
                //发送表单头部数据
                stream.Write(postHeaderBytes, 0, postHeaderBytes.Length);

                while (size > 0)
                {
                    stream.Write(bytes, 0, size);
                    sumLength += size;
                    TimeSpan ts = DateTime.Now - beginTime;
                    double second = ts.TotalSeconds;
                    size = r.Read(bytes, 0, bufferSize);
                }
                stream.Write(beginBoundary, 0, beginBoundary.Length);
                stream.Close();

                //获取服务器端的响应
                WebResponse webRespon = httpReq.GetResponse();
                Stream s = webRespon.GetResponseStream();
                StreamReader sr = new StreamReader(s);
                //读取服务器端返回的消息
                String sReturnString = sr.ReadLine();
                return sReturnString;
            }
            catch (Exception ex)
            {
                // Failures come back as exception text, not as an exception.
                return ex.ToString();
            }
            finally
            {
                // The file and reader are closed on both success and failure.
                fileStream.Close();
                r.Close();
            }
        }
        #endregion

        #region json 转对象
        /// <summary>
        /// json格式字符串转对象
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="jsonText">json格式字符串</param>
        /// <returns>对象</returns>
        public T JsonToObject<T>(string jsonText)
        {
            // Uses DataContractJsonSerializer, so T must be usable by that serializer; malformed
            // JSON throws from ReadObject.
            System.Runtime.Serialization.Json.DataContractJsonSerializer obj = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(T));
            System.IO.MemoryStream ms = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(jsonText));
            T t = (T)obj.ReadObject(ms);
            ms.Dispose();
            return t;
        }
        #endregion

        #region  3 PostRequest Web提交请求并i返回字符串
        /// <summary>
        /// 执行HttpPost请求。
        /// </summary>
        /// <param name="url">请求地址</param>
        /// <param name="urlParameters">请求参数</param>
        /// <returns>HTTP响应</returns>
        private string PostRequest(string url, IDictionary<string, string> urlParameters, string bodyData)
        {
            string result = string.Empty;

            // Even for POST, all parameters, Signature included, go in the URL query string.
            url = url + "?" + BuildQuery(urlParameters);

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.KeepAlive = true;
            req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            req.Timeout = _timeout;

            try
            {
                // A body is written only when bodyData is not empty; otherwise the POST goes out
                // with no body.
                if (bodyData != null && bodyData.Length > 0)
                {
                    byte[] data = Encoding.UTF8.GetBytes(bodyData);
                    Stream newStream = req.GetRequestStream();
                    newStream.Write(data, 0, data.Length);
                    newStream.Close();
                }

                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();

                // The response's charset name picks the decoder; a name .NET does not know throws
                // here and is caught below.
                Encoding encoding = Encoding.GetEncoding(rsp.CharacterSet);

                result = this.GetResponseAsString1(rsp, encoding);
            }
            catch (Exception e)
            {
                // Every exception, including HTTP error statuses from GetResponse, becomes text
                // starting with 超时或 ("timeout or"). The callers' retry loops that look for 超时
                // therefore retry it.
                result = "超时或" + e.ToString();
            }
            return result;
        }
        #endregion

        #region   3 PostRequest
        /// <summary>
        /// 执行HttpPost请求。
        /// </summary>
        /// <param name="url">请求地址</param>
        /// <param name="urlParameters">请求参数</param>
        /// <returns>HTTP响应</returns>
        private string PostRequestByImage(string url, IDictionary<string, string> urlParameters, byte[] imageByte)
        {
            string result = string.Empty;

            url = url + "?" + BuildQuery(urlParameters);

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.KeepAlive = true;
            req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            req.Timeout = _timeout;
            try
            {
                // The image bytes are written raw as the body, while the declared content type
                // stays form-urlencoded.
                if (imageByte != null && imageByte.Length > 0)
                {
                    Stream newStream = req.GetRequestStream();
                    newStream.Write(imageByte, 0, imageByte.Length);
                    newStream.Close();
                }

                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();

                Encoding encoding = Encoding.GetEncoding(rsp.CharacterSet);

                result = this.GetResponseAsString1(rsp, encoding);
            }
            catch (WebException e)
            {
                // A WebException that carries a response, such as an HTTP error status, returns
                // that body read as UTF-8. One without a response is rethrown, and other exception
                // types are not caught here.
                if (e.Response == null) throw;
                StreamReader sr = new StreamReader(e.Response.GetResponseStream(), Encoding.UTF8);
                result = sr.ReadToEnd();
            }
            return result;
        }
        #endregion



        #region 将rsp返回为String
        /// <summary>
        /// Reads the whole body with the given encoding, then closes reader, stream and response,
        /// so rsp cannot be used afterwards.
        /// </summary>
        private string GetResponseAsString1(HttpWebResponse rsp, Encoding encoding)
        {
            Stream stream = null;
            StreamReader reader = null;
            try
            {
                // 以字符流的方式读取HTTP响应
                stream = rsp.GetResponseStream();
                reader = new StreamReader(stream, encoding);
                return reader.ReadToEnd();
            }
            finally
            {
                // 释放资源
                if (reader != null) reader.Close();
                if (stream != null) stream.Close();
                if (rsp != null) rsp.Close();
            }
        }
        #endregion

        #region Dictionary 转换为key=value&key=value的字符串格式
        /// <summary>
        /// Static so it can build both the signed text and the sent query. It keeps dictionary
        /// order, skips pairs with an empty name or value, and URL-encodes each value.
        /// </summary>
        public static string BuildQuery(IDictionary<string, string> parameters)
        {
            StringBuilder query = new StringBuilder();
            bool hasParam = false;

            foreach (KeyValuePair<string, string> p in parameters)
            {
                string name = p.Key;
                string value = p.Value;
                // 忽略参数名或参数值为空的参数
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(value))
                {
                    if (hasParam)
                    {
                        query.Append("&");
                    }

                    query.Append(name);
                    query.Append("=");

                    // 将参数Encode之后再拼接在一起
                    if (name == "Timestamp" || name == "CreatedAfter" || name == "CreatedBefore" || name == "UpdatedAfter" || name == "UpdatedBefore" || name == "SkuSellerList" || name == "OrderItemIds")
                    {
                        // For these keys the encoded value is uppercased, escapes and letters
                        // alike. Example: a Timestamp ending 10:00:00+08:00 encodes to
                        // 10%3a00%3a00%2b08%3a00 and is sent as 10%3A00%3A00%2B08%3A00.
                        query.Append(System.Web.HttpUtility.UrlEncode(value).ToUpper());
                    }
                    else
                    {
                        // HttpUtility.UrlEncode writes spaces as '+' and escapes in lowercase hex.
                        query.Append(System.Web.HttpUtility.UrlEncode(value));
                    }

                    hasParam = true;
                }
            }

            return query.ToString();
        }
        #endregion

        #region 取得款式下所有颜色的Sku
        public LazadaStyleModel GetStyleAllSku(string style)
        {
            LazadaStyleModel lazadaStyleModel = new LazadaStyleModel();
            lazadaStyleModel.style = style;
            string result = string.Empty;
            // The procedure returns two result sets: colors first, then SKUs.
            string sql = "UMProduct_Lazada_GetSKuByColor '" + SqlEscape(style) + "'";
            DataSet ds = DBClient.GetDBData(sql);
            DataTable dtColor = ds.Tables[0];
            DataTable dtSku = ds.Tables[1];
            foreach (DataRow dr in dtColor.Rows)
            {
                LazadaStyleColorModel lazadaStyleColorModel = new LazadaStyleColorModel();
                lazadaStyleColorModel.colorSku = dr["colorSku"].ToString();
                foreach (DataRow drsku in dtSku.Rows)
                {
                    string temp = drsku["sku"].ToString();
                    // A SKU goes to every color whose colorSku is a substring of it. Example:
                    // colors A-1 and A-10 both claim A-10-S.
                    if (temp.Contains(lazadaStyleColorModel.colorSku))
                    {
                        lazadaStyleColorModel.skuList.Add(temp);
                    }
                }
                lazadaStyleModel.colorList.Add(lazadaStyleColorModel);
            }
            return lazadaStyleModel;
        }
        #endregion

        #region 解析Basc ahthData value

        /// <summary>
        /// 解析Basc ahthData value
        /// </summary>
        /// <param name="encode"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public string DecodeBase64(Encoding encode, string result)
        {
            string decode = "";
            // Malformed Base64 throws FormatException from here, before the try. The catch only
            // covers turning the bytes into text, and in that case returns the input unchanged.
            byte[] bytes = Convert.FromBase64String(result);

            try
            {
                decode = encode.GetString(bytes);
            }
            catch
            {
                decode = result;
            }
            return decode;
        }

        #endregion

        #region 合并Lazada Sku

        /// <summary>
        /// 获取所有的尺寸为空的WaidSku
        /// </summary>
        /// <returns></returns>
        public DataTable GetEmptyWaidSku(string site)
        {
            // Returns the first result set of the procedure for the site.
            string sql = "UMProduct_Lazada_GetEmptyWaidSku '" + SqlEscape(site) + "'";
            DataTable dt = Tiger.Common.DBClient.GetDBData(sql).Tables[0];
            return dt;
        }

        /// <summary>
        /// 马来 所有Lazada Sku
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllLazadaMYSku()
        {
            // Takes no site argument and returns the procedure's first result set.
            string sql = "UMProduct_Lazada_GetAllLazadaMYSku";
            DataTable dt = Tiger.Common.DBClient.GetDBData(sql).Tables[0];
            return dt;
        }


        /// <summary>
        /// 获取所有的尺寸为空的WaidStyle
        /// </summary>
        /// <returns></returns>
        public DataTable GetEmptyWaidStyle(string site)
        {
            // Returns the first result set of the procedure for the site.
            string sql = "UMProduct_Lazada_GetEmptyWaidStyle '" + SqlEscape(site) + "'";
            DataTable dt = Tiger.Common.DBClient.GetDBData(sql).Tables[0];
            return dt;
        }

        /// <summary>
        /// 根据CX1043-01-01-S 这种形式返回["CX1043-01-01-S"]
        /// </summary>
        /// <param name="sku"></param>
        /// <returns></returns>
        public string GetArrayListBySku(string sku)
        {
            string result = string.Empty;
            // Example: CX1043-01-01-S becomes ["CX1043-01-01-S"]. The SKU is inserted unescaped,
            // so it must not contain a double quote or backslash.
            result = "[\"" + sku + "\"]";
            return result;
        }

        /// <summary>
        /// 根据Colorsku 下挂的所有Sku
        /// </summary>
        /// <param name="colorModel"></param>
        /// <returns></returns>
        public string GetArrayListByColoModel(LazadaStyleColorModel colorModel)
        {
            string result = string.Empty;
            result += "[";
            foreach (var item in colorModel.skuList)
            {

                result += "\"" + item + "\",";
            }
            // Drops the trailing comma. With an empty skuList this drops the "[" instead, and the
            // result is just "]".
            result = result.Substring(0, result.Length - 1);
            result += "]";
            return result;
        }

        #endregion


        /// <summary>
        /// 根据url ，当前参数拼接发送地址字符串
        /// </summary>
        /// <param name="baseURL"></param>
        /// <param name="paramsterList"></param>
        /// <returns></returns>
        private string GetUrl(string baseURL, IDictionary<string, string> paramsterList)
        {
            StringBuilder sbURL = new StringBuilder();
            sbURL.Append(baseURL + "?");
            foreach (KeyValuePair<string, string> p in paramsterList)
            {
                string key = p.Key;
                string value = p.Value;
                // Keys and values go in unencoded. The final Substring drops the trailing '&', or
                // the '?' when the dictionary is empty.
                sbURL.Append(key + "=" + value + "&");
            }
            string tempUrl = sbURL.ToString();

            if (tempUrl.Length > 0)
            {
                tempUrl = tempUrl.Substring(0, tempUrl.Length - 1);
                return tempUrl;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 根据url和请求类型（"POST" "GET"）获取一个HttpWebRequest实例
        /// </summary>
        /// <param name="url"></param>
        /// <param name="method"></param>
        /// <returns></returns>
        private HttpWebRequest GetWebRequest(string url, string method)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
            // Sets Expect100Continue only on this request's endpoint, unlike the global setting in
            // Gethtml.
            webRequest.ServicePoint.Expect100Continue = false;
            webRequest.Method = method;
            //设置自动启动长链接
            webRequest.KeepAlive = true;
            webRequest.Timeout = _timeout;

            return webRequest;
        }

        /// <summary>
        /// 根据参数组装成符合规定的字符串
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private string GetQueryString(List<KeyValuePair<string, string>> list)
        {
            string result = string.Empty;

            try
            {

                StringBuilder builderStr = new StringBuilder();
                foreach (KeyValuePair<string, string> p in list)
                {
                    // Keys and values are not URL-encoded. A null key or value throws inside
                    // GetUTF8, and the method then returns "error".
                    string key = GetUTF8(p.Key);
                    string value = GetUTF8(p.Value);
                    builderStr.Append(key + "=");
                    builderStr.Append(value + "&");
                }
                if (builderStr.Length > 0)
                {
                    result = builderStr.ToString();
                    result = result.Substring(0, result.Length - 1);
                    return result;
                }
                else
                {
                    return builderStr.ToString();
                }

            }
            catch (Exception ex)
            {

                return "error";
            }


        }

        private string GetURLEncode(string content)
        {
            // Uses the same lowercase-hex, '+'-for-space encoding as BuildQuery, without any
            // uppercasing.
            string value = HttpUtility.UrlEncode(content);
            return value;

        }

        private string GetUTF8(string content)
        {
            // Encodes to UTF-8 and decodes back, so the text comes back equal except that unpaired
            // surrogates turn into U+FFFD; null throws.
            UTF8Encoding uTF8Encoding = new UTF8Encoding();
            byte[] bytes = uTF8Encoding.GetBytes(content);
            string utf8str = uTF8Encoding.GetString(bytes);
            return utf8str;
        }

        /// <summary>
        /// 根据整站所有类目 找的所有预设的勾选了 预售的Cate
        /// </summary>
        public void DownloadNewProperty()
        {
            List<KeyValuePair<string, string>> allChidCate = new List<KeyValuePair<string, string>>();
            // Walks every category row from GetAllCateInES and keeps those the check procedure
            // marks "Y", paired with the catg value from its second result set.
            DataTable dtUncatg = GetAllCateInES();

            foreach (DataRow dr in dtUncatg.Rows)
            {
                string cateid = dr["uccgid"].ToString();
                string sql = "UMProduct_lazada_CheckIschildCate '" + SqlEscape(cateid) + "'";
                string result = Tiger.Common.DBClient.GetDBData(sql).Tables[0].Rows[0]["result"].ToString();
                if (result == "Y")
                {
                    // Runs the same procedure a second time just to read its second table, so each
                    // "Y" category costs two database calls.
                    DataTable dt = Tiger.Common.DBClient.GetDBData(sql).Tables[1];
                    string catg = dt.Rows[0]["catg"].ToString().Trim(); ;
                    allChidCate.Add(new KeyValuePair<string, string>(cateid, catg));
                }
            }

            // The collected list then drives the attribute download for each category.
            DownAllReuqestProperty(allChidCate);
        }

        /// <summary>
        /// 测试某个叶子类目在lazada上面是否开店了
        /// </summary>
        /// <param name="marketid"></param>
        /// <param name="cateId"></param>
        public void CheckCateId(string marketid, string cateId)
        {
            KeyValuePair<string, string> kv = new KeyValuePair<string, string>("PrimaryCategory", cateId);
            List<KeyValuePair<string, string>> extentParam = new List<KeyValuePair<string, string>>();
            extentParam.Add(kv);
            string result = LazadaWebUtil.instance.MakeReuqestByPost(marketid, "GetCategoryAttributes", extentParam);
            // Any response containing "error", in any case and anywhere in the text, is treated as
            // a failure and ends the check.
            if (result.ToLower().Contains("error"))
            {
                return;
            }

            List<LazadaAttributes> allAttributesList = LazadaAttributes.ConvetModel(result);
            List<LazadaAttributes> required = new List<LazadaAttributes>();
            foreach (LazadaAttributes la in allAttributesList)
            {
                // Common attributes and every name containing "package_" are skipped; of the rest,
                // only those with isMandatory "1" are listed.
                if (la.name == "short_description"
                  || la.name == "name"
                  || la.name == "brand"
                  || la.name == "model"
                    || la.name == "SellerSku"
                  || la.name == "warranty_type"
                  || la.name == "name_ms"
                  || la.name == "price"
                  || la.name == "size"
                    || la.name.Contains("package_")
                  || la.name == "tax_class"

                    )
                {
                    continue;
                }
                if (la.isMandatory == "1")
                {
                    required.Add(la);
                }
            }

            if (required.Count > 0)
            {
                foreach (LazadaAttributes la in required)
                {
                    List<LazadaAttributesOptions> lOptions = la.options;
                    for (int i = 0; i < lOptions.Count; i++)
                    {
                        LazadaAttributesOptions lo = lOptions[i];
                        var index = i + 1;

                        // Prints each required attribute's options with a 1-based index.
                        Console.WriteLine(la.name + "   " + index + "  " + lo.name);
                    }
                }
            }
        }

        /// <summary>
        /// 测试指定类目是否下载属性成功
        /// </summary>
        /// <param name="allChidCate"></param>
        public void DownAllReuqestProperty(List<KeyValuePair<string, string>> allChidCate)
        {

            foreach (KeyValuePair<string, string> kv in allChidCate)
            {
                // Only the category whose key equals "10002044" goes on; every other entry is
                // skipped.
                if (kv.Key != "10002044")
                {
                    continue;
                }
                KeyValuePair<string, string> kv2 = new KeyValuePair<string, string>("PrimaryCategory", kv.Key);
                List<KeyValuePair<string, string>> extentParam = new List<KeyValuePair<string, string>>();
                extentParam.Add(kv2);
                // Uses the MY-only overload, retries once if the response contains "error", and
                // skips the category if the retry fails too.
                string result = LazadaWebUtil.instance.MakeReuqestByPost("GetCategoryAttributes", extentParam);
                if (result.ToLower().Contains("error"))
                {
                    result = LazadaWebUtil.instance.MakeReuqestByPost("GetCategoryAttributes", extentParam);
                }
                if (result.ToLower().Contains("error"))
                {
                    continue;
                }
                else
                {
                    List<LazadaAttributes> allAttributesList = LazadaAttributes.ConvetModel(result);

                    List<LazadaAttributes> required = new List<LazadaAttributes>();
                    foreach (LazadaAttributes la in allAttributesList)
                    {
                        // Same exclusion list and mandatory test as CheckCateId.
                        if (la.name == "short_description"
                          || la.name == "name"
                          || la.name == "brand"
                          || la.name == "model"
                            || la.name == "SellerSku"
                          || la.name == "warranty_type"
                          || la.name == "name_ms"
                          || la.name == "price"
                          || la.name == "size"
                            || la.name.Contains("package_")
                          || la.name == "tax_class"

                            )
                        {
                            continue;
                        }
                        if (la.isMandatory == "1")
                        {
                            required.Add(la);
                        }
                    }

                    if (required.Count > 0)
                    {
                        UpdateProperty(required, kv.Key);
                    }
                    else
                    {
                        // A category with no mandatory attributes left after filtering is passed
                        // to lazada_addinSpecial.
                        string sql = "lazada_addinSpecial '" + SqlEscape(kv.Key) + "'";
                        Tiger.Common.DBClient.NonQuery(sql);
                    }
                }


            }
        }

        /// <summary>
        /// 判断是否属于少属性值类目
        /// </summary>
        /// <param name="cateID"></param>
        /// <returns></returns>
        public bool CheckIsSpecailCate(string cateID)
        {
            // True only when the first row's result column is exactly "Y".
            string sql = string.Format("UMProduct_Lazada_IsSpecialCate '{0}'", SqlEscape(cateID));
            DataTable dt = DBClient.GetDBData(sql).Tables[0];
            string result = dt.Rows[0]["result"].ToString();
            if (result == "Y")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查类目是否已有属性
        /// </summary>
        /// <param name="required"></param>
        /// <param name="cate"></param>
        public void UpdateProperty(List<LazadaAttributes> required, string cate)
        {
            List<LazadaAttributes> realRequired = new List<LazadaAttributes>();
            foreach (LazadaAttributes la in required)
            {
                // The check procedure takes only the category, and runs once for each attribute.
                // When it reports "Y" the attribute is skipped; otherwise it goes into
                // realRequired.
                string sql1 = "UMProduct_lazada_CheckIsHadProeprty '" + SqlEscape(cate) + "'";
                string result1 = Tiger.Common.DBClient.GetDBData(sql1).Tables[0].Rows[0]["result"].ToString();

                if (result1 == "Y")
                {
                    continue;
                }
                else
                    realRequired.Add(la);
            }
        }

        /// <summary>
        /// 根据upsite 取得当前最大属性id 唯一
        /// </summary>
        /// <param name="cgid"></param>
        /// <returns></returns>
        public int GetMaxIndexByUnprph(string cgid)
        {
            // An empty result gives 1; otherwise the highest upppid plus one. Example: 3, 7 and 5
            // give 8. Convert.ToInt16 throws for values above 32767.
            string sql = "SELECT * FROM dbo.unprph WHERE upsite = 'lazada' AND upcgid = '" + SqlEscape(cgid) + "'";
            DataTable dt = DBClient.GetDBData(sql).Tables[0];
            if (dt.Rows.Count == 0)
            {
                return 1;
            }
            List<int> list = new List<int>();
            foreach (DataRow dr in dt.Rows)
            {
                int temp = Convert.ToInt16(dr["upppid"].ToString());
                list.Add(temp);
            }
            // Sorts in descending order so the first element is the maximum.
            list.Sort(delegate(int a, int b)
            {
                return b.CompareTo(a);
            });
            return list[0] + 1;
        }

        /// <summary>
        /// 取得es 里所有预设类目信息
        /// </summary>
        /// <returns>key cate value 类目名</returns>
        public DataTable GetAllCateInES()
        {
            // Returns every Lazada-site category whose ucprcg is not 'Y'.
            string sql = "SELECT * FROM dbo.uncatg WHERE ucsite = 'Lazada' AND ucprcg <> 'Y' ";
            DataTable dt = DBClient.GetDBData(sql).Tables[0];

            return dt;
        }

        private static string SqlEscape(string value)
        {
            // Doubling single quotes keeps the value inside a quoted T-SQL literal, so O'Neil
            // becomes O''Neil. Null comes back as null, which string concatenation and
            // string.Format turn into empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        #region 辅助类3  SHA256 字符串加密------------------------------------
        private string SHA256Encrypt(string value, string key)
        {
            byte[] byteArray = Encoding.UTF8.GetBytes(key);
            HMACSHA256 hmac256 = new HMACSHA256(byteArray);
            // HMAC-SHA256 over the UTF-8 bytes of value, keyed with the UTF-8 bytes of key; Hash
            // holds the 32-byte result of this call.
            hmac256.ComputeHash(Encoding.UTF8.GetBytes(value));

            byte[] result = hmac256.Hash;
            // The 32 bytes become 64 hex characters with the dashes removed; the uppercase step is
            // undone by the final ToLower, so the Signature is lowercase.
            string resultSign = BitConverter.ToString(result).Replace("-", string.Empty).ToUpper();
            return resultSign.ToLower();
        }
        #endregion

        #region Excle 导出 save
        /// <summary>       
        /// 将DataTable中的数据导出到本地Excel中
        /// </summary>
        /// <param name="dt">数据表</param>
        /// <param name="fileName">保存目录名</param>
        /// <param name="message">结果信息</param>
        public void ExportExcelToLocal(System.Data.DataTable dt, string fileName, ref string message)
        {
            try
            {
                if (dt.Rows.Count == 0)
                {
                    message = "没数据";
                    return;
                }
                if (dt == null)
                {
                    message = "没记录";
                    return;
                }
                // The file goes to C:\fileName\, named from month, day, hour and minute without
                // zero padding plus "_Lazada.xlsx". A second export in the same minute targets the
                // same name.
                string temp = @"C:\" + fileName;
                string saveFileName = DateTime.Today.Month.ToString() + "_" + DateTime.Today.Day.ToString() + "_" + DateTime.Now.Hour.ToString() + "_" + DateTime.Now.Minute.ToString();
                string result = temp + "\\" + saveFileName + "_Lazada.xlsx";
                if (!Directory.Exists(temp))
                {
                    Directory.CreateDirectory(temp);
                }
                //创建Excel对象
                Microsoft.Office.Interop.Excel.ApplicationClass excel = new Microsoft.Office.Interop.Excel.ApplicationClass();
                if (excel == null)
                {
                    message = "无法创建Excel对象，可能您的机子未安装Excel";
                    return;

                }
                //加载Excel工作薄
                Microsoft.Office.Interop.Excel.Workbooks wbs = excel.Workbooks;
                Microsoft.Office.Interop.Excel.Workbook wb = wbs.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);
                //获得Excel sheet对象
                Microsoft.Office.Interop.Excel.Worksheet worksheet = (Microsoft.Office.Interop.Excel.Worksheet)wb.Worksheets[1];
                //给Excel sheet的列名赋值
                long totalCount = 0;
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // Excel cells are 1-based: row 1 holds the column names, and data starts at
                    // row 2.
                    worksheet.Cells[1, j + 1] = dt.Columns[j].ColumnName;
                }
                //把Excel sheet值,写入到单元格
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        // The leading apostrophe makes Excel store each value as text, keeping
                        // leading zeros; "VIP_" is removed from every value.
                        worksheet.Cells[i + 2, j + 1] = "'" + dt.Rows[i][j].ToString().Replace("VIP_", "");
                    }
                    totalCount++;
                    // Pumps the Windows Forms message queue so a calling UI stays responsive
                    // during long exports.
                    System.Windows.Forms.Application.DoEvents();
                }
                //遍历Excel sheet,设置样式
                Microsoft.Office.Interop.Excel.Range range = worksheet.get_Range(worksheet.Cells[1, 1], worksheet.Cells[dt.Rows.Count + 1, dt.Columns.Count]);
                range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;
                range.Font.Size = "10";
                range.Font.Name = "宋体";
                if (result.Length > 0)
                {
                    try
                    {
                        // SaveCopyAs writes the workbook to result; marking it Saved first lets
                        // Quit close Excel without a save prompt.
                        wb.Saved = true;
                        wb.SaveCopyAs(result);
                        message = "导出成功！保存路径：" + result;
                        return;
                    }
                    catch (Exception ex)
                    {
                        message = "导出文件时出错,文件可能正被打开！\n" + ex.Message;
                        return;
                    }
                    finally
                    {
                        // Runs on both success and failure of the save. Quit closes Excel, and the
                        // forced collection lets the interop wrappers be released.
                        excel.Quit();
                        System.GC.Collect();//垃圾回收

                    }
                }
                message = "保存路径错误！";
            }
            catch (Exception err)
            {
                // Any exception outside the save step is returned as its full text through
                // message.
                message = err.ToString();
            }


        }
        #endregion
    }
}
