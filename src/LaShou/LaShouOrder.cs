/*
 * Reads spreadsheet exports of group-buy orders from a configured folder, merges rows that share
 * recipient details into single orders, and imports each new order through an order controller.
 * Download runs importOrder, which clears the order cache and calls GetOrderListLaShou to build
 * the list from at most one entry not yet marked done. It then sorts the list and filters it by
 * amount, settlement date and earlier import before saving. While rows are read, the find* fields
 * hold the current row's recipient and item code, so that FindOrder and ItemFinder, passed to
 * List.Find, can locate an order and line to merge into. Errors are logged as they occur and
 * mailed together at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Tiger.EShop.Entity;
using System.IO;
using Tiger.Common;

namespace UnionMallSync.LaShou
{
	public class LaShouOrder : Handler, ISyncOrder
	{
		private string fileDirectory = "d:\\unionmall\\lashouorder\\";
		private OrderController myController;
		/// <summary>
		/// Scratch values set for each row just before List.Find; the predicates read them here
		/// because a Predicate receives only the element.
		/// </summary>
		private string findUser;
		private string findCity;
		private string findAddress;
		private string findMobi;
		private string findskun;

		/// <summary>
		/// Created on first access and reused for the life of this instance.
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

		/// <summary>
		/// Compares recipient name, city, combined address and mobile only; the item code is not
		/// compared, so different products for the same recipient end up in one order.
		/// </summary>
		public bool FindOrder(Order order)
		{
			if (order.receive_name == findUser && order.city == findCity && order.receive_addr == findAddress
				&& order.receive_mobile == findMobi)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Finds a line of an already matched order by item code, so a repeated product adds to
		/// that line's count instead of becoming a second line.
		/// </summary>
		private bool ItemFinder(OrderItem item)
		{
			bool b = false;
			if (item.skun == this.findskun)
				b = true;
			return b;
		}

		public void SaveOrder()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Entry point of the sync; all the work happens in importOrder.
		/// </summary>
		public void Download()
		{
			importOrder();
		}

		public void Completed(string OrderID)
		{
			throw new NotImplementedException();
		}

		public void Cancel()
		{
			throw new NotImplementedException();
		}

		public void Cancel(string orderid)
		{
		}

		public void Refund()
		{
			throw new NotImplementedException();
		}

		public void ClearSendGood()
		{
			throw new NotImplementedException();
		}

		public void GotAPayment(string OrderID)
		{
			throw new NotImplementedException();
		}

		public void VerifyOrder(string OrderID)
		{
			throw new NotImplementedException();
		}

		#region 拉手数据导入
		private void importOrder()
		{
			string errorMassage = string.Empty;
		    fileDirectory = UnionMallSync.Properties.Settings.Default.LaShouOrder;
			Tiger.EShop.BusinessLogic.OrderManager.Instance.RemoveAllOrderCache();
			this.Log(LaShouSetting.UNION_MALL_ID + "拉单程序开始:");
			List<Order> orderList = GetOrderListLaShou(fileDirectory);
		    // Orders are imported in the sequence CompareOrder gives them.
		    orderList.Sort(new CompareOrder());
			this.Log(LaShouSetting.UNION_MALL_ID + "订单数量:" + orderList.Count);
			foreach (Order item in orderList)
			{
				// Orders with a generation error or no items are reported; orders with a zero
				// total pass this test but are then skipped without any log entry.
				if (string.IsNullOrEmpty(item.genOrderError) && item.item_list.Count > 0)
				{
					//不能为空，为空不能导入
					if (item.totalCash != 0 && item.item_list.Count > 0)
					{
						// checkDate decides from the create time whether the order is still inside
						// the settlement window; if not, the order is reported and not imported.
						if (Tools.Instance.checkDate(DateTime.Parse(item.create_time)))
						{
							//如果订单不在成功列表
							if (!OrderController.SucceedOrderList.Contains(item.deal_code))
							{
								//检查这张订单是不是已经导入过了
								string orderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(LaShouSetting.UNION_MALL_ID, item.deal_code);
								//没有导入过
								if (string.IsNullOrEmpty(orderID))
								{
									//生产ORDERID
									orderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID();
									//开始导入订单
									this.Log(LaShouSetting.UNION_MALL_ID + "拉单开始:" + orderID + ":" + item.deal_code);
									MyController.SaveOrder(item, orderID, LaShouSetting.UNION_MALL_ID);
									this.Log(LaShouSetting.UNION_MALL_ID + "拉单完成:" + orderID + ":" + item.deal_code);
								}
								else
								{
									// Already imported in an earlier run, so the code is
									// remembered and later passes skip the lookup.
									OrderController.SucceedOrderList.Add(item.deal_code);
								}
							}
						}
						else
						{
							this.Log(LaShouSetting.UNION_MALL_ID + "拉单错误信息：" + item.deal_code + ":" + item.create_time + "超过结算日期", "F");
							errorMassage += string.Format(LaShouSetting.UNION_MALL_ID + "拉单错误信息：{0}:{1}超过结算日期<br>", item.deal_code, item.create_time);
						}
					}
				}
				else
				{
					this.Log(LaShouSetting.UNION_MALL_ID + "拉单错误信息：" + item.deal_code + ":" + item.genOrderError, "F");
					errorMassage += string.Format(LaShouSetting.UNION_MALL_ID + "拉单错误信息：{0}:{1}<br>", item.deal_code, item.genOrderError);
				}
			}
			// All errors of the run go out in one mail, separated by <br>, with addresses for the
			// roles "F", "T" and "C"; nothing is sent when no error was collected.
			if (!string.IsNullOrEmpty(errorMassage))
			{
				SystemFunction.SendMail(Tools.Instance.GetEmailRole(LaShouSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(LaShouSetting.UNION_MALL_ID, "T"),
						Tools.Instance.GetEmailRole(LaShouSetting.UNION_MALL_ID, "C"), LaShouSetting.UNION_MALL_ID + "拉单错误信息", errorMassage);
			}
		}

		private List<Order> GetOrderListLaShou(string path)
		{
			List<Order> orderList = new List<Order>();
			string[] fl = System.IO.Directory.GetFileSystemEntries(path);
		    // Entries come in the order the file system returns them; the counter stops the loop
		    // at the second counted entry, so one call handles at most one entry without the done
		    // prefix.
		    int i = 0;
			foreach (var file in fl)
			{
			    if (i>0)
			    {
			        break;
			    }
				// Entries with the done prefix are skipped before the counter grows, so they never
				// use up the single slot.
				if (Path.GetFileName(file).StartsWith("(已完成)"))
				{
					continue;
				}
				// The extension is taken from the last dot in the full path and compared without
				// regard to case.
				int k = file.LastIndexOf(".");
				if (k > 0)
				{
					if (string.Equals(file.Substring(k, file.Length - k), ".xls", StringComparison.OrdinalIgnoreCase))  
					{ //以下部分为一文件
						// Only the sheet named sheet1 is queried, and its columns are then read by
						// their Chinese header names.
						string strCon = "SELECT * FROM [sheet1$]";
						DataSet ds = Tools.Instance.ImportFromExcel(file, strCon);
						if (ds.Tables[0].Rows.Count > 0) 
						{
							foreach (DataRow row in ds.Tables[0].Rows)
							{
								string create_time = row["购买时间"].ToString();
								// Parse throws on a purchase time it cannot read; the exception
								// leaves the method before File.Move, so the file keeps its name
								// and is read again on the next run.
								DateTime dt1 = DateTime.Parse(create_time);
								Order order = new Order();
								// Rows with a blank product type are skipped.
								if (!string.IsNullOrEmpty(row["商品类型"].ToString()))
								{
									string deal_code = row["订单号"].ToString();
									String skun = this.GetSkun(row["商品类型"].ToString());
									int item_Count = int.Parse(row["数量"].ToString());
									string city = row["城市"].ToString();
									string receive_addr = row["配送地址"].ToString();
									string receive_mobile = row["手机"].ToString();
									string buyerRemark = row["备注"].ToString();
									string receive_name = row["收货人"].ToString();
									string province = row["省份"].ToString();
									string receive_postcode = row["邮编"].ToString();
									string district = row["区"].ToString();
									// A mobile number longer than 11 characters is blanked, so
									// grouping then compares an empty mobile.
									if (receive_mobile.Length > 11)
									{
										string phone = receive_mobile;
										receive_mobile = string.Empty;
									}
									receive_addr = province + city + district + receive_addr; //地址是省份+区县+地址
									order.deal_code = deal_code;
									order.shop = "CA138";
									order.crid = "888";
									order.employee = "orderclerk";
									// These must be set before the Find call below, which reads
									// them through FindOrder.
									this.findAddress = receive_addr;
									this.findCity = city;
									this.findUser = receive_name;
									this.findskun = skun;
									this.findMobi = receive_mobile;  //查找下订单用户 地址 手机相同的订单
									// Returns the first order already in the list with the same
									// four values, or null when this row starts a new order.
									Order j = orderList.Find(FindOrder);
									if (j == null)
									{
										order.buyer_name = "grouporder@shop.example";
										order.buyer_uin = "grouporder@shop.example";
										order.buyerRemark = buyerRemark;
										order.city = city;
										order.create_time = create_time;
										order.cuponfee = 0;
										order.dealPayTypeDesc = "工商银行银行转账";
										order.district = district;
										order.freight = 0;
										order.genOrderError = string.Empty;
										order.item_list = new List<OrderItem>();
										OrderItem o = new OrderItem(skun, 85, item_Count, "");
										order.item_list.Add(o);
										order.pay_time = create_time;
										order.province = province;
										order.receive_addr = receive_addr;
										order.receive_mobile = receive_mobile;
										order.receive_name = receive_name;
										order.receive_postcode = receive_postcode;
										order.receive_tel = "00000000";
										// The order total is the line's retail price times its
										// quantity.
										order.totalCash = o.item_RetailPrice * o.item_Count;
										order.alyPayID = "grouporder@shop.example";
										order.Remark = "拉手网订单 ,请使用非换货单打印";
										orderList.Add(order);
									}
									else
									{
										OrderItem n = new OrderItem(skun, 85, item_Count, "");
										OrderItem item = j.item_list.Find(ItemFinder);
										if (item != null)
										{
											// Weighted average of the old and new line prices: 2
											// items and 1 item, both at 85, give (170 + 85) / 3 =
											// 85.
											item.item_RetailPrice = (System.Math.Abs(item.item_RetailPrice * item.item_Count) + System.Math.Abs(n.item_RetailPrice * n.item_Count)) / System.Math.Abs(item.item_Count + n.item_Count);
											item.item_Count = item.item_Count + n.item_Count;
										}
										else
										{
											j.item_list.Add(n);
										}
										// The merged order's total grows by the new row's amount,
										// and its deal code becomes a semicolon list, e.g. codes A
										// then B give "A;B".
										j.totalCash = j.totalCash + n.item_RetailPrice * n.item_Count;
										j.deal_code = j.deal_code + ";" + deal_code;
									}
								}
							}
						}
					}
				}
				// The entry is renamed with the done prefix in the same folder so later calls skip
				// it; this also happens for non-.xls entries and for sheets with no rows.
				File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)" + Path.GetFileName(file));  
				i++;
			  }
			return orderList;
		}

		#region 根据商品类型转换编码
		/// <summary>
		/// Builds a code from a fixed item prefix, the two characters after the first ")" and a
		/// size code; for "(A)05XL" that is the prefix + "05" + "04". With no ")", IndexOf gives -1
		/// and the first two characters are taken.
		/// </summary>
		private string GetSkun(string mallCode) 
		{
			string ItemCode = "01371402001";
			string ColorCode = string.Empty;
			string SizeCode = string.Empty;
			string result = string.Empty;
			int j = mallCode.IndexOf(")") + 1;
			ColorCode = mallCode.Substring(j, 2);
			// The tests run in this order and later matches overwrite earlier ones: "XL" matches L
			// and then XL and ends as 04, "XS" matches S and then XS and ends as 00. The whole
			// string is searched, including the text before the parenthesis, and with no match the
			// size stays empty.
			if (mallCode.Contains("S"))
				SizeCode = "01";
			if (mallCode.Contains("XS"))
				SizeCode = "00";
			if (mallCode.Contains("M"))
				SizeCode = "02";
			if (mallCode.Contains("L"))
				SizeCode = "03";
			if (mallCode.Contains("XL"))
				SizeCode = "04";
			result = ItemCode + ColorCode + SizeCode;
			return result;
		}
		#endregion
		#endregion
	}
}
