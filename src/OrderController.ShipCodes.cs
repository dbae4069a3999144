/*
 * Maps an order's stored shipping-method code to the carrier code, ID or display name that each
 * sales channel expects, and confirms seller shipment of pending exchange disputes through the Top
 * API client. Most mapping methods read the order property row keyed "SLEND" (GetShipCodeJDSOP
 * reads "SLEST"), trim and upper-case its value, and walk an if/else chain that starts from a
 * method-specific default. The VELRETRA and WISH mappings fall back to pattern-matching the
 * tracking number when no such row exists, and the AliExpress mapping checks order remarks before
 * the property. For exchanges, isSendReturnGoods gathers a tracking number from the order header
 * and a carrier name from "SLEST", then hands them to SendReturnGoods. SendReturnGoods sends one
 * consign request per dispute row in status "12" and returns the failure text it collected, where
 * an empty string means success.
 */
using System;
using System.Linq;
using System.Data;

using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Tiger.EShop.Entity;
using Tiger.EShop.BusinessLogic;
using UnionMallBll;
using UnionMallEntity;
using Top.Api.Request;
using Top.Api.Response;
using UnionMallSync.AliExpress;

namespace UnionMallSync
{
    public partial class OrderController : Handler
    {

        #region 配送方式适用范围


        /// <summary>
        /// 商城物流方式 转换为快递公司代码 （VELRETRA）
        /// </summary>
        /// <param name="orderid">订单ID</param>
        /// <param name="sSinv">配送单号</param>
        /// <returns></returns>
        public string GetShipCodeVELRETRA(string orderid, System.String sSinv)
        {
            // The _NoCache accessor reads the property table fresh for this order;
            // FindByOrderIDKey returns null when the order has no "SLEND" row, which sends control
            // into the tracking-number heuristics below.
            OrderDS.OrderPropertyRow odr = OrderManager.Instance.GetDTOrderProperty_NoCache(orderid).FindByOrderIDKey(orderid, "SLEND");

            // With no stored shipping method, the carrier is inferred from the shape of sSinv
            // alone, testing the patterns in a fixed order so that the first match wins.
            if (odr == null)
            {
                // This test runs before the Yunda test, so a 13-character number goes to EMS
                // unless it starts with "1900" or "1201". The second alternative of the pattern has no
                // anchors, so any 13-character string that contains 13 digits passes. For example,
                // "1234567890123" returns "EMS".
                if (Regex.IsMatch(sSinv, "^[A-Z]{2}[0-9]{9}[A-Z]{2}$|[0-9]{13}") && sSinv.Length == 13 && sSinv.Substring(0, 4) != "1900" && sSinv.Substring(0, 4) != "1201")
                {
                    // Example: "AB123456789CD" matches the anchored letter-digit-letter
                    // alternative, has length 13 and does not start with "1900" or "1201", so it
                    // lands here.
                    return "EMS";
                }
                else if (Regex.IsMatch(sSinv, @"^[\s]*[0-9]{13}[\s]*$") && (sSinv.Substring(0, 4) == "1900" || sSinv.Substring(0, 4) == "1201"))
                {
                    return "韵达";
                }
                else if (Regex.IsMatch(sSinv, @"^[0-9]{12}$"))
                {
                    return "顺丰";
                }
                else if (sSinv.Substring(0, 6) == "220007")
                {
                    return "STO";
                }
                else
                {
                    // Anything left, such as a 10-digit number that does not start with "220007",
                    // maps to this generic value.
                    return "其他";
                }
            }
            else
            {
                // The default holds for an empty value and for any code not listed below, so an
                // unrecognized code such as "ZTO" returns the same value as an empty one.
                string a = "其他";
                // Each comparison trims and upper-cases the stored value again, so " yda " and
                // "YDA" both select the same branch.
                if (odr.Value.Trim().ToUpper() == "")
                { a = "其他"; }
                //韵达
                else if (odr.Value.Trim().ToUpper() == "YDA")
                {
                    a = "韵达";
                }
                //顺丰
                else if (odr.Value.Trim().ToUpper() == "SFE" || odr.Value.Trim().ToUpper() == "SCE")
                {
                    a = "顺丰";
                }
                //EMS
                else if (odr.Value.Trim().ToUpper() == "EMS" || odr.Value.Trim().ToUpper() == "COD")
                {
                    a = "EMS";
                }
                //STO
                else if (odr.Value.Trim().ToUpper() == "STO")
                {
                    a = "STO";
                }
                else if (odr.Value.Trim().ToUpper() == "YTO")
                {
                    a = "YTO";
                }
                else if (odr.Value.Trim().ToUpper() == "ZJS")
                {
                    a = "ZJS";
                }
                else if (odr.Value.Trim().ToUpper() == "CHP")
                {
                    // The stored code and the returned code differ here: "CHP" becomes "POSTB",
                    // while the other branches mostly return the code unchanged.
                    a = "POSTB";
                }
                else if (odr.Value.Trim().ToUpper() == "EYB")
                {
                    a = "EYB";
                }
                return a;
            }
        }

