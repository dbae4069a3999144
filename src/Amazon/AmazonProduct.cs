/*
 * Loads and converts product and journal data for the mall. genit reads a tab-separated journal
 * file and passes each row to the amazon_inserti procedure. DataBase empties the nitah and
 * nitah_master tables, and it is the only step Download runs. ProductValues converts a price
 * string by the factor 1.17. ConvertDT reads files the same way as the reader in AmazonOrder.
 */
using System;
using UnionMallBll;
using UnionMallEntity;
using UnionMallSync.Properties;
using Tiger.EShop.BusinessLogic;
using Tiger.Common;
using System.IO;
using System.Data;
using VJBLL;
namespace UnionMallSync.Amazon
{
    public partial class AmazonProduct : Handler
    {
        public DateTime processTime;

        void Log(string Message)
        {
        }

        public void Download()
        {
            DataBase();
        }

        public void Adjut()
        {

        }

        public void Cancel(string orderid)
        {
        }

        /// <summary>
        /// With method "break" the price is divided by 1.17, and with "plus" it is multiplied; both
        /// results are rounded to whole units with decimal.Round's default banker's rounding. So
        /// "117" with break gives "100" and "100" with plus gives "117". Any other method returns
        /// an empty string, and a non-numeric tvp02 throws.
        /// </summary>
        public string ProductValues(string tvp02, string method)
        {
            string retailprice = tvp02;
            string rs = string.Empty;
            if (method == "break")
            {
                decimal price = decimal.Parse(tvp02) / decimal.Parse("1.17");
                rs = decimal.Round(price, 0).ToString();
            }
            if (method == "plus")
            {
                decimal price = decimal.Round((decimal.Parse(tvp02) * decimal.Parse("1.17")), 0);
                rs = price.ToString();
            }
            return rs;
        }

        /// <summary>
        /// TRUNCATE removes every row from both tables on the eshop connection, so anything loaded
        /// earlier is gone before the next load.
        /// </summary>
        public void DataBase()
        {
            DBClient.ExecuteNonQuery("truncate table nitah", Tools.tiger13eshopconn);
            DBClient.ExecuteNonQuery("truncate table nitah_master", Tools.tiger13eshopconn);
        }



        /// <summary>
        /// The first line gives the column names and each following tab-separated line one row; a
        /// missing file gives an empty table and an empty file makes Split throw on the null line.
        /// </summary>
        DataTable ConvertDT(string filePath)
        {
            DataTable dt = new DataTable();
            if (System.IO.File.Exists(filePath))
            {
                StreamReader objReader = new StreamReader(filePath);
                string sLine = string.Empty;
                string[] arrText = null;
                sLine = objReader.ReadLine();
                arrText = sLine.Split('\t');
                for (int i = 0; i < arrText.Length; i++)
                {
                    dt.Columns.Add(arrText[i].ToString());
                }
                while (!objReader.EndOfStream)
                {
                    sLine = objReader.ReadLine();
                    arrText = sLine.Split('\t');
                    dt.Rows.Add(arrText);
                }
                objReader.Close();
            }
            return dt;
        }


        /// <summary>
        /// AAY0Z
        /// </summary>
        public void genit(string mall, string file)
        {
            // Reads the file into dt and dt2, both through ConvertDT, runs iasql2_amzit once, then
            // calls amazon_inserti once per row with 36 string values. Those are named columns
            // from dt, the columns headed "1" to "18" from dt2, and last the column count. A file
            // lacking any of these headers throws on its first row.
            if (System.IO.File.Exists(file))
            {
                Log("-----------------------------------------------------------------------------");
                Log("AMAZONE 读取IT文件开始" + file);

                DataTable dt = ConvertDT(file);
                FileStream fc = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                DataTable dt2 = ConvertDT(file);
                fc.Close();
                fc.Dispose();

                DBClient.ExecuteNonQuery("iasql2_amzit", Tools.tiger13eshopconn);

                DataRow drx;
                DataRow drx2;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    drx = dt.Rows[i];
                    drx2 = dt2.Rows[i];
                    // Positions 13 to 30 hold the columns headed "1" to "18" in order, and
                    // position 35 tells the procedure how many columns the file had.
                    object[] objArray = new object[36];
                    objArray[0] = drx["JOURNALLINENUMBER"].ToString();
                    objArray[1] = drx["JOURNALNUMBER"].ToString();
                    objArray[2] = drx["PRODUCTCODE"].ToString();
                    objArray[3] = drx["AMOUNT"].ToString();
                    objArray[4] = drx["TAX"].ToString();
                    objArray[5] = drx["NETAMOUNT"].ToString();
                    objArray[6] = drx["TRANSACTIONDATE"].ToString();
                    objArray[7] = drx["AMAZONORDERNUMBER"].ToString();
                    objArray[8] = drx["UNITS"].ToString();
                    objArray[9] = drx["TRANSATIONTYPE"].ToString();
                    objArray[10] = drx["COMMISSION"].ToString();
                    objArray[11] = drx["COMMISSIONTAX"].ToString();
                    objArray[12] = drx["BACKWARDAMAZONPAYMENTDATE"].ToString();
                    objArray[13] = drx2["1"].ToString();
                    objArray[14] = drx2["2"].ToString();
                    objArray[15] = drx2["3"].ToString();
                    objArray[16] = drx2["4"].ToString();
                    objArray[17] = drx2["5"].ToString();
                    objArray[18] = drx2["6"].ToString();
                    objArray[19] = drx2["7"].ToString();
                    objArray[20] = drx2["8"].ToString();
                    objArray[21] = drx2["9"].ToString();
                    objArray[22] = drx2["10"].ToString();
                    objArray[23] = drx2["11"].ToString();
                    objArray[24] = drx2["12"].ToString();
                    objArray[25] = drx2["13"].ToString();
                    objArray[26] = drx2["14"].ToString();
                    objArray[27] = drx2["15"].ToString();
                    objArray[28] = drx2["16"].ToString();
                    objArray[29] = drx2["17"].ToString();
                    objArray[30] = drx2["18"].ToString();
                    objArray[31] = drx["BMS"].ToString();
                    objArray[32] = drx["BMSTAX"].ToString();
                    objArray[33] = drx["BMSNET"].ToString();
                    objArray[34] = drx["BONUS"].ToString();
                    objArray[35] = drx.Table.Columns.Count.ToString();


                    DBClient.ExecuteNonQuery("amazon_inserti", Tools.tiger13eshopconn, objArray);


                }
                Log("AMAZONE 读取IT文件结束" + file);
                Log("-----------------------------------------------------------------------------");
            }
        }

    }
}
