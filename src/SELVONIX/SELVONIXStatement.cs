/*
 * Imports settlement statement files into the business layer. GetList scans a folder: it extracts
 * each zip, then sorts every entry by keywords in its name (妥投, 退货, 拒收) into invoice, return or
 * reject data read from CSV or Excel, and hands the table to UMStatementBLL with the previous
 * month as period. The ImportStatement overloads handle one file and also require the caller's
 * statement type to match the keyword; the batch overload labels the import with a batch id
 * instead of the month. A (已完成) prefix marks a file as processed: every path skips such names, and
 * data files get the prefix only once the BLL reports imported rows. ImportFromCSV builds the
 * DataTable, repairing rows split by commas and, for 妥投 files, spreading order amounts across item
 * rows.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Data;
using UnionMallBll;
namespace UnionMallSync.SELVONIX
{
    public class SELVONIXStatement : Handler,ISyncStatement
    {
       
        public void GetList()
        {
            // An empty path makes Download fall back to the configured JINGDONGStatement folder.
            Download(string.Empty);
        }

    
        public int ImportStatement(string fileName, string statementType)
        {
            // Returns the row count reported by the BLL, or 0 when the file was already processed
            // or its name and type do not match.
            return Download(fileName, statementType);
        }

        public int ImportStatement(string fileName, string statementType,string batchID)
        {
            // Batch variant; the returned count means the same as in the two-argument overload.
            return Download(fileName, statementType, batchID);
        }
        //通过地址遍历文件夹
        private void Download(string path)
        {
            // Null and empty both fall back to the settings folder.
            if (string.IsNullOrEmpty(path))
                path = UnionMallSync.Properties.Settings.Default.JINGDONGStatement;
            string period;

            DateTime now = DateTime.Now;
            // Period is always the month before the run, as yyyyMM; AddMonths handles the change
            // of year, so a January run yields December of the previous year.
            now = now.AddMonths(-1);
            period = now.ToString("yyyyMM");

            Log("JDSOP结算数据读取开始:");
            // Only .zip files directly in this folder are extracted; subfolders are not searched.
            string[] files = Directory.GetFiles(path, "*.zip");

            foreach (string file in files)
            {
                string fileName = Path.GetFileName(file);
                string directory = Path.GetDirectoryName(file);

                if (fileName.StartsWith("(已完成)"))
                {
                    continue;
                }
                // Each zip is extracted into its own folder, then renamed with the (已完成) prefix
                // plus the period so later runs skip it; the second loop picks up the extracted
                // files.
                Tools.Instance.unRAR(directory, file);
                File.Move(file, directory + "\\(已完成)" + period + fileName);
            }

            // Also returns subfolders and the renamed zips; an entry whose name matches no keyword
            // leaves dt empty and is skipped.
            files = Directory.GetFileSystemEntries(path);
            foreach (string file in files)
            {
                string fileName = Path.GetFileName(file);
                if (fileName.StartsWith("(已完成)"))
                {
                    continue;
                }
                DataTable dt = new DataTable();
                string statementType = string.Empty;
                // Keywords are tested in this order, so a name containing both 妥投 and 退货 is read
                // as an invoice file.
                if (fileName.Contains("妥投"))
                {
                    statementType = "JINGDONGInvoice";
                    dt = ImportFromCSV(file);
                }
                else if (fileName.Contains("退货"))
                {
                    statementType = "JINGDONGReturn";
                    dt = ImportFromCSV(file);

                }
                else if (fileName.Contains("拒收"))
                {
                    statementType = "JINGDONGReject";
                    string strCon = "SELECT * FROM [Sheet1$]";
                    // Reject files are read as Excel through a query on the sheet named Sheet1,
                    // and only the first table of the result is used.
                    DataSet oleDs = Tools.Instance.ImportFromExcel(file, strCon);
                    dt = oleDs.Tables[0];
                }
                // A file is renamed only when the import reports rows, so an empty file or a
                // zero-count import is tried again on the next run.
                if (dt.Rows.Count > 0)
                {
                    int count = UMStatementBLL.Instance.Import360BUYInvoDt(dt, period, statementType);
                    if (count > 0)
                    {
                        File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)" + period + fileName);
                    }
                }
            }


        }
        //通过文件读取
        private int Download(string file, string statementType)
        {
            int com = 0;
            // Already-processed names return 0 at once, with no logging and no file changes.
            if (Path.GetFileName(file).StartsWith("(已完成)"))
            {
                return 0;
            }
            else
            {
                Log("JDSOP结算数据读取开始:");


                string fileName = Path.GetFileName(file);
                string directory = Path.GetDirectoryName(file);

                string period;
                DateTime now = DateTime.Now;
                now = now.AddMonths(-1);
                period = now.ToString("yyyyMM");
                // The zip is renamed after extraction, and processing continues with the same path
                // ending in .csv instead of .zip.
                if (fileName.EndsWith(".zip"))
                {
                    Tools.Instance.unRAR(directory, file);
                    File.Move(file, directory + "\\(已完成)" + period + fileName);
                    fileName = fileName.Replace(".zip", ".csv");
                    file = file.Replace(".zip", ".csv");
                }
                DataTable dt = new DataTable();
                string statementType2 = string.Empty;

                // The name keyword and the caller's type (Invoice, Return or Reject) must both
                // match; otherwise dt stays empty and 0 is returned.
                if (fileName.Contains("妥投") && statementType == "Invoice")
                {
                    statementType2 = "JINGDONGInvoice";
                    dt = ImportFromCSV(file);
                }
                else if (fileName.Contains("退货") && statementType == "Return")
                {
                    statementType2 = "JINGDONGReturn";
                    dt = ImportFromCSV(file);

                }
                else if (fileName.Contains("拒收") && statementType == "Reject")
                {
                    statementType2 = "JINGDONGReject";
                    string strCon = "SELECT * FROM [Sheet1$]";
                    DataSet oleDs = Tools.Instance.ImportFromExcel(file, strCon);
                    dt = oleDs.Tables[0];
                }

                if (dt.Rows.Count > 0)
                {
                    // com is both the BLL's count and the return value; the prefix is added only
                    // when it is above zero.
                    com = UMStatementBLL.Instance.Import360BUYInvoDt(dt, period, statementType2);
                    if (com > 0)
                    {
                        File.Move(file, directory + "\\(已完成)" + period + fileName);
                    }
                }

            }


            return com;

        }
        /// <summary>
        /// Same flow as the two-argument overload, but batchID replaces the month in both the
        /// prefix and the import call, every type is read as CSV through Tools.Instance, and a
        /// fourth type, Final, reads 妥投 files as jingdongfinal.
        /// </summary>
        private int Download(string file, string statementType, string batchID)
        {
            int com = 0;
            if (Path.GetFileName(file).StartsWith("(已完成)"))
            {
                return 0;
            }
            else
            {
                Log("JDSOP结算数据读取开始:");


                string fileName = Path.GetFileName(file);
                string directory = Path.GetDirectoryName(file);


                if (fileName.EndsWith(".zip"))
                {
                    Tools.Instance.unRAR(directory, file);
                    File.Move(file, directory + "\\(已完成)" + batchID + fileName);
                    fileName = fileName.Replace(".zip", ".csv");
                    file = file.Replace(".zip", ".csv");
                }

                
                DataTable dt = new DataTable();
                string statementType2 = string.Empty;

                if (fileName.Contains("妥投") && statementType == "Invoice")
                {
                    statementType2 = "jdsopInvoice";
                    dt = Tools.Instance.ImportFromCSV(file);
                }
                else if (fileName.Contains("退货") && statementType == "Return")
                {
                    statementType2 = "jdsopReturn";
                    dt = Tools.Instance.ImportFromCSV(file);

                }
                else if (fileName.Contains("拒收") && statementType == "Reject")
                {
                    statementType2 = "JdsopReject";
                    dt = Tools.Instance.ImportFromCSV(file);
                }
                else if (fileName.Contains("妥投") && statementType == "Final")
                {
                    statementType2 = "jingdongfinal";
                    dt = Tools.Instance.ImportFromCSV(file);
                }

                if (dt.Rows.Count > 0)
                {
                    // Sends the rows to ImportJDSOPInvoDt under the batch id, using the type names
                    // chosen above.
                    com = UMStatementBLL.Instance.ImportJDSOPInvoDt(dt, batchID, statementType2);
                    if (com > 0)
                    {
                        File.Move(file, directory + "\\(已完成)" + batchID + fileName);
                    }
                }

            }


            return com;

        }
        //专为京东csv文件编写的代码
        public DataTable ImportFromCSV(string filePath)
        {
            // orditem is the result; in 妥投 files, tempitem holds one order's rows until the next
            // order line arrives.
            DataTable orditem = new DataTable();
            DataTable tempitem = new DataTable();
            // A missing file returns an empty table with no columns, which callers see as zero
            // rows.
            if (File.Exists(filePath))
            {
                StreamReader reader = new StreamReader(filePath, Encoding.Default);
                string line = string.Empty;

                string[] parts = null;
                line = reader.ReadLine();
                // The first line supplies the column names for both tables; an empty file makes
                // ReadLine return null so Split throws, and a repeated header name makes
                // Columns.Add throw.
                parts = line.Split(',');

                int columncount = parts.Length;
                for (int i = 0; i < parts.Length; i++)
                {
                    orditem.Columns.Add(parts[i].ToString());
                    tempitem.Columns.Add(parts[i].ToString());
                }
                #region comment
                //京东的妥投订单里面有些金额和货物比例是拆分的，需要做合并
                if (Path.GetFileName(filePath).Contains("妥投"))
                {
                    // In 妥投 files, an order line is followed by its item lines; item lines are
                    // held back and, when the next order line appears, the order's amounts are
                    // shared out among them.
                    string lastorderid = string.Empty;
                    while (!reader.EndOfStream)
                    {
                        line = reader.ReadLine();
                        parts = line.Split(',');
                        // An item line has an empty first field; a line whose second field is 合计
                        // is a total and is handled like an order line.
                        if (parts[0] == "" && parts[1] != "合计")
                        {
                            string tempcurrency = parts[2].Trim();
                        
                            // An item line with an empty field 2 takes the previous order line's
                            // id.
                            if (tempcurrency == "") parts[2] = lastorderid;
                            // Extra fields come from commas inside field 13. With d extra fields,
                            // each field 13+m (m from 1 to d) is appended to field 13 and then
                            // takes the value d places further on. E.g. with 16 header columns and
                            // a 17-field line, d is 1: field 14 is appended to field 13, field 14
                            // takes field 15's value, and the row is cut to 16 fields.
                            if (parts.Length > columncount)
                            {
                                for (int m = 1; m <= (parts.Length - columncount); m++)
                                {
                                    parts[13] += "," + parts[13 + m];

                                    if ((13 + m + (parts.Length - columncount)) <= (parts.Length - 1))
                                    {
                                        parts[13 + m] = parts[13 + m + (parts.Length - columncount)];
                                    }

                                }

                                string[] tempArray = new string[columncount];
                                for (int r = 0; r < columncount; r++)
                                {
                                    tempArray[r] = parts[r];
                                }

                                tempitem.Rows.Add(tempArray);
                            }
                            else
                            {

                                tempitem.Rows.Add(parts);
                            }
                        }
                        else //下一个订单
                        {
                            // An order or total line: if it starts a new order, the held order is
                            // shared out and copied to the result, then tempitem starts over with
                            // this line.
                            string currentorderid = parts[0];
                            // Paths containing 清单明细 skip this step, so their rows never reach the
                            // result. A 合计 line has an empty first field, so it differs from the
                            // last id and flushes the final order.
                            if (lastorderid != currentorderid && !string.IsNullOrEmpty(lastorderid) && !filePath.Contains("清单明细"))
                            {
                                // titemcount is the number of item rows; row 0 of tempitem is the
                                // order line itself.
                                int titemcount = tempitem.Rows.Count - 1;
                                int k = 0;
                                double sjse = 0, yffy = 0, yhje = 0, zje = 0;
                                foreach (DataRow titem in tempitem.Rows) //分摊邮费等费用
                                {
                                    if (k == 0)
                                    {
                                        // The order line's totals are read from fields 2, 3, 6 and
                                        // 7, while item lines hold their amounts in fields 3 and
                                        // 4.
                                        sjse = double.Parse(titem[2].ToString());
                                        yffy = double.Parse(titem[3].ToString());
                                        yhje = double.Parse(titem[6].ToString());
                                        zje = double.Parse(titem[7].ToString());

                                    }
                                    else if (k < titemcount)
                                    {
                                        double tsjse = double.Parse(titem[3].ToString());
                                        double tyffy = double.Parse(titem[4].ToString());
                                        // Every item but the last gets an equal share of the
                                        // discount, rounded to two decimals, and its total becomes
                                        // amount plus fee plus that share; the running totals
                                        // shrink by what was assigned.
                                        double tyuhje = double.Parse((yhje / titemcount).ToString("f2"));
                                        double zzje = tsjse + tyffy + tyuhje;
                                        titem[6] = tyuhje;
                                        titem[7] = zzje;
                                        sjse -= tsjse;
                                        yffy -= tyffy;
                                        zje -= zzje;
                                    }
                                    else
                                    {
                                        // The last item takes what remains, so the parts add up to
                                        // the order totals. E.g. a discount of 10 over 3 items
                                        // gives 3.33, 3.33 and 10 − 6.66 = 3.34; with a single
                                        // item, that item takes the whole 10.
                                        titem[3] = sjse;
                                        titem[4] = yffy;
                                        titem[6] = yhje - double.Parse((yhje / titemcount).ToString("f2")) * (titemcount - 1);
                                        titem[7] = zje;
                                    }
                                    k++;
                                    // The order line itself is also copied to the result, ahead of
                                    // its items.
                                    orditem.ImportRow(titem);
                                }

                            }
                            lastorderid = currentorderid;

                            // Clear removes the rows but keeps the columns; rows still held at the
                            // end of the file, such as the 合计 line, are not copied to the result.
                            tempitem.Clear();
                            tempitem.Rows.Add(parts);
                        }
                    }
                }
                #endregion
                else
                {
                    //京东的一些其他单据，数量使用xi价格的方法来进行计算，须自行加上数量列
                    orditem.Columns.Add("商品数量");
                    // Other files gain the quantity column in orditem only; lines with an empty
                    // first field are dropped.
                    while (!reader.EndOfStream)
                    {
                        line = reader.ReadLine();
                        parts = line.Split(',');
                        if (parts[0] != "")
                        {
                            #region 格式不对的修复
                            // Here the repair starts when a line has as many fields as the header,
                            // with d = fields − header + 1; e.g. 16 columns and a 16-field line
                            // give d = 1, so field 14 is appended to field 13.
                            if (parts.Length > (columncount - 1))
                            {
                                int diffnum = parts.Length - columncount + 1;
                                for (int m = 1; m <= diffnum; m++)
                                {
                                    parts[13] += "," + parts[13 + m];

                                    if ((13 + m + diffnum) < parts.Length)
                                    {
                                        parts[13 + m] = parts[13 + m + diffnum];
                                    }

                                }
                            }
                            #endregion
                            // Lines of 13 fields or fewer skip price and quantity handling and are
                            // added unchanged.
                            if (parts.Length > 13)
                            {
                                //京东价
                                string jprice = parts[3].Trim().Replace("-", "");
                            
                                // The price is field 3 with every minus sign removed; the
                                // description is field 13, after the repair above.
                                string itemdesc = parts[13].Trim();
                                int jqty = 1;
                                #region 得到数量及修改描述
                                // Quantity is found by searching the description for price × j,
                                // formatted with two decimals, for j from 1 to 99; the first hit
                                // is removed from the description. E.g. with price 12.5 and a
                                // description containing 25.00, j = 1 looks for 12.50 and misses,
                                // and j = 2 finds 25.00, so the quantity is 2. No hit leaves
                                // quantity 1 and the description unchanged.
                                for (int j = 1; j < 100; j++)
                                {
                                    string jpricemutj = (double.Parse(jprice) * j).ToString("f2");
                                    string itemdesc2 = itemdesc.Replace(jpricemutj, "");
                                    if (itemdesc != itemdesc2)
                                    {
                                        parts[13] = itemdesc2;
                                        jqty = j;
                                        break;
                                    }
                                }

                                #endregion
                                string[] newrows = new string[columncount+1];
                                for (int k = 0; k < (columncount - 1); k++)
                                {
                                    newrows[k] = parts[k];
                                }
                                // The cleaned-up price is written into the last original column,
                                // and the quantity is the multiplier found above, or 1 if none.
                                newrows[columncount-1] = jprice;
                                newrows[columncount] = jqty.ToString();

                                bool notdowithit = true;
                                // Rows with the same order id (2), code (12) and description (14)
                                // are merged: amounts in columns 3, 4, 5 and 7 are added up and
                                // the quantity in column 16 goes up by the row's quantity. This is a linear scan,
                                // so the work grows with the square of the row count.
                                foreach (DataRow row in orditem.Rows)
                                {
                                    //判断订单ID，编码，描述是否相同
                                    if (row[2].ToString() == newrows[2] && row[12].ToString() == newrows[12] && row[14].ToString() == newrows[14])
                                    {
                                        notdowithit = false;

                                        // Merging reads the quantity from column 16, which is the
                                        // added quantity column only when the header has 16
                                        // columns; sums are computed as double and stored back as
                                        // text.
                                        row[3] = (double.Parse(row[3].ToString()) + double.Parse(newrows[3])).ToString();
                                        row[4] = (double.Parse(row[4].ToString()) + double.Parse(newrows[4])).ToString();
                                        row[5] = (double.Parse(row[5].ToString()) + double.Parse(newrows[5])).ToString();
                                        row[7] = (double.Parse(row[7].ToString()) + double.Parse(newrows[7])).ToString();
                                        row[16] = (double.Parse(row[16].ToString()) + double.Parse(newrows[columncount]));

                                        break;
                                    }

                                }

                                //如果编码，描述，订单ID有一个不一样，那么产生新的行
                                if (notdowithit)
                                    orditem.Rows.Add(newrows);

                            }
                            else
                            {

                                orditem.Rows.Add(parts);
                            }
                        }
                    }
                   
                }
                reader.Close();
            }




            return orditem;
        }
    }
}
