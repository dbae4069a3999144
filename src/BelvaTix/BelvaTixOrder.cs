/*
 * Reports an order's payment to an external points gateway so the buyer's member code can earn
 * partner points. GotAPayment loads the order and hands it to AddPoints. AddPoints builds an XML
 * upload from the bill and the order properties and posts it. It then parses the reply, and for
 * each accepted transaction it stores a PNAPT property and a process-log entry. That stored PNAPT
 * value is what makes a later call for the same order stop before posting again.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Xml;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;

namespace UnionMallSync.BelvaTix
{
    public class BelvaTixOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Inserted as the PartnerCode of the generated ListOfPoints block.
        /// </summary>
        const string PARTNER_ID = "YOUR_PARTNER_ID";
        /// <summary>
        /// These ISyncOrder members have empty bodies, so calling them has no effect; only
        /// GotAPayment starts any work.
        /// </summary>
        public void SaveOrder()
        {
        }

        public void Download()
        {
        }

        public void Completed(string OrderID)
        {
        }

        public void Cancel()
        {
        }
        public void Cancel(string orderid)
        {
        }

        public void Refund()
        {
        }

        public void ClearSendGood()
        {
        }

        /// <summary>
        /// Entry point after payment; any exception from loading, posting or parsing is caught here
        /// and logged with the order ID instead of reaching the caller.
        /// </summary>
        public void GotAPayment(string OrderID)
        {
            try
            {
                OrderDS dsOrder = OrderManager.Instance.GetDSOrder(OrderID, Guid.Empty, "");
                // Points are added only when the lookup returns exactly one header row; zero or
                // several rows are only logged.
                if (dsOrder.OrderHeader.Count == 1)
                {
                    AddPoints(dsOrder);
                }
                else
                {
                    Log("合作方积分-没有找到该订单" + OrderID);
                }
            }
            catch (Exception ex)
            {
                Log("合作方积分" + OrderID + ex.Message);
            }
        }

        public void VerifyOrder(string OrderID)
        {
        }

   

        /// <summary>
        /// 增加积分
        /// </summary>
        /// <param name="orderDS">订单</param>
        void AddPoints(OrderDS orderDS)
        {
          // Fixed upload envelope in which only the {0} placeholder changes. Because it goes
          // through string.Format, any literal brace added to this text would make the later
          // Format call throw a FormatException.
          string soap= @"<?xml version=""1.0"" encoding=""GB2312""?>
            <PA_Upload>
            <version>1.0</version>
            <payloadID>1</payloadID>
            <timestamp>2008-10-28</timestamp>
            <signatureVersion>1.0</signatureVersion>
            <Header>
            <From>
            <Credential>
            <domain>paicdom</domain>
            <type>1</type>
            <Identity>
            <Id>11-26-0048</Id>
            <name>ZDL</name>
            <lastChangedTimestamp>2008-10-28</lastChangedTimestamp>
            </Identity>
            <ShareSecret/>
            <DigitalSignature>
            <type>1</type>
            <encoding>GB2312</encoding>
            </DigitalSignature>
            <CredentialMac>
            <body>body</body>
            <type>1</type>
            <algorithm>1</algorithm>
            <creationDate>2008-11-11</creationDate>
            <expirationDate>2011-11-11</expirationDate>
            </CredentialMac>
            </Credential>
            </From>
            <To>
            <Credential>
            <domain>paicdom</domain>
            <type>1</type>
            <Identity>
            <Id>11-11-1111</Id>
            <name>BelvaTix</name>
            <lastChangedTimestamp>2008-10-28</lastChangedTimestamp>
            </Identity>
            <ShareSecret/>
            <DigitalSignature>
            <type>1</type>
            <encoding>GB2312</encoding>
            </DigitalSignature>
            <CredentialMac>
            <body>body</body>
            <type>1</type>
            <algorithm>1</algorithm>
            <creationDate>2008-11-11</creationDate>
            <expirationDate>2011-11-11</expirationDate>
            </CredentialMac>
            </Credential>
            </To>
            <Sender>
            <Credential>
            <domain>paicdom</domain>
            <type>1</type>
            <Identity>
            <Id>11-26-0048</Id>
            <name>ZDL</name>
            <lastChangedTimestamp>2008-10-28</lastChangedTimestamp>
            </Identity>
            <ShareSecret/>
            <DigitalSignature>
            <type>1</type>
            <encoding>GB2312</encoding>
            </DigitalSignature>
            <CredentialMac>
            <body>body</body>
            <type>1</type>
            <algorithm>1</algorithm>
            <creationDate>2008-11-11</creationDate>
            <expirationDate>2011-11-11</expirationDate>
            </CredentialMac>
            </Credential>
            <UserAgent>11-26-0008</UserAgent>
            </Sender>
            <Path>
            <Node>
            <type>1</type>
            <itemDetailsRequired>Y</itemDetailsRequired>
            </Node>
            <Credential>
            <domain>paicdom</domain>
            <type>1</type>
            <Identity>
            <Id>11-26-0048</Id>
            <name>ZDL</name>
            <lastChangedTimestamp>2008-4-28</lastChangedTimestamp>
            </Identity>
            <ShareSecret/>
            <DigitalSignature>
            <type>1</type>
            <encoding>GB2312</encoding>
            </DigitalSignature>
            <CredentialMac>
            <body>body</body>
            <type>1</type>
            <algorithm>1</algorithm>
            <creationDate>2008-11-11</creationDate>
            <expirationDate>2011-11-11</expirationDate>
            </CredentialMac>
            </Credential>
            </Path>
            <OriginalDocument>
            <payloadID>1</payloadID>
            </OriginalDocument>
            </Header>
            <Message>
            <ErrorCode></ErrorCode>
            <ErrorMessage></ErrorMessage>
            </Message>
            <Request>
            <PropertySet>
            <SiebelMessage>
            <Method></Method>
            <PartnerCode></PartnerCode>
            <MemberCode></MemberCode>
            <MemCodeType></MemCodeType>
            <TransNum></TransNum>
            <BasePoints></BasePoints>
            <OrderID></OrderID>
            <PreTransDate></PreTransDate>
            <THTransDate></THTransDate>
            <ProductNum></ProductNum>
            <AttchAmount></AttchAmount>
            {0}
            <ListOfPoints>
            <BasePoints></BasePoints>
            <MemberCode></MemberCode>
            <MemCodeType></MemCodeType>
            <PartnerCode></PartnerCode>
            <ProductNum></ProductNum>
            <OrderId></OrderId>
            <MediumSource> </MediumSource>
            <TransDate></TransDate>
            <TransNum></TransNum>
            <MemberName></MemberName>
            <AttchAmount></AttchAmount>
            </ListOfPoints>
            </SiebelMessage>
            </PropertySet>
            </Request>
            </PA_Upload>
            ";
            // One points record per order. The placeholders are {0} partner code, {1} member code,
            // {2} transaction number, {3} amount, {4} date and {5} order ID.
            string template = @"
            <ListOfPoints>
            <BasePoints>{3}</BasePoints>
            <MemberCode>{1}</MemberCode>
            <MemCodeType>3</MemCodeType>
            <PartnerCode>{0}</PartnerCode>
            <ProductNum>0902131</ProductNum>
            <OrderId>{5}</OrderId>
            <MediumSource> </MediumSource>
            <TransDate>{4}</TransDate>
            <TransNum>{2}</TransNum>
            <MemberName></MemberName>
            <AttchAmount></AttchAmount>
            </ListOfPoints>";//order template
            StringBuilder sb = new StringBuilder();
            //获取参数
            string orderid = "";
            string total = "";
            string date = "";
            string transNum = "";
            string mem= "";
            
            // Without exactly one header and one bill row, sb stays empty and the envelope is
            // still posted with nothing inserted at {0}.
            if (orderDS.OrderHeader.Count == 1 && orderDS.Bill.Count == 1)
            {
                orderid = orderDS.OrderHeader[0].OrderID;
                // Shipping is excluded from the points amount; e.g. 120.50 total minus 10 shipping
                // gives "110.5", 100 gives "100.0", and 12.345 rounds to "12.35".
                total = (orderDS.Bill[0].BillTotalAmount - orderDS.Bill[0].ShippingCost).ToString("0.0#");
                date = orderDS.OrderHeader[0].PaymentDateTime.ToString("yyyy-MM-dd");
                // Orders whose pay method is PAN (compared case-insensitively) end here without
                // any request being sent.
                if (orderDS.Bill[0].PayMethodID.ToUpper() == "PAN")
                {
                    Log(orderid + "合作方积分-非现金支付不能积分");
                    return;
                }
                // A payment date that formats as 1980-01-01 is replaced by the order's creation
                // date.
                if (date == "1980-01-01")
                {
                    date = orderDS.OrderHeader[0].CreateDateTime.ToString("yyyy-MM-dd");
                }
                // Appends the current time to the order ID, e.g. order 2024010112345678 at
                // 14:05:09 gives 2024010112345678140509. The reply's TransNum is cut back to its
                // first 16 characters further down to find the order again.
                transNum = orderid+DateTime.Now.ToString("HHmmss");
               
                // The PNMBR property holds the member code; if it is absent, no ListOfPoints block
                // is built.
                OrderDS.OrderPropertyRow propertyRow = orderDS.OrderProperty.FindByOrderIDKey(orderid, "PNMBR");
                if (propertyRow != null)
                {
                    mem = propertyRow.Value.Trim();
                    OrderDS.OrderPropertyRow propertyRowIsUsed=orderDS.OrderProperty.FindByOrderIDKey(orderid, "PNAPT");
                    // A non-blank PNAPT property marks the order as already uploaded, which stops
                    // a second upload for the same order.
                    if(propertyRowIsUsed==null|| propertyRowIsUsed.Value.Trim() == string.Empty)
                    {
                        // String fields are XML-escaped so characters such as < or & in them
                        // cannot break the document; the amount and date are formatted values and
                        // are inserted as they are.
                        sb.AppendFormat(template,PARTNER_ID, SecurityElement.Escape(mem), SecurityElement.Escape(transNum), total, date, SecurityElement.Escape(orderid));
                    }
                    else
                    {
                        Log(orderid + "合作方积分已经上传过");
                        return;
                    }
                }  
            }
            // Places the built block, or an empty string, where {0} sits in the envelope.
            soap = string.Format(soap, sb.ToString());
            Encoding encoding = Encoding.GetEncoding("utf-8");

            //将需要发送的数据转为字节数组

            byte[] data = encoding.GetBytes(soap);
            HttpRequestT http = new HttpRequestT();
            http._path = Properties.Settings.Default.BelvaTix;
            http.__Uri__ = "https://points-gateway.example/invoke/wm.tn/receive?";
            http.__Method__ = "POST";
            http.mybytes = data;
            // OpenRequest returns a status text; a non-empty one is logged, but the reply is still
            // read afterwards.
            string status = http.OpenRequest();
            if (status != "")
            {
                Log(status);
            }
            string html = http.HtmlDocument;
            // An empty reply ends the method with nothing saved, so the order can be uploaded
            // again on a later call.
            if (html.Trim() == string.Empty)
            {
                return;
            }
            XmlDocument xd = new XmlDocument();
            // With no resolver, the parser does not fetch DTDs or external entities named in the
            // reply.
            xd.XmlResolver = null;
            html = html.Replace("\n", "");
            html = html.Replace("\r", "");
            xd.LoadXml(html);

            // The reply's root must be PropertySet. Otherwise SelectSingleNode returns null, and
            // the resulting exception is caught in GotAPayment.
            XmlNodeList nodelist = xd.SelectSingleNode("PropertySet").ChildNodes;
            string errecode = "";
            string errstr = "";
            List<string> trNeedToResaveList = new List<string>();
            foreach (XmlNode node in nodelist)
            {
                // The cast assumes every child of PropertySet is an element. LoadXml drops
                // whitespace-only text by default, so the indentation between elements causes no
                // failure here.
                XmlElement ele = (XmlElement)node;
                //错误代码 
                if (ele.Name == "SiebelMessage")
                {
                    XmlNodeList sblelist = ele.ChildNodes;
                    foreach (XmlNode sblenode in sblelist)
                    {
                        switch (sblenode.Name)
                        {
                            // Each returned ListOfPoints carries its own result code, message and
                            // echoed transaction number.
                            case "ListOfPoints":
                                XmlNodeList sblenodechilds = sblenode.ChildNodes;
                                string scContent = "";
                                string scErrMessage = "";
                                string trNum = "";
                                foreach (XmlNode scnode in sblenodechilds)
                                {
                                    switch (scnode.Name)
                                    {
                                        case "SerrorCode":
                                            scContent = scnode.InnerText.Trim();
                                            break;
                                        case "SerrorMsg":
                                            scErrMessage = scnode.InnerText.Trim();
                                            break;
                                        case "TransNum":
                                            trNum = scnode.InnerText.Trim();
                                            break;
                                    }
                                   
                                }
                                // Only records with item code 00 are queued for saving; other
                                // records log their code and message.
                                if (scContent == "00")
                                {
                                    trNeedToResaveList.Add(trNum);

                                }
                                else
                                {

                                    Log(scContent + scErrMessage);
                                }
                    
                                break;
                            // The overall result code, which must also be 00 before any queued
                            // record is saved.
                            case "ErrorCode":
                                errecode = sblenode.InnerText;
                                break;
                            case "ErrorMessage":
                                errstr = sblenode.InnerText;
                                break;

                        }
                    }
                }
            }
            // Both conditions are needed: an overall 00 with no accepted items saves nothing, and
            // accepted items are ignored if the overall code is not 00.
            if (errecode =="00"&&trNeedToResaveList.Count !=0)
            {
                foreach (string tr in trNeedToResaveList)
                {
                    //需要截到16位字符串
                    OrderManager.Instance.SaveOrderPropertye(tr.Substring(0, 16), "PNAPT",tr);
                    // Writes to the process log for the same 16-character order ID, after the
                    // PNAPT value is saved.
                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", tr.Substring(0, 16), "已经增加合作方积分", "系统记录", "");
                }
            }
            // Runs on every path that reaches this point, successful or not, logging the overall
            // code and message from the reply.
            Log(errecode + errstr);
        }
    }
}
