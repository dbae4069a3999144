/*
 * Pulls Taobao C2C trades into the e-shop order system and reports each outcome back to the trade
 * source. Download picks one of three paths from Tools.Instance.QimenStatus and OrderEncrpy: the
 * direct sync-client queue (DownLoadTradeIDNew), the Qimen queue (DownLoadTradeIDQimen), or the
 * Qimen push path (DownLoadTradeIDQimenPush), which builds orders from locally stored process
 * rows. Each path takes pending trade ids in batches of up to 100. It skips trades already mapped
 * to an e-shop order in status P, Y or T; otherwise it maps the trade detail into an Order, saves
 * it through OrderController and reports the result with SaveProcessOrder or
 * SaveProcessOrderQimen. Other members ship orders, close orders that Taobao closed and record
 * refunds. They share the processMsg and err fields and the lazily created controller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnionMallSync.TBC2C;
using System.Diagnostics;
using UnionMallSync.tmallsync;
using System.Data.SqlClient;
using System.Data;

namespace UnionMallSync.TBC2CLAZADA
{
	/// <summary>
    /// 淘宝C2C拉单
	/// </summary>
	public class TBC2CLAZADAOrder : Handler, ISyncOrder
	{
		/// <summary>
		/// Holds the most recent progress or error text. The order fetchers and save steps
		/// overwrite it, so it keeps only the last message and not a history.
		/// </summary>
		public string processMsg = string.Empty;
		/// <summary>
		/// A Response that is replaced with a new instance before each ErrSendMail call, so no
		/// field set by an earlier error carries into the next mail.
		/// </summary>
		private Response err = new Response();

		#region ---OnlineSale WebService ---
		/// <summary>
		/// Backing field for UMOSClient. It stays null until the property is first read.
		/// </summary>
		private UnionMallSync.UMOS.UMOrderServiceClient _umos;



		/// <summary>
		/// Creates the web service client on first read and returns that same instance on every
		/// later read.
		/// </summary>
		public UnionMallSync.UMOS.UMOrderServiceClient UMOSClient
		{
			get
			{
				if (_umos == null)
				{
					_umos = new UnionMallSync.UMOS.UMOrderServiceClient();
				}

				return _umos;
			}
		}
		#endregion
		/// <summary>
		/// Entry point for order download. With QimenStatus "Y", OrderEncrpy "Y" selects the push
		/// path and any other value selects the Qimen queue path. Without Qimen, the direct sync
		/// client is used. All three paths request trades in WAIT_SELLER_SEND_GOODS.
		/// </summary>
		public void Download()
		{
			string processMsg = string.Empty;
			if (Tools.Instance.QimenStatus == "Y")
			{
				if (Tools.Instance.OrderEncrpy == "Y")
				{
					Debug.Write("完成一次下载P单");
					DownLoadTradeIDQimenPush(Trade_Status.WAIT_SELLER_SEND_GOODS);
				}
				else
				{
					Debug.Write("开始下载P单");
					DownLoadTradeIDQimen(Trade_Status.WAIT_SELLER_SEND_GOODS);
				}
			}
			else
			{
				Debug.Write("开始下载P单");
				DownLoadTradeIDNew(Trade_Status.WAIT_SELLER_SEND_GOODS);
			}

			// Sends mail only when processMsg is non-empty. The three addresses come from
			// GetEmailRole for this mall with roles F, T and C.
			if (!string.IsNullOrEmpty(processMsg)) Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C拉单错误信息", processMsg);


		}

		public void SaveOrder()
		{

		}




		/// <summary>
		/// 发货
		/// </summary>
		/// <param name="OrderID"></param>
		public void Completed(string OrderID)
		{
			// Shipping for one e-shop order. Return and exchange orders are filtered out before
			// SendGood is called.
			base.Log("TBC2C发货程序开始:" + OrderID);
			bool flag = false;
			string reMsg = string.Empty;

			// Reads the RETUN and RORDR order properties. A non-empty value in either one marks
			// the order as a return or exchange, and the method stops without shipping.
			string orderstatus = UnionMallBll.UMOrderBLL.Instance.GetOrderProperty(OrderID, "RETUN");

			string rordr = UnionMallBll.UMOrderBLL.Instance.GetOrderProperty(OrderID, "RORDR");
			if (!string.IsNullOrEmpty(orderstatus) || !string.IsNullOrEmpty(rordr))
			{
				base.Log("退换货单不执行发货:" + orderstatus + rordr);
				return;
			}

			// SendGood reports failure through its return value and fills reMsg with the reason.
			// That text decides how the failure is logged below.
			flag = MyController.SendGood(OrderID, ref reMsg);

			if (flag)
			{
				base.Log("TBC2COrder Completed(" + OrderID + ")执行成功!");
			}
			else
			{
				// Failures whose message says the goods were shipped already are logged with level
				// F. Every other failure is logged with level R. What Log does with each level is
				// decided inside Log.
				if (reMsg.Contains("重复发货") || reMsg.Contains("已经发货"))
				{
					Log("TBC2C发货出错(" + OrderID + ") 错误信息：" + reMsg, "F");
				}
				else
				{
                    Log("TBC2C发货出错并尝试重新发货(" + OrderID + ") 错误信息：" + reMsg, "R");
					
				}

			}
			base.Log("TBC2C发货程序结束:" + OrderID);
		}

		/// <summary>
		/// 取消官网订单
		/// </summary>
		public void Cancel()
		{
			// Finds e-shop orders in status B that came from TBC2C, looks up each Taobao trade,
			// and closes the e-shop order when Taobao reports TRADE_CLOSED_BY_TAOBAO.
			string conn = Tools.tiger13eshopconn;
			// Joins header and item-property rows. It keeps orders with ohstat 'B' whose CREFE
			// property holds the Taobao trade id and that also have a CFROM property equal to
			// 'TBC2C'. Each result row gives ohtxnt as the e-shop id and oivalu as the trade id.
			DataTable ds = Tiger.Common.DBClient.GetDBData(@"select ohtxnt,oivalu from esordh(nolock),esordi(nolock) where ohstat='B' and ohtxnt=oitxnt and oiprop='CREFE' and exists(select * from esordi(nolock) where ohtxnt=oitxnt and oiprop='CFROM' and oivalu='TBC2C')", conn).Tables[0];

			if (ds == null || ds.Rows.Count <= 0)
			{
				return;
			}
			else
			{
				for (int i = 0; i < ds.Rows.Count; i++)
				{
					// The e-shop id is trimmed and upper-cased before use. The trade id below is
					// only trimmed.
					string orderid = ds.Rows[i]["ohtxnt"].ToString().Trim().ToUpper();
                    base.Log(TBC2CLAZADASetting.UNION_MALL_ID+"取消官网订单程序开始:" + orderid);
                    string tid = string.Empty;
					tid = ds.Rows[i]["oivalu"].ToString().Trim();

					// Rows with an empty CREFE value are passed over without a log entry.
					if (!string.IsNullOrEmpty(tid))
					{
						try
						{
							GetOrderDetailResponse getOrderDetailresponse;
							// The detail call goes through Qimen when QimenStatus is "Y", and
							// through the direct sync client otherwise. Both return a
							// GetOrderDetailResponse whose Result is parsed the same way.
							if (Tools.Instance.QimenStatus == "Y")
							{
                                getOrderDetailresponse = UnionMallSync.Taobao.QimenSync.Instance.GetOrderDetail(tid, TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.UNION_MALL_ID, TBC2CLAZADASetting.APP_KEY);
							}
							else
							{
                                getOrderDetailresponse = TaobaoClient.Instance.SyncClient.GetOrderDetail(tid, TBC2CLAZADASetting.UNION_MALL_NAME);
							}
							// A transport-level error skips this row without logging. A
							// parse-level error in the next step is logged with level F before
							// skipping.
							if (getOrderDetailresponse.IsError)
							{
								continue;
							}

							Top.Api.Response.TradeGetResponse tradeResponse = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.TradeGetResponse>(getOrderDetailresponse.Result);

							if (tradeResponse.IsError)
							{
								Log(tradeResponse.SubErrMsg, "F");
								continue;
							}

							string orderstatus = tradeResponse.Trade.Status.ToString().ToUpper();
                            base.Log(TBC2CLAZADASetting.UNION_MALL_ID+"取消订单程序:订单状态:" + orderstatus);
							// Only this exact upper-cased status closes the order. Any other
							// status, including other closed states, leaves the e-shop order in B.
							if (orderstatus == "TRADE_CLOSED_BY_TAOBAO")
							{
								//取消订单
								Tiger.Common.DBClient.NonQuery("unionmall_order_taobao_closeEOorder '" + orderid.Replace("'", "''") + @"'", conn);
                                base.Log(TBC2CLAZADASetting.UNION_MALL_ID+"关闭订单成功！订单:" + orderid);

							}
						}
						catch (Exception err)
						{
							// The catch is per row, so an exception on one trade is logged and the
							// loop moves on to the next row.
							base.Log(err.ToString(), "F");
							continue;
						}
					}
				}
                base.Log(TBC2CLAZADASetting.UNION_MALL_ID+"取消官网订单程序结束!");
			}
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

        public void GotAPayment(string OrderID)
        {
        }

        public void VerifyOrder(string OrderID)
        {
        }

       

        /// <summary>
        /// Re-sends shipment for trades still waiting for the seller. It scans every such trade
        /// modified from 1980-01-01 to the end of today, and calls SendGood for mapped orders in
        /// status Y that carry a tracking number.
        /// </summary>
        public void ReCompleted(string stat)
        {
			// Clears the order cache first so the header reads below see current status and
			// ExpressNo values.
			Tiger.EShop.BusinessLogic.OrderManager.Instance.RemoveAllOrderCache();
			List<string> tidlist = GetTradeListTaoBaoByStatus(new DateTime(1980, 1, 1), DateTime.Now.Date, Trade_Status.WAIT_SELLER_SEND_GOODS);

			Log("开始扫描订单,共:" + tidlist.Count.ToString());

			for (int i = 0; i < tidlist.Count; i++)
			{
				try
				{                    
					Log("第" + i.ToString() + "个," + tidlist[i]);
					//取得ES订单号
					string orderid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID("TBC2C", tidlist[i]);
					//如果订单已经拉取则执行发货
					if (!string.IsNullOrEmpty(orderid))
					{
						Tiger.EShop.Entity.OrderDS.OrderHeaderDataTable OrderList = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetDTOrderHeader(orderid);
						if (OrderList.Count>0)
						{
							// Needs status Y and a trimmed ExpressNo longer than 5 characters. For
							// example, a 4-character number is skipped and a 12-character one
							// triggers SendGood. The SendGood result and its message are
							// discarded.
							if (OrderList[0].Status == "Y" && OrderList[0].ExpressNo.Trim().Length>5)
							{
								string reMsg = string.Empty;
								MyController.SendGood(orderid, ref reMsg);
							}
						}
					}					
				}
				catch
				{
					// Any exception for one trade, such as a null ExpressNo, is logged with level
					// F together with its zero-based position, and the scan continues.
					Log(tidlist[i] + "出错" + i.ToString(), "F");
				}
			}
			Log("扫描结束");
        }
	    OrderController myController;
		/// <summary>
		/// Creates the OrderController on first access and reuses it, so every save and shipment in
		/// this instance goes through one controller.
		/// </summary>
		public OrderController MyController
		{
			get
			{
				if (myController == null)
					myController = new OrderController();
				return myController;
			}
		}
		string _appname;
		/// <summary>
		/// Reads the TBAPPNAME app setting, trimmed and upper-cased. When the key is missing the
		/// read throws and the value becomes "". Because an empty value is never cached, each later
		/// access reads the configuration again.
		/// </summary>
		public string AppName
		{
			get
			{
				if (string.IsNullOrEmpty(_appname))
				{
					try
					{
						_appname = System.Configuration.ConfigurationManager.AppSettings["TBAPPNAME"].ToString().Trim().ToUpper();

					}
					catch
					{
						_appname = "";
					}
				}
				return _appname;
			}
		}
        /// <summary>
        /// Queues trades again that wait for shipment, were last modified more than 60 minutes ago,
        /// and have no e-shop order mapped under UNION_MALL_ID. The type argument plays no part in
        /// the work.
        /// </summary>
        public void redownload(string type)
        {
            Tiger.EShop.BusinessLogic.OrderManager.Instance.RemoveAllOrderCache();
            // Uses a 60-minute delay, so trades changed within the last hour are left out of this
            // pass.
            List<string> tidlist = GetTradeListTaoBaoByStatusDelay(new DateTime(1980, 1, 1), DateTime.Now.Date, Trade_Status.WAIT_SELLER_SEND_GOODS,60);

            base.Log("开始扫描订单,共:" + tidlist.Count.ToString());

            for (int i = 0; i < tidlist.Count; i++)
            {
                try
                {
                    base.Log("第" + i.ToString() + "个," + tidlist[i]);
                    //取得ES订单号
                    string orderid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(TBC2CLAZADASetting.UNION_MALL_ID, tidlist[i]);
                    if (string.IsNullOrEmpty(orderid))
                    {
                        Debug.Write("\n" + tidlist[i]);
                        // Reports the trade with an empty e-shop id and status W. A non-numeric
                        // tid makes long.Parse throw, which the catch logs with level F.
                        TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tidlist[i]), "", "W", TBC2CLAZADASetting.UNION_MALL_NAME);
                    }
                }
                catch
                {
                    base.Log(tidlist[i] + "出错" + i.ToString(), "F");
                }
            }
        }
		/// <summary>
		/// Pages through trades in the given status 1000 at a time, starting at page 0, until a
		/// page comes back empty. It keeps each distinct Tid whose JDPModified time is more than
		/// delaymin minutes in the past.
		/// </summary>
		public List<string> GetTradeListTaoBaoByStatusDelay(DateTime fromDate, DateTime toDate,Trade_Status status,int delaymin)
		{
			List<string> arrayList = new List<string>();


			// Moves toDate forward one day so trades from the whole of the given last day fall in
			// range. For example, a toDate of today at midnight becomes tomorrow at midnight.
			toDate = toDate.AddDays(1);
			

			try
			{

				int pageno = 0;
				while (true)
				{
					Trade_FullinfosGetResponse tres = TaobaoClient.Instance.SyncClient.GetTrades(status, fromDate, toDate, pageno, 1000, TBC2CLAZADASetting.UNION_MALL_NAME);

					for (int i = 0; i < tres.Orders.Length; i++)
					{
						DateTime tdate = DateTime.Parse(tres.Orders[i].JDPModified);
						// Duplicates across pages are dropped with a linear Contains check, so
						// each Tid appears once in the result.
						if (!arrayList.Contains(tres.Orders[i].Tid.ToString()))
							{
								// With delaymin 60 and a JDPModified of 10:00, the trade is left
								// out at 10:30 and included at 11:01.
								if (System.DateTime.Now > tdate.AddMinutes(delaymin))
									arrayList.Add(tres.Orders[i].Tid.ToString());
							}
					}

					// The loop ends only on an empty page. An exception on any page ends it early
					// through the catch.
					if (tres.Orders.Length == 0)
					{
						break;
					}
					pageno++;
				}

			}
			catch (Exception ex)
			{
                // On an exception the mail is sent and the ids gathered from earlier pages are
                // still returned, so callers may get a partial list.
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C提取订单列表出错 " + Tools.Instance.AppName(), ex.Message);
			}

			return arrayList;
		}
		/// <summary>
		/// Works through the direct queue in batches of up to 100 until a fetch returns no ids.
		/// GetTradeListTaoBaoNew also returns an empty list after three failed attempts, which ends
		/// the loop.
		/// </summary>
		public void DownLoadTradeIDNew(Trade_Status orderStat = Trade_Status.EMPTY)
		{

			string sOrderStat = orderStat.ToString();
            base.Log("TBC2C拉订单头开始:下载状态:" + sOrderStat);

			// The second argument is the batch size passed to GetProcessOrders.
			List<string> tradelist = GetTradeListTaoBaoNew(orderStat, 100);
			base.Log("队列一共:" + tradelist.Count.ToString());
			while (tradelist.Count > 0)
			{
				for (int i = 0; i < tradelist.Count; i++)
				{
					string tradeid = tradelist[i];
					try
					{
						DownLoadTradeDetailNew(tradeid);
					}
					catch (Exception ex)
					{
						// When detail processing throws, the trade is reported with an empty
						// e-shop id and status. Mail is sent only if that report itself comes back
						// with an error.
						GetSaveResponse sres = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tradeid), "", "",TBC2CLAZADASetting.UNION_MALL_NAME);
						if (sres.IsError)
						{
							Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C拉单错误信息", tradeid + "确认已拉单出错," + sres.ErrMsg);
						}
					}
				}
				#region

				tradelist = GetTradeListTaoBaoNew(orderStat, 100);
				base.Log("队列一共:" + tradelist.Count.ToString());
				#endregion

			}
                base.Log("TBC2C拉订单头结束:");

		}
		/// <summary>
		/// Asks GetProcessOrders for up to total pending trades, trying at most three times. It
		/// returns the distinct Tids. After three failures it mails the last exception message and
		/// returns an empty list.
		/// </summary>
		public List<string> GetTradeListTaoBaoNew(Trade_Status status, int total)
		{
			List<string> arrayList = new List<string>();
			int errorTimes = 0;
			bool successFlag = false;
			string errorMsg = string.Empty;
			while (errorTimes < 3 && !successFlag)
			{
				try
				{
					GetProcessOrdersResponse[] pors;
					if (!string.IsNullOrEmpty(AppName))
					{
						// An AppName such as "APP3" becomes partition 3. Without AppName, -1 is
						// passed. A value whose remainder is not a number, such as "APPX", makes
						// int.Parse throw, and that counts as one of the three failed attempts.
						int i = int.Parse(AppName.Replace("APP", ""));
						pors = TaobaoClient.Instance.SyncClient.GetProcessOrders(status, total, i, TBC2CLAZADASetting.UNION_MALL_NAME);
					}
					else
						pors = TaobaoClient.Instance.SyncClient.GetProcessOrders(status, total, -1, TBC2CLAZADASetting.UNION_MALL_NAME);
					for (int i = 0; i < pors.Length; i++)
					{
						// Deduplicates Tids within the single response that is read.
						if (!arrayList.Contains(pors[i].Tid.ToString()))
							arrayList.Add(pors[i].Tid.ToString());
					}
					successFlag = true;
				}
				catch (Exception ex)
				{
					successFlag = false;
					errorTimes++;
					errorMsg = ex.Message;
				}
			}

			if (!successFlag)
			{
				Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C提取订单列表出错", errorMsg);
			}
			return arrayList;
		}

		/// <summary>
		/// Handles one trade from the direct queue. Trades already mapped to an order in P, Y or T
		/// are reported and left alone. Others are fetched, mapped, and then saved or reconciled
		/// with the existing order.
		/// </summary>
		public void DownLoadTradeDetailNew(string tradeid)
		{

			//检查是否存在订单明细
			string eshoporderid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(TBC2CLAZADASetting.UNION_MALL_ID, tradeid);
			// The lookup uses the queue's trade id. Only P, Y and T end the method here. An order
			// in any other status is fetched again and handled further down.
			if (!string.IsNullOrEmpty(eshoporderid))
			{
				string eshoporderstatus = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(eshoporderid);
				if (eshoporderstatus.ToUpper() == "P" || eshoporderstatus.ToUpper() == "Y" || eshoporderstatus.ToUpper() == "T")
				{
					TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tradeid), eshoporderid, eshoporderstatus,TBC2CLAZADASetting.UNION_MALL_NAME);
					return;
				}
			}


			// Returns null when the API reports an error. When mapping throws, it returns the
			// partly filled Order instead, after mailing and marking the trade as failed.
			Order order = GetOrderTaobao(tradeid);


			Debug.Write("下载订单详情:" + tradeid);
			#region


			// An order counts as usable only when it is non-null, has no genOrderError and has at
			// least one item. Anything else is reported with status F at the end of the method.
			if (order != null && string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
			{
				int IsWaitSeller = 0;
				// IsWaitSeller is 1 for trades waiting for the seller to ship and 0 for every
				// other trade status. It controls the WAITP property and the mapping flags below.
				if (order.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
				{
					IsWaitSeller = 1;
				}

				// Looks up the mapping again using the Tid parsed from the detail, not the queue's
				// id. A mapping that exists for that Tid sends control to the reconciliation
				// branch.
				string orderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(TBC2CLAZADASetting.UNION_MALL_ID, order.deal_code);

				if (string.IsNullOrEmpty(orderID))
				{
					try
					{
						// Gets a new e-shop id and logs the start. The order is saved before the
						// trade-to-order mapping is written, so a failure in SaveOrder leaves no
						// mapping for this Tid.
						orderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID();
						processMsg = "TBC2C拉单开始:" + orderID + ":" + order.deal_code;
						Log(processMsg);
						// Trades not yet waiting for shipment get the WAITP property set to "Y"
						// before the order is saved.
						if (IsWaitSeller == 0)
						{
						    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(orderID, "WAITP", "Y");
						}
						MyController.SaveOrder(order, orderID, "TBC2C");
						// Stores the mapping with "Y" and 1 for waiting-to-ship trades, and with
						// "D" and 2 otherwise.
						UnionMallBll.UMOrderBLL.Instance.SaveTradeIDToEshopID(TBC2CLAZADASetting.UNION_MALL_ID, order.deal_code, orderID, IsWaitSeller == 1 ? "Y" : "D", IsWaitSeller == 1 ? 1 : 2);

                        processMsg = "TBC2C拉单完成:" + orderID + ":" + order.deal_code;
						Log(processMsg);
						Debug.Write("完成一次拉单:" + orderID);


						// Reads the new order's status. When CheckEshopOrderDownloadStat returns
						// true, the trade is reported with the id and status; otherwise it is
						// reported with empty values.
						string es_orderstatus = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(orderID);

						if (UnionMallBll.UMOrderBLL.Instance.CheckEshopOrderDownloadStat(orderID))
							TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), orderID, es_orderstatus,TBC2CLAZADASetting.UNION_MALL_NAME);
						else
							TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), "", "",TBC2CLAZADASetting.UNION_MALL_NAME);
					}
					catch (Exception ex)
					{
                        // On any save failure the trade is reported with empty values, mailed with
                        // the exception message and recorded through SaveTradeIDFail.
                        GetSaveResponse sres = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), "", "",TBC2CLAZADASetting.UNION_MALL_NAME);
                        processMsg = "TBC2C拉单错误信息 "  + tradeid + " " + ex.Message;
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C拉单错误信息", tradeid + " " + ex.Message);
						UnionMallBll.UMOrderBLL.Instance.SaveTradeIDFail(TBC2CLAZADASetting.UNION_MALL_ID, tradeid);
					}
				}
				else
				{
					//如果订单有特殊状态则重置
					string orderstat = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(orderID);
					int min = DateTime.Now.Minute;


					// An order still in B whose trade now waits for shipment is matched against
					// the stored amounts. Payment is compared with GetOrderAmount mode 1 first and
					// then mode 2. The first match is passed to AfterGenOrderByTB with that mode
					// and the pay time, and the status is read again.
					if (orderstat.ToUpper() == "B")
					{
						if (order.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
						{
							// For example, with totalCash 199.00, a mode-1 amount of 199.00 takes
							// this branch. A mode-1 amount of 189.00 with a mode-2 amount of
							// 199.00 takes the next branch.
							if (order.totalCash == UnionMallBll.UMOrderBLL.Instance.GetOrderAmount(orderID, 1))
							{
								MyController.AfterGenOrderByTB(orderID, order.pay_time, 1);
								orderstat = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(orderID);
								TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), orderID, orderstat,TBC2CLAZADASetting.UNION_MALL_NAME);
							}
							else if (order.totalCash == UnionMallBll.UMOrderBLL.Instance.GetOrderAmount(orderID, 2))
							{
								MyController.AfterGenOrderByTB(orderID, order.pay_time, 2);
								orderstat = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(orderID);
								TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), orderID, orderstat, TBC2CLAZADASetting.UNION_MALL_NAME);
							}
							else
							{
								TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), "", "", TBC2CLAZADASetting.UNION_MALL_NAME);
								Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C拉单错误信息", tradeid + " " + orderID + " 总金额不对");
								return;

							}
						}
					}
					if (orderstat.ToUpper() == "I")
					{
						UnionMallBll.UMOrderBLL.Instance.CheckEshopOrderDownloadStat(orderID);
						GetSaveResponse sres = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), "", "", TBC2CLAZADASetting.UNION_MALL_NAME);
						if (sres.IsError)
						{
							Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C拉单错误信息", order.deal_code + " " + orderID + " 确认已拉单出错," + sres.ErrMsg);
						}
					}
					else
					{
						// Every other status, including a B that did not change, is reported back
						// with the e-shop id and the current status.
						GetSaveResponse s = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), orderID, orderstat,TBC2CLAZADASetting.UNION_MALL_NAME);
					}
				}
			}
			else
			{
				// Reports the fetched trade id with status F. The log line follows only when an
				// Order object exists to read deal_code and genOrderError from.
				TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tradeid), "", "F", TBC2CLAZADASetting.UNION_MALL_NAME);
				if (order != null)
				{
                    base.Log("TBC2C调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
				}
			}
			#endregion
		}

		/// <summary>
		/// Fetches a trade through the direct sync client and maps it into an Order, merging lines
		/// that share the same outer SKU.
		/// </summary>
		public Order GetOrderTaobao(string dealCode)
		{
			Order order = new Order();
			try
			{
				GetOrderDetailResponse gores = TaobaoClient.Instance.SyncClient.GetOrderDetail(dealCode, TBC2CLAZADASetting.UNION_MALL_NAME);
				#region
				// A non-empty ErrMsg from the detail call mails the error, records the trade
				// through SaveTradeIDFail and returns null.
				if (!string.IsNullOrEmpty(gores.ErrMsg))
				{
					processMsg = "提取订单出错 " + dealCode + " " + gores.ErrMsg;
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C提取订单出错 " + Tools.Instance.AppName(), dealCode + " " + gores.ErrMsg);
					UnionMallBll.UMOrderBLL.Instance.SaveTradeIDFail(TBC2CLAZADASetting.UNION_MALL_ID, dealCode);
					return null;
				}

				string getOrderDetailresult = gores.Result;
				

				// Turns the quoted strings "true" and "false" into JSON literals before parsing,
				// so the boolean fields of the trade parse as booleans. The replacement applies to
				// the whole response text.
				getOrderDetailresult = getOrderDetailresult.Replace("\"true\"", "true");
				getOrderDetailresult = getOrderDetailresult.Replace("\"false\"", "false");
				Top.Api.Response.TradeFullinfoGetResponse tradeResponse = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.TradeFullinfoGetResponse>(getOrderDetailresult);
				Top.Api.Domain.Trade orderHeader = new Top.Api.Domain.Trade();
				orderHeader = tradeResponse.Trade;


				order.buyer_uin = orderHeader.BuyerEmail == null ? string.Empty : orderHeader.BuyerEmail;
				order.buyer_name = orderHeader.BuyerNick == null ? string.Empty : orderHeader.BuyerNick;
				order.buyer_name = order.buyer_name.Replace("'", " ");
				// Joins the buyer and seller memo fields with no separator. A null part adds
				// nothing, because C# string concatenation treats null as empty.
				order.buyerRemark = orderHeader.BuyerMessage+ orderHeader.BuyerMemo +orderHeader.TradeMemo +orderHeader.SellerMemo+orderHeader.SellerMemo;
				order.buyerRemark = order.buyerRemark.Replace("'", " ");
				// When ReceiverCity is missing, the city comes from the address. The province name
				// is removed, then the text is cut after the first 市, or else after the first 自治州.
				// For example, an address of 浙江省杭州市西湖区 with state 浙江省 gives 杭州市.
				if (orderHeader.ReceiverCity == null)
				{
					// If neither marker is found, city1 keeps the province value. The empty catch
					// means a failure inside the search also leaves city1 as the province.
					string city = orderHeader.ReceiverAddress;
					if (!string.IsNullOrEmpty(orderHeader.ReceiverState))
						city = city.Replace(orderHeader.ReceiverState, "");
					string city1 = orderHeader.ReceiverState;
					try
					{
						if (city.Contains("市"))
						{
							city1 = city.Substring(0, city.IndexOf("市") + 1);
						}
						else if (city.Contains("自治州"))
						{
							city1 = city.Substring(0, city.IndexOf("自治州") + 3);
						}
					}
					catch
					{
					}
					order.city = city1;
				}
				else
				{
					order.city = orderHeader.ReceiverCity;
				}


				order.shiparea = (orderHeader.ReceiverCity == null) ? string.Empty : orderHeader.ReceiverCity;
				order.create_time = (orderHeader.Created == null) ? string.Empty : orderHeader.Created;
				order.deal_code = orderHeader.Tid.ToString();
				order.alyPayID = string.IsNullOrEmpty(orderHeader.BuyerAlipayNo) ? string.Empty : orderHeader.BuyerAlipayNo;
				order.dealPayTypeDesc = string.IsNullOrEmpty(orderHeader.BuyerAlipayNo) ? string.Empty : "支付宝支付";
				order.district = (orderHeader.ReceiverDistrict == null) ? string.Empty : orderHeader.ReceiverDistrict;
                // With PostFee present, CodFee and PostFee are added and then converted to Int32,
                // which rounds to the nearest integer with ties to even. For example, 10.50 gives
                // 10 and 11.50 gives 12. A null PostFee gives 0.
                order.freight = (decimal)((orderHeader.PostFee == null) ? 0 : Convert.ToInt32(decimal.Parse(orderHeader.CodFee) + decimal.Parse(orderHeader.PostFee)));
				// A missing pay time is stored as "1980-01-01". Later code passes this value to
				// AfterGenOrderByTB.
				order.pay_time = (orderHeader.PayTime == null) ? "1980-01-01" : orderHeader.PayTime;
				order.province = (orderHeader.ReceiverState == null) ? string.Empty : orderHeader.ReceiverState;
				order.receive_addr = (orderHeader.ReceiverAddress == null) ? string.Empty : orderHeader.ReceiverAddress;
				// Builds the shipping address as city, district and street joined by single
				// spaces, then replaces apostrophes with spaces, like the other free-text fields
				// in this mapping.
				order.receive_addr = order.city + " " + order.district + " " + order.receive_addr;
				order.receive_addr = order.receive_addr.Replace("'", " ");
				order.receive_mobile = (orderHeader.ReceiverMobile == null) ? string.Empty : orderHeader.ReceiverMobile;
				order.ErrorMsg = (orderHeader.MarkDesc == null) ? string.Empty : orderHeader.MarkDesc;
				order.ErrorMsg = order.ErrorMsg.Replace("'", " ");
				//如果获取买家账号为空则买家账号等于买家手机
				if (string.IsNullOrEmpty(order.buyer_uin.Trim()))
				{
					// A missing buyer account falls back to the trimmed receiver mobile with a
					// fixed domain suffix. An empty mobile gives just the suffix.
					order.buyer_uin = order.receive_mobile.Trim() + "@e-shop.example";
				}

				// Removes backspace characters from the receiver name before apostrophes are
				// replaced.
				order.receive_name = (orderHeader.ReceiverName == null) ? string.Empty : orderHeader.ReceiverName.Replace("\b", "");
				order.receive_name = order.receive_name.Replace("'", " ");
				order.receive_postcode = (orderHeader.ReceiverZip == null) ? string.Empty : orderHeader.ReceiverZip;
				// Keeps at most the first 6 characters of the postcode.
				if (order.receive_postcode.Length > 6)
					order.receive_postcode = order.receive_postcode.Substring(0, 6);

				// The phone has all spaces removed and is cut to 18 characters. For example, a
				// 20-digit value keeps its first 18 digits.
				if (orderHeader.ReceiverPhone == null)
				{
					order.receive_tel = string.Empty;
				}
				else if (orderHeader.ReceiverPhone.Replace(" ", "").Length > 18)
				{
					order.receive_tel = orderHeader.ReceiverPhone.Replace(" ", "").Substring(0, 18);
				}
				else
				{
					order.receive_tel = orderHeader.ReceiverPhone.Replace(" ", "");
				}


				// totalCash is the trade's Payment. It is the value compared with stored amounts
				// during B reconciliation and subtracted in the coupon figures below.
				order.totalCash = decimal.Parse(orderHeader.Payment);

				// For trades of type "step", StepPaidFee is kept as StepPaycash and IsStepPay is
				// set. Other trade types leave both unchanged.
				if (tradeResponse.Trade.Type.ToLower() == "step")
				{
					order.StepPaycash = decimal.Parse(orderHeader.StepPaidFee);
					order.IsStepPay = true;
				}

				// Merges lines that share a SKU key into one OrderItem. The key is OuterSkuId, or
				// OuterIid when OuterSkuId is null. totalPrice adds the per-line fees and priceOut
				// adds the lines' Payment values.
				List<OrderItem> itemList = new List<OrderItem>();
				decimal totalPrice = 0;

				decimal priceOut = 0;
				foreach (Top.Api.Domain.Order orderDetail in orderHeader.Orders)
				{
					#region
					int itemNum = 0;

					decimal OrderFee;


					OrderFee = 0;
					itemNum = int.Parse(orderDetail.Num.ToString());
					// The line fee is DivideOrderFee when present and the line's Payment
					// otherwise.
					OrderFee = decimal.Parse(orderDetail.DivideOrderFee == null ? orderDetail.Payment : orderDetail.DivideOrderFee);

					bool same_tag = false;
					foreach (OrderItem orderer in itemList)
					{
						#region
						string skucode = "";
						if (orderDetail.OuterSkuId == null)
						{
							skucode = orderDetail.OuterIid;
						}
						else
						{
							skucode = orderDetail.OuterSkuId;
						}
						// A match merges this line into an item already in the list. Items are
						// added only when no match exists, so each key occurs once in the list.
						if (orderer.skun == skucode)
						{
							same_tag = true;

							decimal tRetailPrices = 0;
							tRetailPrices = 0;
							int tNums = Convert.ToInt32(orderDetail.Num);

							// The unit price used for the equality test comes from TotalFee for
							// TRADE_CLOSED lines and from the line fee otherwise.
							if (orderDetail.Status == "TRADE_CLOSED")
							{
								tRetailPrices = decimal.Parse(orderDetail.TotalFee) / tNums;
							}
							else
							{
								tRetailPrices = OrderFee / tNums;
							}

							// With an equal unit price only the count grows. Otherwise the price
							// becomes a weighted average. For example, 2 units at 50 merged with 1
							// unit costing 40 gives (100 + 40) / 3, about 46.67, with a count of
							// 3.
							if (orderer.item_RetailPrice == tRetailPrices)
							{
								orderer.item_Count += tNums;
							}
							else
							{
								orderer.item_RetailPrice = (orderer.item_RetailPrice * orderer.item_Count + OrderFee) / (orderer.item_Count + tNums);
								orderer.item_Count += tNums;
							}

							// Both running totals grow for the merged line, so the coupon figures
							// count every line once.
							totalPrice += OrderFee;

							priceOut += decimal.Parse(orderDetail.Payment);
						}
						#endregion
					}

					// A line with no match starts a new item whose unit price is the line fee
					// divided by the quantity. A quantity of 0 throws DivideByZeroException, which
					// the outer catch handles.
					if (!same_tag)
					{
						OrderItem oi = new OrderItem();
						oi.item_Count = Convert.ToInt32(orderDetail.Num);
						oi.item_AdjustPrice = 0;
						oi.item_code = orderDetail.Iid;
						oi.item_DetailLink = orderDetail.PicPath;
						oi.item_name = orderDetail.Title;
						if (orderDetail.Status == "TRADE_CLOSED")
						{
							oi.item_RetailPrice = OrderFee / oi.item_Count;
						}
						else
						{
							oi.item_RetailPrice = OrderFee / oi.item_Count;
						}

						// Adds the unit price times the count, which equals the line fee apart
						// from decimal rounding in the division.
						totalPrice += oi.item_RetailPrice * oi.item_Count;


						priceOut += decimal.Parse(orderDetail.Payment);
						if (orderDetail.OuterSkuId == null)
						{
							oi.skun = orderDetail.OuterIid;
						}
						else
						{
							oi.skun = orderDetail.OuterSkuId;
						}

						itemList.Add(oi);
					}
					#endregion
				}
				// The discount is the item total plus freight minus what was paid. For example,
				// 300 + 10 - 280 gives 30. cuponfee_nocalc does the same with the lines' Payment
				// sum.
				order.cuponfee = totalPrice + order.freight - order.totalCash;
				order.cuponfee_nocalc = priceOut + order.freight - order.totalCash;
				order.item_list = itemList;
				// A null or blank city falls back to the district. The null check must come first,
				// because Trim on a null city would throw.
				if (order.city == null)
				{
					order.city = order.district;
				}
				
				if (string.IsNullOrEmpty(order.city.Trim()))
				{
					order.city = order.district;
				}
				// MallOrderStatus is read later to decide IsWaitSeller and whether a B order gets
				// reconciled.
				order.MallOrderStatus = (orderHeader.Status == null) ? string.Empty : orderHeader.Status;
				#endregion

			}
			catch (Exception ex)
			{
				// On any mapping exception it logs, mails and records the failure, yet still
				// returns the partly filled Order rather than null.
				Log("提取订单出错:" + ex.Message);
				processMsg = "提取订单出错 " + dealCode + " " + ex.Message;
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C提取订单出错 " + Tools.Instance.AppName(), dealCode + " " + ex.Message);
				UnionMallBll.UMOrderBLL.Instance.SaveTradeIDFail(TBC2CLAZADASetting.UNION_MALL_ID, dealCode);
			}
			return order;
		}
        /// <summary>
        /// Collects the distinct Tids in the given status between the two dates, paging from 0
        /// until a page comes back empty. Any exception ends paging, sends mail and returns the ids
        /// gathered so far.
        /// </summary>
        public List<string> GetTradeListTaoBaoByStatus(DateTime fromDate, DateTime toDate,Trade_Status status)
		{
			List<string> arrayList = new List<string>();


			toDate = toDate.AddDays(1);

			try
			{

				int pageno = 0;
				while (true)
				{
					Trade_FullinfosGetResponse tres;
					// The Qimen call takes string arguments with dates as yyyy/MM/dd and a page
					// size of 100. The direct call uses a page size of 1000.
					if (Tools.Instance.QimenStatus == "Y")
					{
                        tres = UnionMallSync.Taobao.QimenSync.Instance.GetTrades(status.ToString(), fromDate.ToString("yyyy/MM/dd"), toDate.ToString("yyyy/MM/dd"), TBC2CLAZADASetting.UNION_MALL_NAME, pageno.ToString(), "100", TBC2CLAZADASetting.APP_KEY, TBC2CLAZADASetting.UNION_MALL_ID);
					}
					else
					{
                        tres = TaobaoClient.Instance.SyncClient.GetTrades(status, fromDate, toDate, pageno, 1000, TBC2CLAZADASetting.UNION_MALL_NAME);
					}
					for (int i = 0; i < tres.Orders.Length; i++)
					{
						if (!arrayList.Contains(tres.Orders[i].Tid.ToString()))
							arrayList.Add(tres.Orders[i].Tid.ToString());
					}

					if (tres.Orders.Length == 0)
					{
						break;
					}
					pageno++;
				}

			}
			catch (Exception ex)
			{
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C提取订单列表出错", ex.Message);
			}

			return arrayList;
		}

		/// <summary>
		/// Records refunds in two passes. Refunds waiting for seller agreement are saved as refund
		/// orders. Refunds where the seller agreed and the buyer has to return goods are saved as
		/// refund log entries.
		/// </summary>
		public void RefundOrderMark()
		{
			base.Log("TBC2C拉退款订单开始:");

			List<refundOrder> refundList = new List<refundOrder>();

			// The first list is cleared before the second fetch replaces it, so each pass works
			// only on its own status.
			refundList = GetRefundTradeListTaoBaoNew(Refund_Status.WAIT_SELLER_AGREE);
			foreach (refundOrder ww in refundList)
			{
				UnionMallBll.UMOrderBLL.Instance.SaveRefundOrder(TBC2CLAZADASetting.UNION_MALL_ID, ww.tid, "顾客申请退款 退款单号:" + ww.refundid + " 宝贝名称:" + ww.title);
			}

			refundList.Clear();
			refundList = GetRefundTradeListTaoBaoNew(Refund_Status.WAIT_BUYER_RETURN_GOODS);

			foreach (refundOrder ww in refundList)
			{
				UnionMallBll.UMOrderBLL.Instance.SaveRefundOrderLog(TBC2CLAZADASetting.UNION_MALL_ID, ww.tid, ww.refundid, "卖家已经同意退款，等待买家退货 退款单号:" + ww.refundid + " 宝贝名称:" + ww.title);
			}

			base.Log("TBC2C拉退款订单结束:");
		}


		/// <summary>
		/// Pages through refunds in one status, 100 per page. It keeps those whose Status string
		/// equals the enum name and marks each one in the database.
		/// </summary>
		public List<refundOrder> GetRefundTradeListTaoBaoNew(Refund_Status ReturnStatus)
		{
			List<refundOrder> returnList = new List<refundOrder>();

			DateTime newdate;
			newdate = default(DateTime);



			// SUCCESS and CLOSED look back 45 days. Every other status searches from 1980-01-01.
			if (ReturnStatus == Refund_Status.SUCCESS || ReturnStatus == Refund_Status.CLOSED)
				newdate = DateTime.Now.AddDays(-45);
			else
				newdate = DateTime.Parse("1980-01-01");

			int pageno = 0;

			int errortimes = 0;

			while (true)
			{
				List<Top.Api.Domain.Refund> refundOrderList = new List<Top.Api.Domain.Refund>();
				// Error retries request the same page again, because pageno moves forward only
				// after a page has been processed.
				GetRefundsResponse refundsResponse = TaobaoClient.Instance.SyncClient.GetRefunds(ReturnStatus, newdate, DateTime.Now, pageno, 100, TBC2CLAZADASetting.UNION_MALL_NAME);

				// Up to 5 errors are retried. The sixth error sends an HTML mail with the status,
				// user and machine, then stops and returns the refunds collected so far.
				if (refundsResponse.IsError)
				{
					errortimes++;
					if (errortimes > 5)
					{
						System.Text.StringBuilder sb = new System.Text.StringBuilder();
						sb.AppendLine("<span>TBC2C 运行获取退款明细状态方法时出错:");
						sb.AppendLine("</br>");
						sb.AppendLine("出错信息:" + refundsResponse.ErrMsg);
						sb.AppendLine("</br>");
						sb.AppendLine("详细参数: ");
						sb.AppendLine("</br>");
						sb.AppendLine("退款状态： " + ReturnStatus.ToString());
						sb.AppendLine("</br>");
						sb.AppendLine("操作人:" + System.Environment.UserName);
						sb.AppendLine("</br>");
						sb.AppendLine("操作机号:" + System.Environment.MachineName);
						sb.AppendLine("</br>");
						sb.AppendLine("</span>");
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行GetRefundTradeListTaoBao方法时出错", sb.ToString());
						break;
					}
					else
					{
						// Waits about 3 seconds in a loop that calls Application.DoEvents, so
						// window messages keep being handled during the wait.
						DateTime nextTime = DateTime.Now.AddSeconds(3);
						while (nextTime.Ticks > DateTime.Now.Ticks)
						{
							System.Windows.Forms.Application.DoEvents();
						}
						continue;
					}
				}



				// An empty page ends the loop. This is the normal way the loop finishes.
				if (refundsResponse.RefundOrders.Length == 0)
				{
					break;
				}

				// Each entry carries its own response JSON, which is parsed into a
				// RefundGetResponse. A Contains check keeps duplicate Refund entries out of this
				// page's list.
				for (int i = 0; i < refundsResponse.RefundOrders.Length; i++)
				{
					Top.Api.Response.RefundGetResponse rgr = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.RefundGetResponse>(refundsResponse.RefundOrders[i].Response);
					if (!refundOrderList.Contains(rgr.Refund))
						refundOrderList.Add(rgr.Refund);
				}

				foreach (Top.Api.Domain.Refund refund in refundOrderList)
				{
					#region
					// The status is checked again on each refund. Only exact matches are returned
					// and passed to the mark procedure with the Tid and the status name.
					if (refund.Status == ReturnStatus.ToString())
					{
						returnList.Add(new refundOrder(refund.RefundId.ToString(), refund.Tid.ToString(), refund.Title.ToString()));

						Tiger.Common.DBClient.GetDBData("es_office_order_taobaoAgreeMark '" + refund.Tid.ToString().Trim() + "','" + ReturnStatus + "'", Tools.tiger13eshopconn);
					}
					#endregion
				}
				pageno++;
			}
			return returnList;
		}

        

        /// <summary>
        /// 获取退货单
        /// </summary>
        /// <param name="ReturnStatus"></param>
        /// <returns></returns>
        public bool GetRefundTradeListTaoBao_remark(Refund_Status ReturnStatus)
        {
            // Returns true when paging finished on an empty page. It returns false when errors ran
            // past five retries or an exception stopped the loop.
            bool Flag = true;

            DateTime newdate;
            newdate = default(DateTime);

            if (ReturnStatus == Refund_Status.SUCCESS || ReturnStatus == Refund_Status.CLOSED)
                newdate = DateTime.Now.AddDays(-45);
            else
                newdate = DateTime.Parse("1980-01-01");

            int pageno = 0;

            int errortimes = 0;

            while (true)
            {
                try
                {
                    List<Top.Api.Domain.Refund> refundOrderList = new List<Top.Api.Domain.Refund>();
                    GetRefundsResponse refundOrder = TaobaoClient.Instance.SyncClient.GetRefunds(ReturnStatus, newdate, DateTime.Now, pageno, 100, TBC2CLAZADASetting.UNION_MALL_NAME);

                    if (refundOrder.IsError)
                    {
                        errortimes++;
                        if (errortimes > 5)
                        {
                            System.Text.StringBuilder sb = new System.Text.StringBuilder();
                            sb.AppendLine("<span>TBC2C 运行获取退款明细状态方法时出错:");
                            sb.AppendLine("</br>");
                            sb.AppendLine("出错信息:" + refundOrder.ErrMsg);
                            sb.AppendLine("</br>");
                            sb.AppendLine("详细参数: ");
                            sb.AppendLine("</br>");
                            sb.AppendLine("退款状态： " + ReturnStatus.ToString());
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作人:" + System.Environment.UserName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            Flag = false;
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行GetRefundTradeListTaoBao方法时出错", sb.ToString());
                            break;
                        }
                        else
                        {
                            DateTime nextTime = DateTime.Now.AddSeconds(3);
                            while (nextTime.Ticks > DateTime.Now.Ticks)
                            {
                                System.Windows.Forms.Application.DoEvents();
                            }
                            continue;
                        }
                    }



                    if (refundOrder.RefundOrders.Length == 0)
                    {
                        break;
                    }

                    for (int i = 0; i < refundOrder.RefundOrders.Length; i++)
                    {
                        Top.Api.Response.RefundGetResponse rgr = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.RefundGetResponse>(refundOrder.RefundOrders[i].Response);
                        if (!refundOrderList.Contains(rgr.Refund))
                            refundOrderList.Add(rgr.Refund);
                    }

                    foreach (Top.Api.Domain.Refund refund in refundOrderList)
                    {
                        #region
                        // A null company name or logistics number becomes an empty string, so the
                        // SQL below always receives a value.
                        string company_name = refund.CompanyName == null ? "" : refund.CompanyName.ToString().Trim();
                        string sid = refund.Sid == null ? "" : refund.Sid.ToString().Trim();
                        string quantity = refund.Num.ToString();

                        // Splits the SKU text on '|' and keeps the first part as the colour value.
                        // For example, "A|B" gives "A". A null SKU gives an empty colour.
                        string[] tSku = refund.Sku == null ? new string[] { } : refund.Sku.Split('|');

                        string tColor = "";
                        if (tSku.Length > 0)
                        {
                            tColor = tSku[0];
                        }

                        // Builds the procedure call from the refund fields. Quotes are doubled in
                        // the fee, status, company, number and colour values, the company goes in
                        // as an N'' Unicode literal, and the quantity is passed unquoted as a
                        // number.
                        string sql = "es_office_order_taobaoAgreeremark '" + refund.Tid.ToString().Trim() + "','" + refund.Oid.ToString().Trim() + "','" + refund.RefundId.ToString().Trim() + "','" + refund.RefundFee.ToString().Trim().Replace("'", "''") + "','" + refund.Status.ToString().Trim().Replace("'", "''") + "',N'" + company_name.Replace("'", "''") + "','" + sid.Replace("'", "''") + "'," + quantity + ",'" + tColor.Replace("'", "''") + "'";
                        Tiger.Common.DBClient.GetDBData(sql, Tools.tiger13eshopconn);
                        #endregion
                    }
                    pageno++;

                }
                catch (Exception ee)
                {
                    // Any exception in a page stops the whole scan. The mail includes the full
                    // exception text, and the method returns false.
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.AppendLine("<span>TBC2C 运行获取退款明细状态方法时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:" + ee.ToString());
                    sb.AppendLine("</br>");
                    sb.AppendLine("退款状态： " + ReturnStatus.ToString());
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + System.Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + System.Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行GetRefundTradeListTaoBao方法时出错", sb.ToString());
                    Flag = false;
                    break;
                }
            }
            return Flag;
        }



        /// <summary>
        /// The Qimen version of the queue loop. It processes batches until a fetch returns no ids.
        /// A trade whose processing throws is reported to Qimen with status F.
        /// </summary>
        public void DownLoadTradeIDQimen(Trade_Status orderStat = Trade_Status.EMPTY)
        {

            string sOrderStat = orderStat.ToString();
            base.Log(TBC2CLAZADASetting.UNION_MALL_ID + "拉订单头开始:下载状态:" + sOrderStat);

            List<string> tradelist = GetTradeListTBC2CQimen(orderStat, 100);
            base.Log("队列一共:" + tradelist.Count.ToString());
            // An empty list from GetTradeListTBC2CQimen, including after three failed fetches,
            // ends this loop.
            while (tradelist.Count > 0)
            {
                for (int i = 0; i < tradelist.Count; i++)
                {
                    string tradeid = tradelist[i];
                    try
                    {
                        DownLoadTradeDetailQimen(tradeid);
                    }
                    catch (Exception ex)
                    {
                        UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(tradeid, "", "F", TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.UNION_MALL_ID, TBC2CLAZADASetting.APP_KEY);
                    }
                }
                #region

                tradelist = GetTradeListTBC2CQimen(orderStat, 100);
                base.Log("队列一共:" + tradelist.Count.ToString());
                #endregion

            }
            base.Log(TBC2CLAZADASetting.UNION_MALL_ID + "拉订单头结束:");

        }

        /// <summary>
        /// Gets up to total pending trade ids from Qimen, trying at most three times with a
        /// one-second sleep after each failure. It returns the list from the last successful call.
        /// </summary>
        public List<string> GetTradeListTBC2CQimen(Trade_Status status, int total)
        {
            string errorMsg = string.Empty;
            bool successFlag = false;
            int errorTimes = 0;

            List<string> tradelist = new List<string>();


            while (!successFlag && errorTimes < 3)
            {
                // errorMsg is cleared at the start of each attempt. A failure followed by a
                // success therefore sends no mail, and only a failed last attempt leaves text that
                // triggers ErrSendMail.
                errorMsg = string.Empty;
                try
                {

                    if (!string.IsNullOrEmpty(AppName))
                    {
                        // AppName is turned into the partition number in the same way as in
                        // GetTradeListTaoBaoNew. Without AppName, -1 is passed.
                        int i = int.Parse(AppName.Replace("APP", ""));
                        tradelist = UnionMallSync.Taobao.QimenSync.Instance.GetTradeList(status, i, total, TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.APP_KEY, TBC2CLAZADASetting.UNION_MALL_ID);
                    }
                    else
                    {
                        tradelist = UnionMallSync.Taobao.QimenSync.Instance.GetTradeList(status, -1, total, TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.APP_KEY, TBC2CLAZADASetting.UNION_MALL_ID);
                    }
                    successFlag = true;
                }
                catch (Exception ex)
                {
                    errorMsg = ex.Message;
                    successFlag = false;
                    System.Threading.Thread.Sleep(1000);
                    errorTimes++;
                }
            }
            if (errorMsg.Length > 0)
            {
                err = new Response();
                err.IsError = true;
                err.ErrMsg = TBC2CLAZADASetting.UNION_MALL_ID + " GetTradeListTBC2CQimen err " + errorMsg;
                err.ErrCode = "-1";
                err.MailTitle = TBC2CLAZADASetting.UNION_MALL_ID + " 提取订单列表出错 " + Tools.Instance.AppName();
                err.SubErrCode = string.Empty;
                err.SubErrMsg = string.Empty;
                err.Parameter = "status:" + status.ToString() + "total:" + total.ToString();
                Tools.Instance.ErrSendMail(err, TBC2CLAZADASetting.UNION_MALL_ID);
            }
            return tradelist;
        }

        /// <summary>
        /// Qimen version of the detail handler. Trades already mapped in P, Y or T are reported and
        /// skipped. A null fetch result is reported as F. Anything else goes to GenOrder.
        /// </summary>
        public void DownLoadTradeDetailQimen(string tradeid)
        {

            //检查是否存在订单明细
            string eshoporderid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(TBC2CLAZADASetting.UNION_MALL_ID, tradeid);
            if (!string.IsNullOrEmpty(eshoporderid))
            {
                string eshoporderstatus = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(eshoporderid);
                if (eshoporderstatus.ToUpper() == "P" || eshoporderstatus.ToUpper() == "Y" || eshoporderstatus.ToUpper() == "T")
                {
                    UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(tradeid, eshoporderid, eshoporderstatus, TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.UNION_MALL_ID, TBC2CLAZADASetting.APP_KEY);
                    return;
                }
            }


            // GetOrderTBC2CQimen has already mailed and recorded the failure when it returns null,
            // so this method only reports the F status.
            Order order = GetOrderTBC2CQimen(tradeid);

            Debug.Write("下载订单详情:" + tradeid);
            if (order == null)
            {
                UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(tradeid, "", "F", TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.UNION_MALL_ID, TBC2CLAZADASetting.APP_KEY);
                return;
            }
            // Passes the empty Guid, so GenOrder writes no QimenSaveProcessSatatus rows for trades
            // taken from the Qimen queue.
            GenOrder(order, "00000000-0000-0000-0000-000000000000");
        }

        /// <summary>
        /// Same two refund passes as RefundOrderMark, with the refunds read through Qimen.
        /// </summary>
        public void RefundOrderMarkQimen()
        {
            base.Log(TBC2CLAZADASetting.UNION_MALL_ID + "拉退款订单开始:");

            List<refundOrder> refundList = new List<refundOrder>();

            refundList = GetRefundTradeListTBC2CQimen(Refund_Status.WAIT_SELLER_AGREE);
            foreach (refundOrder ww in refundList)
            {
                UnionMallBll.UMOrderBLL.Instance.SaveRefundOrder(TBC2CLAZADASetting.UNION_MALL_ID, ww.tid, "顾客申请退款 退款单号:" + ww.refundid + " 宝贝名称:" + ww.title);
            }

            refundList.Clear();
            refundList = GetRefundTradeListTBC2CQimen(Refund_Status.WAIT_BUYER_RETURN_GOODS);

            foreach (refundOrder ww in refundList)
            {
                UnionMallBll.UMOrderBLL.Instance.SaveRefundOrderLog(TBC2CLAZADASetting.UNION_MALL_ID, ww.tid, ww.refundid, "卖家已经同意退款，等待买家退货 退款单号:" + ww.refundid + " 宝贝名称:" + ww.title);
            }

            base.Log(TBC2CLAZADASetting.UNION_MALL_ID + "拉退款订单结束:");
        }

        /// <summary>
        /// Qimen version of the refund paging. It differs from GetRefundTradeListTaoBaoNew in how
        /// errors are handled.
        /// </summary>
        public List<refundOrder> GetRefundTradeListTBC2CQimen(Refund_Status ReturnStatus)
        {
            List<refundOrder> returnList = new List<refundOrder>();

            DateTime newdate;
            newdate = default(DateTime);

            if (ReturnStatus == Refund_Status.SUCCESS || ReturnStatus == Refund_Status.CLOSED)
                newdate = DateTime.Now.AddDays(-45);
            else
                newdate = DateTime.Parse("1980-01-01");

            int pageno = 0;

            int errortimes = 0;

            while (true)
            {
                List<Top.Api.Domain.Refund> refundOrderList = new List<Top.Api.Domain.Refund>();
                // Dates are sent as yyyy/MM/dd strings, so the end of the range is today's date
                // rather than the current time.
                GetRefundsResponse refundsResponse = UnionMallSync.Taobao.QimenSync.Instance.GetRefunds(ReturnStatus.ToString(), newdate.ToString("yyyy/MM/dd"), DateTime.Now.ToString("yyyy/MM/dd"), pageno.ToString(), "100", TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.UNION_MALL_ID, TBC2CLAZADASetting.APP_KEY);

                // Errors are retried right away with no wait. After the sixth error the loop stops
                // without mail, and the refunds collected so far are returned.
                if (refundsResponse.IsError)
                {
                    errortimes++;
                    if (errortimes > 5)
                    {
                        break;
                    }
                    continue;
                }

                if (refundsResponse.RefundOrders.Length == 0)
                {
                    break;
                }

                for (int i = 0; i < refundsResponse.RefundOrders.Length; i++)
                {
                    Top.Api.Response.RefundGetResponse rgr = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.RefundGetResponse>(refundsResponse.RefundOrders[i].Response);
                    if (!refundOrderList.Contains(rgr.Refund))
                        refundOrderList.Add(rgr.Refund);
                }

                foreach (Top.Api.Domain.Refund refund in refundOrderList)
                {
                    if (refund.Status == ReturnStatus.ToString())
                    {
                        returnList.Add(new refundOrder(refund.RefundId.ToString(), refund.Tid.ToString(), refund.Title.ToString()));

                        Tiger.Common.DBClient.GetDBData("es_office_order_taobaoAgreeMark '" + refund.Tid.ToString().Trim() + "','" + ReturnStatus + "'", Tools.tiger13eshopconn);
                    }
                }
                pageno++;
            }
            return returnList;
        }

        /// <summary>
        /// Fetches a trade through Qimen and maps it into an Order. Fetching is retried up to three
        /// times before any mapping is done.
        /// </summary>
        public Order GetOrderTBC2CQimen(string dealCode)
        {
            Order order = new Order();

            bool successFlag = false;
            int errorTimes = 0;
            string errorMsg = string.Empty;

            string getOrderDetailresult = string.Empty;
            // An ErrMsg reply sleeps one second and counts as a failure. A thrown exception counts
            // as a failure without sleeping, and errorMsg stays empty because it is cleared at the
            // start of each attempt.
            while (!successFlag && errorTimes < 3)
            {
                errorMsg = string.Empty;
                try
                {
                    GetOrderDetailResponse gores = UnionMallSync.Taobao.QimenSync.Instance.GetOrderDetail(dealCode, TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.UNION_MALL_ID, TBC2CLAZADASetting.APP_KEY);
                    if (!string.IsNullOrEmpty(gores.ErrMsg))
                    {
                        errorMsg = gores.ErrMsg;
                        System.Threading.Thread.Sleep(1000);
                        successFlag = false;
                        errorTimes++;
                        continue;
                    }
                    getOrderDetailresult = gores.Result;
                    successFlag = true;
                }
                catch (Exception ex)
                {
                    successFlag = false;
                    errorTimes++;
                }
            }
            // After three failed attempts the trade is mailed, recorded through SaveTradeIDFail,
            // and null is returned.
            if (!successFlag)
            {
                processMsg = "提取订单出错 " + dealCode + " " + errorMsg;
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C提取订单出错 " + Tools.Instance.AppName(), dealCode + " " + errorMsg);
                UnionMallBll.UMOrderBLL.Instance.SaveTradeIDFail(TBC2CLAZADASetting.UNION_MALL_ID, dealCode);
                return null;
            }
            try
            {

                // From here on the mapping matches GetOrderTaobao field by field, including the
                // boolean fix-up, city derivation, freight rounding, SKU merging and coupon
                // figures.
                getOrderDetailresult = getOrderDetailresult.Replace("\"true\"", "true");
                getOrderDetailresult = getOrderDetailresult.Replace("\"false\"", "false");
                Top.Api.Response.TradeFullinfoGetResponse tradeResponse = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.TradeFullinfoGetResponse>(getOrderDetailresult);
                Top.Api.Domain.Trade orderHeader = new Top.Api.Domain.Trade();
                orderHeader = tradeResponse.Trade;


                order.buyer_uin = orderHeader.BuyerEmail == null ? string.Empty : orderHeader.BuyerEmail;
                order.buyer_name = orderHeader.BuyerNick == null ? string.Empty : orderHeader.BuyerNick;
                order.buyer_name = order.buyer_name.Replace("'", " ");
                order.buyerRemark = orderHeader.BuyerMessage + orderHeader.BuyerMemo + orderHeader.TradeMemo + orderHeader.SellerMemo + orderHeader.SellerMemo;
                order.buyerRemark = order.buyerRemark.Replace("'", " ");
                if (orderHeader.ReceiverCity == null)
                {
                    string city = orderHeader.ReceiverAddress;
                    if (!string.IsNullOrEmpty(orderHeader.ReceiverState))
                        city = city.Replace(orderHeader.ReceiverState, "");
                    string city1 = orderHeader.ReceiverState;
                    try
                    {
                        if (city.Contains("市"))
                        {
                            city1 = city.Substring(0, city.IndexOf("市") + 1);
                        }
                        else if (city.Contains("自治州"))
                        {
                            city1 = city.Substring(0, city.IndexOf("自治州") + 3);
                        }
                    }
                    catch
                    {
                    }
                    order.city = city1;
                }
                else
                {
                    order.city = orderHeader.ReceiverCity;
                }


                order.shiparea = (orderHeader.ReceiverCity == null) ? string.Empty : orderHeader.ReceiverCity;
                order.create_time = (orderHeader.Created == null) ? string.Empty : orderHeader.Created;
                order.deal_code = orderHeader.Tid.ToString();
                order.alyPayID = string.IsNullOrEmpty(orderHeader.BuyerAlipayNo) ? string.Empty : orderHeader.BuyerAlipayNo;
                order.dealPayTypeDesc = string.IsNullOrEmpty(orderHeader.BuyerAlipayNo) ? string.Empty : "支付宝支付";
                order.district = (orderHeader.ReceiverDistrict == null) ? string.Empty : orderHeader.ReceiverDistrict;
                // Freight is rounded to a whole number here as well. For example, 12.50 gives 12.
                order.freight = (decimal)((orderHeader.PostFee == null) ? 0 : Convert.ToInt32(decimal.Parse(orderHeader.CodFee) + decimal.Parse(orderHeader.PostFee)));
                order.pay_time = (orderHeader.PayTime == null) ? "1980-01-01" : orderHeader.PayTime;
                order.province = (orderHeader.ReceiverState == null) ? string.Empty : orderHeader.ReceiverState;
                order.receive_addr = (orderHeader.ReceiverAddress == null) ? string.Empty : orderHeader.ReceiverAddress;
                order.receive_addr = order.city + " " + order.district + " " + order.receive_addr;
                order.receive_addr = order.receive_addr.Replace("'", " ");
                order.receive_mobile = (orderHeader.ReceiverMobile == null) ? string.Empty : orderHeader.ReceiverMobile;
                order.ErrorMsg = (orderHeader.MarkDesc == null) ? string.Empty : orderHeader.MarkDesc;
                order.ErrorMsg = order.ErrorMsg.Replace("'", " ");
                //如果获取买家账号为空则买家账号等于买家手机
                if (string.IsNullOrEmpty(order.buyer_uin.Trim()))
                {
                    order.buyer_uin = order.receive_mobile.Trim() + "@e-shop.example";
                }

                order.receive_name = (orderHeader.ReceiverName == null) ? string.Empty : orderHeader.ReceiverName.Replace("\b", "");
                order.receive_name = order.receive_name.Replace("'", " ");
                order.receive_postcode = (orderHeader.ReceiverZip == null) ? string.Empty : orderHeader.ReceiverZip;
                if (order.receive_postcode.Length > 6)
                    order.receive_postcode = order.receive_postcode.Substring(0, 6);

                if (orderHeader.ReceiverPhone == null)
                {
                    order.receive_tel = string.Empty;
                }
                else if (orderHeader.ReceiverPhone.Replace(" ", "").Length > 18)
                {
                    order.receive_tel = orderHeader.ReceiverPhone.Replace(" ", "").Substring(0, 18);
                }
                else
                {
                    order.receive_tel = orderHeader.ReceiverPhone.Replace(" ", "");
                }


                order.totalCash = decimal.Parse(orderHeader.Payment);

                if (tradeResponse.Trade.Type.ToLower() == "step")
                {
                    order.StepPaycash = decimal.Parse(orderHeader.StepPaidFee);
                    order.IsStepPay = true;
                }

                List<OrderItem> itemList = new List<OrderItem>();
                decimal totalPrice = 0;

                decimal priceOut = 0;
                foreach (Top.Api.Domain.Order orderDetail in orderHeader.Orders)
                {
                    #region
                    int itemNum = 0;

                    decimal OrderFee;


                    OrderFee = 0;
                    itemNum = int.Parse(orderDetail.Num.ToString());
                    OrderFee = decimal.Parse(orderDetail.DivideOrderFee == null ? orderDetail.Payment : orderDetail.DivideOrderFee);

                    bool same_tag = false;
                    foreach (OrderItem orderer in itemList)
                    {
                        #region
                        string skucode = "";
                        if (orderDetail.OuterSkuId == null)
                        {
                            skucode = orderDetail.OuterIid;
                        }
                        else
                        {
                            skucode = orderDetail.OuterSkuId;
                        }
                        if (orderer.skun == skucode)
                        {
                            same_tag = true;

                            decimal tRetailPrices = 0;
                            tRetailPrices = 0;
                            int tNums = Convert.ToInt32(orderDetail.Num);

                            if (orderDetail.Status == "TRADE_CLOSED")
                            {
                                tRetailPrices = decimal.Parse(orderDetail.TotalFee) / tNums;
                            }
                            else
                            {
                                tRetailPrices = OrderFee / tNums;
                            }

                            if (orderer.item_RetailPrice == tRetailPrices)
                            {
                                orderer.item_Count += tNums;
                            }
                            else
                            {
                                // Same weighted average as the direct path. For example, 1 unit at
                                // 30 merged with 1 unit costing 20 gives 25, with a count of 2.
                                orderer.item_RetailPrice = (orderer.item_RetailPrice * orderer.item_Count + OrderFee) / (orderer.item_Count + tNums);
                                orderer.item_Count += tNums;
                            }

                            totalPrice += OrderFee;

                            priceOut += decimal.Parse(orderDetail.Payment);
                        }
                        #endregion
                    }

                    if (!same_tag)
                    {
                        OrderItem oi = new OrderItem();
                        oi.item_Count = Convert.ToInt32(orderDetail.Num);
                        oi.item_AdjustPrice = 0;
                        oi.item_code = orderDetail.Iid;
                        oi.item_DetailLink = orderDetail.PicPath;
                        oi.item_name = orderDetail.Title;
                        if (orderDetail.Status == "TRADE_CLOSED")
                        {
                            oi.item_RetailPrice = OrderFee / oi.item_Count;
                        }
                        else
                        {
                            oi.item_RetailPrice = OrderFee / oi.item_Count;
                        }

                        totalPrice += oi.item_RetailPrice * oi.item_Count;


                        priceOut += decimal.Parse(orderDetail.Payment);
                        if (orderDetail.OuterSkuId == null)
                        {
                            oi.skun = orderDetail.OuterIid;
                        }
                        else
                        {
                            oi.skun = orderDetail.OuterSkuId;
                        }

                        itemList.Add(oi);
                    }
                    #endregion
                }
                // For example, items of 120 plus freight of 0 with 100 paid give a coupon of 20.
                order.cuponfee = totalPrice + order.freight - order.totalCash;
                order.cuponfee_nocalc = priceOut + order.freight - order.totalCash;
                order.item_list = itemList;
                if (order.city == null)
                {
                    order.city = order.district;
                }

                if (string.IsNullOrEmpty(order.city.Trim()))
                {
                    order.city = order.district;
                }
                order.MallOrderStatus = (orderHeader.Status == null) ? string.Empty : orderHeader.Status;

            }
            catch (Exception ex)
            {
                Log("提取订单出错:" + ex.Message);
                processMsg = "提取订单出错 " + dealCode + " " + ex.Message;
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C提取订单出错 " + Tools.Instance.AppName(), dealCode + " " + ex.Message);
                UnionMallBll.UMOrderBLL.Instance.SaveTradeIDFail(TBC2CLAZADASetting.UNION_MALL_ID, dealCode);
            }
            return order;
        }

        /// <summary>
        /// Qimen push loop. For each queued trade it calls DownLoadTradeDetailQimenPush, then
        /// processes up to 100 stored process rows through DownLoadTradeDetailQimenXml before
        /// fetching the next batch.
        /// </summary>
        public void DownLoadTradeIDQimenPush(Trade_Status orderStat = Trade_Status.EMPTY)
        {

            string sOrderStat = orderStat.ToString();
            base.Log(TBC2CLAZADASetting.UNION_MALL_ID + "拉订单头开始:下载状态:" + sOrderStat);

            List<string> tradelist = GetTradeListTBC2CQimen(orderStat, 100);
            base.Log("队列一共:" + tradelist.Count.ToString());
            while (tradelist.Count > 0)
            {
                for (int i = 0; i < tradelist.Count; i++)
                {
                    string tradeid = tradelist[i];
                    try
                    {
                        DownLoadTradeDetailQimenPush(tradeid);
                    }
                    catch (Exception ex)
                    {
                        UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(tradeid, "", "F", TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.UNION_MALL_ID, TBC2CLAZADASetting.APP_KEY);
                    }
                }
                #region

                try
                {
                    int tid = -1;
                    // Reads up to 100 process rows for this channel. Each row's id is a Guid
                    // string and tid is the trade id. An exception on any row stops the rest of
                    // that batch and sends a mail through ErrSendMail.
                    DataSet table = UnionMallBll.UMOrderBLL.Instance.QimenGenProcessOrders(TBC2CLAZADASetting.UNION_MALL_CHANNELID, tid, string.Empty, 100);
                    foreach (DataRow dr in table.Tables[0].Rows)
                    {
                        string pid = dr["id"].ToString();
                        string tiddetail = dr["tid"].ToString();
                        DownLoadTradeDetailQimenXml(tiddetail, pid);
                    }
                }
                catch (Exception ex)
                {
                    err = new Response();
                    err.IsError = true;
                    err.ErrMsg = " DownLoadTradeIDQimenPush err ";
                    err.ErrCode = "-1";
                    err.MailTitle = TBC2CLAZADASetting.UNION_MALL_ID + " 拉单错误信息 " + Tools.Instance.AppName();
                    err.SubErrCode = string.Empty;
                    err.SubErrMsg = string.Empty;
                    err.Parameter = sOrderStat;
                    Tools.Instance.ErrSendMail(err, TBC2CLAZADASetting.UNION_MALL_ID);
                }

                tradelist = GetTradeListTBC2CQimen(orderStat, 100);
                base.Log("队列一共:" + tradelist.Count.ToString());
                #endregion

            }
            // Runs one more pass over the stored rows after the queue is empty. Rows still get
            // processed when the first fetch returns no trades and the loop body never runs.
            try
            {
                int tid = -1;
                DataSet table = UnionMallBll.UMOrderBLL.Instance.QimenGenProcessOrders(TBC2CLAZADASetting.UNION_MALL_CHANNELID, tid, string.Empty, 100);
                foreach (DataRow dr in table.Tables[0].Rows)
                {
                    string pid = dr["id"].ToString();
                    string tiddetail = dr["tid"].ToString();
                    DownLoadTradeDetailQimenXml(tiddetail, pid);
                }
            }
            catch (Exception ex)
            {
                err = new Response();
                err.IsError = true;
                err.ErrMsg = " DownLoadTradeIDQimenPush err ";
                err.ErrCode = "-1";
                err.MailTitle = TBC2CLAZADASetting.UNION_MALL_ID + " 拉单错误信息 " + Tools.Instance.AppName();
                err.SubErrCode = string.Empty;
                err.SubErrMsg = string.Empty;
                err.Parameter = sOrderStat;
                Tools.Instance.ErrSendMail(err, TBC2CLAZADASetting.UNION_MALL_ID);
            }
            base.Log(TBC2CLAZADASetting.UNION_MALL_ID + "拉订单头结束:");

        }

        /// <summary>
        /// Push-path detail step. Trades already mapped in P, Y or T are reported and skipped. For
        /// others the detail is fetched with GetOrderTBC2CQimen, while order creation happens from
        /// the stored rows in DownLoadTradeDetailQimenXml.
        /// </summary>
        public void DownLoadTradeDetailQimenPush(string tradeid)
        {

            //检查是否存在订单明细
            string eshoporderid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(TBC2CLAZADASetting.UNION_MALL_ID, tradeid);
            if (!string.IsNullOrEmpty(eshoporderid))
            {
                string eshoporderstatus = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(eshoporderid);
                if (eshoporderstatus.ToUpper() == "P" || eshoporderstatus.ToUpper() == "Y" || eshoporderstatus.ToUpper() == "T")
                {
                    UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(tradeid, eshoporderid, eshoporderstatus, TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.UNION_MALL_ID, TBC2CLAZADASetting.APP_KEY);
                    return;
                }
            }
            // When the fetch fails, GetOrderTBC2CQimen has already mailed and recorded the failure
            // through SaveTradeIDFail.
            Order order = GetOrderTBC2CQimen(tradeid);
            Debug.Write("\n下载订单详情:" + tradeid);
        }

        /// <summary>
        /// Builds an order from one stored process row. The row's pid identifies it, and its status
        /// is updated through QimenSaveProcessSatatus whenever pid is not the empty Guid.
        /// </summary>
        public void DownLoadTradeDetailQimenXml(string tradeid, string pid = "00000000-0000-0000-0000-000000000000")
        {

            //检查是否存在订单明细
            string eshoporderid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(TBC2CLAZADASetting.UNION_MALL_ID, tradeid);
            // new Guid throws FormatException when pid is not valid Guid text. In the push loop
            // that exception ends the current batch through the surrounding catch.
            Guid gpid = new Guid(pid);
            if (!string.IsNullOrEmpty(eshoporderid))
            {
                string eshoporderstatus = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(eshoporderid);
                if (eshoporderstatus.ToUpper() == "P" || eshoporderstatus.ToUpper() == "Y" || eshoporderstatus.ToUpper() == "T")
                {
                    UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(tradeid, eshoporderid, eshoporderstatus, TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.UNION_MALL_ID, TBC2CLAZADASetting.APP_KEY);
                    if (gpid != Guid.Empty)
                    {
                        // An order that already exists in P, Y or T marks the row F, with the
                        // trade id, the e-shop id and the status in the message.
                        UnionMallBll.UMOrderBLL.Instance.QimenSaveProcessSatatus(gpid, "F", "F", "Tid:" + tradeid + "|ESHOPID:" + eshoporderid + "orderstat:" + eshoporderstatus, TBC2CLAZADASetting.UNION_MALL_CHANNELID);
                    }
                    return;
                }
            }


            string reMsg = string.Empty;
            // GetOrderByXml signals failure through reMsg. Only an empty reMsg lets the order go
            // on to GenOrder. Otherwise the error is logged and, for a real pid, written to the
            // row.
            Order order = UnionMallSync.Taobao.QimenSync.Instance.GetOrderByXml(TBC2CLAZADASetting.UNION_MALL_CHANNELID, tradeid, gpid, out reMsg);
            Debug.Write("\n下载订单详情:" + tradeid);
            if (string.IsNullOrEmpty(reMsg))
            {
                GenOrder(order, pid);
            }
            else
            {
                Log("提取订单出错:" + reMsg);
                if (gpid != Guid.Empty)
                {
                    UnionMallBll.UMOrderBLL.Instance.QimenSaveProcessSatatus(gpid, "F", "F", "Tid:" + tradeid + "|ESHOPID:" + eshoporderid + "提取订单出错:" + reMsg, TBC2CLAZADASetting.UNION_MALL_CHANNELID);
                }
            }

        }

        /// <summary>
        /// Shared order creation for the Qimen paths. It follows the same save-or-reconcile rules
        /// as DownLoadTradeDetailNew, reports to Qimen, and records the outcome on the process row
        /// given by pid.
        /// </summary>
        private void GenOrder(Order order, string pid = "00000000-0000-0000-0000-000000000000")
        {
            // The default pid is the empty Guid, and every QimenSaveProcessSatatus call below is
            // skipped for that value.
            Guid gpid = new Guid(pid);
            #region


            if (order != null && string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
            {
                int IsWaitSeller = 0;
                if (order.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                {
                    IsWaitSeller = 1;
                }

                string orderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(TBC2CLAZADASetting.UNION_MALL_ID, order.deal_code);

                if (string.IsNullOrEmpty(orderID))
                {
                    try
                    {
                        orderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID();
                        // Messages carry UNION_MALL_ID. SaveOrder also receives UNION_MALL_ID as
                        // its source, where DownLoadTradeDetailNew passes "TBC2C".
                        processMsg = TBC2CLAZADASetting.UNION_MALL_ID + "拉单开始:" + orderID + ":" + order.deal_code;
                        Log(processMsg);
                        if (IsWaitSeller == 0)
                        {
                            Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(orderID, "WAITP", "Y");
                        }
                        MyController.SaveOrder(order, orderID, TBC2CLAZADASetting.UNION_MALL_ID);
                        // Mapping flags match the direct path: "Y" and 1 for waiting-to-ship
                        // trades, and "D" and 2 otherwise.
                        UnionMallBll.UMOrderBLL.Instance.SaveTradeIDToEshopID(TBC2CLAZADASetting.UNION_MALL_ID, order.deal_code, orderID, IsWaitSeller == 1 ? "Y" : "D", IsWaitSeller == 1 ? 1 : 2);

                        processMsg = TBC2CLAZADASetting.UNION_MALL_ID + "拉单完成:" + orderID + ":" + order.deal_code;
                        Log(processMsg);
                        Debug.Write("完成一次拉单:" + orderID);


                        string es_orderstatus = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(orderID);

                        // The process row is marked Y when the download check passes, and F
                        // together with the read status when it does not.
                        if (UnionMallBll.UMOrderBLL.Instance.CheckEshopOrderDownloadStat(orderID))
                        {
                            UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, orderID, es_orderstatus, TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.UNION_MALL_ID, TBC2CLAZADASetting.APP_KEY);
                            if (gpid != Guid.Empty)
                            {
                                UnionMallBll.UMOrderBLL.Instance.QimenSaveProcessSatatus(gpid, "Y", "Y", "tid:" + order.deal_code + "eshopid: " + orderID, TBC2CLAZADASetting.UNION_MALL_CHANNELID);
                            }
                        }
                        else
                        {
                            UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, "", "", TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.UNION_MALL_ID, TBC2CLAZADASetting.APP_KEY);
                            if (gpid != Guid.Empty)
                            {
                                UnionMallBll.UMOrderBLL.Instance.QimenSaveProcessSatatus(gpid, "F", "F", "tid:" + order.deal_code + "eshopid: " + orderID + " status:" + es_orderstatus, TBC2CLAZADASetting.UNION_MALL_CHANNELID);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A save failure reports F to Qimen, sends mail, marks the process row F
                        // and records the trade through SaveTradeIDFail.
                        UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, "", "F", TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.UNION_MALL_ID, TBC2CLAZADASetting.APP_KEY);
                        processMsg = TBC2CLAZADASetting.UNION_MALL_ID + "拉单错误信息 " + order.deal_code + " " + ex.Message;
                        err = new Response();
                        err.IsError = true;
                        err.ErrMsg = " DownLoadTradeDetailQimen err " + processMsg;
                        err.ErrCode = "-1";
                        err.MailTitle = TBC2CLAZADASetting.UNION_MALL_ID + " 拉单错误信息 " + Tools.Instance.AppName();
                        err.SubErrCode = string.Empty;
                        err.SubErrMsg = string.Empty;
                        err.Parameter = "tid:" + order.deal_code;
                        Tools.Instance.ErrSendMail(err, TBC2CLAZADASetting.UNION_MALL_ID);
                        if (gpid != Guid.Empty)
                        {
                            UnionMallBll.UMOrderBLL.Instance.QimenSaveProcessSatatus(gpid, "F", "F", "tid:" + order.deal_code + "eshopid: " + orderID, TBC2CLAZADASetting.UNION_MALL_CHANNELID);
                        }

                        UnionMallBll.UMOrderBLL.Instance.SaveTradeIDFail(TBC2CLAZADASetting.UNION_MALL_ID, order.deal_code);
                    }
                }
                else
                {
                    //如果订单有特殊状态则重置
                    string orderstat = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(orderID);
                    int min = DateTime.Now.Minute;


                    // Same amount matching as the direct path. The process row is marked C after a
                    // successful AfterGenOrderByTB in mode 1 or mode 2.
                    if (orderstat.ToUpper() == "B")
                    {
                        if (order.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                        {
                            if (order.totalCash == UnionMallBll.UMOrderBLL.Instance.GetOrderAmount(orderID, 1))
                            {
                                MyController.AfterGenOrderByTB(orderID, order.pay_time, 1);
                                orderstat = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(orderID);
                                UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, orderID, orderstat, TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.UNION_MALL_ID, TBC2CLAZADASetting.APP_KEY);
                                if (gpid != Guid.Empty)
                                {
                                    UnionMallBll.UMOrderBLL.Instance.QimenSaveProcessSatatus(gpid, "C", "C", "tid:" + order.deal_code + "eshopid: " + orderID + " status:" + orderstat, TBC2CLAZADASetting.UNION_MALL_CHANNELID);
                                }

                            }
                            else if (order.totalCash == UnionMallBll.UMOrderBLL.Instance.GetOrderAmount(orderID, 2))
                            {
                                MyController.AfterGenOrderByTB(orderID, order.pay_time, 2);
                                orderstat = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(orderID);
                                UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, orderID, orderstat, TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.UNION_MALL_ID, TBC2CLAZADASetting.APP_KEY);
                                if (gpid != Guid.Empty)
                                {
                                    UnionMallBll.UMOrderBLL.Instance.QimenSaveProcessSatatus(gpid, "C", "C", "tid:" + order.deal_code + "eshopid: " + orderID + " status:" + orderstat, TBC2CLAZADASetting.UNION_MALL_CHANNELID);
                                }
                            }
                            else
                            {
                                UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, "", "", TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.UNION_MALL_ID, TBC2CLAZADASetting.APP_KEY);
                                err = new Response();
                                err.IsError = true;
                                err.ErrMsg = " DownLoadTradeDetailQimen err " + order.deal_code + " " + orderID + " 总金额不对";
                                err.ErrCode = "-1";
                                err.MailTitle = TBC2CLAZADASetting.UNION_MALL_ID + " 拉单错误信息 " + Tools.Instance.AppName();
                                err.SubErrCode = string.Empty;
                                err.SubErrMsg = string.Empty;
                                err.Parameter = "tid:" + order.deal_code + "orderid:" + orderID;
                                Tools.Instance.ErrSendMail(err, TBC2CLAZADASetting.UNION_MALL_ID);
                                if (gpid != Guid.Empty)
                                {
                                    UnionMallBll.UMOrderBLL.Instance.QimenSaveProcessSatatus(gpid, "F", "F", "tid:" + order.deal_code + "eshopid: " + orderID, TBC2CLAZADASetting.UNION_MALL_CHANNELID);
                                }
                                return;
                            }
                        }
                    }
                    // Status I, including one just reached through the B step, reports empty
                    // values and marks the row C.
                    if (orderstat.ToUpper() == "I")
                    {
                        UnionMallBll.UMOrderBLL.Instance.CheckEshopOrderDownloadStat(orderID);
                        UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, "", "", TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.UNION_MALL_ID, TBC2CLAZADASetting.APP_KEY);
                        if (gpid != Guid.Empty)
                        {
                            UnionMallBll.UMOrderBLL.Instance.QimenSaveProcessSatatus(gpid, "C", "C", "tid:" + order.deal_code + " eshopid: " + orderID + " status:" + orderstat, TBC2CLAZADASetting.UNION_MALL_CHANNELID);
                        }
                    }
                    else
                    {
                        // Any other status is reported with the e-shop id and the status, and the
                        // row is marked Y.
                        UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, orderID, orderstat, TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.UNION_MALL_ID, TBC2CLAZADASetting.APP_KEY);
                        if (gpid != Guid.Empty)
                        {
                            UnionMallBll.UMOrderBLL.Instance.QimenSaveProcessSatatus(gpid, "Y", "Y", "tid:" + order.deal_code + " eshopid: " + orderID + " status:" + orderstat, TBC2CLAZADASetting.UNION_MALL_CHANNELID);
                        }
                    }
                }
            }
            else
            {
                // Incomplete or failed orders are reported to the Qimen queue as F. A null order
                // is reported by the caller, which holds the tid.
                if (order != null) UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, "", "F", TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.UNION_MALL_ID, TBC2CLAZADASetting.APP_KEY);
                if (order != null)
                {
                    Log(TBC2CLAZADASetting.UNION_MALL_ID + "调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                }
                // When a real pid is given, the process row is marked F with either "order is
                // null" or the Tid and genOrderError.
                if (gpid != Guid.Empty)
                {
                    UnionMallBll.UMOrderBLL.Instance.QimenSaveProcessSatatus(gpid, "F", "F", order == null ? "order is null" : "tid:" + order.deal_code + " " + order.genOrderError, TBC2CLAZADASetting.UNION_MALL_CHANNELID);
                }
            }
            #endregion
        }
    }
}
