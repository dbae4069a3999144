/*
 * Writes orders pulled from external sales sites into the shop's order tables and records what
 * happened. SaveOrder runs three steps in a fixed order: header, detail lines, then
 * after-generation processing. It then records the order's deal code in a static list that all
 * instances share. SaveOrderHead fills an existing header row, writes it back through a table
 * adapter, adds site-specific properties and process log entries, and saves the bill last. Smaller
 * helpers call stored procedures to check a SKU and to look up order ids by code, and mark an
 * order as erroneous once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;
using Tiger.EShop.Entity.OrderDSTableAdapters;
using Tiger.Common;
using UnionMallBll;
namespace UnionMallSync
{
    public partial class OrderController : Handler
    {
        //上一次同步成功的订单列表  为了回传dealcode
        private static List<string> succeedOrderList;
        /// <summary>
        /// Creates an instance with no log sequence id and no request handler; SetLogGuid can
        /// supply the id afterwards.
        /// </summary>
        public OrderController()
        {
        }
        private string wrongMark = "WRONG";
        /// <summary>
        /// Property key under which SaveOrderHead stores the order's payment ID when one is
        /// present.
        /// </summary>
        private string AliapyID = "ALIID";
        private DateTime genCrctdrDate = new DateTime(1980,1,1);
        /// <summary>
        /// Keeps the guid as the sequence id used by this handler's logging and attaches the given
        /// handler with +=, so any handler already attached stays attached.
        /// </summary>
        public OrderController(Guid guid, ProcessRequestEventHandler processRequestevent)
        {
            executeSequence = guid;
            ProcessRequestEvent += processRequestevent;
        }

        /// <summary>
        /// Write-only, so a caller that used the parameterless constructor can still set the
        /// sequence id before anything is logged.
        /// </summary>
        public Guid SetLogGuid
        {
            set { executeSequence = value; }
        }

        /// <summary>
        /// Creates the list on first read. Because it is static, every OrderController instance
        /// adds to and reads the same list of deal codes, and nothing in this class removes entries
        /// from it.
        /// </summary>
        public static List<string> SucceedOrderList
        {
            get
            {
                if (succeedOrderList == null)
                {
                    succeedOrderList = new List<string>();
                }
                return succeedOrderList;
            }
        }

        /// <summary>
        /// 保存订单
        /// </summary>
        /// <param name="order">订单</param>
        /// <param name="eshoporderid">订单号</param>
        /// <param name="site">site</param>
        public void SaveOrder(Order order, string eshoporderid, string site)
        {
            // Each step log is written only when Tools.LogSwitch is on; the save steps themselves
            // always run.
            if (Tools.LogSwitch)
            {
                Log("SaveOrderHead begin " + eshoporderid);
            }
            // Header, detail, then AfterGenOrder run in this order. An exception in any step stops
            // the remaining steps, and the deal code is then not added to SucceedOrderList.
            SaveOrderHead(order, eshoporderid, site);
            if (Tools.LogSwitch)
            {
                Log("SaveOrderDetail begin " + eshoporderid);
            }
            SaveOrderDetail(order, eshoporderid, site);
            if (Tools.LogSwitch)
            {
                Log("AfterGenOrder begin " + eshoporderid);
            }
            AfterGenOrder(eshoporderid);
            if (Tools.LogSwitch)
            {
                Log("AfterGenOrder end " + eshoporderid);
            }
            // Checking Contains before Add keeps each deal code in the list once, so saving the
            // same order twice leaves a single entry.
            if (!SucceedOrderList.Contains(order.deal_code))
            {
                SucceedOrderList.Add(order.deal_code);
            }
        }
        /// <summary>
        /// 淘宝生成后续订单 付款回传
        /// </summary>
        /// <param name="orderID"></param>
        /// <param name="paytime"></param>
        /// <param name="type"></param>
        public void AfterGenOrderByTB(string orderID, string paytime = "", int type = 1)
        {
            // Passes everything to the BLL singleton. When the caller omits them, paytime defaults
            // to an empty string and type to 1.
            UnionMallBll.UMOrderBLL.Instance.AfterGenOrderByTB(orderID, paytime, type);
        }

        public bool checkwaitorder(string sku, int count)
        {
            bool flag = true;
            string tiger15connstr = Tools.tiger13eshopconn;
            // Builds a stored procedure call with the SKU as a quoted literal and the count as a
            // bare number. A null SKU becomes an empty string, and single quotes are doubled so a
            // quote in the SKU stays inside the literal. Only the first cell of the first row is
            // read, so a result with no rows throws instead of returning false.
            string isqol = Tiger.Common.DBClient.GetDBData(string.Format("unionmall_waitorder_taobao_check '{0}',{1}", (sku ?? "").Replace("'", "''"), count.ToString()), tiger15connstr).Tables[0].Rows[0][0].ToString().Trim();
            // The trimmed cell is upper-cased before the comparison. A value of " y " gives true,
            // while "N", "" or any other text gives false.
            if (isqol.ToUpper() == "Y") flag = true; else flag = false;
            return flag;
        }

        public List<string> GetEshopOrder(string code, string cfrom)
        {
            List<string> eshoporder = new List<string>();
            string tiger15connstr = Tools.tiger13eshopconn;
            // Both code and cfrom are handled like the SKU above: null becomes empty and single
            // quotes are doubled before the values go into the procedure call.
            DataTable dtOrder = Tiger.Common.DBClient.GetDBData(string.Format("unionmall_GetOrderByCode '{0}','{1}'", (code ?? "").Replace("'", "''"), (cfrom ?? "").Replace("'", "''")), tiger15connstr).Tables[0];
            // An empty result gives an empty list. Otherwise the first column of every row is
            // trimmed and added in row order, and duplicates are kept.
            if (dtOrder != null && dtOrder.Rows.Count > 0)
            {
                for (int i = 0; i < dtOrder.Rows.Count; i++)
                {
                    string id = dtOrder.Rows[i][0].ToString().Trim();
                    eshoporder.Add(id);
                }
            }
            return eshoporder;
        }

        /// <summary>
        /// Runs the same sequence as the three-argument overload but passes market to each step. It
        /// writes no step logs and still records the deal code once in SucceedOrderList.
        /// </summary>
        public void SaveOrder(Order order, string eshoporderid, string site, string market)
        {
            SaveOrderHead(order, eshoporderid, site, market);
            SaveOrderDetail(order, eshoporderid, site, market);
            AfterGenOrder(eshoporderid, market);
            if (!SucceedOrderList.Contains(order.deal_code))
            {
                SucceedOrderList.Add(order.deal_code);
            }
        }
        /// <summary>
        /// 保存错误订单并设置订单属性
        /// </summary>
        /// <param name="EshopOrderID"></param>
        /// <param name="OrderErrmsg"></param>
        public void SaveErrorOrder(string EshopOrderID, string OrderErrmsg)
        {
            // The existing "Error" property acts as a guard. Once an order has an error message,
            // later calls leave it untouched, so the first message recorded is the one that is
            // kept.
            string isrepeater = UMOrderBLL.Instance.GetOrderProperty(EshopOrderID, "Error");
            if(string.IsNullOrEmpty(isrepeater))
            {
            // Sets TBOVR to Y, stores the message and an HBACK timestamp, and adds a process log
            // entry. That entry uses the fixed codes "CN" and "GIO" rather than parts of the order
            // id.
            OrderManager.Instance.SaveOrderPropertye(EshopOrderID, "TBOVR", "Y");
            OrderManager.Instance.SaveOrderPropertye(EshopOrderID, "Error", OrderErrmsg);
            OrderManager.Instance.SaveOrderPropertye(EshopOrderID, "HBACK", System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
            OrderManager.Instance.SaveDTProcessLog("CN", "GIO", EshopOrderID, "异常订单:" + OrderErrmsg, "系统拉单", "N");
            }
        } 
        #region 私有

        /// <summary>
        /// Does nothing unless a header row for orderID already exists, so the header must be
        /// created before this runs. orderID must have at least five characters. Its first three
        /// characters and the next two are passed as the leading codes of each process log entry;
        /// for an id "ABCDE123" these are "ABC" and "DE".
        /// </summary>
        private void SaveOrderHead(Order order, string orderID, string site)
        {
            OrderDS.OrderHeaderDataTable orderHeaderDT = OrderManager.Instance.GetDTOrderHeader(orderID);
            if (orderHeaderDT.Count > 0)
            {
                if (!string.IsNullOrEmpty(order.buyer_name))
                {
                    // When a buyer name is present, it is both logged and stored as the UNAME
                    // property.
                    OrderManager.Instance.SaveDTProcessLog_system(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "顾客昵称:" + order.buyer_name, "系统拉单", "N", -1);
                    OrderManager.Instance.SaveOrderPropertye(orderID, "UNAME", order.buyer_name);
                }
                if (Tools.LogSwitch)
                {
                    Log("SaveReceiver begin" + orderID);
                }
                // Arguments are evaluated left to right, so the address is saved before the
                // contact. The single receiver GUID returned is used below for both the goods
                // receiver and the bill receiver.
                Guid guid1 = SaveReceiver(order, SaveAdressBysite(order, orderID, site), SaveContact(order, orderID.Substring(3, 2)));

                // Every space is removed, not only the ones at the ends. A remark of 300 or more
                // characters is cut to its first 299, so a 350-character remark becomes 299
                // characters.
                string remark = order.buyerRemark.Replace(" ", "").Trim();
                orderHeaderDT[0].GiftMessage = remark.Length >= 300 ? remark.Substring(0, 299) : remark;
                orderHeaderDT[0].UserEMail = order.buyer_uin.Trim();
                // DateTime.Parse uses the current culture and throws on text it cannot read, which
                // stops the save before the header is written back.
                orderHeaderDT[0].CreateDateTime = DateTime.Parse(order.create_time.Trim());
                orderHeaderDT[0].PaymentDateTime = DateTime.Parse(order.pay_time.Trim());
                orderHeaderDT[0].GoodsReceiverGUID = guid1;
                orderHeaderDT[0].BillReceiverGUID = guid1;
                // Only this site code changes OrderCameForm; every other site keeps the value
                // already in the row.
                if (site.ToUpper() == "ESHOPSALES")
                {
                    orderHeaderDT[0].OrderCameForm = "WholeSale";
                }
                if (Tools.LogSwitch)
                {
                    Log("OrderHeaderTableAdapter begin " + orderID);
                }
                // The header row is written back before any property is saved. If Update throws,
                // none of the properties from this call are saved.
                OrderHeaderTableAdapter adapter = new OrderHeaderTableAdapter();
                adapter.Update(orderHeaderDT);
                if (Tools.LogSwitch)
                {
                    Log("OrderHeaderTableAdapter end " + orderID);
                }
                // This else-if chain writes exactly one CFROM value. Several site codes map to the
                // same CFROM but keep their own code in SFROM. An unlisted site code is stored as
                // CFROM unchanged, in the casing the caller passed.
                if (site.ToUpper() == "YOULE")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "CFROM", "ULECHINA");
                }
                else if (site.ToUpper() == "ESHOPSALES")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "CFROM", "ESHOPSALES");
                    OrderManager.Instance.SaveOrderPropertye(orderID, "WHSAL", "Y");
                }
                else if (site.ToUpper() == "BUYQQ")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "SFROM", site);
                    OrderManager.Instance.SaveOrderPropertye(orderID, "CFROM", "PAIPAI");
                }
                else if (site.ToUpper() == "VJIASOP")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "SFROM", site);
                    OrderManager.Instance.SaveOrderPropertye(orderID, "CFROM", "VJIA");
                }
                else if (site.ToUpper() == "JDBM")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "SFROM", site);
                    OrderManager.Instance.SaveOrderPropertye(orderID, "CFROM", "JINGDONG");
                }
                else if (site.ToUpper() == "JDSOP")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "SFROM", site);
                    OrderManager.Instance.SaveOrderPropertye(orderID, "CFROM", "JINGDONG");
                }
                else if (site.ToUpper() == "JDBSX")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "SFROM", site);
                    OrderManager.Instance.SaveOrderPropertye(orderID, "CFROM", "JINGDONG");
                }
                else if (site.ToUpper() == "JDFLASH")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "SFROM", site);
                    OrderManager.Instance.SaveOrderPropertye(orderID, "CFROM", "JINGDONG");
                }
                else
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "CFROM", site);
                }

                // Level is set by separate if statements, each comparing against a different site
                // code. As a result, at most one of them, including those further down, writes
                // Level in a single call.
                if (site.ToUpper() == "PAIPAI")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "106");
                }
                if (site.ToUpper() == "VANCLSOP")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "154");
                }
                if (site.ToUpper() == "VJIASOP")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "108");
                }
                if (site.ToUpper() == "BUYQQ")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "106");
                }
                if (site.ToUpper() == "TAOBAO")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "105");
                }
                if (site.ToUpper() == "TALRIBEX")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "160");
                }
                if (site.ToUpper() == "YOULE")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "110");
                }
                if (site.ToUpper() == "M18")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "114");
                }
                if (site.ToUpper() == "EBAY")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "118");
                }
                if (site.ToUpper() == "REDBABY")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "120");
                }
                if (site.ToUpper() == "LASHOU")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "126");
                    // SLEXP depends on whether the city text contains one fixed city name; every
                    // other city gets the other code.
                    if (order.city.Contains("广州"))
                        OrderManager.Instance.SaveOrderPropertye(orderID, "SLEXP", "SFE");
                    else
                        OrderManager.Instance.SaveOrderPropertye(orderID, "SLEXP", "FKD");
                }
                if (site.ToUpper() == "NUOMI" || site.ToUpper() == "YOUGOU")
                {
                    // A previous order id is stored as OLDOD and logged as an exchange only when
                    // one is supplied.
                    if (!string.IsNullOrEmpty(order.rtnOLDID))
                    {
                        OrderManager.Instance.SaveOrderPropertye(orderID, "OLDOD", order.rtnOLDID);
                        OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "换货订单，原订单号：" + order.rtnOLDID, "系统拉单", "N");
                    }
                }
                if (site.ToUpper() == "ZOUXIU")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "137");
                    OrderManager.Instance.SaveOrderPropertye(orderID, "SLEXP", "SFE");
                }
                if (site.ToUpper() == "SUNING")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "128");
                }
                if (site.ToUpper() == "RALVATRA100")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "127");
                    // The DangdangCOD flag also controls cash on delivery for RALVATRA100. The COD
                    // amount is saved and logged only when the flag is set.
                    if (order.DangdangCOD)
                    {
                        OrderManager.Instance.SaveOrderPropertye(orderID, "YDCOD", "Y");
                        OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, site + "设置使用星辰快递货到付款", "系统拉单", "N");
                        OrderManager.Instance.SaveOrderPropertye(orderID, "YDAMT", order.CodPrice.ToString());
                        OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, site + "设置货到付款金额为" + order.CodPrice.ToString(), "系统拉单", "N");
                    }
                    else
                    {
                        OrderManager.Instance.SaveOrderPropertye(orderID, "YDCOD", "N");
                        OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, site + "设置使用星辰快递", "系统拉单", "N");
                    }
                }
                if (site.ToUpper() == "DANGDANG")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "112");
                    // DDCOD is written as Y or N, so this property is always set for this site
                    // code.
                    if (order.DangdangCOD)
                    {
                        OrderManager.Instance.SaveOrderPropertye(orderID, "DDCOD", "Y");
                    }
                    else
                    {
                        OrderManager.Instance.SaveOrderPropertye(orderID, "DDCOD", "N");
                    }
                }
                if (site.ToUpper() == "3G")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "121");
                }
                if (site.ToUpper() == "YOHO")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "132");
                }
                // Level, YHDID and SAREA are skipped when the buyer address equals one fixed
                // account, even for this site code.
                if (site.ToUpper() == "YIHAODIAN" && order.buyer_uin != "YIHAODIAN@e-selbevo.com")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "139");
                    OrderManager.Instance.SaveOrderPropertye(orderID, "YHDID", order.eshopOrderID);
                    OrderManager.Instance.SaveOrderPropertye(orderID, "SAREA", "YIHAODIAN");
                }
                if (site.ToUpper() == "YIHAODIANSOP")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "139");
                }
                if (site.ToUpper() == "VELRETRA" && order.buyer_uin == "JALRELOR@e-selbevo.com")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "SFROM", "TELDATIX");
                }
                // This comparison ignores case because both sides are upper-cased, unlike the
                // VELRETRA check above, which is case-sensitive.
                if (site.ToUpper() == "AMAZON" && order.buyer_uin.ToUpper() == "amazon2@selbevo.com.cn".ToUpper())
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "SFROM", "CIA02");
                }
                // Return orders get an HBACK timestamp taken at the time of saving.
                if (order.ReturnOrder)
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "HBACK", System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                }
                // The deal code is stored trimmed here, while SaveOrder adds it to
                // SucceedOrderList untrimmed.
                OrderManager.Instance.SaveOrderPropertye(orderID, "CREFE", order.deal_code.Trim());
                if (!string.IsNullOrEmpty(order.alyPayID))
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, AliapyID, order.alyPayID);
                    if (site.ToUpper() == "VJIA")
                    {
                        // For this site code, a payment ID whose first two characters are "11" or
                        // "21" sets SFROM; any other prefix leaves SFROM alone.
                        if (SystemFunction.Left(order.alyPayID, 2) == "11" || SystemFunction.Left(order.alyPayID, 2) == "21")
                        {
                            OrderManager.Instance.SaveOrderPropertye(orderID, "SFROM", "VANCL");
                        }
                    }
                }
                // Logged for every order, with the site and deal code, before the remark is
                // handled.
                OrderManager.Instance.SaveDTProcessLog_system(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, site + "订单:" + order.deal_code, "系统拉单", "N", -1);
                if (!string.IsNullOrEmpty(order.buyerRemark))
                {
                    // For the three site codes listed here, the remark is logged with "Y" as the
                    // last argument; for every other site it is logged with "N".
                    if (site.ToUpper() == "YOULE" || site.ToUpper() == "DANGDANG" || site.ToUpper() == "JINGDONG")
                    {
                        if (site.ToUpper() == "JINGDONG")
                        {
                            // For this site code, a remark containing a fixed marker text is
                            // logged with "Y". When rtnID is also set, the return id and the old
                            // order id are stored and written to the exchange log. A remark
                            // without the marker is logged with "N".
                            if (order.buyerRemark.Contains("京东订单备注"))
                            {
                                if(!string.IsNullOrEmpty(order.rtnID))
                                {
                                OrderManager.Instance.SaveOrderPropertye(orderID, "JDRTN", order.rtnID);
                                OrderManager.Instance.SaveOrderPropertye(orderID, "JDROR", order.rtnOLDID);  

                                UMOrderBLL.Instance.JDExchange_Log( order.rtnID,order.deal_code.Trim(), orderID, order.rtnOLDID);
                                }
                                OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "顾客备注:" + order.buyerRemark, "系统拉单", "Y");
                            }
                            else
                            {
                                OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "顾客备注:" + order.buyerRemark, "系统拉单", "N");
                            }
                            // For this site code, a non-empty ship area is logged and saved as
                            // SAREA whether or not the remark carried the marker.
                            if (!string.IsNullOrEmpty(order.shiparea))
                            {
                                OrderManager.Instance.SaveDTProcessLog_system(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "配送地区：" + order.shiparea, "系统拉单", "Y", -1);
                                OrderManager.Instance.SaveOrderPropertye(orderID, "SAREA", order.shiparea);
                            }
                        }
                        else if (site.ToUpper() == "DANGDANG" || site.ToUpper() == "LASHOU")
                        {
                            OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "注意事项:" + order.Remark, "系统拉单", "Y");
                            OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "顾客备注:" + order.buyerRemark, "系统拉单", "Y");
                        }
                        else
                        {
                            OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "顾客备注:" + order.buyerRemark, "系统拉单", "Y");
                        }
                    }
                    else
                    {
                        OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "顾客备注:" + order.buyerRemark, "系统拉单", "N");
                    }
                }
                // The ship area is logged and saved as SAREA only when it is present.
                if (site.ToUpper() == "TAOBAO")
                {
                    if (!string.IsNullOrEmpty(order.shiparea))
                    {
                        OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "配送地区：" + order.shiparea, "系统拉单", "Y");
                        OrderManager.Instance.SaveOrderPropertye(orderID, "SAREA", order.shiparea);
                    }
                }
                // A non-empty ErrorMsg marks the order the same way SaveErrorOrder does. These
                // properties are written directly, without first checking for an existing Error
                // value.
                if (site.ToUpper() == "TAOBAO" && !string.IsNullOrEmpty(order.ErrorMsg))
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "TBOVR", "Y");
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Error", order.ErrorMsg);
                    OrderManager.Instance.SaveOrderPropertye(orderID, "HBACK", System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                    OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "异常订单:" + order.ErrorMsg, "系统拉单", "N");
                }

                if (site.ToUpper() == "VANCLSOP")
                {
                    OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "凡客订单，要用凡客制定的打印纸!", "系统拉单", "Y");
                }
                
                if (site.ToUpper() == "VJIASOP")
                {
                    OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "VJIA自主发货订单，要用VJIA制定的打印纸", "系统拉单", "Y");
                }
                // A zero or negative coupon amount is skipped. A positive amount is both logged
                // and stored as DISNT.
                if (order.cuponfee_nocalc > 0)
                {
                    OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "订单使用优惠券金额:" + order.cuponfee_nocalc.ToString(), "系统拉单", "Y");
                    OrderManager.Instance.SaveOrderPropertye(orderID, "DISNT", order.cuponfee_nocalc.ToString());
                }
                if (!string.IsNullOrEmpty(order.invoice_info))
                {
                    // Like SaveErrorOrder, this log entry uses the fixed "CN" and "GIO" codes
                    // instead of parts of orderID.
                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", orderID, "发票：" + order.invoice_info, "系统拉单", "Y");
                    // Text containing the phrase saying no invoice is needed sets INVOI to N. Any
                    // other text sets INVOI to Y and stores invo_title as INVOT.
                    if (order.invoice_info.Contains("不需要开具发票")) OrderManager.Instance.SaveOrderPropertye(orderID, "INVOI", "N");
                    else
                    {
                        OrderManager.Instance.SaveOrderPropertye(orderID, "INVOI", "Y");
                        OrderManager.Instance.SaveOrderPropertye(orderID, "INVOT", order.invo_title);
                    }
                }
                if (!string.IsNullOrEmpty(order.Remark))
                {
                    OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "订单备注：" + order.Remark, "系统拉单", "Y");
                }
                if (Tools.LogSwitch)
                {
                    Log("SaveBill begin " + orderID);
                }
                // The bill is saved last, after the header update and all properties.
                SaveBill(order, orderID);
                if (Tools.LogSwitch)
                {
                    Log("SaveBill end " + orderID);
                }
            }
        }
        #endregion
    }
}
