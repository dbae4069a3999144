/*
 * Copies a pulled marketplace order into existing local order records. SaveOrderHead loads the
 * header row. It then builds an address, a contact and a receiver that links both, and fills
 * header fields. Next it writes per-site order properties and log entries, and last it calls the
 * three-argument SaveBill for amounts and pay method. For four fixed buyer accounts the address,
 * contact and receiver methods return preset GUIDs and insert no rows. When a city, district or
 * pay method cannot be matched, the order gets the wrongMark property with the current time and an
 * error log line, and the city and district cases can also send an HTML mail when the
 * SendEmailStat setting is Y.
 */
using System;
using System.Linq;
using System.Text;
using Tiger.EShop.Entity;
using OrderDSTableAdapters = Tiger.EShop.Entity.OrderDSTableAdapters;
using AddressDSTableAdapters = Tiger.EShop.Entity.AddressDSTableAdapters;
using ContactDSTableAdapters = Tiger.EShop.Entity.ContactDSTableAdapters;
using ReceiverDSTableAdapters = Tiger.EShop.Entity.ReceiverDSTableAdapters;
using System.Configuration;
using System.Data;
using UnionMallBll;
using Tiger.EShop.BusinessLogic;
namespace UnionMallSync
{
    /// <summary>
    /// 拉单
    /// </summary>
    public partial class OrderController:Handler
    {
        /// <summary>
        /// 保存订单抬头
        /// </summary>
        /// <param name="order">Order对象</param>
        /// <param name="orderID">订单ID</param>
        /// <param name="site">商城名</param>
        /// <param name="market">国家</param>
        private void SaveOrderHead(Order order, string orderID, string site, string market)
        {
            // The header row must already exist; this method only updates it. With no row, nothing
            // is saved for the order: no address, contact, receiver, properties or bill.
            OrderDS.OrderHeaderDataTable dt = OrderManager.Instance.GetDTOrderHeader(orderID);
            if (dt.Count > 0)
            {
                //保存昵称
                if (!string.IsNullOrEmpty(order.buyer_name))
                {
                    // The nickname goes both to the process log and to the UNAME property, and
                    // only when buyer_name is non-empty.
                    OrderManager.Instance.SaveDTProcessLog_system(market, "GIO", orderID, "顾客昵称:" + order.buyer_name, "系统拉单", "N",-1);
                    OrderManager.Instance.SaveOrderPropertye(orderID, "UNAME", order.buyer_name);
                }
                //保存地址 联系人信息 收件人信息
                Guid RGUID = SaveReceiver(order, SaveAdress(order, orderID, market), SaveContact(order, orderID.Substring(3, 2)));
                //设置GIFTERMessage
                string remark = order.buyerRemark.Replace(" ", String.Empty).Trim();
                // buyerRemark must not be null here. All spaces are removed before measuring. A
                // 350-character remark keeps its first 299 characters, and one of exactly 300 also
                // drops to 299.
                dt[0].GiftMessage = remark.Length >= 300 ? remark.Substring(0, 299) : remark;
                // buyer_uin is trimmed and stored as the header e-mail. The same value picks the
                // preset accounts in the address, contact and receiver methods.
                dt[0].UserEMail = order.buyer_uin.Trim();
                // DateTime.Parse uses the current culture. A time string it cannot read throws
                // here, after the address, contact and receiver rows have already been inserted,
                // and the header update below does not happen.
                dt[0].CreateDateTime = DateTime.Parse(order.create_time.Trim());
                dt[0].PaymentDateTime = DateTime.Parse(order.pay_time.Trim());
                // RGUID comes from arguments evaluated left to right: SaveAdress runs first, then
                // SaveContact with characters 3–4 of orderID as its market, then SaveReceiver
                // links both results. One receiver serves as both goods and bill receiver.
                dt[0].GoodsReceiverGUID = RGUID;
                dt[0].BillReceiverGUID = RGUID;
                // The adapter writes the modified header row back; property writes and the bill
                // follow only after this succeeds.
                OrderDSTableAdapters.OrderHeaderTableAdapter bta = new OrderDSTableAdapters.OrderHeaderTableAdapter();
                bta.Update(dt);


                // Every site test upper-cases site, so site codes match regardless of case. This
                // first chain picks exactly one CFROM value, and one site code also gets SFROM set
                // to the raw site string.
                if (site.ToUpper() == "YOULE")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "CFROM", "ULECHINA");
                }
                else if (site.ToUpper() == "BUYQQ")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "SFROM", site);
                    OrderManager.Instance.SaveOrderPropertye(orderID, "CFROM", "PAIPAI");
                }
                else
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "CFROM", site);
                }
                // Level is set by independent if blocks rather than one chain, so each site code
                // reaches only its own block. Sites that match none get no Level property.
                if (site.ToUpper() == "PAIPAI")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "106");
                }
                if (site.ToUpper() == "TAOBAO")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "105");
                }
                // An order from this site that carries ErrorMsg is flagged, keeps the message and
                // is put on hold with an HBACK timestamp. Its log line uses the fixed market "CN",
                // not the market argument.
                if (site.ToUpper() == "TAOBAO"&&!string.IsNullOrEmpty(order.ErrorMsg))
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "TBOVR", "Y");//淘宝异常订单
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Error", order.ErrorMsg);//错误原因
                    OrderManager.Instance.SaveOrderPropertye(orderID, "HBACK", System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));//挂起

                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", orderID, "异常订单:" + order.ErrorMsg, "系统拉单", "N");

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
                    // For this site the Level depends on the upper-cased market, and GB and UK get
                    // different codes. A market outside these four sets no Level.
                    if (market.ToUpper() == "GB")
                    {
                        OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "118");
                    }
                    else if (market.ToUpper() == "AU")
                    {
                        OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "119");
                    }
                    else if (market.ToUpper() == "UK")
                    {
                        OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "122");
                    }
                    else if (market.ToUpper() == "DE")
                    {
                        OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "123");
                    }
                }
                if (site.ToUpper() == "REDBABY")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "120");
                }
                // This site always receives a DDCOD property, Y or N, taken from the DangdangCOD
                // flag.
                if (site.ToUpper() == "DANGDANG")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "112");
                    //当当货到付款配送方式判断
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
                if (site.ToUpper() == "LASHOU")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "126");
                    // The city test is an exact string comparison, so a city name with extra
                    // characters falls to the else branch and gets the other SLEXP value.
                    if (order.city == "广州") OrderManager.Instance.SaveOrderPropertye(orderID, "SLEXP", "SFE");
                    else OrderManager.Instance.SaveOrderPropertye(orderID, "SLEXP", "FKD");
                }
                if (site.ToUpper() == "NUOMI")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "SLEXP", "EMS");
                }
                if (site.ToUpper() == "RALVATRA100")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "127");
                    // RALVATRA100 reads the same DangdangCOD flag. On COD it also stores the amount
                    // as YDAMT, using CodPrice.ToString() in the current culture.
                    if (order.DangdangCOD)
                    {
                        // Each branch writes YDCOD plus one log line. Only the COD branch adds
                        // YDAMT and a second log line carrying the amount.
                        OrderManager.Instance.SaveOrderPropertye(orderID, "YDCOD", "Y");
                        OrderManager.Instance.SaveDTProcessLog_system("CN", "GIO", orderID, 
                            site + "设置使用星辰快递货到付款", "系统拉单", "N", -1);


                        OrderManager.Instance.SaveOrderPropertye(orderID, "YDAMT", order.CodPrice.ToString());

                        OrderManager.Instance.SaveDTProcessLog_system("CN", "GIO", orderID,
                            site + "设置货到付款金额为"+order.CodPrice.ToString(), "系统拉单", "N", -1);
                    }
                    else
                    {
                        OrderManager.Instance.SaveOrderPropertye(orderID, "YDCOD", "N");
                        OrderManager.Instance.SaveDTProcessLog_system("CN", "GIO", orderID,
                        site + "设置使用星辰快递", "系统拉单", "N", -1);
                    }

                    
                }
                // The excluded buyer account is also one of the four preset accounts in
                // SaveAdress, SaveContact and SaveReceiver.
                if (site.ToUpper() == "YIHAODIAN" && order.buyer_uin != @"YIHAODIAN@e-selbevo.com")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "Level", "139");
                    OrderManager.Instance.SaveOrderPropertye(orderID, "YHDID", order.eshopOrderID);
                    OrderManager.Instance.SaveOrderPropertye(orderID, "SAREA", "YIHAODIAN");
                }
                // For VELRETRA, only the one fixed buyer account is marked with SFROM TELDATIX.
                if (site.ToUpper() == "VELRETRA"&&order.buyer_uin==@"JALRELOR@e-selbevo.com")
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, "SFROM", "TELDATIX");
                }
                
                //是否需要挂起
                if (order.ReturnOrder)
                {
                    // A return order is put on hold with the current time. An error-flagged order
                    // from the block above can have HBACK written a second time here.
                    OrderManager.Instance.SaveOrderPropertye(orderID, "HBACK", System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                }
                //商城订单号
                OrderManager.Instance.SaveOrderPropertye(orderID, "CREFE", order.deal_code.Trim());
                //是否支付宝支付
                if (!string.IsNullOrEmpty(order.alyPayID))
                {
                    // The payment ID is stored under the AliapyID key. For one site code, an ID
                    // whose two leading characters from Left are 11 or 21 also sets SFROM.
                    OrderManager.Instance.SaveOrderPropertye(orderID, AliapyID, order.alyPayID);
                    if (site.ToUpper() == "VJIA")
                    {
                        if (Tiger.Common.SystemFunction.Left(order.alyPayID, 2) == "11" || Tiger.Common.SystemFunction.Left(order.alyPayID, 2) == "21")
                        {
                            OrderManager.Instance.SaveOrderPropertye(orderID, "SFROM", "VANCL");
                        }
                    }
                }

                // Every imported order gets this log line with the site and deal code, whether or
                // not any property block matched.
                OrderManager.Instance.SaveDTProcessLog_system(market, "GIO", orderID, site + "订单:" + order.deal_code, "系统拉单", "N",-1);



                // With a buyer remark, two site codes log order.Remark as a notice passed with Y
                // and the buyer remark with N. Two other codes log the buyer remark with Y, and
                // all remaining sites log it with N.
                if (!string.IsNullOrEmpty(order.buyerRemark))
                {
                    if (site.ToUpper() == "YOULE" || site.ToUpper() == "DANGDANG" || site.ToUpper() == "JINGDONG" || site.ToUpper() == "EBAY")
                    {
                        if (site.ToUpper() == "DANGDANG" || site.ToUpper() == "JINGDONG")
                        {
                            OrderManager.Instance.SaveDTProcessLog(market, "GIO", orderID, "注意事项:" + order.Remark, "系统拉单", "Y");
                            OrderManager.Instance.SaveDTProcessLog(market, "GIO", orderID, "顾客备注:" + order.buyerRemark, "系统拉单", "N");
                        }
                        else
                        {
                            OrderManager.Instance.SaveDTProcessLog(market, "GIO", orderID, "顾客备注:" + order.buyerRemark, "系统拉单", "Y");
                        }
                    }
                    else
                    {
                        OrderManager.Instance.SaveDTProcessLog(market, "GIO", orderID, "顾客备注:" + order.buyerRemark, "系统拉单", "N");
                    }
                }
                //保存Bill
                SaveBill(order, orderID, market);
            }
        }

        /// <summary>
        /// 保存订单支付信息
        /// </summary>
        /// <param name="order"></param>
        /// <param name="orderID"></param>
        private void SaveBill(Order order, string orderID)
        {            
            // Works like the three-argument overload, but derives the market from characters 3–4
            // of orderID and the log prefix from its first three characters instead of the fixed
            // "GIO". For example, an ID beginning "GIOCN" gives "CN" and "GIO".
            OrderDS.BillDataTable dtBill = OrderManager.Instance.GetDTBillWithOutMergeOrder(orderID);
            if (dtBill.Count > 0)
            {                
                // Total, freight and coupon amounts are copied as-is from the order onto the first
                // bill row; other bill rows for the order are left alone.
                dtBill[0].BillTotalAmount = order.totalCash;
                dtBill[0].ShippingCost = order.freight;
                dtBill[0].CouponAmount = order.cuponfee;
                // The coupon log line is written only for a positive coupon amount; zero or
                // negative values are stored but not logged.
                if (order.cuponfee > 0)
                {
                    OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "使用联合商城现金券 金额为：" + order.cuponfee, "系统拉单", "N");
                }

                string PayMethodID = string.Empty;
                var dv = OrderManager.Instance.GetDTPayMethods(orderID.Substring(3, 2));
                // Takes the first pay method whose Name contains the trimmed description, so table
                // order decides between several matches. An empty description matches the first
                // row, because Contains("") is true.
                foreach (OrderDS.PayMethodRow dr in dv)
                {
                    if (dr.Name.Contains(order.dealPayTypeDesc.Trim()))
                    {
                        PayMethodID = dr.PayMethodID;
                        break;
                    }
                }
                // With no match, PayMethodID stays empty, the order is marked with wrongMark, and
                // the empty value is still written to the bill below.
                if (PayMethodID == string.Empty)
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, wrongMark, DateTime.Now.ToString());
                    OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "找不到支付方式，原信息：" + order.dealPayTypeDesc.Trim(), "拉单错误", "N");
                }
                dtBill[0].PayMethodID = PayMethodID;
                OrderDSTableAdapters.BillTableAdapter bta = new OrderDSTableAdapters.BillTableAdapter();
                bta.Update(dtBill);
            }

        }

        /// <summary>
        /// 保存订单支付信息
        /// </summary>
        /// <param name="order"></param>
        /// <param name="orderID"></param>
        private void SaveBill(Order order, string orderID,string market)
        {
            // Only the first bill row is updated. With no bill row, the header has already been
            // saved but no amounts or pay method are written.
            OrderDS.BillDataTable dtBill = OrderManager.Instance.GetDTBillWithOutMergeOrder(orderID);
            if (dtBill.Count > 0)
            {
                dtBill[0].BillTotalAmount = order.totalCash;
                dtBill[0].ShippingCost = order.freight;
                dtBill[0].CouponAmount = order.cuponfee;
                if (order.cuponfee > 0)
                {
                    // The coupon log uses the caller's market and the fixed "GIO" prefix, unlike
                    // the other overload.
                    OrderManager.Instance.SaveDTProcessLog(market, "GIO", orderID, "使用联合商城现金券 金额为：" + order.cuponfee, "系统拉单", "N");
                }

                string PayMethodID = string.Empty;
               
                // Pay methods are loaded for the given market, so the same description can resolve
                // to different IDs in different markets.
                var dv = OrderManager.Instance.GetDTPayMethods(market);
                foreach (OrderDS.PayMethodRow dr in dv)
                {
                    // Same rule as the other overload: first row whose Name contains the trimmed
                    // description, and a null dealPayTypeDesc throws.
                    if (dr.Name.Contains(order.dealPayTypeDesc.Trim()))
                    {
                        PayMethodID = dr.PayMethodID;
                        break;
                    }
                }
                // An unmatched description leaves PayMethodID empty. The bill is still updated
                // with that empty value after the error property and log are written.
                if (PayMethodID == string.Empty)
                {
                    OrderManager.Instance.SaveOrderPropertye(orderID, wrongMark, DateTime.Now.ToString());
                    OrderManager.Instance.SaveDTProcessLog(market, "GIO", orderID, "找不到支付方式，原信息：" + order.dealPayTypeDesc.Trim(), "拉单错误", "N");
                }
                dtBill[0].PayMethodID = PayMethodID;
                OrderDSTableAdapters.BillTableAdapter bta = new OrderDSTableAdapters.BillTableAdapter();
                bta.Update(dtBill);
            }

        }

        /// <summary>
        /// 1、保存地址到联合商城     
        /// </summary>
        /// <param name="order"></param>
        /// <param name="orderID"></param>
        /// <returns>AddressID</returns>
        private Guid SaveAdressBysite(Order order, string orderID, string site = "")
        {
            // The four fixed buyer accounts return the same preset address GUIDs as SaveAdress,
            // and no row is inserted for them.
            if (order.buyer_uin == @"Vjia@e-selbevo.com")
            {
                return new Guid("06BE1D45-A55C-4E88-803D-98A536CD6346");
            }
            else if (order.buyer_uin == @"YIHAODIAN@e-selbevo.com")
            {
                return new Guid("B97CA7E7-B677-48F4-ACA1-4BA26CBEF8C6");
            }
            else if (order.buyer_uin == @"M18@e-selbevo.com")
            {
                return new Guid("14A69FDB-E6A2-4F76-AC21-B00E7FA4DAF1");
            }
            else if (order.buyer_uin == @"amazon@selbevo.com.cn")
            {
                return new Guid("385A1C5C-7AB0-4988-81A5-483132D6E1C0");
            }
            else
            {
                //保存地址
                Guid AddressID = Guid.NewGuid();
                // A new Address row keyed by a fresh GUID. CityID is assigned only when a city is
                // resolved below.
                AddressDS.AddressDataTable dtAddress = new AddressDS.AddressDataTable();
                AddressDS.AddressRow drAddress = dtAddress.NewAddressRow();
                drAddress.AddressID = AddressID;
                AddressDS addressDs = AddressLogicManager.Instance.GetDSEntireCountriesProvincesAndCities();
                int cityID = 0;
                int distID = 0;
                #region 修改地址省市匹配规则
                // Single quotes in the province become spaces before lookup, and the cleaned value
                // is written back onto the order object.
                if (order.province != null) order.province = order.province.Replace("'", " ");


                //算法相同则分开
                if (order.city != null)
                {
                    // Orders whose market (characters 3–4 of orderID) is neither CN nor TW, or
                    // whose buyer account contains the fixed suffix, use GetCityIDByCountry. CN
                    // and TW orders without that suffix use GetAddressID, the only path that can
                    // yield a district ID.
                    if (orderID.Substring(3, 2).ToUpper() != "CN" && orderID.Substring(3, 2).ToUpper() != "TW" ||
                        order.buyer_uin.Contains("_lazada@selbevo.com.cn"))
                    {
                        string city_id_1 = string.Empty;
                        // When receive_addr contains a space, the first word is used as an
                        // extra city key only when it is exactly 2 characters long.
                        if (order.receive_addr.IndexOf(" ") >= 0 && order.receive_addr.Substring(0, order.receive_addr.IndexOf(" ")).Trim().Length == 2)
                        {
                            // Example: an address "AB 12 Main" gives the extra key "AB". An
                            // address "ABC 12 Main" has a three-character first word, so the key
                            // stays empty. An address with no space gives an empty key.
                            city_id_1 = order.receive_addr.Substring(0, order.receive_addr.IndexOf(" ")).Trim();
                        }
                        cityID = UMOrderBLL.Instance.GetCityIDByCountry(order.province, order.city, city_id_1);
                    }
                    else
                    {
                        // GetAddressID returns a table, and only its first row is read. An empty
                        // table or non-numeric cityid or distid values throw inside the try and
                        // are swallowed, leaving both IDs at 0.
                        DataTable dt = UMOrderBLL.Instance.GetAddressID(orderID.Substring(3, 2).ToUpper(), order.receive_addr, order.province, order.city, order.district);
                        try
                        {
                            cityID = int.Parse(dt.Rows[0]["cityid"].ToString());
                            distID = int.Parse(dt.Rows[0]["distid"].ToString());
                        }
                        catch
                        {
                        }
                    }
                   
                }
                #endregion
                // cityID stays 0 when order.city is null, when no lookup matches, or when parsing
                // fails. CityID is then left unset on the row, but the address is still inserted
                // below.
                if (cityID==0)//解决中英文没有城市问题
                {
                    //如果找不到写入错误日志
                    //没有市ID 没有详细地址，需要接口发送邮件
                    {
                        OrderManager.Instance.SaveOrderPropertye(orderID, wrongMark, DateTime.Now.ToString());
                        OrderManager.Instance.SaveDTProcessLog("CN", "GIO", orderID, "找不到城市，原信息：" + order.receive_addr.Trim(), "拉单错误", "N");
                        // One site code gets an extra log line saying the order is paid and its
                        // status should be updated directly.
                        if (site.ToUpper()=="PDD")
                        {
                            OrderManager.Instance.SaveDTProcessLog("CN", "GIO", orderID, "拼多多订单已支付 请直接更新订单状态" + order.receive_addr.Trim(), "拉单错误", "N");
                        }
                        
                        // Mail goes out only when the SendEmailStat setting is exactly "Y"; a
                        // missing setting reads as null and sends nothing.
                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            System.Text.StringBuilder sb = new System.Text.StringBuilder();
                            // The body is an HTML fragment with </br> separators. It carries the
                            // deal code, order ID, raw address, and the Windows user and machine
                            // running the sync.
                            sb.AppendLine("<span>拉单错误:");
                            sb.AppendLine("</br>");
                            sb.AppendLine("商城订单:" + order.deal_code);
                            sb.AppendLine("</br>");
                            sb.AppendLine("订单:" + orderID);
                            sb.AppendLine("</br>");
                            sb.AppendLine("找不到城市，原信息： " + order.receive_addr.Trim());

                            sb.AppendLine("</br>");
                            if (site.ToUpper()=="PDD")
                            {
                                sb.AppendLine("拼多多订单已支付 请直接更新订单状态");
                                sb.AppendLine("</br>");
                            }
                            sb.AppendLine("操作人:" + System.Environment.UserName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            // From, To and CC come from GetEmailRole with the ORDER role and F, T
                            // and C. The subject appends the application name.
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("ORDER", "F"), Tools.Instance.GetEmailRole("ORDER", "T"), Tools.Instance.GetEmailRole("ORDER", "C"), "拉单错误 " + Tools.Instance.AppName(), sb.ToString());
                        }
                    }
                }
                else
                {
                    drAddress.CityID = cityID;
                }
                // receive_postcode and receive_addr are trimmed and must not be null. They are
                // stored whether or not a city was found.
                drAddress.PostCode = order.receive_postcode.Trim();
                drAddress.DetailAddress = order.receive_addr.Trim();                
                dtAddress.Rows.Add(drAddress);
                AddressDSTableAdapters.AddressTableAdapter addressTA = new AddressDSTableAdapters.AddressTableAdapter();
                // The address row is inserted even with no CityID, so the returned ID always
                // points to a saved row.
                addressTA.Update(dtAddress);
                //区划
                AddressDS.AddressDistrictDataTable dtDistrict = new AddressDS.AddressDistrictDataTable();
                AddressDS.AddressDistrictRow drDis = dtDistrict.NewAddressDistrictRow();
                drDis.AddressID = AddressID;
                // A district row is inserted only with a non-zero distID, which only the
                // GetAddressID path can produce. Otherwise nothing is added and no error is raised
                // for the district.
                if (distID == 0)
                {


                }
                else
                {
                    drDis.DistrictID = distID;
                    dtDistrict.Rows.Add(drDis);
                    AddressDSTableAdapters.AddressDistrictTableAdapter daDis = new AddressDSTableAdapters.AddressDistrictTableAdapter();
                    daDis.Update(dtDistrict);
                }

                // The caller receives the new address GUID for linking to a receiver.
                return AddressID;
            }
        }

        /// <summary>
        /// 1、保存地址到联合商城     
        /// </summary>
        /// <param name="order"></param>
        /// <param name="orderID"></param>
        /// <returns>AddressID</returns>
        private Guid SaveAdress(Order order, string orderID, string market)
        {
            // The same four buyer accounts get fixed address GUIDs, identical to SaveAdressBysite,
            // and no address row is created.
            if (order.buyer_uin == @"Vjia@e-selbevo.com")
            {
                return new Guid("06BE1D45-A55C-4E88-803D-98A536CD6346");
            }
            else if (order.buyer_uin == @"YIHAODIAN@e-selbevo.com")
            {
                return new Guid("B97CA7E7-B677-48F4-ACA1-4BA26CBEF8C6");
            }
            else if (order.buyer_uin == @"M18@e-selbevo.com")
            {
                return new Guid("14A69FDB-E6A2-4F76-AC21-B00E7FA4DAF1");
            }
            else if (order.buyer_uin == @"amazon@selbevo.com.cn")
            {
                return new Guid("385A1C5C-7AB0-4988-81A5-483132D6E1C0");
            }
            else
            {
                //保存地址
                Guid AddressID = Guid.NewGuid();
                AddressDS.AddressDataTable dtAddress = new AddressDS.AddressDataTable();
                AddressDS.AddressRow drAddress = dtAddress.NewAddressRow();
                drAddress.AddressID = AddressID;
                // The full country, province, city and district dataset is loaded, and the City
                // and District tables are scanned linearly below.
                AddressDS addressDs = AddressLogicManager.Instance.GetDSEntireCountriesProvincesAndCities();
                int cityID = 0;
                // A province containing this fixed name maps straight to preset city ID 2292 and
                // skips the city scan. The district step later leaves its district at 0.
                if (!string.IsNullOrEmpty(order.province) && order.province.Contains("香港"))
                {
                    cityID = 2292;
                }
                else
                {
                    // Takes the first City row whose LocalName plus "市" contains the trimmed
                    // order.city. With LocalName "Foo", both "Foo" and "Foo市" match. An empty city
                    // matches the first row, and a null city throws.
                    foreach (AddressDS.CityRow row in addressDs.City)
                    {
                        if ((row.LocalName + "市").Contains(order.city.Trim()))
                        {
                            cityID = row.CityID;
                            break;
                        }
                    }
                }
                // When no city matched, GB and AU share one fallback CityID and UK and DE each get
                // their own. The market is compared case-sensitively here, unlike SaveOrderHead.
                // Only the row is set: the local cityID stays 0.
                if (cityID == 0)//解决中英文没有城市问题
                {
                    if (market.Equals("GB") || market.Equals("AU"))
                    {
                        drAddress.CityID = 2344;
                    }
                    else if (market.Equals("UK"))
                    {
                        drAddress.CityID = 2414;
                    }
                    else if (market.Equals("DE"))
                    {
                        drAddress.CityID = 2358;
                    }
                    else
                    {
                        // Markets without a fallback get the error property, a log line and an
                        // optional mail. The address is still inserted without a CityID.
                        OrderManager.Instance.SaveOrderPropertye(orderID, wrongMark, DateTime.Now.ToString());
                        OrderManager.Instance.SaveDTProcessLog(market, "GIO", orderID, "找不到城市，原信息：" + order.receive_addr.Trim(), "拉单错误", "N");
                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            System.Text.StringBuilder sb = new System.Text.StringBuilder();
                            sb.AppendLine("<span>拉单错误:");
                            sb.AppendLine("</br>");
                            sb.AppendLine("商城订单:" + order.deal_code);
                            sb.AppendLine("</br>");
                            sb.AppendLine("订单:" + orderID);
                            sb.AppendLine("</br>");
                            sb.AppendLine("找不到城市，原信息： " + order.receive_addr.Trim());

                            sb.AppendLine("</br>");
                            sb.AppendLine("操作人:" + System.Environment.UserName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("ORDER", "F"), Tools.Instance.GetEmailRole("ORDER", "T"), Tools.Instance.GetEmailRole("ORDER", "C"), "拉单错误 " + Tools.Instance.AppName(), sb.ToString());
                        }
                    }
                }
                else
                {
                    drAddress.CityID = cityID;
                }
                drAddress.PostCode = order.receive_postcode.Trim();
                drAddress.DetailAddress = order.receive_addr.Trim();
                dtAddress.Rows.Add(drAddress);
                AddressDSTableAdapters.AddressTableAdapter addressTA = new AddressDSTableAdapters.AddressTableAdapter();
                addressTA.Update(dtAddress);
                //区划

                if (market != "GB" && market != "AU")
                {
                    AddressDS.AddressDistrictDataTable dtDistrict = new AddressDS.AddressDistrictDataTable();
                    AddressDS.AddressDistrictRow drDis = dtDistrict.NewAddressDistrictRow();
                    drDis.AddressID = AddressID;
                    int districtID = 0;

                    // For the fixed province, districtID stays 0. Because cityID is then 2292, the
                    // error branch below is skipped and no district row is written.
                    if (!string.IsNullOrEmpty(order.province) && order.province.Contains("香港"))
                    {
                        districtID = 0;
                    }
                    else
                    {
                        // With cityID 0 (including UK and DE fallbacks, where only the row got a
                        // CityID) the search runs across every district in the dataset.
                        foreach (AddressDS.DistrictRow row in addressDs.District)
                        {
                            // order.district must not be null. Once a city is matched, only its
                            // districts count; an empty value matches the first such row.
                            if ((cityID == 0 || row.CityID == cityID) && row.LocalName.Contains(order.district.Trim()))
                            {
                                districtID = row.DistrictID;
                                break;
                            }
                        }
                    }
                    // An unmatched district is reported only when the city was also unmatched. A
                    // found city with no matching district quietly saves no district row.
                    if (districtID == 0)//解决中英文没有辖区
                    {

                        if (cityID == 0)
                        {
                            OrderManager.Instance.SaveOrderPropertye(orderID, wrongMark, DateTime.Now.ToString());
                            OrderManager.Instance.SaveDTProcessLog(market, "GIO", orderID, "找不到地区，原信息：" + order.receive_addr.Trim(), "拉单错误", "N");
                            if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                                sb.AppendLine("<span>拉单错误:");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商城订单:" + order.deal_code);
                                sb.AppendLine("</br>");
                                sb.AppendLine("订单:" + orderID);
                                sb.AppendLine("</br>");
                                sb.AppendLine("找不到地区，原信息： " + order.receive_addr.Trim());

                                sb.AppendLine("</br>");
                                sb.AppendLine("操作人:" + System.Environment.UserName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作机号:" + System.Environment.MachineName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("</span>");
                                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("ORDER", "F"), Tools.Instance.GetEmailRole("ORDER", "T"), Tools.Instance.GetEmailRole("ORDER", "C"), "拉单错误 " + Tools.Instance.AppName(), sb.ToString());
                            }
                        }
                    }
                    else
                    {
                        // Exactly one district row is inserted, linked to the new address.
                        drDis.DistrictID = districtID;
                        dtDistrict.Rows.Add(drDis);
                        AddressDSTableAdapters.AddressDistrictTableAdapter daDis = new AddressDSTableAdapters.AddressDistrictTableAdapter();
                        daDis.Update(dtDistrict);
                    }
                }

                // Returns the new address GUID whether or not city or district lookups succeeded.
                return AddressID;
            }

        }

        /// <summary>
        /// 保存联系方式
        /// </summary>
        /// <param name="order"></param>
        /// <param name="market"></param>
        /// <returns></returns>
        private Guid SaveContact(Order order, string market)
        {
            // The four fixed buyer accounts return preset contact GUIDs without inserting a row.
            // For the last account, the address, contact and receiver methods all return the same
            // GUID.
            if (order.buyer_uin == @"Vjia@e-selbevo.com")
            {
                return new Guid("35C56BF3-1F90-41A9-84C6-028D1F5518B9");
            }
            else if (order.buyer_uin == @"YIHAODIAN@e-selbevo.com")
            {
                return new Guid("0BE024A1-9EB1-40F6-B857-48CDB6A505FA");
            }
            else if (order.buyer_uin == @"M18@e-selbevo.com")
            {
                return new Guid("16F3117C-316D-4595-A441-386CD59DA8D4");
            }
            else if (order.buyer_uin == @"amazon@selbevo.com.cn")
            {
                return new Guid("385A1C5C-7AB0-4988-81A5-483132D6E1C0");
            }
            else
            {
                Guid contactID = Guid.NewGuid();
                ContactDS.ContactDataTable dtRC = new ContactDS.ContactDataTable();
                ContactDS.ContactRow drRC = dtRC.NewContactRow();
                // The market argument here is characters 3–4 of orderID, not the market given to
                // SaveOrderHead. For CN a mobile longer than 7 characters keeps characters 0–2 and
                // 7 onward with "****" between, so "13812345678" becomes "138****5678"; shorter
                // ones become "****".
                drRC.ContactGUID = contactID;
                //应业务需求对中文存储的联系人隐藏值进行隐藏
                if (market.ToUpper() == "CN")
                    drRC.Mobile = order.receive_mobile.Trim().Length > 7 ? order.receive_mobile.Trim().Substring(0, 3) + "****" + order.receive_mobile.Trim().Substring(7) : "****";
                else
                    drRC.Mobile = order.receive_mobile.Trim();
                // A number with exactly one dash is split into area prefix and number. A prefix
                // longer than 5 characters blanks both fields. Any other dash count keeps the
                // whole trimmed string as the number with an empty prefix.
                string[] telstr = order.receive_tel.Trim().Split('-');
                //初始化临时存储变量
                string stmp = "";
                if (telstr.Length == 2)
                {
                    if (telstr[0].Length <= 5)
                    {

                        // For CN the number keeps 3 characters and takes asterisks from the
                        // literal, one per remaining character. "12345678" becomes "123*****", and
                        // a number of 4 characters or fewer becomes "****".
                        if (market.ToUpper() == "CN")
                            drRC.PrimaryTelephone = telstr[1].Length > 4 ? telstr[1].Substring(0, 3) + "******************************************************************************************************************************************************".Substring(0,telstr[1].Length-3) : "****";
                        else
                            drRC.PrimaryTelephone = telstr[1];
                        // stmp keeps the unmasked number so SaveContactdate receives the real
                        // value while the Contact row holds only the masked one.
                        stmp = telstr[1];
                        drRC.PrimaryTelephoneAreaPerfix = telstr[0];
                    }
                    else
                    {
                        drRC.PrimaryTelephone = string.Empty;
                        drRC.PrimaryTelephoneAreaPerfix = string.Empty;
                    }
                }
                else
                {
                    // Without a single dash, CN keeps the first 4 characters and appends length
                    // minus 5 asterisks, so the 11-character "12345678901" becomes "1234******". A
                    // string of 4 characters or fewer becomes "****".
                    if (market.ToUpper() == "CN")
                        drRC.PrimaryTelephone = order.receive_tel.Trim().Length > 4 ? order.receive_tel.Trim().Substring(0, 4) + "******************************************************************************************************************************************************".Substring(0,order.receive_tel.Trim().Length-5) : "****";
                    else
                        drRC.PrimaryTelephone = order.receive_tel.Trim();
                    // The unmasked whole string, with no area prefix, is what goes on to
                    // SaveContactdate.
                    stmp = order.receive_tel.Trim();
                    drRC.PrimaryTelephoneAreaPerfix = string.Empty;
                }

                // Country prefixes, IM and every secondary telephone field are set to empty
                // strings; only mobile, primary telephone and e-mail carry data.
                drRC.PrimaryTelephoneCountryPerfix = string.Empty;
                // The buyer account is stored as the contact e-mail, matching UserEMail on the
                // header.
                drRC.EmailAddress = order.buyer_uin.Trim();
                drRC.IM = string.Empty;
                drRC.MobileAreaPerfix = string.Empty;
                drRC.MobileCountryPerfix = string.Empty;
                drRC.SecondaryTelephone = string.Empty;
                drRC.SecondaryTelephoneAreaPerfix = string.Empty;
                drRC.SecondaryTelephoneCountryPerfix = string.Empty;
                dtRC.Rows.Add(drRC);
                ContactDSTableAdapters.ContactTableAdapter daRC = new ContactDSTableAdapters.ContactTableAdapter();
                // The Contact row is inserted before SaveContactdate runs, using the same
                // contactID.
                daRC.Update(dtRC);
                // The call receives the unmasked mobile and telephone (stmp) together with the
                // empty prefix fields. Only the Contact row holds masked values.
                SaveContactdate(contactID, drRC.MobileCountryPerfix, drRC.MobileAreaPerfix, order.receive_mobile.Trim(), drRC.PrimaryTelephoneCountryPerfix, drRC.PrimaryTelephoneAreaPerfix, stmp, drRC.SecondaryTelephoneCountryPerfix, drRC.SecondaryTelephoneAreaPerfix, drRC.SecondaryTelephone);
                return contactID;
            }
        }

        /// <summary>
        /// 3、保存收件人信息
        /// </summary>
        /// <param name="order"></param>
        /// <param name="addressID"></param>
        /// <param name="contactID"></param>
        /// <returns></returns>
        private Guid SaveReceiver(Order order, Guid addressID, Guid contactID)
        {
            // The four fixed buyer accounts return preset receiver GUIDs, so SaveOrderHead links
            // them to existing receivers and the addressID and contactID arguments go unused.
            if (order.buyer_uin == @"Vjia@e-selbevo.com")
            {
                return new Guid("44108318-9EBB-4630-983E-F6CA4FB43ADC");
            }
            else if (order.buyer_uin == @"YIHAODIAN@e-selbevo.com")
            {
                return new Guid("73C358DF-85AC-4F1E-9309-4E969B3A0664");
            }
            else if (order.buyer_uin == @"M18@e-selbevo.com")
            {
                return new Guid("4BCE04DF-BAB1-49C2-9363-A441D15AE7E7");
            }
            else if (order.buyer_uin == @"amazon@selbevo.com.cn")
            {
                return new Guid("385A1C5C-7AB0-4988-81A5-483132D6E1C0");
            }
            else
            {
                // A new receiver row links the contact and address GUIDs produced just before by
                // SaveAdress and SaveContact.
                Guid receiverID = Guid.NewGuid();
                ReceiverDS.ReceiverDataTable dtR = new ReceiverDS.ReceiverDataTable();
                ReceiverDS.ReceiverRow drR = dtR.NewReceiverRow();
                drR.ReceiverGUID = receiverID;
                drR.ContactGUID = contactID;
                drR.AddressGUID = addressID;
                // The trimmed receiver name goes entirely into LastName with backspace characters
                // removed. First and middle names stay empty.
                drR.LastName = order.receive_name.Trim().Replace("\b", "");
                drR.BestPostTime = string.Empty;
                drR.FirstName = string.Empty;
                drR.MiddleName = string.Empty;
                drR.ReceiverLocationType = string.Empty;
                // The same remark rule as the header applies: spaces removed, and 300 or more
                // characters cut to the first 299.
                string remark = order.buyerRemark.Replace(" ", "").Trim();
                drR.Remark = remark.Length >= 300 ? remark.Substring(0, 299) : remark;

                dtR.Rows.Add(drR);
                ReceiverDSTableAdapters.ReceiverTableAdapter daR = new ReceiverDSTableAdapters.ReceiverTableAdapter();
                // The receiver row is inserted, and its GUID becomes both GoodsReceiverGUID and
                // BillReceiverGUID on the header.
                daR.Update(dtR);
                return receiverID;
            }
        }

    }

}
