/*
 * Builds logistics waybills for orders through the TOP gateway and sends their print jobs to a
 * local print component, and also holds JSON helpers. A caller sets the shared order on the
 * cainiao singleton with `or`, then calls CreateWaybillNO2. That call either updates the order's
 * existing waybill or applies for a new one, and stores the result in Excloud and the order's
 * express_Number. Print2 then combines Excloud.PrintData with a custom-area template into a print
 * command. It sends the command over a WebSocket to a print client on port 13528, starting the
 * client executable if no connection can be made. ConnetCainiao is a separate native route that
 * drives a printer DLL through LoadLibrary and GetProcAddress.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using WebSocketSharp;

namespace UnionMallSync.CaiNiao
{
    /// <summary>
    /// Single shared instance whose order, waybill result and socket are instance state, so every
    /// caller of Instance reads and overwrites the same `or`, Exinfo, Excloud and ws.
    /// </summary>
    public class cainiao
    {

        const string TOP_INTERFACE_URL = "http://gw.api.taobao.com/router/rest";
        const string APP_KEY = "YOUR_APP_KEY";
        const string APP_SERCET = "YOUR_APP_SECRET";
        /// <summary>
        /// Session key passed with every TopClient.Execute call; it is public static and can be
        /// replaced at run time.
        /// </summary>
        public static string TOP_SESSION = "YOUR_SESSION_KEY";
        /// <summary>
        /// Sender street details used by UpdateWaybill and GetWaybillNO2; the CHP one is paired
        /// with a different district in those switches.
        /// </summary>
        const string express_adress_CHP = "示例路1号示例仓库B栋";
        const string express_adress_YTO = "示例市示例区示例路1号示例仓库";
        const string express_adress_STO = "示例市示例区示例路1号示例仓库";

        private ITopClient _topClient;
        private Order _order;
        private Top.Api.Domain.WaybillApplyNewInfo _einfo;
        private CainiaoWaybillIiGetResponse.WaybillCloudPrintResponseDomain _excloud;

        private static cainiao instance = null;
        private static readonly object padlock = new object();

        /// <summary>
        /// Takes the lock on every access rather than only on first creation, so concurrent first
        /// calls still build exactly one instance.
        /// </summary>
        public static cainiao Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new cainiao();
                    }
                    return instance;
                }
            }
        }

        #region 获取面单

        /// <summary>
        /// Created lazily on first use from the gateway URL, key and secret; the setter lets a
        /// different client replace it for all later requests.
        /// </summary>
        public ITopClient TopClient
        {
            get
            {
                if (_topClient == null)
                {
                    _topClient = new DefaultTopClient(TOP_INTERFACE_URL, APP_KEY, APP_SERCET);
                }
                return _topClient;
            }
            set { _topClient = value; }
        }

        /// <summary>
        /// Display label per carrier code, used only in the GetExpressOrderCount report; matching
        /// ignores case, and any unlisted code gets the generic label.
        /// </summary>
        private string GetExpressName(string key)
        {
            string value = "";
            switch (key.ToUpper())
            {
                case "STO":
                    value = "申通快递";
                    break;
                case "YTO":
                    value = "圆通快递";
                    break;
                case "EMS":
                    value = "EMS";
                    break;
                case "SFE":
                    value = "顺丰快递";
                    break;
                case "SCE":
                    value = "顺丰货到付款";
                    break;
                case "COD":
                    value = "EMS货到付款";
                    break;
                case "YDA":
                    value = "韵达快递";
                    break;
                default:
                    value = "菜鸟面单";
                    break;
            }
            return value;
        }
        /// <summary>
        /// Maps the internal carrier code to the CpCode sent to the waybill APIs, e.g. "yda"
        /// becomes "YUNDA". Codes not listed, such as "EMS", return an empty string, which is then
        /// sent as CpCode unchanged.
        /// </summary>
        private string GetExpressID(string key)
        {
            string value = "";
            switch (key.ToUpper())
            {
                case "STO":
                    value = "STO";
                    break;
                case "YTO":
                    value = "YTO";
                    break;
                case "YDA":
                    value = "YUNDA";
                    break;
                case "CHP":
                    value = "POSTB";
                    break;
                default:
                    break;
            }
            return value;
        }

        /// <summary>
        /// Maps the order source (or._Cfrom) to the order channel type for the waybill request,
        /// e.g. "jdsop" and "JDFLASH" both give "JD". Anything unlisted gives "OTHERS". A null key
        /// throws on ToUpper.
        /// </summary>
        private string GetChannel(string key)
        {
            string value = "";
            switch (key.ToUpper())
            {
                case "TAOBAO":
                    value = "TM";
                    break;
                case "MIBERA":
                    value = "TM";
                    break;
                case "TBC2C":
                    value = "TB";
                    break;
                case "JUMEI":
                    value = "JM";
                    break;
                case "LEFENG":
                    value = "LF";
                    break;
                case "YOUGOU":
                    value = "YG";
                    break;
                case "YHDSOP":
                    value = "YHD";
                    break;
                case "JINGDONG":
                    value = "JD";
                    break;
                case "JDSOP":
                    value = "JD";
                    break;
                case "JDFLASH":
                    value = "JD";
                    break;
                default:
                    value = "OTHERS";
                    break;
            }
            return value;
        }
        /// <summary>
        /// Chooses the numeric user id placed on each trade order in GetWaybillNO2; sources other
        /// than MIBERA and TBC2C, including unknown ones, get the same value as TAOBAO.
        /// </summary>
        private long GetUserID(string key)
        {
            long value = 0;
            switch (key.ToUpper())
            {
                case "TAOBAO":
                    value = 94008339;
                    break;
                case "MIBERA":
                    value = 2450967051;
                    break;
                case "TBC2C":
                    value = 154594356;
                    break;
                default:
                    value = 94008339;
                    break;
            }
            return value;
        }
        /// <summary>
        /// Standard template URL attached to a new waybill request; carriers other than YTO, STO
        /// and CHP get an empty URL.
        /// </summary>
        private string GetTemplateUrl(string key)
        {
            string value = "";
            switch (key.ToUpper())
            {
                case "YTO":
                    value = "http://cloudprint.cainiao.com/template/standard/101";
                    break;
                case "STO":
                    value = "http://cloudprint.cainiao.com/template/standard/201";
                    break;
                case "CHP":
                    value = "http://cloudprint.cainiao.com/template/standard/801";
                    break;
                default:
                    break;
            }
            return value;
        }

        /// <summary>
        /// Custom-area template URL that Print2 adds as the second content of a print document; an
        /// unlisted carrier yields an empty templateURL in that JSON.
        /// </summary>
        private string GetUserTemplateUrl(string key)
        {
            string value = "";
            switch (key.ToUpper())
            {
                case "STO":
                    value = "http://cloudprint.cainiao.com/template/customArea/337075";
                    break;
                case "YTO":
                    value = "http://cloudprint.cainiao.com/template/customArea/337904";
                    break;
                case "CHP":
                    value = "http://cloudprint.cainiao.com/template/customArea/961717";
                    break;
                case "WYW":
                    value = "http://cloudprint.cainiao.com/template/customArea/???";
                    break;
                default:
                    break;
            }
            return value;
        }

        /// <summary>
        /// The order all waybill and print methods read from and write the waybill number back to;
        /// it must be set before CreateWaybillNO2 or Print2, or they fail with a null reference.
        /// </summary>
        public Order or
        {
            get { return _order; }
            set { _order = value; }
        }

        public Top.Api.Domain.WaybillApplyNewInfo Exinfo
        {
            get { return _einfo; }
            set { _einfo = value; }
        }


        /// <summary>
        /// Latest waybill result, holding the code and the PrintData that Print2 embeds;
        /// UpdateWaybill clears it first, GetWaybillNO2 only replaces it on success.
        /// </summary>
        public CainiaoWaybillIiGetResponse.WaybillCloudPrintResponseDomain Excloud
        {
            get { return _excloud; }
            set { _excloud = value; }
        }

        /// <summary>
        /// Builds a text report with one line per branch account of each carrier code, using only
        /// the first subscription of each search reply. For example, ["STO"] with two branches
        /// gives two lines, each with branch name and remaining quantity. A failed search adds one
        /// error line and shows the sub-error in a message box. A null or empty list returns "".
        /// </summary>
        public string GetExpressOrderCount(List<string> exs)
        {

            string result = "";
            if (exs != null && exs.Count > 0)
            {
                foreach (string e in exs)
                {
                    WlbWaybillISearchRequest req = new WlbWaybillISearchRequest();
                    Top.Api.Domain.WaybillApplyRequest wa = new Top.Api.Domain.WaybillApplyRequest();
                    wa.CpCode = e;
                    req.WaybillApplyRequest_ = wa;
                    WlbWaybillISearchResponse rsp = TopClient.Execute(req, TOP_SESSION);
                    if (!rsp.IsError)
                    {
                        // Assumes Subscribtions has at least one entry when the reply is not an
                        // error.
                        for (int i = 0; i < rsp.Subscribtions[0].BranchAccountCols.Count; i++)
                        {
                            result += GetExpressName(e) + " " + rsp.Subscribtions[0].BranchAccountCols[i].BranchName + " 剩余可控订单数:" + rsp.Subscribtions[0].BranchAccountCols[i].Quantity + "个\n";
                        }
                    }
                    else
                    {
                        result += GetExpressName(e) + " 剩余可控订单数:出错\n";
                        MessageBox.Show(rsp.SubErrMsg);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sends one print command for the current order and waybill. It must run after
        /// CreateWaybillNO2 has filled Excloud and or.express_Number. The waybill number serves as
        /// both requestID and documentID, and each call gets a fresh GUID task id.
        /// </summary>
        public void Print2(string type, string printer, string encryptedData = "")
        {
            string taskId = Guid.NewGuid().ToString();
            Newtonsoft.Json.Linq.JObject data = new Newtonsoft.Json.Linq.JObject();
            Newtonsoft.Json.Linq.JObject user_data = new Newtonsoft.Json.Linq.JObject();
            // Custom-area data printed on the label: the order id plus a fixed remark, with the
            // extra sign and code fields only for CHP (case-sensitive here, unlike the WYW check).
            user_data.Add("remark", or._OrderID + "(>)示例贸易有限公司  服装");
            if (type == "CHP")
            {
                user_data.Add("sign", "已验视示例人员");
                user_data.Add("code", "CUSTOMER_CODE_PLACEHOLDER");
            }
            string param = string.Empty;
            // Escapes the printer name as a JSON string and then strips the surrounding quotes, so
            // it can be pasted inside the hand-built JSON. For example, HP "A" becomes HP \"A\",
            // and null becomes an empty name.
            printer = Newtonsoft.Json.JsonConvert.ToString(printer ?? "");
            printer = printer.Substring(1, printer.Length - 2);

            // For WYW the caller supplies the document contents in encryptedData, which is
            // inserted as-is; no Excloud data or template is used.
            if (type.ToUpper().Trim() == "WYW")
            {//一号店直接打印

                param = "{\"cmd\":\"print\",\"requestID\":\"" + or.express_Number + "\",\"version\":\"1.0\",\"task\":{" +
                "\"taskID\":\"" + taskId + "\"," +
                "\"preview\":false," +
                "\"printer\":\"" + printer + "\"," +
                "\"documents\":[{" +
                "\"documentID\":\"" + or.express_Number + "\"," +
                "\"contents\":[" + encryptedData + "]" +
                "}]}}";
            }
            else
            {
                // Second content object: the custom-area template URL for this carrier plus the
                // user_data fields above, printed together with the carrier's own print data.
                data.Add("templateURL", Newtonsoft.Json.Linq.JToken.FromObject(GetUserTemplateUrl(type)));
                data.Add("data", Newtonsoft.Json.Linq.JToken.FromObject(user_data));
                // Contents pairs Excloud.PrintData, which must already be a JSON object text, with
                // the custom-area object; a null Excloud throws here.
                param = "{\"cmd\":\"print\",\"requestID\":\"" + or.express_Number + "\",\"version\":\"1.0\",\"task\":{" +
                "\"taskID\":\"" + taskId + "\"," +
                "\"preview\":false," +
                "\"printer\":\"" + printer + "\"," +
                "\"documents\":[{" +
                "\"documentID\":\"" + or.express_Number + "\"," +
                "\"contents\":[" + Excloud.PrintData + "," + data.ToString() + "]" +
                "}]}}";
            }
            // Goes through the reconnect logic, so the command is dropped silently only if the
            // print client still cannot be reached after the message box.
            SendmessageCainiaoWebSocket(param);
        }

        #endregion

        public void testcainiao()
        {

            initCainiaoWebSocket();
        }

        /// <summary>
        /// Relies on initCainiaoWebSocket having created ws; before that ws is null.
        /// </summary>
        public void CloseCainiaoWebSocket()
        {
            if (ws.IsAlive) ws.Close();
        }

        /// <summary>
        /// Creates the socket to the local print client and subscribes the reply handler, then
        /// tries to connect. If that fails, it starts the client executable, waits one second and
        /// connects once more. A message box shows if the socket is still closed. Any exception is
        /// swallowed, so callers get no failure signal.
        /// </summary>
        public void initCainiaoWebSocket()
        {
            try
            {
                ws = new WebSocket("ws://127.0.0.1:13528");
                ws.OnMessage += Ws_OnMessage;
                ws.Connect();
                if (!ws.IsAlive)
                {
                    System.Diagnostics.Process myproc = new System.Diagnostics.Process();
                    myproc.StartInfo.FileName = "CNPrintClient.exe";
                    myproc.Start();

                    System.Threading.Thread.Sleep(1000);
                    ws.Connect();
                }
                if (!ws.IsAlive)
                {
                    MessageBox.Show("无法连接菜鸟打印组件,请查看是否已经安装并打开菜鸟组件");
                    return;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reuses the socket built by initCainiaoWebSocket. It returns true only if the socket is
        /// alive after at most two connect attempts, with the client executable launched and a
        /// one-second wait between them. A false result has already shown a message box to the
        /// user.
        /// </summary>
        public bool ConnetCainiaoWebSocket()
        {
            if (!ws.IsAlive)
            {
                ws.Connect();
                if (!ws.IsAlive)
                {
                    System.Diagnostics.Process myproc = new System.Diagnostics.Process();
                    myproc.StartInfo.FileName = "CNPrintClient.exe";
                    myproc.Start();

                    System.Threading.Thread.Sleep(1000);
                    ws.Connect();
                }
            }
            if (!ws.IsAlive)
            {
                MessageBox.Show("无法连接菜鸟打印组件,请查看是否已经安装并打开菜鸟组件");
                return false;
            }
            else
                return true;
        }

        public void SendmessageCainiaoWebSocket(string param)
        {
            if (ConnetCainiaoWebSocket())
            {
                ws.Send(param);
            }
        }

        /// <summary>
        /// Handles every reply from the print client; each reply is parsed as a JSON object, so a
        /// non-object reply makes Parse throw inside this event handler.
        /// </summary>
        private void Ws_OnMessage(object sender, MessageEventArgs e)
        {
            string result = e.Data;
            System.Diagnostics.Debug.WriteLine(result);
            Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(result);
            // A reply counts as a failure only when it has a status field whose value is not
            // SUCCESS in any letter case; replies without status are ignored.
            if (json["status"] != null && json["status"].ToString().ToUpper() != "SUCCESS".ToUpper())
            {
                StringBuilder sBuilder = new StringBuilder();
                sBuilder.AppendLine("错误:");
                sBuilder.AppendLine("</br>");
                sBuilder.AppendLine(result);
                sBuilder.AppendLine("</br>");
            }
        }

        /// <summary>
        /// Native print path that does not use ws. It loads PrinterManager.dll from the Dll folder
        /// under the current directory and initialises it with the local client URL. It then
        /// registers onMessage as the receive callback and sends printdata as UTF-8 bytes. After
        /// waiting 500 ms for replies it closes the manager and unloads the DLL. It ends blocked on
        /// Console.Read until input arrives.
        /// </summary>
        public void ConnetCainiao(string printdata)
        {
            // 1.1 初始化相关变量
            int ret = -1;
            string fileName = System.Environment.CurrentDirectory + "\\Dll\\" + "PrinterManager.dll";

            //1.2 打开libray （Win32 api）

            IntPtr hd = LoadLibrary(fileName);
            // A failed load ends the whole process with exit code -1; later failed lookups only
            // print to the console and continue.
            if (hd == IntPtr.Zero)
            {
                System.Console.WriteLine("loadlibrary failed! ErrorNuber:" + Marshal.GetLastWin32Error());
                System.Console.Read();
                // 1.3 异常处理，打开失败时终止程序
                System.Environment.Exit(-1);
            }

            //1.2 获取方法进入点 （Win32 api）
            IntPtr funcInitPrinterManager = GetProcAddress(hd, "initPrinterManager");
            if (funcInitPrinterManager == IntPtr.Zero)
            {
                System.Console.WriteLine("load initPrinterManager failed! ErrorNuber:" + Marshal.GetLastWin32Error());
                System.Console.Read();
            }

            //1.3 获取方法委托对象
            InitPrinterManager initPrinterManagerFun = (InitPrinterManager)Marshal.GetDelegateForFunctionPointer(funcInitPrinterManager, typeof(InitPrinterManager));
            string url = "ws://127.0.0.1:13528";
            // A non-zero return means initialisation failed; the code logs it and still goes on to
            // register the callback and send.
            ret = initPrinterManagerFun(url.ToCharArray());
            if (ret != 0)
            {
                System.Console.WriteLine("run initPrinterManager failed! \n");
            }

            //2.2 获取方法进入点 
            IntPtr funcsetRecvDataCallback = GetProcAddress(hd, "setRecvDataCallback");
            if (funcsetRecvDataCallback == IntPtr.Zero)
            {
                System.Console.WriteLine("load setRecvDataCallback failed! ErrorNuber:" + Marshal.GetLastWin32Error());
            }

            //2.3 获取方法委托对象
            SetRecvDataCallback setRecvDataCallbackFun = (SetRecvDataCallback)Marshal.GetDelegateForFunctionPointer(funcsetRecvDataCallback, typeof(SetRecvDataCallback));
            // Kept in a static field so the delegate stays reachable, and is not collected, while
            // the native library holds its function pointer.
            callback = new WriteToConsoleCallback(onMessage);
            setRecvDataCallbackFun(callback);


            // 3.2 发送消息
            string data = "{\"cmd\":\"getPrinters\",\"requestID\":\"123458976\",\"version\":\"1.0中文\"}";

            // The message actually sent is the caller's printdata.
            data = printdata;
            //3.1 获取方法进入点 
            IntPtr funcsendMessage = GetProcAddress(hd, "sendMessage");
            if (funcsendMessage == IntPtr.Zero)
            {
                System.Console.WriteLine("load sendMessage failed! ErrorNuber:" + Marshal.GetLastWin32Error());
            }

            //3.2 获取方法委托对象
            SendMessage sendMessageFun = (SendMessage)Marshal.GetDelegateForFunctionPointer(funcsendMessage, typeof(SendMessage));

            byte[] byteNameArray = System.Text.Encoding.UTF8.GetBytes(data);
            ret = sendMessageFun(byteNameArray);

            System.Console.WriteLine(data);
            if (ret != 0)
            {
                System.Console.WriteLine("sendMessage failed! \n");
            }

            // Gives the native library time to deliver replies through onMessage before it is
            // closed and unloaded.
            System.Threading.Thread.Sleep(500);
            // 4.1 获取方法进入点 
            IntPtr funcclosePrinterManager = GetProcAddress(hd, "closePrinterManager");
            if (funcclosePrinterManager == IntPtr.Zero)
            {
                System.Console.WriteLine("load closePrinterManager failed! ErrorNuber:" + Marshal.GetLastWin32Error());
            }

            //4.2 获取方法委托对象
            ClosePrinterManager closefun = (ClosePrinterManager)Marshal.GetDelegateForFunctionPointer(funcclosePrinterManager, typeof(ClosePrinterManager));

            ret = closefun();
            if (ret != 0)
            {
                System.Console.WriteLine("closePrinterManager failed! \n");
            }

            FreeLibrary(hd);
            System.Console.Read();
        }
        private static WriteToConsoleCallback callback = null;
        /// <summary>
        /// Native receive callback. It reads the pointer as a null-terminated ANSI string,
        /// re-encodes it through GB2312 and writes the result to the console.
        /// </summary>
        private static void onMessage(IntPtr str)
        {
            string a = Marshal.PtrToStringAnsi(str);
            Encoding utf8 = Encoding.UTF8;
            Encoding gb2312 = Encoding.GetEncoding("gb2312");
            byte[] utf8Byte = gb2312.GetBytes(a);
            byte[] gb2312Byte = Encoding.Convert(utf8, gb2312, utf8Byte);
            string data1 = Encoding.Default.GetString(gb2312Byte);
            Console.Write(data1);
        }
        /// <summary>
        /// Socket to the local print client, set only by initCainiaoWebSocket and shared by Print2,
        /// the connect helpers and CloseCainiaoWebSocket.
        /// </summary>
        private WebSocket ws;
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)] string lpLibFileName);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string lpProcName);
        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Signatures for the DLL exports looked up by name in ConnetCainiao; the int results are
        /// treated as success only when zero.
        /// </summary>
        public delegate int InitPrinterManager(char[] url);
        public delegate int ClosePrinterManager();
        public delegate void SetRecvDataCallback(WriteToConsoleCallback callback);
        public delegate int SendMessage(byte[] str);

        /// <summary>
        /// StdCall so the native library can call back into onMessage with its own calling
        /// convention.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void WriteToConsoleCallback(IntPtr str);


        /// <summary>
        /// Chooses between the two waybill calls. If the order already carries an express number,
        /// that waybill is updated with current addresses. Otherwise a new one is applied for.
        /// Either way, a true result means Excloud and or.express_Number hold the waybill to print.
        /// </summary>
        public bool CreateWaybillNO2(string type)
        {
            if (!string.IsNullOrEmpty(or.express_Number))
            {
                return UpdateWaybill(type);
            }
            else
            {
                return GetWaybillNO2(type);
            }
        }
        //同步订单时修改运单信息
        public bool UpdateWaybill(string type)
        {
            Excloud = null;
            Top.Api.Request.CainiaoWaybillIiUpdateRequest.WaybillCloudPrintUpdateRequestDomain wa = new Top.Api.Request.CainiaoWaybillIiUpdateRequest.WaybillCloudPrintUpdateRequestDomain();
            wa.CpCode = GetExpressID(type);
            wa.WaybillCode = or.express_Number;
            Top.Api.Request.CainiaoWaybillIiUpdateRequest.UserInfoDtoDomain sender = new Top.Api.Request.CainiaoWaybillIiUpdateRequest.UserInfoDtoDomain();
            Top.Api.Request.CainiaoWaybillIiUpdateRequest.AddressDtoDomain seAddress = new Top.Api.Request.CainiaoWaybillIiUpdateRequest.AddressDtoDomain();
            sender.Name = "示例贸易有限公司";
            sender.Phone = "4000000000";
            sender.Mobile = "";
            seAddress.Province = "广东省";
            seAddress.City = "广州市";
            seAddress.Town = "花都区";
            // Sender street by carrier; CHP also switches the district, and any other code uses
            // the STO street.
            switch (type.ToUpper())
            {
                case "STO":
                    seAddress.Detail = express_adress_STO;
                    break;
                case "YTO":
                    seAddress.Detail = express_adress_YTO;
                    break;
                case "CHP":
                    seAddress.Town = "白云区";
                    seAddress.Detail = express_adress_CHP;
                    break;
                default:
                    seAddress.Detail = express_adress_STO;
                    break;
            }

            sender.Address = seAddress;

            wa.Sender = sender;
            Top.Api.Request.CainiaoWaybillIiUpdateRequest.UserInfoDtoDomain recipient = new Top.Api.Request.CainiaoWaybillIiUpdateRequest.UserInfoDtoDomain();
            Top.Api.Request.CainiaoWaybillIiUpdateRequest.AddressDtoDomain reAddress = new Top.Api.Request.CainiaoWaybillIiUpdateRequest.AddressDtoDomain();
            string receive_name = or.receive_name;
            recipient.Name = receive_name;
            // Only one contact number is sent: the mobile if present, else the landline. For
            // example, an empty receive_mobile with a landline set fills Phone and leaves Mobile
            // unset.
            if (string.IsNullOrEmpty(or.receive_mobile))
                recipient.Phone = or.receive_tel;
            else
                recipient.Mobile = or.receive_mobile;

            reAddress.Province = or.province;
            reAddress.City = or.city;
            reAddress.Town = or.district;
            reAddress.Detail = or.receive_addr;
            recipient.Address = reAddress;
            wa.Recipient = recipient;
            Top.Api.Request.CainiaoWaybillIiUpdateRequest req = new Top.Api.Request.CainiaoWaybillIiUpdateRequest();
            req.ParamWaybillCloudPrintUpdateRequest_ = wa;
            bool result = false;

            CainiaoWaybillIiUpdateResponse rsp = null;
            // Up to five attempts with a one-second pause after each exception. The loop stops at
            // the first reply, even an error reply, so only thrown exceptions are retried. If all
            // five throw, rsp stays null and the network message is shown.
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    rsp = TopClient.Execute(req, TOP_SESSION);
                }
                catch (Exception ex)
                {
                    result = false;
                    string strData = JsonHelper.ObjectToJson(wa);
                    StringBuilder sBuilder = new StringBuilder();
                    sBuilder.AppendLine("错误:" + ex.Message);
                    sBuilder.AppendLine("</br>");
                    sBuilder.AppendLine("参数:" + strData);
                    sBuilder.AppendLine("</br>");
                    System.Threading.Thread.Sleep(1000);
                    continue;
                }
                break;
            }
            if (rsp == null)
            {
                result = false;
                MessageBox.Show(or._OrderID + "网络不通,联系网管:");
            }
            else if (rsp.IsError)
            {
                result = false;
                MessageBox.Show(or._OrderID + "更新菜鸟快递号:" + rsp.SubErrMsg);
            }
            else
            {
                result = true;
                // Wraps the update reply in the same result type as a new application, copying
                // only WaybillCode and PrintData.
                Excloud = new CainiaoWaybillIiGetResponse.WaybillCloudPrintResponseDomain();
                Excloud.WaybillCode = rsp.WaybillCode;
                Excloud.PrintData = rsp.PrintData;
                string id = Excloud.WaybillCode;
                or.express_Number = id;
                string taskId = "WEPOS菜鸟快递2" + type + or._OrderID;
            }
            return result;
        }
        //下订单或者打印的时候获取快递运单
        public bool GetWaybillNO2(string type)
        {
            // Clears Exinfo, not Excloud, so a failed application leaves the previous Excloud in
            // place.
            Exinfo = null;
            Top.Api.Request.CainiaoWaybillIiGetRequest.WaybillCloudPrintApplyNewRequestDomain wa = new Top.Api.Request.CainiaoWaybillIiGetRequest.WaybillCloudPrintApplyNewRequestDomain();
            wa.CpCode = GetExpressID(type);
            wa.ProductCode = "STANDARD_EXPRESS";
            Top.Api.Request.CainiaoWaybillIiGetRequest.UserInfoDtoDomain sender = new Top.Api.Request.CainiaoWaybillIiGetRequest.UserInfoDtoDomain();
            Top.Api.Request.CainiaoWaybillIiGetRequest.AddressDtoDomain seAddress = new Top.Api.Request.CainiaoWaybillIiGetRequest.AddressDtoDomain();
            sender.Name = "示例贸易有限公司";
            sender.Phone = "4000000000";
            sender.Mobile = "";
            seAddress.Province = "广东省";
            seAddress.City = "广州市";
            seAddress.Town = "花都区";
            switch (type.ToUpper())
            {
                case "STO":
                    seAddress.Detail = express_adress_STO;
                    break;
                case "YTO":
                    seAddress.Detail = express_adress_YTO;
                    break;
                case "CHP":
                    seAddress.Town = "白云区";
                    seAddress.Detail = express_adress_CHP;
                    break;
                default:
                    seAddress.Detail = express_adress_STO;
                    break;
            }

            sender.Address = seAddress;

            wa.Sender = sender;
            Top.Api.Request.CainiaoWaybillIiGetRequest.UserInfoDtoDomain recipient = new Top.Api.Request.CainiaoWaybillIiGetRequest.UserInfoDtoDomain();
            Top.Api.Request.CainiaoWaybillIiGetRequest.AddressDtoDomain reAddress = new Top.Api.Request.CainiaoWaybillIiGetRequest.AddressDtoDomain();
            string receive_name = or.receive_name;
            recipient.Name = receive_name;
            if (string.IsNullOrEmpty(or.receive_mobile))
                recipient.Phone = or.receive_tel;
            else
                recipient.Mobile = or.receive_mobile;

            reAddress.Province = or.province;
            reAddress.City = or.city;
            reAddress.Town = or.district;
            reAddress.Detail = or.receive_addr;
            recipient.Address = reAddress;

            List<Top.Api.Request.CainiaoWaybillIiGetRequest.TradeOrderInfoDtoDomain> LTradeOrderInfoDtos = new List<Top.Api.Request.CainiaoWaybillIiGetRequest.TradeOrderInfoDtoDomain>();
            Top.Api.Request.CainiaoWaybillIiGetRequest.TradeOrderInfoDtoDomain order = new Top.Api.Request.CainiaoWaybillIiGetRequest.TradeOrderInfoDtoDomain();
            order.Recipient = recipient;

            // The order id serves as the object id here and as the package id below.
            order.ObjectId = or._OrderID;
            order.OrderInfo = new Top.Api.Request.CainiaoWaybillIiGetRequest.OrderInfoDtoDomain();
            order.OrderInfo.OrderChannelsType = GetChannel(or._Cfrom);
            List<string> LTradeOrderList = new List<string>();
            // Orders from the three Taobao-side sources are keyed by their deal_code; all other
            // sources use the internal order id as the trade order number.
            if (or._Cfrom.ToUpper() == "TAOBAO" || or._Cfrom.ToUpper() == "TBC2C" || or._Cfrom.ToUpper() == "MIBERA")
            {
                LTradeOrderList.Add(or.deal_code);
                order.OrderInfo.TradeOrderList = LTradeOrderList; ;
            }
            else
            {
                LTradeOrderList.Add(or._OrderID);
                order.OrderInfo.TradeOrderList = LTradeOrderList; ;
            }
            order.PackageInfo = new Top.Api.Request.CainiaoWaybillIiGetRequest.PackageInfoDtoDomain();
            Top.Api.Request.CainiaoWaybillIiGetRequest.ItemDomain item = new Top.Api.Request.CainiaoWaybillIiGetRequest.ItemDomain();
            item.Name = "衣服";
            order.PackageInfo.Items = new List<Top.Api.Request.CainiaoWaybillIiGetRequest.ItemDomain>();
            order.PackageInfo.Items.Add(item);
            order.PackageInfo.Id = or._OrderID;
            order.UserId = GetUserID(or._Cfrom);
            order.TemplateUrl = GetTemplateUrl(type);
            LTradeOrderInfoDtos.Add(order);
            wa.TradeOrderInfoDtos = LTradeOrderInfoDtos;
            Top.Api.Request.CainiaoWaybillIiGetRequest req = new Top.Api.Request.CainiaoWaybillIiGetRequest();
            req.ParamWaybillCloudPrintApplyNewRequest_ = wa;
            bool result = false;

            CainiaoWaybillIiGetResponse rsp = null;
            // Same retry rule as UpdateWaybill: only exceptions are retried, at most five times
            // with one-second pauses.
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    rsp = TopClient.Execute(req, TOP_SESSION);
                }
                catch (Exception ex)
                {
                    result = false;
                    string strData = JsonHelper.ObjectToJson(wa);
                    StringBuilder sBuilder = new StringBuilder();
                    sBuilder.AppendLine("错误:" + ex.Message);
                    sBuilder.AppendLine("</br>");
                    sBuilder.AppendLine("参数:" + strData);
                    sBuilder.AppendLine("</br>");
                    System.Threading.Thread.Sleep(1000);
                    continue;
                }
                break;
            }
            if (rsp == null)
            {
                result = false;
                MessageBox.Show(or._OrderID + "网络不通,联系网管:");
            }
            else if (rsp.IsError)
            {
                result = false;
                MessageBox.Show(or._OrderID + "创建菜鸟快递号:" + rsp.SubErrMsg);
            }
            else
            {
                result = true;
                // Takes the first module only; a request carries one trade order, so one module is
                // expected back.
                Excloud = rsp.Modules[0];
                string id = Excloud.WaybillCode;
                or.express_Number = id;
                string taskId = "WEPOS菜鸟快递2" + type + or._OrderID;
            }
            return result;
        }
    }

    /// <summary>
    /// Static JSON conversions built on the framework serializers, plus a lazily created instance
    /// that only serves Analysis.
    /// </summary>
    public class JsonHelper
    {
        //序列化
        public static T Deserialize<T>(string data)
        {
            System.Web.Script.Serialization.JavaScriptSerializer jsSerial = new System.Web.Script.Serialization.JavaScriptSerializer();
            return jsSerial.Deserialize<T>(data);
        }
        /// <summary>
        /// Writes through JavaScriptSerializer into a StringBuilder and returns its text.
        /// </summary>
        public static string Serialize(object o)
        {
            StringBuilder sb = new StringBuilder();
            System.Web.Script.Serialization.JavaScriptSerializer jsSerial = new System.Web.Script.Serialization.JavaScriptSerializer();
            jsSerial.Serialize(o, sb);
            return sb.ToString();
        }

        //Object类型转换为Json串
        public static string ObjectToJson(object obj)
        {
            string jsonString = "";
            try
            {
                System.Runtime.Serialization.Json.DataContractJsonSerializer json = new System.Runtime.Serialization.Json.DataContractJsonSerializer(obj.GetType());
                using (MemoryStream stream = new MemoryStream())
                {
                    json.WriteObject(stream, obj);
                    byte[] jsonBytes = new byte[stream.Length];
                    stream.Position = 0;
                    stream.Read(jsonBytes, 0, (int)stream.Length);
                    jsonString = Encoding.UTF8.GetString(jsonBytes);
                }
            }
            catch
            {
                jsonString = "类型转换JSON出错";
            }
            return jsonString;
        }
        //json转换为Object类型
        public static object JsonToObject(string jsonString, object obj)
        {
            System.Runtime.Serialization.Json.DataContractJsonSerializer json = new System.Runtime.Serialization.Json.DataContractJsonSerializer(obj.GetType());
            MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
            return json.ReadObject(stream);
        }

        /// <summary>
        /// Turns each row into a dictionary keyed by column name and serialises the list. For
        /// example, two rows with three columns give a JSON array of two objects, each with three
        /// properties.
        /// </summary>
        public static string ToJson(DataTable dt)
        {
            System.Web.Script.Serialization.JavaScriptSerializer javaScriptSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
            foreach (DataRow dataRow in dt.Rows)
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                foreach (DataColumn dataColumn in dt.Columns)
                {
                    dictionary.Add(dataColumn.ColumnName, dataRow[dataColumn.ColumnName]);
                }
                arrayList.Add(dictionary);
            }
            return javaScriptSerializer.Serialize(arrayList);
        }

        #region 单例模式生成唯一实例对象
        /// <summary>
        /// 标记静态变量已保存唯一实例
        /// </summary>
        private static JsonHelper instance = null;

        /// <summary>
        /// 定义程序锁（双重锁定）
        /// </summary>
        private static readonly object padLock = new object();

        /// <summary>
        /// 该类的唯一实例对象
        /// </summary>
        public static JsonHelper Instance
        {
            get
            {
                if (instance is null)
                {
                    lock (padLock)
                    {
                        if (instance is null)
                        {
                            instance = new JsonHelper();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion
        /// <summary>
        /// Normalises a value by replacing every double quote with a space and trimming twice, so
        /// quotes at either end disappear. For example, "abc" with quotes becomes abc, while a"b
        /// becomes a b. Null gives an empty string.
        /// </summary>
        public string Analysis(string str)
        {
            if (str is null)
                return "";

            string result = str.ToString().Trim();
            result = result.Replace('"', ' ');
            result = result.Trim();

            return result;
        }
    }
}
