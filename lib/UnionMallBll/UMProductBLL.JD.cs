using System.Data;

namespace UnionMallBll
{
    /// <summary>
    /// JD: the open platform's keys, the wares of the vendor center (VC), its applies for audit and
    /// audit queue, its purchase and return orders.
    /// </summary>
    public partial class UMProductBLL
    {
        #region keys

        public string JDSOP_GetAPIKey(string site)
        {
            return Text("select apikey from um_apikey where site = @site", P("@site", site));
        }

        public string JDSOP_GetAPISecret(string site)
        {
            return Text("select apisecret from um_apikey where site = @site", P("@site", site));
        }

        public string JDSOP_GetAPIToken(string site)
        {
            return Text("select apitoken from um_apikey where site = @site", P("@site", site));
        }

        /// <summary>
        /// The key of JD's open platform (the JDSOP shop's).
        /// </summary>
        public string SOP_GetAPIKey()
        {
            return JDSOP_GetAPIKey("JDSOP");
        }

        public string SOP_GetAPISecret()
        {
            return JDSOP_GetAPISecret("JDSOP");
        }

        public string SOP_GetAPIToken()
        {
            return JDSOP_GetAPIToken("JDSOP");
        }

        #endregion

        /// <summary>
        /// The JD ware ids of a style on the JD sites (JINGDONG the men's shop): ukusty.
        /// </summary>
        public DataSet JD_Getwaid(string styleID)
        {
            return QuerySet("select distinct ukusty from unskun where ukgsty = @style and coalesce(ukusty, '') <> '' and ukunum <> 'X'"
                + " and (upper(uksite) like '%JD%' or upper(uksite) like '%360%' or upper(uksite) = 'JINGDONG') order by ukusty", P("@style", StyleOf(styleID)));
        }

        #region vendor center: applies and audit queue

        /// <summary>
        /// Records an apply (of the type: Photo, NewStyle, Update) sent for a style or SKU, in audit (S).
        /// </summary>
        public void AddInExamine(string code, string applyID, string applyCode, string applyType, string mainWaid)
        {
            Exec("insert into jdvc_apply (style, applyid, code, applytype, mainwaid) values (@style, @applyid, @code, @type, @mainwaid)",
                P("@style", code), P("@applyid", applyID), P("@code", applyCode), P("@type", applyType), P("@mainwaid", mainWaid ?? ""));
        }

        /// <summary>
        /// The applies of the type for the SKUs of a style, newest first: sku, applyid, statue.
        /// </summary>
        public DataTable GetExmainListByStyle(string styleID, string applyType)
        {
            return Query("select style as sku, applyid, statue, mainwaid from jdvc_apply where style like @style || '%' and applytype = @type order by createtime desc",
                P("@style", StyleOf(styleID)), P("@type", applyType));
        }

        /// <summary>
        /// The applies of the type for the SKUs of a style that are still in audit (S).
        /// </summary>
        public DataTable GetExmainListByStyleII(string styleID, string applyType)
        {
            return Query("select style as sku, applyid, statue, mainwaid from jdvc_apply where style like @style || '%' and applytype = @type and statue = 'S' order by createtime desc",
                P("@style", StyleOf(styleID)), P("@type", applyType));
        }

        /// <summary>
        /// The state and id of the latest apply of the type for a SKU; both "" when there is none.
        /// </summary>
        public void GetCurrentSkuApplyState(string sku, string applyType, ref string state, ref string applyID)
        {
            DataTable dt = Query("select statue, applyid from jdvc_apply where style = @sku and applytype = @type order by createtime desc limit 1", P("@sku", sku), P("@type", applyType));
            state = dt.Rows.Count == 0 ? string.Empty : dt.Rows[0]["statue"].ToString();
            applyID = dt.Rows.Count == 0 ? string.Empty : dt.Rows[0]["applyid"].ToString();
        }