        /// <summary>
        /// 商城物流方式 转换为快递公司代码 （速卖通）
        /// </summary>
        /// <param name="orderid">订单ID</param>
        /// <param name="sSinv">配送单号</param>
        /// <returns></returns>
        public string GetShipCodeAliExpress(string orderid, System.String sSinv, bool isCPAM = false)
        {
            // The cached variant is bypassed, so the stored value is read fresh for this order.
            OrderDS.OrderPropertyRow odr = OrderManager.Instance.GetDTOrderProperty_NoCache(orderid).FindByOrderIDKey(orderid, "SLEND");

            OrderManager.Instance.GetDTOrderProperty_NoCache(orderid).FindByOrderIDKey(orderid, "");

            // Remarks are looked up under the AliExpress union-mall ID, so only remarks stored for
            // that channel affect the result.
            DataTable OrderRemarkDT = UMOrderBLL.Instance.GetOrderRemark(AliExpressSetting.UNION_MALL_ID, orderid);

            // Remarks take precedence over the stored shipping method: one remark containing
            // either substring is enough to return "CPAM", and the loop stops at the first match.
            foreach (DataRow row in OrderRemarkDT.Rows)
            {
                if (row["remark"].ToString().Contains("递四方") || row["remark"].ToString().Contains("邮政"))
                {
                    return "CPAM";
                }
            }

            // Once no remark matches, every remaining path returns "CAINIAO_STANDARD", whether or
            // not the "SLEND" row exists and whatever its value is.
            if (odr != null)
            {
                if (odr.Value == "OEM")
                {
                    return "CAINIAO_STANDARD";
                }
                else
                {
                    return "CAINIAO_STANDARD";
                }
            }
            return "CAINIAO_STANDARD";
        }


        /// <summary>
        /// 商城物流方式 转换为快递公司代码 （WISH）
        /// </summary>
        /// <param name="orderid">订单ID</param>
        /// <param name="sSinv">配送单号</param>
        /// <returns></returns>
        public string GetShipCodeWISH(string orderid, System.String sSinv)
        {
            // This works like the VELRETRA mapping with two differences. The fallback is "EMS"
            // instead of "其他", and there is no STO prefix rule when SLEND is missing.
            OrderDS.OrderPropertyRow odr = OrderManager.Instance.GetDTOrderProperty_NoCache(orderid).FindByOrderIDKey(orderid, "SLEND");

            // The heuristic order matches GetShipCodeVELRETRA, so a 13-digit number starting with
            // "1201" skips the first branch and is recognized as the second carrier.
            if (odr == null)
            {
                if (Regex.IsMatch(sSinv, "^[A-Z]{2}[0-9]{9}[A-Z]{2}$|[0-9]{13}") && sSinv.Length == 13 && sSinv.Substring(0, 4) != "1900" && sSinv.Substring(0, 4) != "1201")
                {
                    return "EMS";
                }
                else if (Regex.IsMatch(sSinv, @"^[\s]*[0-9]{13}[\s]*$") && (sSinv.Substring(0, 4) == "1900" || sSinv.Substring(0, 4) == "1201"))
                {
                    return "韵达";
                }
                else if (Regex.IsMatch(sSinv, @"^[0-9]{12}$"))
                {
                    return "顺丰";
                }
                else
                {
                    // Example: "ABC123" matches none of the patterns and gets "EMS" here. No
                    // Substring call sits on this path, so short inputs are handled without a
                    // length check.
                    return "EMS";
                }
            }
            else
            {
                // Only a blank value produces "其他"; any unlisted non-blank code keeps the "EMS"
                // default.
                string a = "EMS";
                if (odr.Value.Trim().ToUpper() == "")
                { a = "其他"; }
                //韵达
                else if (odr.Value.Trim().ToUpper() == "YDA")
                {
                    a = "韵达";
                }
                //顺丰
                else if (odr.Value.Trim().ToUpper() == "SFE" || odr.Value.Trim().ToUpper() == "SCE")
                {
                    a = "顺丰";
                }
                //EMS
                else if (odr.Value.Trim().ToUpper() == "EMS" || odr.Value.Trim().ToUpper() == "COD")
                {
                    a = "EMS";
                }
                //STO
                else if (odr.Value.Trim().ToUpper() == "STO")
                {
                    a = "STO";
                }
                else if (odr.Value.Trim().ToUpper() == "YTO")
                {
                    a = "YTO";
                }
                else if (odr.Value.Trim().ToUpper() == "ZJS")
                {
                    a = "ZJS";
                }
                else if (odr.Value.Trim().ToUpper() == "CHP")
                {
                    a = "POSTB";
                }
                else if (odr.Value.Trim().ToUpper() == "EYB")
                {
                    a = "EYB";
                }
                else if (odr.Value.Trim().ToUpper() == "OVE")
                {
                    // "OVE" and "OEM" share the EMS result, so they cannot be told apart
                    // downstream.
                    a = "EMS";
                }
                else if (odr.Value.Trim().ToUpper() == "OEM")
                {
                    a = "EMS";
                }
                else if (odr.Value.Trim().ToUpper() == "DHL")
                {
                    a = "DHL";
                }
                else if (odr.Value.Trim().ToUpper() == "UPS")
                {
                    // The stored "UPS" code maps to "USPS", not to "UPS".
                    a = "USPS";
                }
                return a;
            }
        }


