/*
 * Imports orders from CSV files in a shared folder into the order system. DownloadOrder, which
 * Download calls, lists every .csv file not already marked done and parses it with
 * GetOrderListByCsv. That method reads the file through ConvertDT and groups rows into orders by
 * order number. DownloadOrder then saves each order for which OrderManager returns no generated ID
 * yet, and finally renames the file with the done marker. The processMsg field carries log text
 * across iterations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnionMallBll;
using Tiger.Common;
using Tiger.EShop.BusinessLogic;
using System.IO;
using System.Data;

namespace UnionMallSync.UDN
{
    /// <summary>
    /// UDN订单接口类
    /// </summary>
    public class UDNOrder: Handler,ISyncOrder
    {
        string processMsg = "";
        private OrderController myController;

        /// <summary>
        /// 订单控制器
        /// </summary>
        public OrderController MyController
        {
            get
            {
                // Created on first access and reused for every later order saved by this instance.
                if (myController == null)
                    myController = new OrderController();
                return myController;
            }
        }

        /// <summary>
        /// 下载订单
        /// </summary>
        public void Download()
        {
            DownloadOrder();
        }

        public void VerifyOrder(string OrderID)
        {
            throw new NotImplementedException();
        }

        public void GotAPayment(string OrderID)
        {
            throw new NotImplementedException();
        }

        public void SaveOrder()
        {
            throw new NotImplementedException();
        }

        public void Cancel()
        {
            throw new NotImplementedException();
        }

        public void Cancel(string orderid)
        {
            throw new NotImplementedException();
        }

        public void Refund()
        {
            throw new NotImplementedException();
        }

        public void ClearSendGood()
        {
            throw new NotImplementedException();
        }

        public void Completed(string OrderID)
        {
            throw new NotImplementedException();
        }

        #region 下载订单 转化订单

        /// <summary>
        /// 下载订单
        /// </summary>
        public void DownloadOrder()
        {
            // The path must end with a backslash, because ConvertDT strips it from each full file
            // name to get the table name.
            string filePath = "\\\\fileserver.example\\c$\\Inetpub\\UDN\\";
            string fileType = "*.csv";
            string[] fileNames = Directory.GetFiles(filePath, fileType);
           
            foreach (string f in fileNames)
            {
                string fileName = Path.GetFileName(f);
                // Files get this marker from the rename at the end of the loop, so a processed
                // file is skipped on later runs.
                if (fileName.Contains("(已完成)"))
                    continue;

                List<Order> orderList = GetOrderListByCsv(filePath, f);

                for (int i = 0; i < orderList.Count; i++)
                {
                    //UDN订单 OrderID
                    string Genordercode = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(UDNSetting.UNION_MALL_ID, orderList[i].deal_code);
                    // A non-empty result means this order number already has an internal order for
                    // this mall, so it is skipped.
                    if (!string.IsNullOrEmpty(Genordercode))
                        continue;
                    System.Diagnostics.Debug.Write("\n下载订单详情" + orderList[i].deal_code);
                    int addCount = 1;
                    // A fresh "TW" internal ID is generated before anything is saved, because the
                    // property, the order and the sub-order codes below are all keyed by it.
                    string TID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID("TW");
                    // The text is appended to the previous processMsg, which after the first order
                    // holds the last completion message, so each start log line repeats it.
                    processMsg = processMsg + UDNSetting.UNION_MALL_ID + "拉单开始：" + TID + ":" +
                                 orderList[i].deal_code;
                    Log(processMsg);
                    if (addCount == 0)
                    {
                        OrderManager.Instance.SaveOrderPropertye(TID, "WAITP", "Y");
                    }
                    OrderManager.Instance.SaveOrderPropertye(TID, "CFROM", UDNSetting.UNION_MALL_ID);
                    MyController.SaveOrder(orderList[i], TID, UDNSetting.UNION_MALL_ID);
                    foreach (var item in orderList[i].item_list)
                    {
                        // Links each item's sub-order ID and SKU code to the new internal ID and
                        // the mall's order number, one call per item.
                        UMOrderBLL.Instance.SubOrderCode(TID, orderList[i].deal_code, item.itemOrderId, item.skun,
                            UDNSetting.UNION_MALL_ID);
                    }
                    processMsg = UDNSetting.UNION_MALL_ID + "拉单完成：" + TID + ":" + orderList[i].deal_code;
                    Log(processMsg);
                    System.Diagnostics.Debug.Write("完成一次拉单" + TID);
                }
                
                // The rename happens only after every order in the file is handled. If a save
                // throws, the exception leaves DownloadOrder, the file keeps its name, and it is
                // read again on the next run.
                File.Move(f, Path.GetDirectoryName(f) + "\\" + "(已完成)" + Path.GetFileName(f));
            }
        }

        /// <summary>
        /// 处理csv，生成订单对象
        /// </summary>
        /// <returns></returns>
        private List<Order> GetOrderListByCsv(string filePath, string itemName)
        {
            #region 处理csv
            // Makes two passes over the same rows. The first creates one Order per distinct
            // relshno, taking buyer, address and remark fields from that number's first row. The
            // second turns every row into an OrderItem attached to its order, and totals are then
            // summed from the items.
            List<Order> orderList = new List<Order>();
            
            DataSet ds = ConvertDT(filePath, itemName);
            DataTable dt = ds.Tables[0];
            
            foreach (DataRow row in dt.Rows)
            {
                Order o = new Order();
                // The buyer identifier is the mobile-number column joined to a fixed mail domain.
                o.buyer_uin = row["agpesacttel"].ToString() + "@shop.example";   //买家
                o.create_time = row["ntitm"].ToString();
                o.pay_time = row["ntitm"].ToString();
                o.buyerRemark = row["xrem"].ToString();    //买家留言
                o.Remark = row["shipxrem"].ToString();     //卖家备注
                o.deal_code = row["relshno"].ToString();   //订单号
                o.end_time = row["prndldat"].ToString();  //订单完成时间
                o.receive_name = row["ordpesnm"].ToString();//收货人
                o.receive_mobile = row["agpesacttel"].ToString();   //收货人手机号
                o.receive_tel = row["agpestel1"].ToString();    //收货人电话
                o.receive_postcode = row["agpesadrzip"].ToString();//邮编
                o.receive_addr = row["agpesadr"].ToString();  //地址
                o.freight = 0;             //运费
                o.totalCash = 0;         //总金额 子订单 折扣金额之和
                o.item_list = new List<OrderItem>();//子订单列表
                o.invo_title = "UDN商城";    //发票抬头  
                o.invoice_info = "发票抬头 UDN商城";
                o.buyer_name = row["ordpesnm"].ToString();
                o.province = "臺灣";
                o.city = "";
                o.district = "";
                // City is the text before the first 市, or else before the first 縣. A marker at
                // index 0 is ignored because the test is > 0. For 臺北市中正區 the city becomes 臺北; with
                // neither marker it stays empty.
                if (o.receive_addr.IndexOf("市") > 0)
                {
                    o.city = o.receive_addr.Substring(0, o.receive_addr.IndexOf("市"));
                }
                else if (o.receive_addr.IndexOf("縣") > 0)
                {
                    o.city = o.receive_addr.Substring(0, o.receive_addr.IndexOf("縣"));
                }

                o.CATCH = "";
                bool existOrder = false;
                // Later rows with an order number already seen are dropped here and contribute
                // only their items in the second pass.
                foreach (var ord in orderList)
                {
                    if (ord.deal_code == o.deal_code)
                        existOrder = true;
                    else
                        continue;
                }
                if (!existOrder)
                {
                    orderList.Add(o);
                }
                else
                {
                    continue;
                }
            
            }

            foreach (DataRow row in dt.Rows)
            {
                OrderItem io = new OrderItem();
                string orderCode = row["relshno"].ToString();
                io.itemOrderId = row["dmtshxuid"].ToString();          //子订单编号
                io.skun = row["orgprodid"].ToString();                      //商品SKU编码
                io.item_code = row["chlitpdno"].ToString();                     //货号
                io.item_name = row["dsr"].ToString();      //商品名称
                // Convert.ToDecimal and ToInt32 throw FormatException on non-numeric cells, which
                // aborts the whole file.
                io.item_originalPrice = Convert.ToDecimal(row["orgup"].ToString());     //吊牌价（商品原始价格）
                io.item_RetailPrice = Convert.ToDecimal(row["up"].ToString());        //商品价格
                io.item_Count = Convert.ToInt32(row["qty"].ToString());   //数量
               
                // Each row's item goes to the order with the same number; the first pass made one
                // order per number, so every row finds a match.
                foreach (Order od in orderList)
                {
                    if (od.deal_code == orderCode)
                    {
                        od.item_list.Add(io);
                        break;
                    }
                }
            }

            foreach (var o in orderList)
            {
                if (o.totalCash == 0) {
                    foreach (var io in o.item_list)
                    {
                        // The total is quantity times unit price summed over items: 2 × 350 and 1
                        // × 500 give 1200. Original price and freight do not enter it.
                        o.totalCash += io.item_Count * io.item_RetailPrice;
                    }
                }
            }
            #endregion
            return orderList;
        }

        /// <summary>
        /// csv文件读取成dataset
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private DataSet ConvertDT(string filePath, string fileName)
        {
            // Reads the CSV through the Jet OLE DB text driver, with the directory as data source
            // and the file as a table. HDR=Yes makes the first line the column names that
            // GetOrderListByCsv looks up. A missing file returns an empty DataSet, and the
            // caller's Tables[0] then throws.
            DataSet ds = new DataSet();
            if (File.Exists(fileName))
            {
                string connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source='" + filePath +
                                          "';Extended Properties='text;HDR=Yes;FMT=Delimited'";
                // Removing the directory leaves the bare file name, and each ] is doubled so the
                // name stays valid inside the bracketed identifier.
                string sql_F = "select * from [" + fileName.Replace(filePath, "").Replace("]", "]]") + "]";
                System.Data.OleDb.OleDbConnection conn = null;
                using (conn = new System.Data.OleDb.OleDbConnection(connectionString))
                {
                    conn.Open();
                    DataSet dt = new DataSet();
                    System.Data.OleDb.OleDbDataAdapter odda = new System.Data.OleDb.OleDbDataAdapter(sql_F, conn);
                    odda.Fill(dt, "table1");
                    conn.Close();
                    conn.Dispose();
                    ds = dt;
                }
            }
            return ds;
        }
        #endregion
    }
}