        public void JDVC_UpdateApplyState(string applyID, string state, string applyType)
        {
            Exec("update jdvc_apply set statue = @state where applyid = @applyid and applytype = @type", P("@state", state), P("@applyid", applyID), P("@type", applyType));
        }

        public void jdvc_DeleteApplyByApplyID(string applyID, string applyType)
        {
            Exec("delete from jdvc_apply where applyid = @applyid and applytype = @type", P("@applyid", applyID), P("@type", applyType));
        }

        /// <summary>
        /// Queues an audit of the style to be checked.
        /// </summary>
        public void JDOffice_JDVC_AddInAuditQueue(string styleID, string auditID, string auditType, string code)
        {
            Exec("insert into jdvc_auditqueue (style, auditid, audittype, code) values (@style, @auditid, @type, @code)",
                P("@style", styleID), P("@auditid", auditID), P("@type", auditType), P("@code", code));
        }

        /// <summary>
        /// The audits still to be checked: style, auditId, auditType, modifydate.
        /// </summary>
        public DataTable JDVC_CheckAuditQueue()
        {
            return Query("select style, auditid as \"auditId\", audittype as \"auditType\", modifydate from jdvc_auditqueue where done = 'N' order by createtime");
        }

        /// <summary>
        /// Records the state of an audit; done Y takes it off the queue.
        /// </summary>
        public void JDVC_UpdateAuditQueue(string styleID, string auditID, string state, string done)
        {
            Exec("update jdvc_auditqueue set state = @state, done = @done, modifydate = now() where style = @style and auditid = @auditid",
                P("@state", state), P("@done", done), P("@style", styleID), P("@auditid", auditID));
        }

        #endregion

        #region vendor center: wares and images

        /// <summary>
        /// Keeps a ware of the vendor center: its SKU id, ERP SKU, ware ids, name and categories.
        /// </summary>
        public void jdvc_LogInUpInfo(string skuID, string sku, string waid, string wareID, string name, string cate1, string cate2, string cate3, string categoryID)
        {
            Exec("insert into jdvc_ware (skuid, sku, waid, wareid, name, cate1, cate2, cate3, cid) values (@skuid, @sku, @waid, @wareid, @name, @cate1, @cate2, @cate3, @cid)"
                + " on conflict (sku) do update set skuid = excluded.skuid, waid = excluded.waid, wareid = excluded.wareid, name = excluded.name,"
                + " cate1 = excluded.cate1, cate2 = excluded.cate2, cate3 = excluded.cate3, cid = excluded.cid",
                P("@skuid", skuID), P("@sku", sku), P("@waid", waid), P("@wareid", wareID), P("@name", name ?? ""), P("@cate1", cate1 ?? ""), P("@cate2", cate2 ?? ""),
                P("@cate3", cate3 ?? ""), P("@cid", categoryID ?? ""));
        }