        /// <summary>
        /// 商城物流方式 转换为快递公司名
        /// </summary>
        /// <param name="orderid">物流方式简称</param>
        /// <returns></returns>
        public string GetShipCompanyName(string orderid, string site = "")
        {
            // This uses the cached property accessor and dereferences odr without a null check, so
            // callers must ensure that the order has a "SLEND" row.
            OrderDS.OrderPropertyRow odr = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "SLEND");
            string sname = "其他";

            // The names returned here are full carrier display names, unlike the short codes
            // returned by the GetShipCode methods.
            if (odr.Value.Trim().ToUpper() == "YDA")
            {
                sname = "韵达快递";
            }
            else if (odr.Value.Trim().ToUpper() == "SFE" || odr.Value.Trim().ToUpper() == "SCE")
            {
                sname = "顺丰速运";
            }

            else if (odr.Value.Trim().ToUpper() == "EMS" || odr.Value.Trim().ToUpper() == "EMP" || odr.Value.Trim().ToUpper() == "COD")
            {
                sname = "邮政EMS";
                // For the two sites named here, every postal-type code collapses to the plain
                // "EMS" name. Example: site "vjiasop" with code "CHP" first gets "邮政国内小包" and then
                // "EMS".
                if (site.ToUpper() == "VANCLSOP" || site.ToUpper() == "VJIASOP")
                {
                    sname = "EMS";
                }
            }
            else if (odr.Value.Trim().ToUpper() == "CHP")
            {
                sname = "邮政国内小包";
                if (site.ToUpper() == "VANCLSOP" || site.ToUpper() == "VJIASOP")
                {
                    sname = "EMS";
                }
            }
            else if (odr.Value.Trim().ToUpper() == "EYB")
            {
                sname = "EMS经济快递";
                if (site.ToUpper() == "VANCLSOP" || site.ToUpper() == "VJIASOP")
                {
                    sname = "EMS";
                }
            }
            else if (odr.Value.Trim().ToUpper() == "STO")
            {
                sname = "申通快递";
            }
            // This final check also turns unknown codes into "EMS" for those sites. For them, only
            // "YDA", "SFE"/"SCE" and "STO" keep a distinct name, and any other code comes back as
            // "EMS".
            if ((site.ToUpper() == "VANCLSOP" || site.ToUpper() == "VJIASOP") && sname == "其他")
            {
                sname = "EMS";
            }
            return sname;
        }

        /// <summary>
        /// This takes the code directly instead of an order ID, so no property lookup takes place.
        /// Note that it matches "SF", not "SFE", and that "COD" is not listed, so "COD" returns
        /// "其他".
        /// </summary>
        public string GetShipCompanyName_DANGDANG(string code)
        {
            string sname = "其他";

            if (code.Trim().ToUpper() == "YDA")
            {
                sname = "韵达快递";
            }
            else if (code.Trim().ToUpper() == "SF")
            {
                sname = "顺丰速运";
            }
            else if (code.Trim().ToUpper() == "EMS")
            {
                sname = "邮政EMS";
            }
            else if (code.Trim().ToUpper() == "CHP")
            {
                sname = "邮政国内小包";
            }
            else if (code.Trim().ToUpper() == "EYB")
            {
                sname = "EMS经济快递";
            }
            return sname;
        }

