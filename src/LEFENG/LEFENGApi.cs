/*
 * Sends requests to the LeFeng open API and keeps its access token current. ClientPOST completes
 * the request fields, posts them through WebUtils to LEFENGSetting.url and, when the reply reports
 * an expired token, calls GetRefreshToken and posts once more. GetRefreshToken trades the saved
 * refresh token for new tokens. It writes the access token into the shared static
 * LEFENGSetting.access_token that later requests read, and it saves the new refresh token through
 * Tools. Post and parse failures are swallowed, so callers get a string, possibly empty, and never
 * an exception from these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LeFeng.POP.OpenAPI.Utils;
using Newtonsoft.Json.Linq;

namespace UnionMallSync.LEFENG
{
    public class LEFENGApi
    {
        private static LEFENGApi instance = null;
        private static readonly object padlock = new object();

        public static LEFENGApi Instance
        {
            get
            {
                lock (padlock)
                {
                    instance = null;
                    if (instance == null)
                    {
                        instance = new LEFENGApi();
                    }
                    return LEFENGApi.instance;
                }
            }
        }

        public string ClientPOST(string method, Dictionary<string, string> param)
        {
            return ClientPOST(method, param, null);
        }

        /// <summary>
        /// Changes the caller's dictionary. The fields method, access_token, v ("2.0") and format
        /// ("json") are added only when absent, so any value the caller set is sent unchanged and
        /// stays in the dictionary afterwards.
        /// </summary>
        public string ClientPOST(string method, Dictionary<string, string> param, Dictionary<string, FileItem> fileitem)
        {
            if (param == null)
            {
                param = new Dictionary<string, string>();
            }
            if (!param.ContainsKey("method"))
            {
                param.Add("method", method);
            }
            // Kept so the retry replaces only a token that this method inserted; a token passed in
            // by the caller is sent again unchanged after a refresh.
            bool addedToken = !param.ContainsKey("access_token");
            if (addedToken)
            {
                param.Add("access_token", LEFENGSetting.access_token);
            }
            if (!param.ContainsKey("v"))
            {
                param.Add("v", "2.0");
            }
            if (!param.ContainsKey("format"))
            {
                param.Add("format", "json");
            }
            // Starts empty, so a swallowed post failure returns "" and the expiry check below does
            // not match.
            string res = "";
            try
            {
                if (fileitem == null)
                    res = WebUtils.DoPost(LEFENGSetting.url, param);
                else
                    res = WebUtils.DoPost(LEFENGSetting.url, param, fileitem);
            }
            catch
            {
            }
            // The retry reuses the same param; an access_token added here is read again after
            // the refresh.
            if (res.Contains("已经过期"))
            {
                // At most one refresh and one retry; a retried reply that still reports expiry is
                // returned as it is.
                GetRefreshToken();
                if (addedToken)
                    param["access_token"] = LEFENGSetting.access_token;
                try
                {
                    if (fileitem == null)
                        res = WebUtils.DoPost(LEFENGSetting.url, param);
                    else
                        res = WebUtils.DoPost(LEFENGSetting.url, param, fileitem);
                }
                catch
                {
                }
            }
            return res;
        }

        /// <summary>
        /// 实现token刷新
        /// </summary>
        /// <returns></returns>
        public string GetRefreshToken()
        {
            // Uses the refresh_token grant, with the app key and secret as client credentials and
            // the refresh token last saved for this mall.
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("grant_type", "refresh_token");
            param.Add("client_id", LEFENGSetting.app_Key);
            param.Add("client_secret", LEFENGSetting.app_Secret);
            param.Add("refresh_token", Tools.Instance.getToKen(LEFENGSetting.UNION_MALL_ID));
            string res = "";
            try
            {
                res = WebUtils.DoPost("https://api.lefeng.com/open/token", param);
                JObject json = JObject.Parse(res);
                // The new access token is used by the calls that follow, ClientPOST's retry first.
                if (json["access_token"] != null)
                    LEFENGSetting.access_token = Tools.Instance.Analysis(json["access_token"].ToString().Trim());
                // Runs after the access token update. A reply that has access_token but no
                // refresh_token still switches the access token; the missing field then throws, is
                // caught, and no refresh token is saved.
                string token = Tools.Instance.Analysis(((object)json["refresh_token"]).ToString().Trim());
                Tools.Instance.savetoken(LEFENGSetting.UNION_MALL_ID, token);
            }
            catch
            {
            }
            // The mail is sent whether or not the refresh worked, and it carries the raw reply,
            // which is empty when the post itself failed.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<span>" + LEFENGSetting.UNION_MALL_ID + "刷新token情况:");
            sb.AppendLine("</br>");
            sb.AppendLine("详细:" + res);
            sb.AppendLine("</span>");
            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "C"), LEFENGSetting.UNION_MALL_ID + "刷新token", sb.ToString());
            return res;
        }
    }
}