        /// <summary>
        /// The vendor center's category of a style's wares.
        /// </summary>
        public string jdvc_getCateIdByStyle(string styleID)
        {
            return Text("select cid from jdvc_ware where sku like @style || '%' and cid <> '' limit 1", P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The wares of a style: mainWaid (the ware), Waid, Sku; flag 0 a row per SKU, else a row per ware.
        /// </summary>
        public DataTable GetWaidListByStyle_VC(string styleID, string flag)
        {
            if (flag == "0")
                return Query("select wareid as \"mainWaid\", waid as \"Waid\", sku as \"Sku\" from jdvc_ware where sku like @style || '%' order by sku", P("@style", StyleOf(styleID)));
            return Query("select distinct on (wareid) wareid as \"mainWaid\", waid as \"Waid\", sku as \"Sku\" from jdvc_ware where sku like @style || '%' order by wareid, sku",
                P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The ERP SKU of a vendor center ware id, "" when it is not known.
        /// </summary>
        public string JDVC_GetSkuByWaid(string waid)
        {
            return Text("select sku from jdvc_ware where waid = @waid or skuid = @waid limit 1", P("@waid", waid));
        }

        /// <summary>
        /// Keeps the vendor center's copy of the index-th image of a SKU.
        /// </summary>
        public void UpdateImagePath_VC(string sku, string url, string index)
        {
            Exec("delete from um_styleimage where colr = @sku and market = 'JDVC' and seq = @seq", P("@sku", sku), P("@seq", int.Parse(index)));
            Exec("insert into um_styleimage (style, colr, market, seq, url) values (@style, @sku, 'JDVC', @seq, @url)",
                P("@style", StyleOf(sku)), P("@sku", sku), P("@seq", int.Parse(index)), P("@url", url));
        }

        public void WriteLog_JDVC(string styleID, string wareID, string message, string status)
        {
            ProductLog("JDVC", styleID, wareID, status, message);
        }

        #endregion

        #region vendor center: purchase and return orders

        public void JDVC_SavePurchaseHead(string orderID, string totalPrice, string createdDate, string storageTime, string state, string status,
            string isExistActualNumDif, string confirmState, string wareVariety, string tcFlag, string bookTime)
        {
            Exec("delete from jdvc_purchasehead where orderid = @orderid; delete from jdvc_purchasedetail where orderid = @orderid;"
                + " insert into jdvc_purchasehead values (@orderid, @totalprice, @createddate, @storagetime, @state, @status, @dif, @confirmstate, @variety, @tcflag, @booktime)",
                P("@orderid", orderID), P("@totalprice", totalPrice), P("@createddate", createdDate), P("@storagetime", storageTime), P("@state", state), P("@status", status),
                P("@dif", isExistActualNumDif), P("@confirmstate", confirmState), P("@variety", wareVariety), P("@tcflag", tcFlag), P("@booktime", bookTime));
        }

        public void JDVC_SavePurchaseDetail(string orderID, string wareID, string gioSku, string confirmNum, string memo, string purchasePrice, string totalPrice,
            string memo2, string state, string status, string isExistActualNumDif, string actualNum)
        {
            Exec("insert into jdvc_purchasedetail values (@orderid, @wareid, @giosku, @confirmnum, @memo, @price, @totalprice, @memo2, @state, @status, @dif, @actualnum)",
                P("@orderid", orderID), P("@wareid", wareID), P("@giosku", gioSku), P("@confirmnum", confirmNum), P("@memo", memo), P("@price", purchasePrice),
                P("@totalprice", totalPrice), P("@memo2", memo2), P("@state", state), P("@status", status), P("@dif", isExistActualNumDif), P("@actualnum", actualNum));
        }

        /// <summary>
        /// Forgets the lines of a return order, before they are saved again (its head is saved first).
        /// </summary>
        public void JDVC_ClearReturnData(string returnID)
        {
            Exec("delete from jdvc_returndetail where returnid = @id", P("@id", returnID));
        }

        public void JDVC_SaveReturnHead(string returnID, string returnNo, string deliverCenter, string stockName, string address, short totalNum, string code,
            string stateName, string provider, string createDate)
        {
            Exec("delete from jdvc_returnhead where returnid = @id; insert into jdvc_returnhead values (@id, @no, @center, @stock, @address, @total, @code, @state, @provider, @created)",
                P("@id", returnID), P("@no", returnNo), P("@center", deliverCenter), P("@stock", stockName), P("@address", address), P("@total", (int)totalNum),
                P("@code", code), P("@state", stateName), P("@provider", provider), P("@created", createDate));
        }

        public void JDVC_SaveReturnDetail(string returnID, string bizCode, string wareID, string gioSku, string factNum, string returnsNum, string returnsPrice,
            string totalPrice, string code)
        {
            Exec("insert into jdvc_returndetail values (@id, @biz, @wareid, @giosku, @fact, @returns, @price, @total, @code)",
                P("@id", returnID), P("@biz", bizCode), P("@wareid", wareID), P("@giosku", gioSku), P("@fact", factNum), P("@returns", returnsNum),
                P("@price", returnsPrice), P("@total", totalPrice), P("@code", code));
        }

        #endregion
    }
}
