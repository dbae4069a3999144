using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Top.Api.Util;

namespace UnionMallSync.WEIKEDUO
{
    /// <summary>
    /// 微客多(微购/拍拍开放平台)接口调用
    /// InvokeOpenApi: the open platform's calls (api.paipai.com, api.weigou.qq.com), made by
    /// ApiClient under WEIKEDUOSetting's seller, app and token; the files (Top FileItem) go as
    /// the parts of a multipart post. InvokeApi2: the shop management calls (wkd.qq.com/mgmt):
    /// the JSON text posted as data with platform and sign (MD5 of data + key).
    /// Both return the answer's text.
    /// </summary>
    public class WEIKEDUOApi : ApiClient
    {
        private static WEIKEDUOApi instance = null;
        private static readonly object padlock = new object();

        public static WEIKEDUOApi Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new WEIKEDUOApi();
                    }
                    return instance;
                }
            }
        }

        public WEIKEDUOApi()
            : base(WEIKEDUOSetting.QQid.ToString(), WEIKEDUOSetting.appOAuthID, WEIKEDUOSetting.secretOAuthKey, WEIKEDUOSetting.accessToken)
        {
        }

        public string InvokeOpenApi(string url, List<FormField> fields, IDictionary<string, FileItem> files = null)
        {
            Dictionary<string, PaipaiFileItems> uploads = null;
            if (files != null)
            {
                uploads = new Dictionary<string, PaipaiFileItems>();
                foreach (KeyValuePair<string, FileItem> kv in files)
                {
                    uploads[kv.Key] = new PaipaiFileItems(kv.Value.GetFileName(), kv.Value.ReadMimeType(), kv.Value.ReadContent());
                }
            }
            return base.InvokeOpenApi(url, fields, uploads);
        }

        public string InvokeApi2(string url, string data)
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("platform", WEIKEDUOSetting.platform);
            para.Add("data", data);
            para.Add("sign", Md5(data + WEIKEDUOSetting.key));
            return Post(url, "application/x-www-form-urlencoded; charset=utf-8", Encoding.UTF8.GetBytes(BuildQuery(para, true)));
        }

        private static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
