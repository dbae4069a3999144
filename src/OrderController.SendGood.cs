/*
 * Marks one internal order as shipped on the marketplace it came from. It returns an empty string
 * on success and error text otherwise. SendGood first reads order properties to get the source
 * mark, the marketplace order number and the waybill number, falling back to the order header for
 * the waybill. When all three are present, it runs the one branch whose source mark matches. Each
 * branch builds that marketplace's request through its own API helper, reads the reply and sets
 * the shared cRets text; several branches also mail an HTML error report. On reaching the end, one
 * process-log entry records success or the error text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tiger.Common;
using System.Runtime.Serialization.Json;
using System.Xml;
using System.Security.Cryptography;
using Tiger.EShop.BusinessLogic;
using System.Configuration;
using System.Windows.Forms;
using System.Diagnostics;
using System.Xml.Serialization;
using UnionMallSync.BEIBEI;
using Newtonsoft.Json.Linq;
using UnionMallSync.YouLe;
using UnionMallSync.Alibaba;
using UnionMallSync.tmallsync;
using UnionMallSync.TALRIBEX;
using UnionMallSync.TORSALIA;
using UnionMallSync.TBC2C;
using UnionMallSync.MIBERA;
using UnionMallSync.TBCUN;
using Top.Api.Response;
using Top.Api.Request;
using UnionMallSync.Taobao;

namespace UnionMallSync
{
    public partial class OrderController : Handler
    {

        /// <summary>
        /// Returns "" when marking succeeded, the gathered error text when a branch reported a
        /// failure, or a fixed incomplete-data message when the source mark, marketplace order
        /// number or waybill number is missing. A non-empty sinvCode overrides the waybill stored
        /// on the order header; pass null or "" to use the stored one. The PAIPAI, WEIKEDUO,
        /// YOUGOU, BUYQQ, ULECHINA and PDD branches have no try block. An exception in them, such
        /// as a reply that fails to parse, propagates to the caller, and then no process-log entry
        /// is written.
        /// </summary>
        public string SendGood(string orderID, string sinvCode)
        {
            // Marketplace-side order number from the CREFE property. It is the order the
            // marketplace is asked to mark, sent as dealCode, dealId, Tid, order_id, oid, orderId
            // and so on depending on the branch.
            string cFromOrderID = string.Empty;           
            // Waybill number to report: the sinvCode argument when given, otherwise the ExpressNo
            // of the order header. Every branch sends this value as the tracking number.
            string cSinvCode = string.Empty;
            // Result text shared by all branches. Empty means success, and both the final log step
            // and the return value depend only on whether it is still empty. The PAIPAI, WEIKEDUO,
            // YOUGOU, BUYQQ, ULECHINA and Taobao-style branches assign it. The JD, BEIBEI and 1688
            // branches append to it.
            string cRets = string.Empty;
            // Source mark that selects the branch. It starts as the trimmed CFROM value and is
            // replaced by a more specific SFROM value for some PAIPAI and JINGDONG orders.
            string sSourceMark = string.Empty;
            string payMethodID = string.Empty;
            #region 获取发货单号、平台单号、订单来源
            // The CFROM property gates everything else. Without it, the order number and waybill
            // are never read and stay empty, so the guard further down falls to the
            // incomplete-data path. GetDTOrderProperty(orderID) is called again for each property
            // read in this method.
            Tiger.EShop.Entity.OrderDS.OrderPropertyRow rows = OrderManager.Instance.GetDTOrderProperty(orderID).FindByOrderIDKey(orderID, "CFROM");
            if (rows != null)
            {
                // The value is trimmed but not upper-cased, so its stored case matters for
                // branches that compare it without ToUpper.
                sSourceMark = rows.Value.Trim();
                // CREFE holds the marketplace's own order id. A missing row leaves cFromOrderID
                // empty, which fails the guard below even when a waybill is known.
                Tiger.EShop.Entity.OrderDS.OrderPropertyRow rowa = OrderManager.Instance.GetDTOrderProperty(orderID).FindByOrderIDKey(orderID, "CREFE");
                if (rowa != null)
                {
                    cFromOrderID = rowa.Value.Trim();
                }
                // A caller-supplied waybill wins over the stored one. An empty or null argument
                // means the waybill already saved on the order header is used.
                if (string.IsNullOrEmpty(sinvCode))
                {                   
                        Tiger.EShop.Entity.OrderDS.OrderHeaderDataTable dt3 = OrderManager.Instance.GetDTOrderHeader(orderID);
                        // The header counts only when a row exists and its ExpressNo is non-empty.
                        // Otherwise cSinvCode stays empty and the order is reported as incomplete.
                        if (dt3.Count > 0 && (!string.IsNullOrEmpty(dt3[0].ExpressNo)))
                        {
                            cSinvCode = dt3[0].ExpressNo;
                        }                        
                }
                else
                {
                    // The argument is taken as given, without trimming.
                    cSinvCode = sinvCode;
                }

            }

            // A PAIPAI order whose SFROM is BUYQQ is routed to the BUYQQ branch instead. Example:
            // CFROM "PaiPai" with SFROM " buyqq " gives sSourceMark "BUYQQ". With any other SFROM,
            // or none, the mark keeps its stored text.
            if (sSourceMark.ToUpper() == "PAIPAI")
            {
                Tiger.EShop.Entity.OrderDS.OrderPropertyRow rowv = OrderManager.Instance.GetDTOrderProperty(orderID).FindByOrderIDKey(orderID, "SFROM");
                if (rowv != null)
                {
                    // The SFROM comparison is trimmed and case-insensitive, and its result is
                    // written in upper case, so later exact comparisons match.
                    if (rowv.Value.Trim().ToUpper() == "BUYQQ")
                        sSourceMark = "BUYQQ";
                }
            }
            // A JINGDONG order is narrowed by SFROM into one of four JD branches. Example: SFROM
            // "jdbm" becomes "JDBM". An SFROM outside those four values leaves "JINGDONG", which
            // matches none of the branches below, so cRets stays empty and success is logged.
            if (sSourceMark.ToUpper() == "JINGDONG")
            {
                Tiger.EShop.Entity.OrderDS.OrderPropertyRow rowq = OrderManager.Instance.GetDTOrderProperty(orderID).FindByOrderIDKey(orderID, "SFROM");
                if (rowq != null)
                {
                    // Each check trims and upper-cases SFROM again. Only the first matching value
                    // applies.
                    if (rowq.Value.Trim().ToUpper() == "JDSOP")
                        sSourceMark = "JDSOP";
                    else if (rowq.Value.Trim().ToUpper() == "JDBSX")
                        sSourceMark = "JDBSX";
                    else if (rowq.Value.Trim().ToUpper() == "JDBM")
                        sSourceMark = "JDBM";
                    else if (rowq.Value.Trim().ToUpper() == "JDFLASH")
                        sSourceMark = "JDFLASH";
                }
            }
            if (sSourceMark.ToUpper() == "WEIKEDUO")
            {
                Tiger.EShop.Entity.OrderDS.BillDataTable dtbill = OrderManager.Instance.GetDTBillWithOutMergeOrder(orderID);
                if (dtbill.Count > 0 && (!string.IsNullOrEmpty(dtbill[0].PayMethodID)))
                {
                    payMethodID = dtbill[0].PayMethodID;
                }
            }
            #endregion
            // All three values must be non-empty before any marketplace is contacted. If any is
            // empty, the else branch at the end records and returns the incomplete-data message
            // instead.
            if (!string.IsNullOrEmpty(cFromOrderID) && !string.IsNullOrEmpty(cSinvCode) && !string.IsNullOrEmpty(sSourceMark))
            {
                #region 拍拍标记发货 +  if (sSourceMark == "PAIPAI")               
                // This comparison is exact, unlike the WEIKEDUO, YOUGOU and BUYQQ checks, which
                // use ToUpper. A PAIPAI mark stored in another case therefore reaches none of the
                // branches.
                if (sSourceMark == "PAIPAI")
                {
                    string resultstr = string.Empty;
                    // Form fields posted through PaiPaiApi.InvokeOpenApi. format=xml matches the
                    // XML parsing further down, and charset declares the field encoding.
                    List<FormField> formFields = new List<FormField>();
                    formFields.Add(new StringField("charset", "utf-8"));
                    formFields.Add(new StringField("format", "xml"));
                    formFields.Add(new StringField("pureData", "1"));
                    // The seller account is PaipaiSetting.QQid converted to text.
                    formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
                    formFields.Add(new StringField("dealCode", cFromOrderID));
                    // The carrier name comes from GetShipCompanyName for this order, and the
                    // waybill number goes in logisticsCode.
                    formFields.Add(new StringField("logisticsName", GetShipCompanyName(orderID, "")));
                    // The free-text description embeds the internal orderID, so the marketplace
                    // record can be matched back to this order.
                    formFields.Add(new StringField("logisticsDesc", "www.shop.example网上购物订单号:" + orderID + "。"));
                    formFields.Add(new StringField("logisticsCode", cSinvCode));
                    // Expected arrival is midnight three days after today, because
                    // DateTime.Now.Date drops the time of day. Example: a call at 15:40 on day D
                    // sends day D+3 at 00:00:00 in yyyy-MM-dd HH:mm:ss form.
                    formFields.Add(new StringField("arriveTime", string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now.Date.AddDays(3))));
                    // The call returns the raw reply text. The third argument is null here and in
                    // the other InvokeOpenApi calls in this method.
                    resultstr = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/deal/sellerConsignDealItem.xhtml", formFields, null);
                    XmlDocument xmleditresult = new XmlDocument();
                    // LoadXml throws XmlException on text that is not well-formed XML. There is no
                    // try block here, so that exception leaves SendGood.
                    xmleditresult.LoadXml(resultstr);
                    String aa = xmleditresult.DocumentElement.Name;
                    // Selects the root element by its own name, so the error fields are read as
                    // direct children of whatever root element the reply uses.
                    XmlNode nodeeditres = xmleditresult.SelectSingleNode(aa);
                    // An errorCode of "0" is success and leaves cRets empty. If errorCode or
                    // errorMessage is missing, SelectSingleNode returns null and reading InnerText
                    // throws NullReferenceException.
                    if (nodeeditres.SelectSingleNode("errorCode").InnerText.Trim() == "0")
                    {
                    }
                    else
                    {
                        // The marketplace's message becomes the result and goes to the process
                        // log. This branch sends no mail.
                        cRets = nodeeditres.SelectSingleNode("errorMessage").InnerText.Trim();
                    }
                }
                #endregion
                #region 微客多标记发货 +else if(sSourceMark.ToUpper()=="WEIKEDUO")                
                else if (sSourceMark.ToUpper() == "WEIKEDUO")
                {
                    // Same request-and-parse pattern as PAIPAI, sent through WEIKEDUOApi with that
                    // module's own field names.
                    string resultstr = string.Empty;
                    List<FormField> formFields = new List<FormField>();
                    formFields.Add(new StringField("charset", "utf-8"));
                    formFields.Add(new StringField("format", "xml"));
                    // The seller and sub-account fields both carry the same WEIKEDUOSetting.QQid
                    // value.
                    formFields.Add(new StringField("sellerUin", UnionMallSync.WEIKEDUO.WEIKEDUOSetting.QQid.ToString()));
                    formFields.Add(new StringField("subUin", UnionMallSync.WEIKEDUO.WEIKEDUOSetting.QQid.ToString()));
                    formFields.Add(new StringField("dealCode", cFromOrderID));
                    // markForce and arriveDays are fixed text values sent on every call, unlike
                    // the date-based arrival time in the PAIPAI branch.
                    formFields.Add(new StringField("markForce","1"));
                    // Carrier name and description are built the same way as in PAIPAI; the
                    // waybill goes in wuliuCode.
                    formFields.Add(new StringField("wuliuCompany", GetShipCompanyName(orderID, "")));
                    formFields.Add(new StringField("inReserve", "www.shop.example网上购物订单号:" + orderID + "。"));
                    formFields.Add(new StringField("wuliuCode", cSinvCode));
                    formFields.Add(new StringField("arriveDays", "4"));
                    // Reply handling matches PAIPAI: the root element is found by name, errorCode
                    // "0" means success, and errorMessage is taken otherwise.
                    resultstr = UnionMallSync.WEIKEDUO.WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwdeal/wgMarkShipping.xhtml", formFields, null);
                    XmlDocument xmleditresult = new XmlDocument();
                    xmleditresult.LoadXml(resultstr);
                    String aa = xmleditresult.DocumentElement.Name;
                    XmlNode nodeeditres = xmleditresult.SelectSingleNode(aa);
                    // Missing nodes throw here just as in PAIPAI, and the exception is not caught
                    // inside this method.
                    if (nodeeditres.SelectSingleNode("errorCode").InnerText.Trim() == "0")
                    {
                    }
                    else
                    {
                        cRets = nodeeditres.SelectSingleNode("errorMessage").InnerText.Trim();
                    }
                }
                #endregion
                #region 优购标记发货 +else if (sSourceMark.ToUpper() == "YOUGOU")     
                else if (sSourceMark.ToUpper() == "YOUGOU")
                {
                    // YOUGOU uses its own FormField type and gets back an err object rather than
                    // raw text, so no reply parsing happens in this branch.
                    List<UnionMallSync.YouGou.FormField> FormFields = new List<UnionMallSync.YouGou.FormField>();
                    UnionMallSync.YouGou.err yougouerr = new UnionMallSync.YouGou.err();                    
                    FormFields.Clear();
                    FormFields.Add(new UnionMallSync.YouGou.FormField("order_sub_nos",cFromOrderID));
                    FormFields.Add(new UnionMallSync.YouGou.FormField("express_codes",cSinvCode));
                    // Ship time is the current local time. The carrier code is the fixed value
                    // EMS, whatever carrier the order uses.
                    FormFields.Add(new UnionMallSync.YouGou.FormField("ship_times",DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                    FormFields.Add(new UnionMallSync.YouGou.FormField("logistics_company_codes", "EMS"));
                    // Upload receives the field list and the API method name. Any exception from
                    // it is not caught here.
                    yougouerr = UnionMallSync.YouGou.YouGouAPI.Instance.Upload(FormFields, "yougou.order.completed.update");
                    // IsError true copies ReturnStr into the result. Otherwise cRets stays empty
                    // and success is logged. No mail is sent either way.
                    if (yougouerr.IsError == true)
                    {
                        cRets = yougouerr.ReturnStr;
                    }                    
                }
                #endregion
                #region 财付通标记发货 +else if (sSourceMark.ToUpper() == "BUYQQ")               
               else if (sSourceMark.ToUpper() == "BUYQQ")
                {
                    // BUYQQ follows the XML pattern through BuyQQApi. It also sends a carrier id
                    // from GetShipCompanyIDbuyqq next to the carrier name, and it mails the error
                    // on failure.
                    string resultstr = string.Empty;
                    List<FormField> formFields = new List<FormField>();
                    formFields.Add(new StringField("charset", "utf-8"));
                    formFields.Add(new StringField("format", "xml"));
                    formFields.Add(new StringField("pureData", "1"));
                    // The cooperator id is BuyQQSetting.QQid as text, and dealId carries the
                    // marketplace order number.
                    formFields.Add(new StringField("cooperatorId", BuyQQSetting.QQid.ToString()));
                    formFields.Add(new StringField("dealId", cFromOrderID));
                    // transportType and expArriveDays are fixed text values sent on every call.
                    formFields.Add(new StringField("transportType", "1"));
                    formFields.Add(new StringField("expressCompanyId",  GetShipCompanyIDbuyqq(orderID)));
                    formFields.Add(new StringField("expressName", GetShipCompanyName(orderID, ""))); 
                    formFields.Add(new StringField("sendDesc", "www.shop.example网上购物订单号:" + orderID + "。"));
                    formFields.Add(new StringField("expressDealId", cSinvCode));
                    formFields.Add(new StringField("expArriveDays", "3"));
                    resultstr = BuyQQApi.Instance.InvokeOpenApi("http://api.buy.qq.com/deal/signShipV2.xhtml", formFields, null);
                    // Spaces are inserted into the XML declaration before parsing. Example: a
                    // reply starting <?xml version="1.0"encoding="utf-8"?> becomes <?xml
                    // version="1.0" encoding="utf-8"?>, which LoadXml accepts because the extra
                    // spaces fall between attributes. Replace acts on every occurrence of xml and
                    // encoding= in the whole reply, not only the declaration.
                    resultstr = resultstr.Replace("xml", "xml ");
                    resultstr = resultstr.Replace("encoding=", " encoding=");
                    XmlDocument xmleditresult = new XmlDocument();
                    xmleditresult.LoadXml(resultstr);
                    String aa = xmleditresult.DocumentElement.Name;
                    // The root element is found by name and its errorCode child is read, as in
                    // PAIPAI.
                    XmlNode nodeeditres = xmleditresult.SelectSingleNode(aa);
                    if (nodeeditres.SelectSingleNode("errorCode").InnerText.Trim() == "0")
                    {
                    }
                    else
                    {
                        // Unlike PAIPAI and WEIKEDUO, a BUYQQ failure is mailed at once, with no
                        // SendEmailStat check.
                        cRets = nodeeditres.SelectSingleNode("errorMessage").InnerText.Trim();
                        // The sender, recipient and copy lists come from GetEmailRole with roles
                        // F, T and C. The subject carries Tools.AppName(), and the body is the
                        // plain error text.
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                          Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                          Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"),
                          "QQ网购 运行SendGood方法时出错 " + Tools.Instance.AppName(),
                          cRets);  
                    } 
                }
                #endregion
                #region 淘宝标记发货 +else if (sSourceMark == "TAOBAO")        
               else if (sSourceMark == "TAOBAO")
                {
                    // The carrier code is looked up before the try, so an exception from
                    // GetShipCodeTaoBao is not caught by this branch's handler and leaves
                    // SendGood.
                    string syssend = GetShipCodeTaoBao(orderID);
                    try
                    {
                        // When QimenStatus is Y, the whole send is handed to
                        // QimenSync.SendGoodsTop with this store's name, app key and id. Nothing
                        // is read back, so cRets stays empty unless that call throws.
                        if (Tools.Instance.QimenStatus == "Y")
                        {
                            QimenSync.Instance.SendGoodsTop(orderID, cFromOrderID, cSinvCode, syssend, TaobaoSetting.UNION_MALL_NAME, TaobaoSetting.APP_KEY, TaobaoSetting.UNION_MALL_ID);
                        }
                        else
                        {
                            // Otherwise an offline-send request goes through SyncServiceClient,
                            // with TaobaoSetting.UNION_MALL_NAME passed next to it.
                            SyncServiceClient client = new SyncServiceClient();
                            LogisticsOfflineSendRequest lo = new LogisticsOfflineSendRequest();
                            // Tid must be numeric text. Int64.Parse throws FormatException or
                            // OverflowException otherwise, and the catch below turns that into the
                            // result text.
                            lo.Tid = Int64.Parse(cFromOrderID);
                            lo.OutSid = cSinvCode;
                            lo.CompanyCode = syssend;
                            LogisticsOfflineSendResponse res = client.SendGoodsTop(lo, TaobaoSetting.UNION_MALL_NAME);
                            // IsError decides the path. A successful response only writes an OK
                            // line to the debug output.
                            if (res.IsError)
                            {
                                // cont means the failure still stands after the optional retry. It
                                // starts true, so errors other than the waybill-rule one go
                                // straight to reporting.
                                bool cont = true;
                                // Sub-code and sub-message are joined with two spaces, with null
                                // parts replaced by empty text, so the Contains checks never see
                                // null.
                                string smsg = (res.SubErrCode == null ? "" : res.SubErrCode) + "  " + (res.SubErrMsg == null ? "" : res.SubErrMsg);
                                // Only the waybill-rule error, whose message says the waybill
                                // number breaks the rules or is already used, triggers a single
                                // retry.
                                if (smsg.Contains("运单号不符合规则或已经被使用"))
                                {
                                    // Both branches of the test overwrite the initial EMS value.
                                    // When syssend is STO, the retry uses the Chinese carrier-name
                                    // literal; otherwise it uses syssend itself. Example: syssend
                                    // "STO" retries with the name, while syssend "YTO" retries
                                    // with "YTO" again.
                                    string codesys = "EMS";
                                    if (syssend == "STO")
                                        codesys = "申通";
                                    else
                                        codesys = syssend;
                                    // A fresh request object carries the same order and waybill
                                    // with the retry carrier code.
                                    lo = new LogisticsOfflineSendRequest();
                                    lo.Tid = Int64.Parse(cFromOrderID);
                                    lo.OutSid = cSinvCode;
                                    lo.CompanyCode = codesys;
                                    res = client.SendGoodsTop(lo, TaobaoSetting.UNION_MALL_NAME);
                                    // A successful retry sets cont to false, so nothing is
                                    // reported and cRets stays empty.
                                    cont = res.IsError;
                                }

                                // Reached when the first send failed with another error, or when
                                // the retry failed too.
                                if (cont)
                                {
                                    // Debug.WriteLine only produces output in builds compiled with
                                    // the DEBUG symbol.
                                    Debug.WriteLine("\n\n\n" + orderID + "   " + res.SubErrMsg + "\n");
                                    // cRets holds the last response's sub-code and sub-message,
                                    // which is the retry's when a retry was made.
                                    cRets = (res.SubErrCode == null ? "" : res.SubErrCode) + "  " + (res.SubErrMsg == null ? "" : res.SubErrMsg);
                                    // Mail goes out only when the SendEmailStat app setting is
                                    // exactly Y and the error text lacks the B04 service-error
                                    // code. cRets is set either way, so the failure is still
                                    // logged and returned.
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y" && !cRets.Contains("isv.logistics-offline-service-error:B04"))
                                    {
                                        // The HTML body lists the error, the marketplace order
                                        // number, the internal order id, and the Windows user and
                                        // machine running the sync, separated by </br> lines.
                                        StringBuilder mailstrBuilder = new StringBuilder();
                                        mailstrBuilder.AppendLine("<span>淘宝 运行SendGood方法时出错:");
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("出错信息:" + cRets);
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("详细参数: ");
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("商城订单编号= " + cFromOrderID);
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("其他参数: " + orderID);
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("操作人:" + Environment.UserName);
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("操作机号:" + Environment.MachineName);
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("</span>");
                                        // Sender and recipient lists come from GetEmailRole for
                                        // TaobaoSetting.UNION_MALL_ID with roles F, T and C.
                                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                                              Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                                              Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                                              "淘宝 运行SendGood方法时出错", mailstrBuilder.ToString());
                                    }
                                }
                            }
                            else
                                Debug.WriteLine("\n\n\n" + orderID + "   OK\n");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the send, including a non-numeric Tid or a client
                        // failure, becomes the result text without a mail.
                        cRets = ex.Message;
                    }
                }
                #endregion
                #region 淘宝Bm标记发货 +else if (sSourceMark == "TALRIBEX")
             
                else if (sSourceMark == "TALRIBEX")
                {
                    // TALRIBEX uses the same SyncServiceClient flow as TAOBAO under
                    // TALRIBEXSetting's store name, but has no Qimen hand-off.
                    string syssend = GetShipCodeTaoBao(orderID);
                    try
                    {
                        SyncServiceClient client = new SyncServiceClient();
                        LogisticsOfflineSendRequest lo = new LogisticsOfflineSendRequest();
                        lo.Tid = Int64.Parse(cFromOrderID);
                        lo.OutSid = cSinvCode;
                        lo.CompanyCode = syssend;
                        // The carrier code from GetShipCodeTaoBao is sent first, exactly as for
                        // TAOBAO.
                        LogisticsOfflineSendResponse res = client.SendGoodsTop(lo, TALRIBEXSetting.UNION_MALL_NAME);
                        if (res.IsError)
                        {
                            bool cont = true;
                            string smsg = (res.SubErrCode == null ? "" : res.SubErrCode) + "  " + (res.SubErrMsg == null ? "" : res.SubErrMsg);
                            // A waybill-rule error gets one retry with the fixed carrier code
                            // OTHER rather than a mapped carrier name.
                            if (smsg.Contains("运单号不符合规则或已经被使用"))
                            {
                                lo = new LogisticsOfflineSendRequest();
                                lo.Tid = Int64.Parse(cFromOrderID);
                                lo.OutSid = cSinvCode;
                                lo.CompanyCode = "OTHER";
                                res = client.SendGoodsTop(lo, TALRIBEXSetting.UNION_MALL_NAME);
                                // As in TAOBAO, a successful retry clears cont and leaves cRets
                                // empty.
                                cont = res.IsError;
                            }
                            // Reached when the first error was not the waybill rule, or when the
                            // OTHER retry also failed.
                            if (cont)
                            {
                                Debug.WriteLine("\n\n\n" + orderID + "   " + res.SubErrMsg + "\n");
                                cRets = (res.SubErrCode == null ? "" : res.SubErrCode) + "  " + (res.SubErrMsg == null ? "" : res.SubErrMsg);
                                // Same SendEmailStat and B04 filter as TAOBAO, with
                                // TALRIBEXSetting supplying the recipients.
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y" && !cRets.Contains("isv.logistics-offline-service-error:B04"))
                                {
                                    StringBuilder mailstrBuilder = new StringBuilder();
                                    mailstrBuilder.AppendLine("<span>淘宝BM 运行SendGood方法时出错:");
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("出错信息:" + cRets);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("详细参数: ");
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("商城订单编号= " + cFromOrderID);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("其他参数: " + orderID);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("操作人:" + Environment.UserName);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("操作机号:" + Environment.MachineName);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("</span>");
                                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"),
                                          Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"),
                                          Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"),
                                          "TALRIBEX 运行SendGood方法时出错", mailstrBuilder.ToString());
                                }
                            }
                        }
                        else
                            Debug.WriteLine("\n\n\n" + orderID + "   OK\n");
                    }
                    catch (Exception ex)
                    {
                        // Exceptions, such as a Tid that is not numeric, become the result text
                        // without mail.
                        cRets = ex.Message;
                    }
                }
                #endregion
                #region 淘宝UL标记发货 +else if (sSourceMark == "TBUL") 
             
                else if (sSourceMark == "TBUL")
                {
                    // TBUL repeats the TALRIBEX flow under TBULSetting's store name: one send, one
                    // OTHER retry on the waybill-rule error, and a conditional mail.
                    string syssend = GetShipCodeTaoBao(orderID);
                    try
                    {
                        SyncServiceClient client = new SyncServiceClient();
                        LogisticsOfflineSendRequest lo = new LogisticsOfflineSendRequest();
                        lo.Tid = Int64.Parse(cFromOrderID);
                        lo.OutSid = cSinvCode;
                        lo.CompanyCode = syssend;
                        // The response is read the same way as in the other SyncServiceClient
                        // branches.
                        LogisticsOfflineSendResponse res = client.SendGoodsTop(lo, TBULSetting.UNION_MALL_NAME);
                        if (res.IsError)
                        {
                            bool cont = true;
                            string smsg = (res.SubErrCode == null ? "" : res.SubErrCode) + "  " + (res.SubErrMsg == null ? "" : res.SubErrMsg);
                            if (smsg.Contains("运单号不符合规则或已经被使用"))
                            {
                                lo = new LogisticsOfflineSendRequest();
                                lo.Tid = Int64.Parse(cFromOrderID);
                                lo.OutSid = cSinvCode;
                                lo.CompanyCode = "OTHER";
                                // The retry reuses the same client and store name, with only the
                                // carrier code changed.
                                res = client.SendGoodsTop(lo, TBULSetting.UNION_MALL_NAME);
                                cont = res.IsError;
                            }
                            if (cont)
                            {
                                Debug.WriteLine("\n\n\n" + orderID + "   " + res.SubErrMsg + "\n");
                                cRets = (res.SubErrCode == null ? "" : res.SubErrCode) + "  " + (res.SubErrMsg == null ? "" : res.SubErrMsg);
                                // The mail condition and body match the other SyncServiceClient
                                // branches, and TBULSetting supplies the recipients.
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y" && !cRets.Contains("isv.logistics-offline-service-error:B04"))
                                {
                                    StringBuilder mailstrBuilder = new StringBuilder();
                                    mailstrBuilder.AppendLine("<span>淘宝UL 运行SendGood方法时出错:");
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("出错信息:" + cRets);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("详细参数: ");
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("商城订单编号= " + cFromOrderID);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("其他参数: " + orderID);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("操作人:" + Environment.UserName);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("操作机号:" + Environment.MachineName);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("</span>");
                                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"),
                                          Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"),
                                          Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"),
                                          "淘宝 运行SendGood方法时出错", mailstrBuilder.ToString());
                                }
                            }
                        }
                        else
                            Debug.WriteLine("\n\n\n" + orderID + "   OK\n");
                    }
                    catch (Exception ex)
                    {
                        // A parse or client exception becomes the result without mail.
                        cRets = ex.Message;
                    }
                }
                #endregion
                #region 淘金币标记发货 +else if (sSourceMark == "TBC2C") 
             
                else if (sSourceMark == "TBC2C")
                {
                    // TBC2C mirrors TAOBAO, including the Qimen hand-off when QimenStatus is Y,
                    // but its waybill-rule retry uses OTHER like TALRIBEX.
                    string syssend = GetShipCodeTaoBao(orderID);
                    try
                    {
                        if (Tools.Instance.QimenStatus == "Y")
                        {
                            // The Qimen call gets TBC2CSetting's name, app key and id. Its outcome
                            // is not read, so only an exception sets cRets.
                            QimenSync.Instance.SendGoodsTop(orderID, cFromOrderID, cSinvCode, syssend, TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.APP_KEY, TBC2CSetting.UNION_MALL_ID);
                        }
                        else
                        {
                            SyncServiceClient client = new SyncServiceClient();
                            LogisticsOfflineSendRequest lo = new LogisticsOfflineSendRequest();
                            lo.Tid = Int64.Parse(cFromOrderID);
                            lo.OutSid = cSinvCode;
                            lo.CompanyCode = syssend;
                            // Outside Qimen mode the request goes through SyncServiceClient under
                            // TBC2CSetting.UNION_MALL_NAME.
                            LogisticsOfflineSendResponse res = client.SendGoodsTop(lo, TBC2CSetting.UNION_MALL_NAME);
                            if (res.IsError)
                            {
                                bool cont = true;
                                string smsg = (res.SubErrCode == null ? "" : res.SubErrCode) + "  " + (res.SubErrMsg == null ? "" : res.SubErrMsg);
                                if (smsg.Contains("运单号不符合规则或已经被使用"))
                                {
                                    lo = new LogisticsOfflineSendRequest();
                                    lo.Tid = Int64.Parse(cFromOrderID);
                                    lo.OutSid = cSinvCode;
                                    // The single retry replaces the carrier code with OTHER.
                                    lo.CompanyCode = "OTHER";
                                    res = client.SendGoodsTop(lo, TBC2CSetting.UNION_MALL_NAME);
                                    cont = res.IsError;
                                }
                                if (cont)
                                {
                                    Debug.WriteLine("\n\n\n" + orderID + "   " + res.SubErrMsg + "\n");
                                    cRets = (res.SubErrCode == null ? "" : res.SubErrCode) + "  " + (res.SubErrMsg == null ? "" : res.SubErrMsg);
                                    // Mail is subject to SendEmailStat and the B04 filter, as in
                                    // the other SyncServiceClient branches.
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y" && !cRets.Contains("isv.logistics-offline-service-error:B04"))
                                    {
                                        StringBuilder mailstrBuilder = new StringBuilder();
                                        mailstrBuilder.AppendLine("<span>TBC2C 运行SendGood方法时出错:");
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("出错信息:" + cRets);
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("详细参数: ");
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("商城订单编号= " + cFromOrderID);
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("其他参数: " + orderID);
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("操作人:" + Environment.UserName);
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("操作机号:" + Environment.MachineName);
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("</span>");
                                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"),
                                              Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"),
                                              Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"),
                                              "TBC2C 运行SendGood方法时出错", mailstrBuilder.ToString());
                                    }
                                }
                            }
                            else
                                Debug.WriteLine("\n\n\n" + orderID + "   OK\n");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions become the result without mail.
                        cRets = ex.Message;
                    }
                }
                #endregion
                #region 淘宝BSX标记发货 +else if (sSourceMark == "MIBERA")  
            
                else if (sSourceMark == "MIBERA")
                {
                    // MIBERA follows the TBC2C flow with MIBERASetting values for both the Qimen
                    // call and the SyncServiceClient store name.
                    string syssend = GetShipCodeTaoBao(orderID);
                    try
                    {
                        if (Tools.Instance.QimenStatus == "Y")
                        {
                            // With QimenStatus Y, MIBERASetting's name, app key and id go to
                            // QimenSync, and no result is checked.
                            QimenSync.Instance.SendGoodsTop(orderID, cFromOrderID, cSinvCode, syssend, MIBERASetting.UNION_MALL_NAME, MIBERASetting.APP_KEY, MIBERASetting.UNION_MALL_ID);
                        }
                        else
                        {
                            SyncServiceClient client = new SyncServiceClient();
                            LogisticsOfflineSendRequest lo = new LogisticsOfflineSendRequest();
                            lo.Tid = Int64.Parse(cFromOrderID);
                            lo.OutSid = cSinvCode;
                            lo.CompanyCode = syssend;
                            LogisticsOfflineSendResponse res = client.SendGoodsTop(lo, MIBERASetting.UNION_MALL_NAME);
                            if (res.IsError)
                            {
                                bool cont = true;
                                string smsg = (res.SubErrCode == null ? "" : res.SubErrCode) + "  " + (res.SubErrMsg == null ? "" : res.SubErrMsg);
                                if (smsg.Contains("运单号不符合规则或已经被使用"))
                                {
                                    lo = new LogisticsOfflineSendRequest();
                                    lo.Tid = Int64.Parse(cFromOrderID);
                                    lo.OutSid = cSinvCode;
                                    // A waybill-rule error is retried once with OTHER.
                                    lo.CompanyCode = "OTHER";
                                    res = client.SendGoodsTop(lo, MIBERASetting.UNION_MALL_NAME);
                                    cont = res.IsError;
                                }
                                if (cont)
                                {
                                    Debug.WriteLine("\n\n\n" + orderID + "   " + res.SubErrMsg + "\n");
                                    cRets = (res.SubErrCode == null ? "" : res.SubErrCode) + "  " + (res.SubErrMsg == null ? "" : res.SubErrMsg);
                                    // Mail follows the same SendEmailStat and B04 filter as the
                                    // sibling branches.
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y" && !cRets.Contains("isv.logistics-offline-service-error:B04"))
                                    {
                                        StringBuilder mailstrBuilder = new StringBuilder();
                                        mailstrBuilder.AppendLine("<span>淘宝BSX 运行SendGood方法时出错:");
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("出错信息:" + cRets);
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("详细参数: ");
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("商城订单编号= " + cFromOrderID);
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("其他参数: " + orderID);
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("操作人:" + Environment.UserName);
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("操作机号:" + Environment.MachineName);
                                        mailstrBuilder.AppendLine("</br>");
                                        mailstrBuilder.AppendLine("</span>");
                                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"),
                                              Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"),
                                              Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"),
                                              "淘宝BSX 运行SendGood方法时出错", mailstrBuilder.ToString());
                                    }
                                }
                            }
                            else
                                Debug.WriteLine("\n\n\n" + orderID + "   OK\n");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions become the result without mail.
                        cRets = ex.Message;
                    }
                }
                #endregion
                #region 淘宝CUN标记发货 +else if (sSourceMark == "TBCUN")
             
                else if (sSourceMark == "TBCUN")
                {
                    // TBCUN uses the SyncServiceClient flow without a Qimen hand-off, with
                    // TBCUNSetting's store name and recipients.
                    string syssend = GetShipCodeTaoBao(orderID);
                    try
                    {
                        SyncServiceClient client = new SyncServiceClient();
                        LogisticsOfflineSendRequest lo = new LogisticsOfflineSendRequest();
                        lo.Tid = Int64.Parse(cFromOrderID);
                        lo.OutSid = cSinvCode;
                        lo.CompanyCode = syssend;
                        // One send with the mapped carrier code.
                        LogisticsOfflineSendResponse res = client.SendGoodsTop(lo, TBCUNSetting.UNION_MALL_NAME);
                        if (res.IsError)
                        {
                            bool cont = true;
                            string smsg = (res.SubErrCode == null ? "" : res.SubErrCode) + "  " + (res.SubErrMsg == null ? "" : res.SubErrMsg);
                            if (smsg.Contains("运单号不符合规则或已经被使用"))
                            {
                                lo = new LogisticsOfflineSendRequest();
                                lo.Tid = Int64.Parse(cFromOrderID);
                                lo.OutSid = cSinvCode;
                                // A waybill-rule error is retried once with OTHER, as in TALRIBEX.
                                lo.CompanyCode = "OTHER";
                                res = client.SendGoodsTop(lo, TBCUNSetting.UNION_MALL_NAME);
                                cont = res.IsError;
                            }
                            if(cont)
                            {
                                Debug.WriteLine("\n\n\n" + orderID + "   " + res.SubErrMsg + "\n");
                                cRets = (res.SubErrCode == null ? "" : res.SubErrCode) + "  " + (res.SubErrMsg == null ? "" : res.SubErrMsg);
                                // Mail is sent only when SendEmailStat is Y and the B04 code is
                                // absent.
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y" && !cRets.Contains("isv.logistics-offline-service-error:B04"))
                                {
                                    StringBuilder mailstrBuilder = new StringBuilder();
                                    mailstrBuilder.AppendLine("<span>TBCUN 运行SendGood方法时出错:");
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("出错信息:" + cRets);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("详细参数: ");
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("商城订单编号= " + cFromOrderID);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("其他参数: " + orderID);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("操作人:" + Environment.UserName);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("操作机号:" + Environment.MachineName);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("</span>");
                                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"),
                                          Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"),
                                          Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C"),
                                          "TBCUN 运行SendGood方法时出错", mailstrBuilder.ToString());
                                }
                            }
                        }
                        else
                            Debug.WriteLine("\n\n\n" + orderID + "   OK\n");
                    }
                    catch (Exception ex)
                    {
                        // Exceptions become the result without mail.
                        cRets = ex.Message;
                    }
                }
                #endregion
                #region 京东SOP标记发货 +else if (sSourceMark == "JDSOP")      
                else if (sSourceMark == "JDSOP")
                {
                    // sRecv keeps the last failed reply or exception message from the retry loop.
                    // It goes into the mail body as the detail line.
                    string sRecv = string.Empty;
                    try
                    {
                        // GetShipCodeJDSOP runs inside the try, so its exceptions are appended and
                        // mailed by the catch below.
                        string cLogisticsID = GetShipCodeJDSOP(orderID);                       
                        // The first call marks the order out of storage. The method may switch to
                        // a waybill update further down.
                        string sMethod = "360buy.order.sop.outstorage";
                        // The payload JSON is built by concatenation. logistics_id is unquoted, so
                        // cLogisticsID must be numeric text, and order_id and trade_no both carry
                        // the marketplace order number. Example: id 2, order 123 and waybill AB9
                        // give
                        // {"logistics_id":2,"order_id":"123","trade_no":"123","waybill":"AB9"}.
                        // Values are not escaped, so a quote in any of them breaks the JSON.
                        string sContent = "{\"logistics_id\":" + cLogisticsID + ",\"order_id\":\"" + cFromOrderID + "\",\"trade_no\":\"" + cFromOrderID + "\",\"waybill\":\"" + cSinvCode + "\"}";
                        UnionMallSync.JDSOP.JDSOPAPI jdapi = new UnionMallSync.JDSOP.JDSOPAPI();
                        // GetUrlApi2 turns the method and payload into the request URL. The loop
                        // reuses urlpath, so a rebuild below changes what later attempts send.
                        string urlpath = jdapi.GetUrlApi2(sMethod, sContent);
                        string s = string.Empty;
                        // j2 counts failed attempts and bj2 flags success. Together they bound the
                        // loop to at most five failed attempts.
                        int j2 = 0;
                        bool bj2 = false;
                        while (!bj2 && j2 < 5)
                        {
                            try
                            {
                                // The reply comes back through the ref parameter s, which every
                                // check below reads.
                                jdapi.invokeApi(urlpath, ref s, true);
                                // When the waybill fails the carrier's validation rule, the fixed
                                // logistics id 1274 is swapped in, the URL is rebuilt and the call
                                // is repeated at once. urlpath keeps the 1274 payload for any
                                // later attempt.
                                if (s.Contains("运单号不符合对应物流公司的校验规则"))
                                {
                                    cLogisticsID = "1274";
                                    sContent = "{\"logistics_id\":" + cLogisticsID + ",\"order_id\":\"" + cFromOrderID + "\",\"trade_no\":\"" + cFromOrderID + "\",\"waybill\":\"" + cSinvCode + "\"}";
                                    urlpath = jdapi.GetUrlApi2(sMethod, sContent);
                                    s = string.Empty;
                                    jdapi.invokeApi(urlpath, ref s, true);
                                }
                                // Any reply without error_response counts as success. It clears
                                // sRecv and ends the loop.
                                if (!s.Contains("error_response"))
                                {                                   
                                    sRecv = "";
                                    bj2 = true;
                                }
                                else
                                {
                                    // When the reply says the order has already left storage, the
                                    // outstorage call is replaced by the waybill-update method
                                    // with the same payload.
                                    if (s.Contains("订单已出库"))
                                    {
                                        sMethod = "360buy.order.sop.waybill.update";
                                        sContent = "{\"logistics_id\":" + cLogisticsID + ",\"order_id\":\"" + cFromOrderID + "\",\"trade_no\":\"" + cFromOrderID + "\",\"waybill\":\"" + cSinvCode + "\"}";
                                        // A new JDSOPAPI instance builds the update URL. urlpath
                                        // and sMethod now point at the update for any further
                                        // attempt.
                                        jdapi = new UnionMallSync.JDSOP.JDSOPAPI();
                                        urlpath = jdapi.GetUrlApi2(sMethod, sContent);
                                        s = string.Empty;
                                        jdapi.invokeApi(urlpath, ref s, true);
                                        // A successful update also ends the loop with an empty
                                        // sRecv.
                                        if (!s.Contains("error_response"))
                                        {                                           
                                            sRecv = "";
                                            bj2 = true;
                                        }
                                        else
                                        {
                                            // A failed update waits two seconds by spinning on the
                                            // clock while Application.DoEvents keeps processing
                                            // Windows messages, then counts one attempt.
                                            DateTime ndt2 = DateTime.Now;
                                            DateTime newdatetime2 = ndt2.AddSeconds(2);
                                            while (newdatetime2.Ticks > DateTime.Now.Ticks)
                                            {
                                                Application.DoEvents();
                                            }
                                            // The failed reply is kept as the detail for a later
                                            // mail.
                                            sRecv = s;
                                            j2 += 1;
                                        }

                                    }
                                    else
                                    {
                                        // Any other error reply also waits two seconds and counts
                                        // one attempt before the same URL is tried again. Five
                                        // failures cost about ten seconds in total.
                                        DateTime ndt = DateTime.Now;
                                        DateTime newdatetime = ndt.AddSeconds(2);
                                        while (newdatetime.Ticks > DateTime.Now.Ticks)
                                        {
                                            Application.DoEvents();
                                        }
                                        sRecv = s;
                                        j2 += 1;
                                    }
                                }

                            }
                            catch (Exception e1)
                            {
                                // An exception inside the loop, for example from invokeApi, is
                                // treated like an error reply. The loop waits two seconds, records
                                // the message in sRecv and counts the attempt.
                                DateTime ndt = DateTime.Now;
                                DateTime newdatetime = ndt.AddSeconds(2);
                                while (newdatetime.Ticks > DateTime.Now.Ticks)
                                {
                                    Application.DoEvents();
                                }
                                sRecv = e1.Message.ToString();
                                j2 += 1;
                            }
                        }

                        // After the loop, s holds the last reply. An error_response reply is
                        // appended to cRets and mailed unless it contains the phrase 订单已经出库 (order
                        // already out of storage).
                        if (s.Contains("error_response")&&(!s.Contains("订单已经出库")))
                        {
                            cRets += s;
                            // The body layout matches the Taobao mails, with the last failed
                            // detail from sRecv added. This mail has no SendEmailStat check.
                            StringBuilder mailstrBuilder = new StringBuilder();
                            mailstrBuilder.AppendLine("<span>JDSOP 运行SendGood方法时出错:");
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("出错信息:" + s);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("详细参数: " + sRecv);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("商城订单编号= " + cFromOrderID);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("其他参数: " + orderID);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("操作人:" + Environment.UserName);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("操作机号:" + Environment.MachineName);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("</span>");
                            // Recipients come from JDSOPSetting.UNION_MALL_ID_Fater, and the
                            // subject carries Tools.AppName().
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(UnionMallSync.JDSOP.JDSOPSetting.UNION_MALL_ID_Fater, "F"),
                              Tools.Instance.GetEmailRole(UnionMallSync.JDSOP.JDSOPSetting.UNION_MALL_ID_Fater, "T"),
                              Tools.Instance.GetEmailRole(UnionMallSync.JDSOP.JDSOPSetting.UNION_MALL_ID_Fater, "C"),
                              "JDSOP 运行SendGood方法时出错 " + Tools.Instance.AppName(),
                              mailstrBuilder.ToString());
                        }
                    }
                    catch (Exception ex)
                    {                        
                        // Errors raised outside the loop's own try are appended to cRets and
                        // mailed with the same layout, with the whole cRets as the error line.
                        cRets += ex.Message.ToString();
                        StringBuilder mailstrBuilder = new StringBuilder();
                        mailstrBuilder.AppendLine("<span>JDSOP 运行SendGood方法时出错:");
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("出错信息:" + cRets);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("详细参数: " + sRecv);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("商城订单编号= " + cFromOrderID);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("其他参数: " + orderID);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("操作人:" + Environment.UserName);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("操作机号:" + Environment.MachineName);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("</span>");
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(UnionMallSync.JDSOP.JDSOPSetting.UNION_MALL_ID_Fater, "F"),
                          Tools.Instance.GetEmailRole(UnionMallSync.JDSOP.JDSOPSetting.UNION_MALL_ID_Fater, "T"),
                          Tools.Instance.GetEmailRole(UnionMallSync.JDSOP.JDSOPSetting.UNION_MALL_ID_Fater, "C"),
                          "JDSOP 运行SendGood方法时出错 " + Tools.Instance.AppName(),
                          mailstrBuilder.ToString()); 
                    }
                }
                #endregion
                #region 京东BSX标记发货 +else if (sSourceMark == "JDBSX")
               
                else if (sSourceMark == "JDBSX")
                {
                    // JDBSX sends the same outstorage payload through SELVONIXAPI. Its loop only
                    // retries error replies, without the already-shipped switch. The 1274 carrier
                    // swap happens once, after the loop.
                    string sRecv = string.Empty;
                    try
                    {
                        // The carrier id comes from GetShipCodeJDSOP, as in the JDSOP branch.
                        string cLogisticsID = GetShipCodeJDSOP(orderID);
                        string sMethod = "360buy.order.sop.outstorage";
                        string sContent = "{\"logistics_id\":" + cLogisticsID + ",\"order_id\":\"" + cFromOrderID + "\",\"trade_no\":\"" + cFromOrderID + "\",\"waybill\":\"" + cSinvCode + "\"}";
                        UnionMallSync.SELVONIX.SELVONIXAPI jdapi = new UnionMallSync.SELVONIX.SELVONIXAPI();
                        string urlpath = jdapi.GetUrlApi2(sMethod, sContent);
                        string s = string.Empty;
                        int j2 = 0;
                        bool bj2 = false;
                        // Up to five attempts, two seconds apart. A reply without error_response
                        // ends the loop.
                        while (!bj2 && j2 < 5)
                        {
                            try
                            {
                                jdapi.invokeApi(urlpath, ref s, true);
                                // Success clears sRecv so the detail line stays empty.
                                if (!s.Contains("error_response"))
                                {                                    
                                    sRecv = "";
                                    bj2 = true;
                                }
                                else
                                {
                                    // An error reply waits two seconds with DoEvents, records the
                                    // reply in sRecv and counts the attempt.
                                    DateTime ndt = DateTime.Now;
                                    DateTime newdatetime = ndt.AddSeconds(2);
                                    while (newdatetime.Ticks > DateTime.Now.Ticks)
                                    {
                                        Application.DoEvents();
                                    }
                                    sRecv = s;
                                    j2 += 1;
                                }
                            }
                            catch (Exception e)
                            {
                                // An exception counts as a failed attempt in the same way, with
                                // its message kept in sRecv.
                                DateTime ndt = DateTime.Now;
                                DateTime newdatetime = ndt.AddSeconds(2);
                                while (newdatetime.Ticks > DateTime.Now.Ticks)
                                {
                                    Application.DoEvents();
                                }
                                sRecv = e.Message.ToString();
                                j2 += 1;
                            }
                        }

                        // If the last reply rejected the waybill under the carrier's rule, one
                        // extra call with logistics id 1274 replaces s. That call's reply alone
                        // decides the report below, and it is not retried.
                        if (s.Contains("运单号不符合对应物流公司的校验规则"))
                        {
                            cLogisticsID = "1274";
                            sContent = "{\"logistics_id\":" + cLogisticsID + ",\"order_id\":\"" + cFromOrderID + "\",\"trade_no\":\"" + cFromOrderID + "\",\"waybill\":\"" + cSinvCode + "\"}";
                            urlpath = jdapi.GetUrlApi2(sMethod, sContent);
                            s = string.Empty;
                            jdapi.invokeApi(urlpath, ref s, true); 
                        }

                        // An error_response reply is appended and mailed unless it contains
                        // 订单已经出库; otherwise the order counts as marked.
                        if (s.Contains("error_response") && (!s.Contains("订单已经出库")))
                        {
                            cRets += s;
                            StringBuilder mailstrBuilder = new StringBuilder();
                            mailstrBuilder.AppendLine("<span>SELVONIX 运行SendGood方法时出错:");
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("出错信息:" + s);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("详细参数: " + sRecv);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("商城订单编号= " + cFromOrderID);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("其他参数: " + orderID);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("操作人:" + Environment.UserName);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("操作机号:" + Environment.MachineName);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("</span>");
                            // Recipients come from SELVONIXSetting.UNION_MALL_ID_Fater.
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(UnionMallSync.SELVONIX.SELVONIXSetting.UNION_MALL_ID_Fater, "F"),
                              Tools.Instance.GetEmailRole(UnionMallSync.SELVONIX.SELVONIXSetting.UNION_MALL_ID_Fater, "T"),
                              Tools.Instance.GetEmailRole(UnionMallSync.SELVONIX.SELVONIXSetting.UNION_MALL_ID_Fater, "C"),
                              "SELVONIX 运行SendGood方法时出错 " + Tools.Instance.AppName(),
                               mailstrBuilder.ToString());  
                        }
                    }
                    catch (Exception ex)
                    {                        
                        // Exceptions outside the loop are appended to cRets and mailed with the
                        // last loop detail.
                        cRets += ex.Message.ToString();
                        StringBuilder mailstrBuilder = new StringBuilder();
                        mailstrBuilder.AppendLine("<span>SELVONIX 运行SendGood方法时出错:");
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("出错信息:" + cRets);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("详细参数: " + sRecv);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("商城订单编号= " + cFromOrderID);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("其他参数: " + orderID);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("操作人:" + Environment.UserName);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("操作机号:" + Environment.MachineName);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("</span>");
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(UnionMallSync.SELVONIX.SELVONIXSetting.UNION_MALL_ID_Fater, "F"),
                          Tools.Instance.GetEmailRole(UnionMallSync.SELVONIX.SELVONIXSetting.UNION_MALL_ID_Fater, "T"),
                          Tools.Instance.GetEmailRole(UnionMallSync.SELVONIX.SELVONIXSetting.UNION_MALL_ID_Fater, "C"),
                          "SELVONIX 运行SendGood方法时出错 " + Tools.Instance.AppName(),
                          mailstrBuilder.ToString());
                    }
                }
                #endregion
                #region 京东BM标记发货 +else if (sSourceMark == "JDBM")                
                else if (sSourceMark == "JDBM")
                {
                    try
                    {
                        // JDBM makes a single outstorage call through JDBMAPI with the carrier id
                        // from GetShipCodeJDBM. There is no retry loop or carrier swap.
                        string cLogisticsID = GetShipCodeJDBM(orderID);
                        string sMethod = "360buy.order.sop.outstorage";
                        // The payload has the same JSON shape as in JDSOP, with the same unquoted
                        // numeric logistics_id.
                        string sContent = "{\"logistics_id\":" + cLogisticsID + ",\"order_id\":\"" + cFromOrderID + "\",\"trade_no\":\"" + cFromOrderID + "\",\"waybill\":\"" + cSinvCode + "\"}";
                        UnionMallSync.JDBM.JDBMAPI jdapi = new UnionMallSync.JDBM.JDBMAPI();
                        string urlpath = jdapi.GetUrlApi2(sMethod, sContent);
                        string s = string.Empty;
                        // The one reply in s decides the outcome.
                        jdapi.invokeApi(urlpath, ref s, true);
                        // An error_response reply is reported unless it mentions the order was
                        // already out of storage, which counts as success.
                        if (s.Contains("error_response") && (!s.Contains("订单已经出库")))
                        {
                            cRets += s;
                            StringBuilder mailstrBuilder = new StringBuilder();
                            mailstrBuilder.AppendLine("<span>JDBM 运行SendGood方法时出错:");
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("出错信息:" + s);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("详细参数: ");
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("商城订单编号= " + cFromOrderID);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("其他参数: " + orderID);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("操作人:" + Environment.UserName);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("操作机号:" + Environment.MachineName);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("</span>");
                            // Recipients come from JDBMSetting.UNION_MALL_ID_Fater, and the detail
                            // line is left blank.
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(UnionMallSync.JDBM.JDBMSetting.UNION_MALL_ID_Fater, "F"),
                              Tools.Instance.GetEmailRole(UnionMallSync.JDBM.JDBMSetting.UNION_MALL_ID_Fater, "T"),
                              Tools.Instance.GetEmailRole(UnionMallSync.JDBM.JDBMSetting.UNION_MALL_ID_Fater, "C"),
                              "JDBM 运行SendGood方法时出错 " + Tools.Instance.AppName(),
                                mailstrBuilder.ToString());  
                        }
                    }
                    catch (Exception ex)
                    {                       
                        // Exceptions, including from GetShipCodeJDBM, are appended and mailed.
                        cRets += ex.Message;
                        StringBuilder mailstrBuilder = new StringBuilder();
                        mailstrBuilder.AppendLine("<span>JDBM 运行SendGood方法时出错:");
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("出错信息:" + cRets);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("详细参数: ");
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("商城订单编号= " + cFromOrderID);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("其他参数: " + orderID);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("操作人:" + Environment.UserName);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("操作机号:" + Environment.MachineName);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("</span>");
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(UnionMallSync.JDBM.JDBMSetting.UNION_MALL_ID_Fater, "F"),
                          Tools.Instance.GetEmailRole(UnionMallSync.JDBM.JDBMSetting.UNION_MALL_ID_Fater, "T"),
                          Tools.Instance.GetEmailRole(UnionMallSync.JDBM.JDBMSetting.UNION_MALL_ID_Fater, "C"),
                          "JDBM 运行SendGood方法时出错 " + Tools.Instance.AppName(),
                            mailstrBuilder.ToString());  
                    }
                }
                #endregion
                #region 京东Flash标记发货 +else if (sSourceMark == "JDFLASH")                 
                else if (sSourceMark == "JDFLASH")
                {
                    try
                    {
                        // JDFLASH has the same single-call flow as JDBM, through JDFLASHAPI and
                        // GetShipCodeJDFLASH.
                        string cLogisticsID = GetShipCodeJDFLASH(orderID);
                        string sMethod = "360buy.order.sop.outstorage";
                        string sContent = "{\"logistics_id\":" + cLogisticsID + ",\"order_id\":\"" + cFromOrderID + "\",\"trade_no\":\"" + cFromOrderID + "\",\"waybill\":\"" + cSinvCode + "\"}";
                        UnionMallSync.JDFLASH.JDFLASHAPI jdapi = new UnionMallSync.JDFLASH.JDFLASHAPI();
                        string urlpath = jdapi.GetUrlApi2(sMethod, sContent);
                        string s = string.Empty;
                        // There is no retry, so a single error reply decides the result.
                        jdapi.invokeApi(urlpath, ref s, true);
                        // Error replies other than the already-out-of-storage one are appended and
                        // mailed.
                        if (s.Contains("error_response") && (!s.Contains("订单已经出库")))
                        {
                            cRets += s;
                            StringBuilder mailstrBuilder = new StringBuilder();
                            mailstrBuilder.AppendLine("<span>JDFLASH 运行SendGood方法时出错:");
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("出错信息:" + s);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("详细参数: ");
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("商城订单编号= " + cFromOrderID);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("其他参数: " + orderID);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("操作人:" + Environment.UserName);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("操作机号:" + Environment.MachineName);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(UnionMallSync.JDFLASH.JDFLASHSetting.UNION_MALL_ID_Fater, "F"),
                              Tools.Instance.GetEmailRole(UnionMallSync.JDFLASH.JDFLASHSetting.UNION_MALL_ID_Fater, "T"),
                              Tools.Instance.GetEmailRole(UnionMallSync.JDFLASH.JDFLASHSetting.UNION_MALL_ID_Fater, "C"),
                              "JDFLASH 运行SendGood方法时出错 " + Tools.Instance.AppName(),
                                 mailstrBuilder.ToString());  
                        }
                    }
                    catch (Exception ex)
                    {                        
                        // Exceptions are appended to cRets and mailed to JDFLASHSetting's
                        // recipients.
                        cRets += ex.Message;
                        StringBuilder mailstrBuilder = new StringBuilder();
                        mailstrBuilder.AppendLine("<span>JDFLASH 运行SendGood方法时出错:");
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("出错信息:" + cRets);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("详细参数: ");
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("商城订单编号= " + cFromOrderID);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("其他参数: " + orderID);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("操作人:" + Environment.UserName);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("操作机号:" + Environment.MachineName);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("</span>");
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(UnionMallSync.JDFLASH.JDFLASHSetting.UNION_MALL_ID_Fater, "F"),
                          Tools.Instance.GetEmailRole(UnionMallSync.JDFLASH.JDFLASHSetting.UNION_MALL_ID_Fater, "T"),
                          Tools.Instance.GetEmailRole(UnionMallSync.JDFLASH.JDFLASHSetting.UNION_MALL_ID_Fater, "C"),
                          "JDFLASH 运行SendGood方法时出错 " + Tools.Instance.AppName(),
                          mailstrBuilder.ToString());  
                    }
                }
                #endregion
                #region 有乐标记发货 +else if (sSourceMark == "ULECHINA")
               
                else if (sSourceMark == "ULECHINA")
                {
                    // ULECHINA passes its parameters in a Hashtable to YouLeAPI.ConvertEncryptUrl,
                    // together with the relative method path, and gets a JSON reply back.
                    Hashtable datas = new Hashtable();
                    datas.Add("orderNumber", cFromOrderID);
                    datas.Add("packageCode", cSinvCode);
                    // Order status and item weight are fixed text values. Delivery time is the
                    // current local time.
                    datas.Add("orderStatus", "5");
                    datas.Add("itemWeight", "0");
                    datas.Add("deliveryTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    string appuri = "merchant/orderDispatchUpdate.do?";
                    // The trailing ? in appuri is part of the path handed to ConvertEncryptUrl.
                    string resultstr = YouLeAPI.ConvertEncryptUrl(appuri, datas);
                    // JObject.Parse throws on a reply that is not JSON. A missing returnCode makes
                    // the indexer return null, so ToString throws. Neither case is caught here.
                    JObject json = JObject.Parse(resultstr);
                    // Tools.Analysis is applied to the returned code before it is compared with
                    // 0000.
                    if (Tools.Instance.Analysis(json["returnCode"].ToString()) == "0000")
                    {
                        // Success returns at once, so no process-log entry is written for this
                        // branch.
                        return "";
                    }
                    else
                    {
                        // On failure, the analysed returnMessage becomes the result. No mail is
                        // sent.
                        cRets = Tools.Instance.Analysis(json["returnMessage"].ToString());
                    }
                }
                #endregion
                #region 京东自建标记发货 +else if (sSourceMark == "OKBUYSOP")
                else if (sSourceMark == "OKBUYSOP")
                {
                }
                #endregion
                #region 贝贝标记发货 +else if (sSourceMark == "BEIBEI")             
                else if (sSourceMark == "BEIBEI")
                {
                    try
                    {
                        // BEIBEI sends the carrier code from GetShipCodeBEIBEI and the waybill in
                        // out_sid. The API method name travels as an ordinary field.
                        string cShipCode = GetShipCodeBEIBEI(orderID);
                        IDictionary<string, string> formFields = new Dictionary<string, string>();                        
                        formFields.Add("method", "beibei.outer.trade.logistics.ship");
                        formFields.Add("oid", cFromOrderID);
                        formFields.Add("company", cShipCode);
                        formFields.Add("out_sid", cSinvCode);                                            
                        // apiclick returns the raw reply text, which is expected to be JSON.
                        string resultstr = BEIBEIApi.Instance.apiclick(formFields);
                        JObject json = JObject.Parse(resultstr);
                        // Success needs a success field whose text is TRUE in any case. A missing
                        // field throws inside the try and is reported by the catch below.
                        if (json["success"].ToString().ToUpper() != "TRUE")
                        {
                            // The whole raw reply is appended to cRets and also used as the mail's
                            // error line.
                            cRets += resultstr;
                            StringBuilder mailstrBuilder = new StringBuilder();
                            mailstrBuilder.AppendLine("<span>BEIBEI 运行SendGood方法时出错:");
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("出错信息:" + resultstr);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("详细参数: ");
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("商城订单编号= " + cFromOrderID);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("其他参数: " + orderID);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("操作人:" + Environment.UserName);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("操作机号:" + Environment.MachineName);
                            mailstrBuilder.AppendLine("</br>");
                            mailstrBuilder.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "F"),
                              Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "T"),
                              Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "C"),
                              "BEIBEI 运行SendGood方法时出错 " + Tools.Instance.AppName(),
                              mailstrBuilder.ToString());  
                        }
                    }
                    catch (Exception ex)
                    {
                        // Parse or call exceptions are appended and mailed to BEIBEISetting's
                        // recipients.
                        cRets += ex.Message;
                        StringBuilder mailstrBuilder = new StringBuilder();
                        mailstrBuilder.AppendLine("<span>BEIBEI 运行SendGood方法时出错:");
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("出错信息:" + cRets);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("详细参数: ");
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("商城订单编号= " + cFromOrderID);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("其他参数: " + orderID);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("操作人:" + Environment.UserName);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("操作机号:" + Environment.MachineName);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("</span>");
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "F"),
                          Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "T"),
                          Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "C"),
                          "BEIBEI 运行SendGood方法时出错 " + Tools.Instance.AppName(),
                            mailstrBuilder.ToString());  
                    }
                }
                #endregion
                #region 苏宁自建标记发货 +else if (sSourceMark == "SUNING")   
                else if (sSourceMark == "SUNING")
                {
                    
                }
                #endregion
                #region 拼多多标记发货 +else if (sSourceMark == "PDD")     
                else if (sSourceMark == "PDD")
                {
                    // PDD hands the marketplace order, carrier code and waybill to
                    // PDDAPI.SendGoods. Nothing from that call is read here, so cRets stays empty
                    // and success is logged unless it throws.
                    string cShipCode = GetShipCodePDD(orderID);
                    UnionMallSync.PDD.PDDAPI.Instance.SendGoods(cFromOrderID, cShipCode, cSinvCode);                   
                }
                #endregion

                #region 阿里巴巴标记发货 +else if (sSourceMark == "1688")  
                else if (sSourceMark == "1688")
                {
                    try
                    {
                        // 1688 needs the order-entry ids first. It fetches the order detail, then
                        // sends the offline logistics request that lists those entries.
                        string cShipCode = GetShipCode1688(orderID);
                        IDictionary<string, string> formFields2 = new Dictionary<string, string>();
                        formFields2.Add("id", cFromOrderID);
                        formFields2.Add("needOrderEntries", "true");
                        // The detail reply stays in resultstr2, because it is read again if the
                        // send is refused.
                        string resultstr2 = Alibaba.AlibabaAPI.Instance.apiclick("param2/1/cn.alibaba.open/trade.order.detail.get", formFields2);
                        // A reply without orderModel.orderEntries makes this indexer or cast fail.
                        // The exception reaches the catch and is mailed.
                        JArray orderEntryList = (JArray)JObject.Parse(resultstr2)["orderModel"]["orderEntries"];
                        string sCrids = "";
                        // Collects tbId values into a comma-separated list and skips any value
                        // already present as text. Example: ids 501, 502, 501 give "501,502,".
                        // Because IndexOf matches substrings, an id such as 50 arriving after 501
                        // is skipped as well.
                        foreach (JObject jo1 in orderEntryList)
                        {
                            string cCrid = jo1["tbId"].ToString();
                            if (sCrids.IndexOf(cCrid) < 0)
                                sCrids = sCrids + cCrid + ",";
                        }                       
                        // Drops the trailing comma, so "501,502," becomes "501,502". An empty
                        // entry list leaves sCrids empty, and Substring(0, -1) throws
                        // ArgumentOutOfRangeException, which the catch reports.
                        sCrids = sCrids.Substring(0, sCrids.Length - 1);
                        IDictionary<string, string> formFields3 = new Dictionary<string, string>();
                        formFields3.Add("orderId", cFromOrderID);
                        formFields3.Add("orderEntryIds", sCrids);
                        formFields3.Add("tradeSourceType", "common");
                        // The carrier id comes from GetShipCode1688 and the waybill goes in
                        // logisticsBillNo.
                        formFields3.Add("logisticsCompanyId", cShipCode);
                        formFields3.Add("logisticsBillNo", cSinvCode);
                        // Both send times are the current local time in yyyy-MM-dd HH:mm:ss form.
                        formFields3.Add("gmtSystemSend", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        formFields3.Add("gmtLogisticsCompanySend", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        // resultstr1 is tested as text first and parsed as JSON afterwards.
                        string resultstr1 = Alibaba.AlibabaAPI.Instance.apiclick("param2/1/cn.alibaba.open/e56.logistics.offline.send", formFields3);
                        // These two replies mean the order can no longer be marked shipped, for
                        // example because its state changed. It is treated as already shipped if
                        // the detail fetched earlier lists a logistics company. Any other reply
                        // from the send call counts as success only with a success resultCode.
                        if (resultstr1.Contains("不允许操作")||resultstr1.Contains("订单状态已改变"))
                        {
                            // Missing logistics data or an empty list throws inside this try and
                            // leaves sCompanyName empty, which selects the error path.
                            string sCompanyName = "";
                            try
                            {
                                JArray orderLogisticsList = (JArray)JObject.Parse(resultstr2)["orderModel"]["logisticsOrderList"];
                                sCompanyName = orderLogisticsList[0]["logisticsCompany"]["companyName"].ToString();
                            }
                            catch (Exception)
                            {
                            }
                            // A known logistics company clears cRets, so the refusal is logged as
                            // success.
                            if (sCompanyName != "")
                            {
                                cRets = "";
                            }
                            else
                            {
                                // Otherwise the refusal reply is parsed. A resultCode other than
                                // success, compared without case, is appended and mailed.
                                JObject jrr = JObject.Parse(resultstr1);
                                if (jrr["resultCode"].ToString().ToUpper() != "success".ToUpper())
                                {
                                    cRets += resultstr1; 
                                    StringBuilder mailstrBuilder = new StringBuilder();
                                    mailstrBuilder.AppendLine("<span>1688 运行SendGood方法时出错:");
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("出错信息:" + resultstr1);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("详细参数: ");
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("商城订单编号= " + cFromOrderID);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("其他参数: " + orderID);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("操作人:" + Environment.UserName);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("操作机号:" + Environment.MachineName);
                                    mailstrBuilder.AppendLine("</br>");
                                    mailstrBuilder.AppendLine("</span>");
                                    // Recipients come from AlibabaSetting.UNION_MALL_ID.
                                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(UnionMallSync.Alibaba.AlibabaSetting.UNION_MALL_ID, "F"),
                                      Tools.Instance.GetEmailRole(UnionMallSync.Alibaba.AlibabaSetting.UNION_MALL_ID, "T"),
                                      Tools.Instance.GetEmailRole(UnionMallSync.Alibaba.AlibabaSetting.UNION_MALL_ID, "C"),
                                      "1688 运行SendGood方法时出错 " + Tools.Instance.AppName(),
                                        mailstrBuilder.ToString());  
                                }
                            }
                        }
                        else
                        {
                            // On the normal path, a non-success resultCode is appended to cRets
                            // but not mailed. A missing resultCode throws and goes to the catch.
                            JObject jrs = JObject.Parse(resultstr1);
                            if (jrs["resultCode"].ToString().ToUpper() != "success".ToUpper())
                            {
                                cRets += resultstr1;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the two calls or in parsing is appended to cRets and
                        // mailed.
                        cRets += ex.Message;
                        StringBuilder mailstrBuilder = new StringBuilder();
                        mailstrBuilder.AppendLine("<span>1688 运行SendGood方法时出错:");
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("出错信息:" + cRets);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("详细参数: ");
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("商城订单编号= " + cFromOrderID);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("其他参数: " + orderID);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("操作人:" + Environment.UserName);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("操作机号:" + Environment.MachineName);
                        mailstrBuilder.AppendLine("</br>");
                        mailstrBuilder.AppendLine("</span>");
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(UnionMallSync.Alibaba.AlibabaSetting.UNION_MALL_ID, "F"),
                          Tools.Instance.GetEmailRole(UnionMallSync.Alibaba.AlibabaSetting.UNION_MALL_ID, "T"),
                          Tools.Instance.GetEmailRole(UnionMallSync.Alibaba.AlibabaSetting.UNION_MALL_ID, "C"),
                          "1688 运行SendGood方法时出错 " + Tools.Instance.AppName(),
                          mailstrBuilder.ToString()); 
                    }
                }                
                #endregion

                #region Instance
                // Writes one process-log entry for the order, either success or the error text.
                if (cRets.Length == 0)
                {
                    try
                    {
                        // A failure to save the log is swallowed, so the return value stays as the
                        // branches set it.
                        OrderManager.Instance.SaveDTProcessLog("CN", "GIO", orderID, "自动发货成功!", "系统拉单", "N");
                    }
                    catch (System.Exception)
                    {
                    }
                }
                else
                {
                    try
                    {
                        // The logged message embeds the full cRets text after a fixed prefix.
                        OrderManager.Instance.SaveDTProcessLog("CN", "GIO", orderID, "自动发货错误!  错误信息:" + cRets, "系统拉单", "N");
                    }
                    catch (System.Exception)
                    {
                    }
                }
                #endregion
            }
            else
            {
                try
                {
                    // The message is assigned before the log call, so the return value is set even
                    // if logging throws.
                    cRets = "订单信息不完整或有Cache";                   
                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", orderID, "自动发货错误!  错误信息:订单信息不完整或有Cache", "系统拉单", "N");
                }
                catch (System.Exception)
                {
                }
            }
            // Returns the empty string on success, otherwise the error or incomplete-data text
            // gathered above.
            return cRets;
        }
    }
}