        /// <summary>
        /// 商城物流方式 转换为快递公司代码 （一号店）
        /// </summary>
        /// <param name="orderid">物流方式简称</param>
        /// <returns></returns>
        public string GetShipCompanyName_YIHAODIANSOP(string orderid, string ssinv)
        {
            // The method name says "Name", but it returns numeric channel IDs as strings, and it
            // dereferences the "SLEND" row without a null check.
            OrderDS.OrderPropertyRow odr = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "SLEND");
            // The default covers every code not listed below, including "YTO" and "ZTO".
            string sid = "21759";
            if (odr.Value.Trim().ToUpper() == "STO")//申通
            {
                sid = "1757";
            }
            else if (odr.Value.Trim().ToUpper() == "SCE" || odr.Value.Trim().ToUpper() == "SFE")//顺丰
            {
                sid = "1756";
            }
            else if (odr.Value.Trim().ToUpper() == "EMS" || odr.Value.Trim().ToUpper() == "COD")//EMS
            {
                sid = "1759";
            }
            else if (odr.Value.Trim().ToUpper() == "YDA")//韵达
            {
                sid = "1754";
            }
            return sid;
        }

        /// <summary>
        /// 商城物流方式 转换为快递公司代码 （LeFeng）
        /// </summary>
        /// <param name="orderid">物流方式简称</param>
        /// <returns></returns>
        public string GetShipCompanyName_LEFENG(string orderid, string ssinv)
        {
            OrderDS.OrderPropertyRow odr = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "SLEND");
            // The default equals the value of the EMS/COD branch, so an unknown code and an EMS
            // order return the same "3".
            string sid = "3";
            if (odr.Value.Trim().ToUpper() == "STO")//申通
            {
                sid = "1";
            }
            else if (odr.Value.Trim().ToUpper() == "SCE" || odr.Value.Trim().ToUpper() == "SFE")//顺丰
            {
                sid = "2";
            }
            else if (odr.Value.Trim().ToUpper() == "EMS" || odr.Value.Trim().ToUpper() == "COD")//EMS
            {
                sid = "3";
            }
            else if (odr.Value.Trim().ToUpper() == "YDA")//韵达
            {
                sid = "5";
            }
            return sid;
        }

        /// <summary>
        /// 商城物流方式 转换为快递公司代码 （ICBC）
        /// </summary>
        /// <param name="orderid">物流方式简称</param>
        /// <returns></returns>
        public string GetShipCompanyName_ICBC(string orderid, string ssinv)
        {
            OrderDS.OrderPropertyRow odr = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "SLEND");
            // As in the LeFeng mapping, the default equals the EMS branch value, so any code not
            // matched below is reported with the EMS ID.
            string sid = "0000000587";
            if (odr.Value.Trim().ToUpper() == "STO")//申通
            {
                sid = "0000000604";
            }
            else if (odr.Value.Trim().ToUpper() == "SCE" || odr.Value.Trim().ToUpper() == "SFE")//顺丰
            {
                sid = "0000000605";
            }
            else if (odr.Value.Trim().ToUpper() == "EMS" || odr.Value.Trim().ToUpper() == "EMP" || odr.Value.Trim().ToUpper() == "COD")//EMS
            {
                sid = "0000000587";
            }
            else if (odr.Value.Trim().ToUpper() == "YDA")//韵达
            {
                sid = "0000000609";
            }
            else if (odr.Value.Trim().ToUpper() == "YTO")//圆通
            {
                // This is the only one of the numeric-ID mappings in this region that handles
                // "YTO" with its own ID.
                sid = "0000000571";
            }
            return sid;
        }

        /// <summary>
        /// 商城物流方式 转换为快递公司名 （V+）
        /// </summary>
        /// <param name="orderid">物流方式简称</param>
        /// <returns></returns>
        public string GetShipCompanyName_VJIASOP(string orderid, string site = "")
        {
            // This follows GetShipCompanyName except for two cases: "YDA" returns the short name
            // "韵达", and "EMP" is not grouped with EMS, so "EMP" falls to the default, which
            // becomes "EMS" only for the two special sites.
            OrderDS.OrderPropertyRow odr = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "SLEND");
            string sname = "其他";

            if (odr.Value.Trim().ToUpper() == "YDA")
            {
                sname = "韵达";
            }
            else if (odr.Value.Trim().ToUpper() == "SFE" || odr.Value.Trim().ToUpper() == "SCE")
            {
                sname = "顺丰速运";
            }

            else if (odr.Value.Trim().ToUpper() == "EMS" || odr.Value.Trim().ToUpper() == "COD")
            {
                sname = "邮政EMS";
                if (site.ToUpper() == "VANCLSOP" || site.ToUpper() == "VJIASOP")
                {
                    sname = "EMS";
                }
            }
            else if (odr.Value.Trim().ToUpper() == "CHP")
            {
                sname = "邮政国内小包";
                if (site.ToUpper() == "VANCLSOP" || site.ToUpper() == "VJIASOP")
                {
                    sname = "EMS";
                }
            }
            else if (odr.Value.Trim().ToUpper() == "EYB")
            {
                sname = "EMS经济快递";
                if (site.ToUpper() == "VANCLSOP" || site.ToUpper() == "VJIASOP")
                {
                    sname = "EMS";
                }
            }
            else if (odr.Value.Trim().ToUpper() == "STO")
            {
                sname = "申通快递";
            }
            // With site left at its default empty value, this check never fires, so unknown codes
            // return "其他".
            if ((site.ToUpper() == "VANCLSOP" || site.ToUpper() == "VJIASOP") && sname == "其他")
            {
                sname = "EMS";
            }
            return sname;
        }

        /// <summary>
        /// 商城物流方式 转换为快递公司代码 （苏宁）
        /// </summary>
        /// <param name="orderid">物流方式简称</param>
        /// <returns></returns>
        public string GetShipCompanyName_SUNINGSOP(string orderid, string site = "")
        {
            // The site parameter is accepted but never consulted, so the result depends only on
            // the stored code.
            OrderDS.OrderPropertyRow odr = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "SLEND");
            // The default "E01" is also the EMS branch value, so unknown codes report the EMS
            // code.
            string sname = "E01";

            if (odr.Value.Trim().ToUpper() == "YDA")
            {
                sname = "Y02";
            }
            else if (odr.Value.Trim().ToUpper() == "SFE" || odr.Value.Trim().ToUpper() == "SCE")
            {
                sname = "S02";
            }

            else if (odr.Value.Trim().ToUpper() == "EMS" || odr.Value.Trim().ToUpper() == "EMP" || odr.Value.Trim().ToUpper() == "COD")
            {
                sname = "E01";
            }

            else if (odr.Value.Trim().ToUpper() == "STO")
            {
                sname = "S01";
            }
            else if (odr.Value.Trim().ToUpper() == "YTO")
            {
                sname = "Y01";
            }
            return sname;
        }


        /// <summary>
        /// 商城物流方式 转换为快递公司代码 （苏宁）
        /// </summary>
        /// <param name="orderid">物流方式简称</param>
        /// <returns></returns>
        public string GetShipCompanyName_SUNING(string orderid, string site = "")
        {
            // The branches match GetShipCompanyName_SUNINGSOP exactly, so both methods return the
            // same code for the same order.
            OrderDS.OrderPropertyRow odr = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "SLEND");
            string sname = "E01";

            if (odr.Value.Trim().ToUpper() == "YDA")
            {
                sname = "Y02";
            }
            else if (odr.Value.Trim().ToUpper() == "SFE" || odr.Value.Trim().ToUpper() == "SCE")
            {
                sname = "S02";
            }

            else if (odr.Value.Trim().ToUpper() == "EMS" || odr.Value.Trim().ToUpper() == "EMP" || odr.Value.Trim().ToUpper() == "COD")
            {
                sname = "E01";
            }

            else if (odr.Value.Trim().ToUpper() == "STO")
            {
                sname = "S01";
            }
            else if (odr.Value.Trim().ToUpper() == "YTO")
            {
                sname = "Y01";
            }
            return sname;
        }


        /// <summary>
        /// 商城物流方式 转换为快递公司代码 （京东商城）
        /// </summary>
        /// <param name="orderid">物流方式简称</param>
        /// <returns></returns>
        public string GetShipCodeJDSOP(string orderid)
        {
            // This reads the "SLEST" property, while the neighboring JD mappings read "SLEND", so
            // the two kinds of mapping can disagree for the same order if those properties differ.
            OrderDS.OrderPropertyRow odr = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "SLEST");
            // The default is an empty string, so a code not listed below yields "" instead of a
            // fallback carrier.
            string sname = "";

            if (odr.Value.Trim().ToUpper() == "YDA")
            {
                sname = "1327";
            }
            else if (odr.Value.Trim().ToUpper() == "SFE" || odr.Value.Trim().ToUpper() == "SCE")
            {
                sname = "467";
            }

            else if (odr.Value.Trim().ToUpper() == "EMS" || odr.Value.Trim().ToUpper() == "COD")
            {
                sname = "465";
            }

            else if (odr.Value.Trim().ToUpper() == "CHP" || odr.Value.Trim().ToUpper() == "EMP")
            {
                // Here "CHP" and "EMP" map to "2170", whereas GetShipCodeJDBM and
                // GetShipCodeJDFLASH map "CHP" to "1274".
                sname = "2170";
            }
            else if (odr.Value.Trim().ToUpper() == "EYB")
            {
                sname = "1274";
            }
            else if (odr.Value.Trim().ToUpper() == "ZTO")
            {
                sname = "1499";
            }
            else if (odr.Value.Trim().ToUpper() == "JCE")
            {
                // "JCE" and "JDE" return the same ID, so both stored codes reach the channel as
                // one carrier.
                sname = "2087";
            }
            else if (odr.Value.Trim().ToUpper() == "JDE")
            {
                sname = "2087";
            }

            else if (odr.Value.Trim().ToUpper() == "STO")
            {
                sname = "470";
            }
            else if (odr.Value.Trim().ToUpper() == "YTO")
            {
                sname = "463";
            }
            return sname;
        }

        /// <summary>
        /// 商城物流方式 转换为快递公司代码 （京东）
        /// </summary>
        /// <param name="orderid">物流方式简称</param>
        /// <returns></returns>
        public string GetShipCodeJDBM(string orderid)
        {
            // This variant lists neither "YTO" nor "ZTO", so orders with those codes return "".
            OrderDS.OrderPropertyRow odr = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "SLEND");
            string sname = "";

            if (odr.Value.Trim().ToUpper() == "YDA")
            {
                sname = "1327";
            }
            else if (odr.Value.Trim().ToUpper() == "SFE" || odr.Value.Trim().ToUpper() == "SCE")
            {
                sname = "467";
            }

            else if (odr.Value.Trim().ToUpper() == "EMS" || odr.Value.Trim().ToUpper() == "COD")
            {
                sname = "465";
            }

            else if (odr.Value.Trim().ToUpper() == "CHP")
            {
                // "CHP" and "EYB" share the ID "1274" in this mapping.
                sname = "1274";
            }
            else if (odr.Value.Trim().ToUpper() == "EYB")
            {
                sname = "1274";
            }
            else if (odr.Value.Trim().ToUpper() == "STO")
            {
                sname = "470";
            }
            else if (odr.Value.Trim().ToUpper() == "JCE")
            {
                sname = "2087";
            }
            else if (odr.Value.Trim().ToUpper() == "JDE")
            {
                sname = "2087";
            }
            return sname;
        }


        /// <summary>
        /// 商城物流方式 转换为快递公司代码 （京东闪购）
        /// </summary>
        /// <param name="orderid">物流方式简称</param>
        /// <returns></returns>
        public string GetShipCodeJDFLASH(string orderid)
        {
            // This matches GetShipCodeJDBM except for the added "YTO" branch, and it also returns
            // "" for "ZTO".
            OrderDS.OrderPropertyRow odr = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "SLEND");
            string sname = "";

            if (odr.Value.Trim().ToUpper() == "YDA")
            {
                sname = "1327";
            }
            else if (odr.Value.Trim().ToUpper() == "SFE" || odr.Value.Trim().ToUpper() == "SCE")
            {
                sname = "467";
            }

            else if (odr.Value.Trim().ToUpper() == "EMS" || odr.Value.Trim().ToUpper() == "COD")
            {
                sname = "465";
            }

            else if (odr.Value.Trim().ToUpper() == "CHP")
            {
                sname = "1274";
            }
            else if (odr.Value.Trim().ToUpper() == "EYB")
            {
                sname = "1274";
            }
            else if (odr.Value.Trim().ToUpper() == "STO")
            {
                sname = "470";
            }
            else if (odr.Value.Trim().ToUpper() == "YTO")
            {
                sname = "463";
            }
            else if (odr.Value.Trim().ToUpper() == "JCE")
            {
                sname = "2087";
            }
            else if (odr.Value.Trim().ToUpper() == "JDE")
            {
                sname = "2087";
            }
            return sname;
        }


        /// <summary>
        /// 商城物流方式 转换为快递公司代码 （贝贝）
        /// </summary>
        /// <param name="orderid">物流方式简称</param>
        /// <returns></returns>
        public string GetShipCodeBEIBEI(string orderid)
        {
            OrderDS.OrderPropertyRow odr = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "SLEND");
            // Results are lowercase carrier slugs, and any unlisted code, including an empty one,
            // returns "".
            string sname = "";
            if (odr.Value.Trim().ToUpper() == "YDA")
            {
                sname = "yunda";
            }
            else if (odr.Value.Trim().ToUpper() == "SFE" || odr.Value.Trim().ToUpper() == "SCE")
            {
                sname = "shunfeng";
            }

            else if (odr.Value.Trim().ToUpper() == "EMS" || odr.Value.Trim().ToUpper() == "EMP" || odr.Value.Trim().ToUpper() == "COD")
            {
                sname = "ems";
            }

            else if (odr.Value.Trim().ToUpper() == "STO")
            {
                sname = "shentong";
            }
            else if (odr.Value.Trim().ToUpper() == "YTO")
            {
                sname = "yuantong";
            }
            else if (odr.Value.Trim().ToUpper() == "CHP")
            {
                // "CHP" is the only postal-type code with its own slug, while "EYB" is not listed
                // and returns "".
                sname = "youzhengguonei";
            }
            return sname;
        }


        /// <summary>
        /// 商城物流方式 转换为快递公司代码 （1688）
        /// </summary>
        /// <param name="orderid">物流方式简称</param>
        /// <returns></returns>
        public string GetShipCode1688(string orderid)
        {
            OrderDS.OrderPropertyRow odr = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "SLEND");
            // Numeric IDs are returned as strings, and any code not listed, such as "EYB", yields
            // "".
            string sname = "";
            if (odr.Value.Trim().ToUpper() == "YDA")
            {
                sname = "4";
            }
            else if (odr.Value.Trim().ToUpper() == "SFE" || odr.Value.Trim().ToUpper() == "SCE")
            {
                sname = "6";
            }

            else if (odr.Value.Trim().ToUpper() == "EMS" || odr.Value.Trim().ToUpper() == "EMP" || odr.Value.Trim().ToUpper() == "COD")
            {
                sname = "7";
            }

            else if (odr.Value.Trim().ToUpper() == "STO")
            {
                sname = "1";
            }
            else if (odr.Value.Trim().ToUpper() == "YTO")
            {
                sname = "2";
            }
            else if (odr.Value.Trim().ToUpper() == "CHP")
            {
                sname = "107725";
            }
            else if (odr.Value.Trim().ToUpper() == "ZTO")
            {
                sname = "3";
            }
            return sname;
        }


        /// <summary>
        /// 商城物流方式 转换为快递公司代码 （拼多多）
        /// </summary>
        /// <param name="orderid">物流方式简称</param>
        /// <returns></returns>
        public string GetShipCodePDD(string orderid)
        {
            OrderDS.OrderPropertyRow odr = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "SLEND");
            // The same seven stored codes as the 1688 mapping are recognized, but they map to a
            // different set of numeric IDs, and the default is again "".
            string sname = "";
            if (odr.Value.Trim().ToUpper() == "YDA")
            {
                sname = "121";
            }
            else if (odr.Value.Trim().ToUpper() == "SFE" || odr.Value.Trim().ToUpper() == "SCE")
            {
                sname = "44";
            }

            else if (odr.Value.Trim().ToUpper() == "EMS" || odr.Value.Trim().ToUpper() == "EMP" || odr.Value.Trim().ToUpper() == "COD")
            {
                sname = "118";
            }

            else if (odr.Value.Trim().ToUpper() == "STO")
            {
                sname = "1";
            }
            else if (odr.Value.Trim().ToUpper() == "YTO")
            {
                sname = "85";
            }
            else if (odr.Value.Trim().ToUpper() == "CHP")
            {
                sname = "132";
            }
            else if (odr.Value.Trim().ToUpper() == "ZTO")
            {
                sname = "115";
            }
            return sname;
        }





        /// <summary>
        /// 商城物流方式 转换为快递公司代码 买qq
        /// </summary>
        /// <param name="orderid">物流方式简称</param>
        /// <returns></returns>
        public string GetShipCompanyIDbuyqq(string orderid)
        {
            // The default "000other" is kept for every code not listed, including "STO", "YTO" and
            // "EYB".
            string SLEND_1_1 = "000other";
            OrderDS.OrderPropertyRow odr = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "SLEND");

            if (odr.Value.Trim().ToUpper() == "YDA")
            {
                SLEND_1_1 = "059Yunda";
            }
            else if (odr.Value.Trim().ToUpper() == "SFE" || odr.Value.Trim().ToUpper() == "SCE")
            {
                SLEND_1_1 = "003shunfeng";
            }

            else if (odr.Value.Trim().ToUpper() == "EMS" || odr.Value.Trim().ToUpper() == "COD")
            {
                SLEND_1_1 = "001ems";
            }

            else if (odr.Value.Trim().ToUpper() == "CHP")
            {
                SLEND_1_1 = "wu001youzheng";
            }
            return SLEND_1_1;
        }




        /// <summary>
        /// 商城快递公司名转换其官方网站的电话
        /// </summary>
        /// <param name="ShipCompanyName">官方快递公司名</param>
        /// <returns></returns>
        public string GetShipCompanyTel(string ShipCompanyName)
        {
            // The lookup is an exact, case-sensitive match on the full name with no trimming, so a
            // name has to match one of the literals below character for character, and anything
            // else returns the default value.
            string stel = "55501234";
            if (ShipCompanyName == "飞快达")
            {
                stel = "4007166666";
            }
            else if (ShipCompanyName == "韵达快运")
            {
                stel = "021-39207888";
            }
            else if (ShipCompanyName == "顺丰速运")
            {
                stel = "4008111111";
            }
            else if (ShipCompanyName == "邮政EMS")
            {
                stel = "11185";
            }
            return stel;
        }

        #endregion 配送方式适用范围



        #region 淘宝无忧换货卖家发货
        /// <summary>
        /// 淘宝无忧换货卖家发货 （isSendExchanegeGoods）
        /// </summary>
        /// <param name="orderID">ERP订单号</param>
        /// <param name="errMessage">返回错误信息</param>
        /// <returns>true or false</returns>
        public bool isSendReturnGoods(string orderID, ref string errMessage)
        {
            // RemoveAllOrderCache is called before any read, so the header and property reads that
            // follow are not served stale cached data.
            Tiger.EShop.BusinessLogic.OrderManager.Instance.RemoveAllOrderCache();
            string sinvCode = string.Empty;
            // This row is only checked for existence below; the carrier name actually sent comes
            // from the "SLEST" property.
            OrderDS.OrderPropertyRow odr = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetDTOrderProperty_NoCache(orderID).FindByOrderIDKey(orderID, "SLEND");//原订单物流方式

            string shipCompanyName = string.Empty;//快递公司

            OrderDS.OrderHeaderDataTable odht = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetDTOrderHeader(orderID);
            // Only the first header row is consulted, and an empty ExpressNo counts the same as a
            // missing header.
            if (odht.Count > 0 && !string.IsNullOrEmpty(odht[0].ExpressNo))
            {
                sinvCode = odht[0].ExpressNo;
            }

            if (!string.IsNullOrEmpty(sinvCode))//有订单跟踪号发货
            {
                // With a tracking number but no "SLEND" row, the method fails early and never
                // contacts the API.
                if (odr == null)
                {
                    errMessage = "没有快递公司";
                    return false;
                }

                // The carrier name is resolved through UMOrderBLL from the "SLEST" code; an empty
                // result stops processing before any request is sent.
                string shipcode = UMOrderBLL.Instance.GetOrderProperty(orderID, "SLEST");

                shipCompanyName = UMOrderBLL.Instance.GetShipCompanyName(shipcode);

                if (string.IsNullOrEmpty(shipCompanyName))
                {
                    errMessage = "没有快递公司名字";
                    return false;
                }
                else
                {
                    // SendReturnGoods gets the tracking number it already has, so its header
                    // fallback is not used on this path.
                    errMessage = SendReturnGoods(orderID, sinvCode, shipCompanyName);
                }
            }
            else
            {
                errMessage = "没有快递单号";
                // Only this failure path writes a process log entry; the other failures are
                // reported through errMessage alone.
                Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveDTProcessLog("CN", "GIO", orderID, "自动发货错误!  错误信息:没有快递单号", "淘宝无忧换货", "N");

            }
            // Every path that reaches here has assigned errMessage, so the value the caller passed
            // in never affects the result. Any text, including a single failed dispute among
            // several successes, makes the call return false.
            if (errMessage.Length > 0) { return false; }
            return true;
        }

        /// <summary>
        /// 淘宝无忧换货卖家发货
        /// </summary>
        /// <param name="orderID">ERP订单号</param>
        /// <param name="sinvCode">快递单号</param>
        /// <param name="shipCompanyName">快递公司</param>
        /// <returns>错误信息</returns>
        public string SendReturnGoods(string orderID, string sinvCode, string shipCompanyName)
        {
            // errMessage is local here and does not reach the caller, because only tid is
            // returned.
            string errMessage = string.Empty;
            string tid = string.Empty;
            long disputeId = 0;
            string invoice_no = string.Empty;
            string tbOMS = string.Empty;
            string tbNick = string.Empty;
            string salesSys = string.Empty;

            //订单ID(不一定是原订单找发货单ID) //查出淘宝OMS 
            OrderDS.OrderPropertyRow dso2 = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetDTOrderProperty(orderID).FindByOrderIDKey(orderID, "CFROM");
            if (dso2 != null)
            {
                tbOMS = dso2.Value.Trim();
                //代销平台单号
                OrderDS.OrderPropertyRow dso = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetDTOrderProperty(orderID).FindByOrderIDKey(orderID, "CREFE");
                if (dso != null)
                {
                    errMessage = dso.Value.Trim();
                }
                // When the caller passes no tracking number, the first header row's ExpressNo is
                // used instead, if it exists.
                if (string.IsNullOrEmpty(sinvCode))
                {
                    OrderDS.OrderHeaderDataTable odht = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetDTOrderHeader(orderID);
                    if (odht.Count > 0 && !string.IsNullOrEmpty(odht[0].ExpressNo))
                    {
                        invoice_no = odht[0].ExpressNo;
                    }
                }
                else
                {
                    invoice_no = sinvCode;
                }
            }
            // Each row of this table stands for one exchange dispute tied to the order, and one
            // order can have several.
            DataTable dt = UMOrderBLL.Instance.GetTbReturnConfirmOrdersDetail(orderID);

            if (dt != null && dt.Rows.Count > 0)
            {
                // Only rows with rdstat '12' are processed, so disputes in any other state are
                // skipped silently without adding to tid.
                DataRow[] savedrow = dt.Select("rdstat='12'");
                foreach (DataRow row in savedrow)
                {
                    try
                    {
                        // A row whose dispute number is missing or not a valid long adds a fixed
                        // message and is skipped; the other rows still go through.
                        disputeId = long.Parse(row["rddptn"].ToString());
                    }
                    catch (Exception)
                    {
                        tid += "无法获取等待发货的淘宝换货单号";
                        continue;
                    }
                    try
                    {
                        TmallExchangeConsigngoodsRequest req = new TmallExchangeConsigngoodsRequest();
                        req.DisputeId = disputeId;
                        req.LogisticsNo = invoice_no;
                        req.LogisticsType = 200;
                        req.LogisticsCompanyName = shipCompanyName;
                        // Fields names the response attributes to return; the success branch below
                        // reads dispute_id, bizorder_id and modified from Exchange.
                        req.Fields = "dispute_id, bizorder_id, status, modified";

                        // The session is looked up for the union-mall ID on every request, inside
                        // the per-row try.
                        TmallExchangeConsigngoodsResponse response = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                        if (response != null)
                        {
                            // An API-level error appends ErrMsg together with the dispute ID and
                            // moves on to the next row, so one failure does not stop the others.
                            if (response.IsError)
                            {
                                tid += response.ErrMsg + "\t淘宝换货单号:" + disputeId + " 确认发货失败;";
                                continue;
                            }
                            else
                            {
                                TmallExchangeConsigngoodsResponse.RefundBaseResponseDomain message = response.Result;
                                // Only a result with Success set and a non-null Exchange updates
                                // local state; a successful result without Exchange adds nothing
                                // to tid.
                                if (message != null && message.Success)
                                {
                                    TmallExchangeConsigngoodsResponse.ExchangeDomain mex = message.Exchange;
                                    if (mex != null)
                                    {
                                        DateTime time;
                                        try
                                        {
                                            // If Modified cannot be converted, the catch uses a
                                            // fixed date, so the state update below still runs.
                                            time = Convert.ToDateTime(mex.Modified);
                                        }
                                        catch (Exception)
                                        {
                                            time = new DateTime(1980, 1, 1);
                                        }
                                        //5: 卖家已处理
                                        string status = "5";
                                        // The identifiers come from the response, not from the
                                        // local row, so the record updated is the one the API
                                        // reports.
                                        UMOrderBLL.Instance.UpdateExchangeReturngoodsState(mex.BizOrderId, mex.DisputeId, time, status);//修改确认发货状态 
                                    }
                                }
                                else
                                {
                                    if (message != null)
                                    {
                                        tid += message.Message + "\t";
                                    }
                                    // Example: a row with dispute 42 whose result message is "X"
                                    // appends "X\t淘宝换货单号:42 确认发货失败;" to tid, which makes
                                    // isSendReturnGoods return false.
                                    tid += "淘宝换货单号:" + disputeId + " 确认发货失败;";
                                    continue;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Exceptions from building, sending or handling the request are caught per
                        // row, so later disputes are still attempted.
                        tid += "淘宝换货单号:" + disputeId + " 确认发货失败;";
                    }
                }
            }
            else
            {
                // Having no pending dispute rows also counts as a failure, because this non-empty
                // text makes isSendReturnGoods return false.
                tid = "没有待确认发货的淘宝无忧换货单";
            }
            return tid;
        }
        #endregion 淘宝无忧换货卖家发货
    }
}
