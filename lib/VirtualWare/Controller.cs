using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace VirtualWare
{
    /// <summary>
    /// A restock order of the mall's virtual warehouse: the order, the wares asked for and, when
    /// it is sent, the carrier and waybill.
    /// </summary>
    public class OrderInfo
    {
        public string _orderID;
        public string _shipCompany;
        public string _shipCode;
        public List<Ware> _wareS = new List<Ware>();
    }

    /// <summary>
    /// A sku and its quantity.
    /// </summary>
    public class Ware
    {
        public string _skuID;
        public int _quantity;
    }

    /// <summary>
    /// The client of the mall's virtual warehouse platform (the maker's VirtualWare.Controller),
    /// written from its callers: it reads the open restock orders and the wares on their way,
    /// confirms restock orders and their delivery and sends the stock of skus. Each call is a form
    /// POST to host/api/{method} with pid, timestamp, the JSON data and sign (MD5 of pid, timestamp,
    /// data and sign_key, upper-case hex); the platform answers JSON {"code":0,"message":..,"data":..}.
    /// A call that fails leaves its message in the status.
    /// </summary>
    public class Controller
    {
        public string host;
        public int pid;
        public string sign_key;

        private static readonly JavaScriptSerializer json = new JavaScriptSerializer();

        private object Call(string method, object data, ref string status)
        {
            string body = json.Serialize(data ?? new Dictionary<string, object>());
            string timestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            string sign = Sign(pid + timestamp + body + sign_key);
            string form = "pid=" + pid + "&timestamp=" + timestamp + "&data=" + HttpUtility.UrlEncode(body, Encoding.UTF8) + "&sign=" + sign;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(host.TrimEnd('/') + "/api/" + method);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
                byte[] bytes = Encoding.UTF8.GetBytes(form);
                request.ContentLength = bytes.Length;
                using (Stream s = request.GetRequestStream())
                    s.Write(bytes, 0, bytes.Length);
                string text;
                using (WebResponse response = request.GetResponse())
                using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    text = sr.ReadToEnd();
                Dictionary<string, object> answer = json.Deserialize<Dictionary<string, object>>(text);
                object code;
                if (answer == null || !answer.TryGetValue("code", out code) || Convert.ToInt32(code) != 0)
                {
                    object message = null;
                    if (answer != null) answer.TryGetValue("message", out message);
                    status = method + ": " + (message ?? text);
                    return null;
                }
                object result;
                answer.TryGetValue("data", out result);
                status = string.Empty;
                return result;
            }
            catch (Exception e)
            {
                status = method + ": " + e.Message;
                return null;
            }
        }

        private static string Sign(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    sb.Append(b.ToString("X2"));
                return sb.ToString();
            }
        }

        private static List<Ware> ToWares(object list)
        {
            List<Ware> wares = new List<Ware>();
            if (list is IEnumerable)
            {
                foreach (object o in (IEnumerable)list)
                {
                    Dictionary<string, object> w = o as Dictionary<string, object>;
                    if (w == null) continue;
                    wares.Add(new Ware { _skuID = Convert.ToString(w["sku"]), _quantity = Convert.ToInt32(w["quantity"]) });
                }
            }
            return wares;
        }

        private static List<Dictionary<string, object>> ToData(List<OrderInfo> infos)
        {
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            foreach (OrderInfo info in infos)
            {
                List<Dictionary<string, object>> wares = new List<Dictionary<string, object>>();
                foreach (Ware w in info._wareS)
                    wares.Add(new Dictionary<string, object> { { "sku", w._skuID }, { "quantity", w._quantity } });
                list.Add(new Dictionary<string, object> { { "orderId", info._orderID }, { "shipCompany", info._shipCompany }, { "shipCode", info._shipCode }, { "wares", wares } });
            }
            return list;
        }

        /// <summary>
        /// The open restock orders with the wares they ask for.
        /// </summary>
        public List<OrderInfo> getOdrInfos(ref string status)
        {
            List<OrderInfo> infos = new List<OrderInfo>();
            object data = Call("getOrders", null, ref status);
            if (data is IEnumerable)
            {
                foreach (object o in (IEnumerable)data)
                {
                    Dictionary<string, object> d = o as Dictionary<string, object>;
                    if (d == null) continue;
                    OrderInfo info = new OrderInfo();
                    info._orderID = Convert.ToString(d["orderId"]);
                    object wares;
                    if (d.TryGetValue("wares", out wares))
                        info._wareS = ToWares(wares);
                    infos.Add(info);
                }
            }
            return infos;
        }

        /// <summary>
        /// The wares on their way to the warehouse that no order holds yet.
        /// </summary>
        public List<Ware> getUnOdredProductInfos(ref string status)
        {
            return ToWares(Call("getUnorderedWares", null, ref status));
        }

        /// <summary>
        /// Confirms the restock orders with the wares that will be sent.
        /// </summary>
        public void ConfirmStockOrder(List<OrderInfo> infos, ref string status)
        {
            Call("confirmOrders", ToData(infos), ref status);
        }

        /// <summary>
        /// Tells the platform that the restock orders were sent (carrier and waybill).
        /// </summary>
        public void ConfirmDelivery(List<OrderInfo> infos, ref string status)
        {
            Call("confirmDelivery", ToData(infos), ref status);
        }

        /// <summary>
        /// Sends the stock of the skus.
        /// </summary>
        public void updateProductSizeInfos(Dictionary<string, int> skuOnhand, ref string status)
        {
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            foreach (KeyValuePair<string, int> kv in skuOnhand)
                list.Add(new Dictionary<string, object> { { "sku", kv.Key }, { "quantity", kv.Value } });
            Call("updateStock", list, ref status);
        }
    }
}
