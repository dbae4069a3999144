/*
 * Exports new styles, or new SKUs of styles already sent, to the RedBaby mall and keeps their
 * stock and prices in step. UploadProduct with any value but "ALL" runs uploadproduct, which takes
 * a batch of styles from the BLL, builds each through loadProduct and writes them into an Excel
 * sheet and photo archives via printxls. "ALL" runs Download, which records zero stock for SKUs no
 * longer listed. UpdateOnhand reaches updateonhands for one style or, through UpdateOnsale, for
 * every sent style, calling the mall's stock web service per SKU. Most other interface members
 * throw NotSupportedException.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using UnionMallBll;
using UnionMallSync;
using UnionMallSync.Properties;
using UnionMallSync.RedBabyService;
using DataTable = System.Data.DataTable;

namespace UnionMallSync.RedBaby
{
	public class RedBabyProduct : global::UnionMallSync.Handler, global::UnionMallSync.ISyncProduct
	{
		public void DownloadSku(string type)
		{
		}

		public void FreeShipping()
		{
			throw new NotSupportedException();
		}

		public string GetHtml(string styleID)
		{
			throw new NotSupportedException();
		}

		public void FreeShipping(string styleID)
		{
			throw new NotSupportedException();
		}

		public void Shipping()
		{
			throw new NotSupportedException();
		}

		public void Shipping(string styleID)
		{
			throw new NotSupportedException();
		}

		public void UpdatePrice()
		{
			throw new NotSupportedException();
		}

		public void UpdatePrice(string styleID)
		{
			throw new NotSupportedException();
		}

		public void UpdateOnhand()
		{
		}

		/// <summary>
		/// "ALL" updates every style the BLL lists for this mall through UpdateOnsale. Any other
		/// value updates only that style, and its exceptions are not caught here.
		/// </summary>
		public void UpdateOnhand(string styleID)
		{
			if (!(styleID == "ALL"))
			{
				updateonhands(styleID);
			}
			else
			{
				UpdateOnsale();
			}
		}

		public void UpdateDesc()
		{
			throw new NotSupportedException();
		}

		public void UpdateDesc(string styleID)
		{
			throw new NotSupportedException();
		}

		public void UpdateImage(string styleID)
		{
			throw new NotSupportedException();
		}

		public void UploadProduct()
		{
		}

		public void UploadProduct(string styleID)
		{
			// Any value other than "ALL" runs the batch export, which picks its own styles from
			// the BLL rather than using styleID. "ALL" runs Download instead.
			if (!(styleID == "ALL"))
			{
				uploadproduct();
			}
			else
			{
				Download();
			}
		}

		public void DownloadSku()
		{
			throw new NotSupportedException();
		}

		public void UpdateCategory(string styleID)
		{
			throw new NotSupportedException();
		}

		public void UpdateProperties(string styleID)
		{
			throw new NotSupportedException();
		}

		public string GetImgUrl(string filename, string name)
		{
			throw new NotSupportedException();
		}

		public IDictionary GetStylItem(string styleID)
		{
			throw new NotSupportedException();
		}

		public void UpdateImageByProp(string styleID)
		{
			throw new NotSupportedException();
		}

		public void UpdateImageByProp()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Returns null, so the style is skipped, when it has no inventory rows, its current price
		/// is below 30, its title still holds the placeholder, no SKU is new for a style already
		/// sent, or its photo folder is missing.
		/// </summary>
		private RedBabyItem loadProduct(string styleID)
		{
			// These inventory rows drive the SKU, colour and size lists built below.
			List<UmSkun> invy = UMProductBLL.Instance.GetStyleWSInvy(styleID, "Redbaby", 3);
			if (invy.Count == 0)
			{
				return null;
			}
			// Prices are formatted to two decimals and a trailing ".00" is dropped, so 129.00
			// becomes "129" while 129.50 stays "129.50". The threshold check parses the text back:
			// 29.90 returns null and 30 passes.
			string currprice = UMProductBLL.Instance.GetstylePrice("Redbaby", styleID).ToString("f2");
			currprice = currprice.Replace(".00", "");
			if (decimal.Parse(currprice) < 30m)
			{
				return null;
			}
			string oriprice = UMProductBLL.Instance.GetstyleOriPrice("Redbaby", styleID).ToString("f2");
			oriprice = oriprice.Replace(".00", "");
			// Substring(0, 8) throws for style IDs shorter than eight characters. The title joins
			// the brand prefix, the title head, the style name and the first eight ID characters.
			string titlehead = UMProductBLL.Instance.GetStyleTitleHead(styleID) + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
			string title = "Selbevo/" + titlehead;
			if (title.Contains("ES_STYLENAME"))
			{
				return null;
			}
			string colorID = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
			string desc = UMProductBLL.Instance.GetStyleDesc(styleID);
			// desc is consumed here for the HTML text, and the variable is then reused below for
			// the upitems label.
			string htmltext = UMProductBLL.GetHtmlDesc("Redbaby", styleID, colorID, desc);
			List<RedBabyItemSkun> skunList = new List<RedBabyItemSkun>();
			List<RedBabyItemColr> colorList = new List<RedBabyItemColr>();
			List<RedBabyItemSize> sizeList = new List<RedBabyItemSize>();
			RedBabyItem item = new RedBabyItem();
			DataTable skudt = UMProductBLL.Instance.LoadSku("Redbaby", styleID);
			// Rows in the SKU table mean the style was sent before. Only inventory SKUs missing
			// from its Giosku column are exported, under the update label. Without rows, every
			// inventory SKU is exported under the new-listing label.
			if (skudt.Rows.Count > 0)
			{
				desc = "资料更新";
				List<string> skunidlist = new List<string>();
				foreach (DataRow dr in skudt.Rows)
				{
					string skunid = dr["Giosku"].ToString();
					skunidlist.Add(skunid);
				}
				// islast stays true only if every inventory SKU already appears in the table. For
				// example, inventory A,B against table A,B returns null, while table A alone
				// exports B.
				bool islast = true;
				foreach (UmSkun uminvy in invy)
				{
					bool isadd = true;
					foreach (string giosku in skunidlist)
					{
						string unsku = uminvy.SkunID;
						if (giosku == unsku)
						{
							isadd = false;
							break;
						}
					}
					if (isadd)
					{
						RedBabyItemSkun skun = new RedBabyItemSkun();
						skun.SkunID = uminvy.SkunID;
						skun.Inventory = uminvy.Onhand.ToString();
						skunList.Add(skun);
						islast = false;
					}
				}
				if (islast)
				{
					return null;
				}
			}
			else
			{
				desc = "新品上架";
				foreach (UmSkun uminvy in invy)
				{
					RedBabyItemSkun skun = new RedBabyItemSkun();
					string skunid = uminvy.SkunID;
					string skuninvy = uminvy.Onhand.ToString();
					skun.SkunID = skunid;
					skun.Inventory = skuninvy;
					skunList.Add(skun);
				}
			}
			item.SkunList = skunList;
			// Colours come from all inventory rows, not only the exported SKUs. The first row per
			// ColorID wins, and a colour whose ID equals its name is left out.
			foreach (UmSkun uminvy in invy)
			{
				bool isadd = false;
				string itemcolorid = uminvy.ColorID;
				string colorname = uminvy.ColorName;
				foreach (RedBabyItemColr existcolor in colorList)
				{
					if (existcolor.ItemColorID == itemcolorid)
					{
						isadd = true;
						break;
					}
				}
				if (!isadd)
				{
					RedBabyItemColr newcolor = new RedBabyItemColr();
					if (itemcolorid != colorname)
					{
						newcolor.ItemColorID = itemcolorid;
						newcolor.ItemColorName = colorname;
						colorList.Add(newcolor);
					}
				}
			}
			item.ColorList = colorList;
			// Sizes are deduplicated by SizeID in inventory order, keeping the first row's name.
			foreach (UmSkun uminvy in invy)
			{
				bool isadd = false;
				string sizeid = uminvy.SizeID;
				string sizename = uminvy.SizeName;
				foreach (RedBabyItemSize existsize in sizeList)
				{
					if (existsize.ItemSizeID == sizeid)
					{
						isadd = true;
						break;
					}
				}
				if (!isadd)
				{
					RedBabyItemSize newsize = new RedBabyItemSize();
					newsize.ItemSizeID = sizeid;
					newsize.ItemSizeName = sizename;
					sizeList.Add(newsize);
				}
			}
			item.SizeList = sizeList;
			item.id = styleID;
			item.name = title;
			item.ori = decimal.Parse(oriprice);
			item.curr = decimal.Parse(currprice);
			item.upitems = desc;
			item.desc = htmltext;
			// Without this folder the item is dropped even though its lists are already built.
			string folderpath = "\\\\photoserver.example\\productphoto\\" + styleID;
			if (Directory.Exists(folderpath))
			{
				List<string> piclist = new List<string>();
				// Pictures named XX_* at the 0800_1000 size come first, then pictures for each
				// colour code of the exported SKUs.
				string findfile = "XX_*_0800_1000.jpg";
				string[] files = Directory.GetFiles(folderpath, findfile);
				string[] array = files;
				foreach (string s in array)
				{
					piclist.Add(s);
				}
				List<string> colorlist = new List<string>();
				foreach (RedBabyItemSkun skunitem in skunList)
				{
					string sskun = skunitem.SkunID;
					// The colour code is taken from SKU ID indices 11 and 12, so IDs shorter than
					// 13 characters throw. Only SKUs in skunList count, so for a style already
					// sent, only its new SKUs add pictures.
					string colorcode = sskun.Substring(11, 2);
					bool isadd = true;
					foreach (string s in colorlist)
					{
						if (s == colorcode)
						{
							isadd = false;
							break;
						}
					}
					if (isadd)
					{
						colorlist.Add(colorcode);
					}
				}
				foreach (string s in colorlist)
				{
					findfile = s + "_*_0800_1000.jpg";
					files = Directory.GetFiles(folderpath, findfile);
					string[] array2 = files;
					foreach (string s2 in array2)
					{
						piclist.Add(s2);
					}
				}
				item.Pictures = piclist;
				return item;
			}
			return null;
		}

		/// <summary>
		/// Fills the template workbook from the configured folder with one row per style that
		/// loadProduct accepts. It saves the result as yyyyMMdd.xls inside a yyyyMMdd subfolder.
		/// The setting must end with a path separator, since paths are joined by plain
		/// concatenation. Each style's pictures are copied into a folder named by the style ID,
		/// archived with RARsave, and the folder is then deleted.
		/// </summary>
		private void printxls(List<string> stylelist)
		{
			string timestr = DateTime.Now.ToString("yyyyMMdd");
			string savepath = Settings.Default.RedBabyItem;
			string folder = savepath + timestr;
			string xlspath = savepath + "商品资料提供模板.xls";
			if (!Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}
			Microsoft.Office.Interop.Excel.Application xlsapp = new Microsoft.Office.Interop.Excel.Application();
			xlsapp.Visible = false;
			Workbook workbook = xlsapp.Workbooks.Open(xlspath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
			Worksheet sheet = ((Workbook)workbook).Worksheets[1] as Worksheet;
			// Data rows start at row 3. cnt advances only after a row is written, so skipped or
			// failed styles leave no gaps.
			int cnt = 3;
			foreach (string styleid in stylelist)
			{
				try
				{
					RedBabyItem item = loadProduct(styleid);
					if (item == null)
					{
						continue;
					}
					string color = string.Empty;
					string size = string.Empty;
					string skun = string.Empty;
					int j = 0;
					foreach (RedBabyItemColr colritem in item.ColorList)
					{
						// Entries are joined as "ID name" with "|" between them, e.g. "id1
						// name1|id2 name2". The size and SKU strings follow the same pattern, with
						// SKU entries carrying the stock count.
						color = ((j != 0) ? (color + "|" + colritem.ItemColorID + " " + colritem.ItemColorName) : (colritem.ItemColorID + " " + colritem.ItemColorName));
						j++;
					}
					j = 0;
					foreach (RedBabyItemSize sizeitem in item.SizeList)
					{
						size = ((j != 0) ? (size + "|" + sizeitem.ItemSizeID + " " + sizeitem.ItemSizeName) : (sizeitem.ItemSizeID + " " + sizeitem.ItemSizeName));
						j++;
					}
					j = 0;
					foreach (RedBabyItemSkun skunitem in item.SkunList)
					{
						skun = ((j != 0) ? (skun + "|" + skunitem.SkunID + " " + skunitem.Inventory) : (skunitem.SkunID + " " + skunitem.Inventory));
						j++;
						// Each SKU's stock is recorded locally as the row is built, before the
						// workbook is saved, so a later failure for this style still leaves these
						// records written.
						UMProductBLL.Instance.SaveItemInvy("Redbaby", skunitem.SkunID, Convert.ToInt32(skunitem.Inventory));
					}
					bool israr = false;
					string rarpath = folder + "\\" + item.id;
					foreach (string s in item.Pictures)
					{
						if (File.Exists(s))
						{
							if (!Directory.Exists(rarpath))
							{
								Directory.CreateDirectory(rarpath);
							}
							// Stripping the share prefix leaves the file name with its leading
							// backslash, e.g. "\XX_a_0800_1000.jpg", which is then appended to
							// rarpath.
							string file = s.Replace("\\\\photoserver.example\\productphoto\\" + item.id, "");
							file = rarpath + file;
							File.Copy(s, file, overwrite: true);
							israr = true;
						}
					}
					// The folder exists only if at least one picture was copied, which is why
					// archiving and deletion depend on israr.
					if (israr)
					{
						Tools.Instance.RARsave(rarpath, rarpath);
						Directory.Delete(rarpath, recursive: true);
					}
					((Worksheet)sheet).Cells[cnt, 2] = item.id;
					((Worksheet)sheet).Cells[cnt, 3] = item.brand;
					((Worksheet)sheet).Cells[cnt, 4] = item.name;
					((Worksheet)sheet).Cells[cnt, 5] = item.upitems;
					((Worksheet)sheet).Cells[cnt, 6] = item.ori;
					((Worksheet)sheet).Cells[cnt, 7] = item.curr;
					((Worksheet)sheet).Cells[cnt, 10] = item.desc;
					((Worksheet)sheet).Cells[cnt, 11] = color;
					((Worksheet)sheet).Cells[cnt, 12] = size;
					((Worksheet)sheet).Cells[cnt, 13] = skun;
					// Columns 2 to 7 and 10 to 13 have been filled: ID, brand, title, label,
					// original price, current price, HTML description, colours, sizes and SKUs.
					cnt++;
				}
				catch (Exception ex)
				{
					// A failing style is logged and skipped, and later styles still get rows.
					Log(timestr + "款式提取失败" + ex.Message, "F");
					continue;
				}
			}
			// Alerts are turned off so that saving over a file from the same day raises no prompt.
			xlsapp.DisplayAlerts = false;
			xlsapp.AlertBeforeOverwriting = false;
			// folder now holds the output file path, e.g. <setting>yyyyMMdd\yyyyMMdd.xls.
			folder = folder + "\\" + timestr + ".xls";
			((Worksheet)sheet).SaveAs(folder, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
			((Workbook)workbook).Save();
			((Workbook)workbook).Close(null, null, null);
			((_Application)xlsapp).Quit();
		}

		/// <summary>
		/// Reads SKU IDs from the seventh column (index 6) of "Sheet 1$" in every folder entry
		/// whose name starts with the fixed prefix, ignoring blanks and duplicates. SKUs still
		/// listed for any style the BLL returns for this mall are removed from that list. Each
		/// remaining SKU gets stock 0 recorded.
		/// </summary>
		private void Download()
		{
			List<string> skudownlist = new List<string>();
			string savepath = Settings.Default.RedBabyItem;
			string[] files = Directory.GetFileSystemEntries(savepath);
			string[] array = files;
			foreach (string s in array)
			{
				string filename = Path.GetFileName(s);
				if (!filename.StartsWith("卓尚商品"))
				{
					continue;
				}
				string sql = "SELECT * FROM [Sheet 1$]";
				DataSet ds = Tools.Instance.ImportFromExcel(s, sql);
				foreach (DataRow row in ds.Tables[0].Rows)
				{
					string skunid = row[6].ToString().Trim();
					if (!string.IsNullOrEmpty(skunid) && !skudownlist.Contains(skunid))
					{
						skudownlist.Add(skunid);
					}
				}
			}
			List<string> sendstlist = new List<string>();
			sendstlist = UMProductBLL.Instance.GetStyleArr("Redbaby");
			foreach (string styleid in sendstlist)
			{
				DataTable dt = UMProductBLL.Instance.GetYouLeItem("Redbaby", styleid);
				if (dt != null)
				{
					foreach (DataRow row in dt.Rows)
					{
						string skunid = row["skunid"].ToString();
						// The dedup check keeps one copy per SKU, so Remove clears it fully. SKUs
						// not in the list are ignored.
						skudownlist.Remove(skunid);
					}
				}
			}
			foreach (string skunid in skudownlist)
			{
				UMProductBLL.Instance.SaveItemInvy("Redbaby", skunid, 0);
			}
		}

		private void uploadproduct()
		{
			List<string> stylelist = new List<string>();
			// A null list ends the run without writing any workbook.
			stylelist = UMProductBLL.Instance.UploadProductBySite("Redbaby", 10);
			if (stylelist == null)
			{
				return;
			}
			printxls(stylelist);
			GC.Collect();
		}

		private void UpdateOnsale()
		{
			List<string> stylelist = new List<string>();
			stylelist = UMProductBLL.Instance.GetStyleArr("Redbaby");
			if (stylelist.Count <= 0)
			{
				return;
			}
			// Each style is wrapped so that a failure is logged and the remaining styles still
			// update.
			foreach (string styleid in stylelist)
			{
				try
				{
					updateonhands(styleid);
				}
				catch (Exception ex)
				{
					Log(styleid + "更新失败" + ex.Message, "F");
				}
			}
		}

		/// <summary>
		/// For one style, each SKU from GetYouLeItem is first looked up on the mall's stock
		/// service. Only on code "1" is its stock ID passed to GetSku and its newinventory value
		/// pushed. A successful push is recorded locally. The style's prices are then synced
		/// regardless of the SKU outcomes. Every other code is only logged.
		/// </summary>
		private void updateonhands(string styleID)
		{
			List<RedBabyItemSkun> skunList = new List<RedBabyItemSkun>();
			DataTable dt = UMProductBLL.Instance.GetYouLeItem("Redbaby", styleID);
			if (dt != null)
			{
				foreach (DataRow dr in dt.Rows)
				{
					RedBabyItemSkun skun = new RedBabyItemSkun();
					skun.SkunID = dr["skunid"].ToString();
					skun.Inventory = dr["newinventory"].ToString();
					skunList.Add(skun);
				}
			}
			// With no SKUs, neither stock nor price is sent.
			if (skunList.Count <= 0)
			{
				return;
			}
			ExternalGoodsStockServiceAxisImplService service = new ExternalGoodsStockServiceAxisImplService();
			string md5 = string.Empty;
			string xml = string.Empty;
			string code = string.Empty;
			foreach (RedBabyItemSkun skun in skunList)
			{
				bool isread = false;
				string skunid = skun.SkunID;
				string inventory = skun.Inventory;
				// The MD5 signature is built over code, src and key in that order. The update call
				// below adds number between code and src, using the same values it sends.
				md5 = RedBabyAPI.GetRedBabyMD5("code=" + skunid + "&src=" + RedBabySetting.Src + "&key=" + RedBabySetting.Key);
				xml = service.getGoodsStockByCode(skunid, RedBabySetting.Src, md5);
				XmlNode root = Tools.Instance.GetXmlRoot(xml);
				XmlNode nd = root.SelectSingleNode("head");
				code = RedBabyAPI.getDetailFromXml(nd, "code");
				switch (code)
				{
				case "-2002":
					Log("RedBaby读取" + skunid + "-参数至少有一个为空");
					break;
				case "-2009":
					Log("RedBaby读取" + skunid + "-无数据");
					break;
				case "-2010":
					Log("RedBaby读取" + skunid + "-参数不合法");
					break;
				case "-2030":
					Log("RedBaby读取" + skunid + "-源不合法");
					break;
				case "-2031":
					Log("RedBaby读取" + skunid + "-签名不正确");
					break;
				case "-2042":
					Log("RedBaby读取" + skunid + "-参数类型转换错误");
					break;
				case "-8000":
					Log("RedBaby读取" + skunid + "-接口客户端权限不够");
					break;
				case "-8808":
					Log("RedBaby读取" + skunid + "-系统繁忙");
					break;
				case "-8809":
					Log("RedBaby读取" + skunid + "-系统参数未配置或者配置异常");
					break;
				case "-9000":
					Log("RedBaby读取" + skunid + "-数据库异常");
					break;
				case "-9901":
					Log("RedBaby读取" + skunid + "-第三方接口调用失败");
					break;
				case "-9999":
					Log("RedBaby读取" + skunid + "-远程接口调用失败");
					break;
				case "-1000":
					Log("RedBaby读取" + skunid + "-表示未知异常");
					break;
				case "1":
					{
						// The stock ID from the row node goes to GetSku. Only this branch lets the
						// stock update proceed.
						nd = root.SelectSingleNode("row");
						string invyid = RedBabyAPI.getDetailFromXml(nd, "stockid");
						UMProductBLL.Instance.GetSku("Redbaby", skunid, invyid);
						isread = true;
						break;
					}
				default:
					Log("RedBaby读取" + skunid + "-返回码不明");
					break;
				}
				if (!isread)
				{
					continue;
				}
				// Stock below 3 is sent as 0, so 2 becomes "0" and 3 stays "3". int.Parse throws
				// on non-numeric text, and that exception leaves this method.
				if (int.Parse(inventory) < 3)
				{
					inventory = "0";
				}
				md5 = RedBabyAPI.GetRedBabyMD5("code=" + skunid + "&number=" + inventory + "&src=" + RedBabySetting.Src + "&key=" + RedBabySetting.Key);
				xml = service.updateGoodsStockNumber(skunid, inventory, RedBabySetting.Src, md5);
				root = Tools.Instance.GetXmlRoot(xml);
				nd = root.SelectSingleNode("head");
				code = RedBabyAPI.getDetailFromXml(nd, "code");
				switch (code)
				{
				case "-2002":
					Log("RedBaby更新" + skunid + "-参数至少有一个为空");
					break;
				case "-2009":
					Log("RedBaby更新" + skunid + "-无数据");
					break;
				case "-2010":
					Log("RedBaby更新" + skunid + "-参数不合法");
					break;
				case "-2030":
					Log("RedBaby更新" + skunid + "-源不合法");
					break;
				case "-2031":
					Log("RedBaby更新" + skunid + "-签名不正确");
					break;
				case "-2042":
					Log("RedBaby更新" + skunid + "-参数类型转换错误");
					break;
				case "-8000":
					Log("RedBaby更新" + skunid + "-接口客户端权限不够");
					break;
				case "-8808":
					Log("RedBaby更新" + skunid + "-系统繁忙");
					break;
				case "-8809":
					Log("RedBaby更新" + skunid + "-系统参数未配置或者配置异常");
					break;
				case "-9000":
					Log("RedBaby更新" + skunid + "-数据库异常");
					break;
				case "-9901":
					Log("RedBaby更新" + skunid + "-第三方接口调用失败");
					break;
				case "-9999":
					Log("RedBaby更新" + skunid + "-远程接口调用失败");
					break;
				case "-1000":
					Log("RedBaby更新" + skunid + "-表示未知异常");
					break;
				case "1":
					// The stock actually sent, zeroed or not, is what gets recorded.
					UMProductBLL.Instance.SaveItemInvy("Redbaby", skunid, Convert.ToInt32(inventory));
					break;
				default:
					Log("RedBaby更新" + skunid + "-返回码不明");
					break;
				}
			}
			// Prices use the same two-decimal, ".00"-stripped text as in loadProduct.
			string currprice = UMProductBLL.Instance.GetstylePrice("Redbaby", styleID).ToString("f2");
			currprice = currprice.Replace(".00", "");
			string oriprice = UMProductBLL.Instance.GetstyleOriPrice("Redbaby", styleID).ToString("f2");
			oriprice = oriprice.Replace(".00", "");
			// Unlike the stock calls, the price call receives the key itself rather than an MD5
			// signature.
			xml = service.synGoodsPrice(styleID, oriprice, currprice, RedBabySetting.Src, RedBabySetting.Key);
			XmlNode xroot = Tools.Instance.GetXmlRoot(xml);
			XmlNode xnd = xroot.SelectSingleNode("head");
			code = RedBabyAPI.getDetailFromXml(xnd, "code");
			// Price results, including success, are only logged.
			switch (code)
			{
			case "-1000":
				Log("RedBaby更新" + styleID + "价格未知异常");
				break;
			case "-2002":
				Log("RedBaby更新" + styleID + "价格参数至少有一个为空");
				break;
			case "-2009":
				Log("RedBaby更新" + styleID + "价格无数据");
				break;
			case "-2010":
				Log("RedBaby更新" + styleID + "价格参数不合法");
				break;
			case "-2030":
				Log("RedBaby更新" + styleID + "价格源不合法");
				break;
			case "-2031":
				Log("RedBaby更新" + styleID + "价格成功密钥不正确");
				break;
			case "-2042":
				Log("RedBaby更新" + styleID + "价格数据类型转换错误");
				break;
			case "-9000":
				Log("RedBaby更新" + styleID + "价格数据库异常\t");
				break;
			case "1":
				Log("RedBaby更新" + styleID + "价格成功");
				break;
			default:
				Log("RedBaby更新" + styleID + "价格返回码不明");
				break;
			}
		}
	}
}
