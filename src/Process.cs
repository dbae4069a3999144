/*
 * Turns the ServiceObject app setting into one or more worker threads and runs every worker
 * through ExecByMethod. Each worker is bound to a queue name string passed to Thread.Start.
 * ExecByMethod loads that queue's rows, links a fresh chain of marketplace handlers headed by
 * oTaobaoCategory, hands each row to the head and stamps the row Y or F. Each launcher keeps its
 * Thread in a field and starts a new one only when that field is null or Stopped, so calling Exec
 * again never puts a second thread on a live queue. StopFlag is shared by all workers and checked
 * before each row, and handler progress reaches the log through Handler_ProcessRequestEvent.
 */
using System;
using System.Linq;
using System.Configuration;
using System.Windows.Forms;
using UnionMallBll;
using UnionMallEntity;
using UnionMallSync.VIP;
using UnionMallSync.Taobao;
using UnionMallSync._360BUY;
using UnionMallSync.Amazon;
using UnionMallSync.DangDang;
using UnionMallSync.eBay;
using UnionMallSync._3G;
using UnionMallSync.VJIA;
using UnionMallSync.YouLe;
using UnionMallSync.BelvaTix;
using UnionMallSync.RedBaby;
using UnionMallSync.Yihaodian;
using UnionMallSync.RalvaTra;
using UnionMallSync.SuNing;
using UnionMallSync.Galsatia;
using UnionMallSync.SuNingOS;
using UnionMallSync.VelreTra;
using UnionMallSync.JalreLor;
using UnionMallSync.JDWomen;
using UnionMallSync.SuperMall;

using UnionMallSync.JDSOP;

using UnionMallSync.SELVONIX;

using UnionMallSync.M18;
using UnionMallSync.VANCL;

using UnionMallSync.VJIASOP;
using UnionMallSync.Jumei;
using UnionMallSync.YouGou;

using UnionMallSync.WEIKEDUO;
using UnionMallSync.OKBUYSOP;
using UnionMallSync.ALIPAY;
using UnionMallSync.SuperMallTELDATIX;
using UnionMallSync.YHDSOP;
using UnionMallSync.ICBC;
using UnionMallSync.AliExpress;
using UnionMallSync.LEFENG;
using UnionMallSync.JDBM;

using UnionMallSync.JDFLASH;

using UnionMallSync.PDD;

using UnionMallSync.TALRIBEX;

using UnionMallSync.TORSALIA;
using UnionMallSync.DORDEDOR;
using UnionMallSync.TBC2C;
using UnionMallSync.MIBERA;
using UnionMallSync.Wish;
using UnionMallSync.Eshop;
using UnionMallSync.Alibaba;
using UnionMallSync.BEIBEI;
using UnionMallSync.YahooMall;
using UnionMallSync.MOMO;
using UnionMallSync.UDN;
using UnionMallSync.TBCUN;
using UnionMallSync.LazadaNew;
using UnionMallSync.Shopee;
using UnionMallSync.ShopeeTeldatix;


namespace UnionMallSync
{
    /// <summary>
    /// 同步服务业务
    /// </summary>
    public class Process
    {
        #region 私有变量
        /// <summary>
        /// Backing store for StopFlag, shared by every worker thread this object starts. It starts
        /// false. Nothing in this class sets it back after it becomes true, so once it is set, each
        /// worker cancels at its next row check until an outside caller clears it.
        /// </summary>
        private bool _stopFlag=false;
        string conn = Tools.tiger13eshopconn;
        #region 线程对象定义

        #region 线程-商品-淘宝
        /// <summary>
        /// Each Thread field below holds the latest worker started for one queue name. It stays
        /// null until its launcher first runs, and the launcher replaces it only when the old
        /// thread's state is exactly Stopped. This field runs queue TaoBao, and teardown aborts it
        /// on the upper-cased name TAOBAO.
        /// </summary>
        System.Threading.Thread TaobaoProductTR;//线程-商品-淘宝
        /// <summary>
        /// TaobaoProduct0TR through TaobaoProduct9TR run queues TaoBao0 to TaoBao9. The TAOBAO
        /// service object starts all ten together with the untagged TaoBao worker and TaoBaoALL, so
        /// twelve Taobao threads can read their own queues at the same time.
        /// </summary>
        System.Threading.Thread TaobaoProduct0TR;//线程-商品-淘宝
        System.Threading.Thread TaobaoProduct1TR;//线程-商品-淘宝
        System.Threading.Thread TaobaoProduct2TR;//线程-商品-淘宝
        System.Threading.Thread TaobaoProduct3TR;//线程-商品-淘宝
        System.Threading.Thread TaobaoProduct4TR;//线程-商品-淘宝
        System.Threading.Thread TaobaoProduct5TR;//线程-商品-淘宝
        System.Threading.Thread TaobaoProduct6TR;//线程-商品-淘宝
        System.Threading.Thread TaobaoProduct7TR;//线程-商品-淘宝
        System.Threading.Thread TaobaoProduct8TR;//线程-商品-淘宝
        System.Threading.Thread TaobaoProduct9TR;//线程-商品-淘宝
        /// <summary>
        /// Runs queue TaoBaoAddColorSize. TAOBAOADDCOLORSIZE is the one switch case that starts it,
        /// and the worker ends when ExecByMethod returns.
        /// </summary>
        System.Threading.Thread TaobaoProductAddColorSizeTR;//线程-商品淘宝-加规格与颜色
        /// <summary>
        /// Runs queue TaoBaoExchange and is started by the TAOBAOEXCHANGE case. Teardown aborts it
        /// on an upper-cased name match once its rows are done.
        /// </summary>
        System.Threading.Thread TaobaoExchangeTR;//线程-商品-淘宝
        #endregion
        #region 线程-商品-京东企业购

        /// <summary>
        /// JDSOPProduct0TR through JDSOPProduct9TR run queues JDSOP0 to JDSOP9, and the JDSOP case
        /// starts all of them. The untagged JDSOPProductTR field, declared further down, is a
        /// separate worker on queue JDSOP that is started from the SYX case.
        /// </summary>
        System.Threading.Thread JDSOPProduct0TR;//线程-商品
        System.Threading.Thread JDSOPProduct1TR;//线程-商品
        System.Threading.Thread JDSOPProduct2TR;//线程-商品
        System.Threading.Thread JDSOPProduct3TR;//线程-商品
        System.Threading.Thread JDSOPProduct4TR;//线程-商品
        System.Threading.Thread JDSOPProduct5TR;//线程-商品
        System.Threading.Thread JDSOPProduct6TR;//线程-商品
        System.Threading.Thread JDSOPProduct7TR;//线程-商品
        System.Threading.Thread JDSOPProduct8TR;//线程-商品
        System.Threading.Thread JDSOPProduct9TR;//线程-商品
        /// <summary>
        /// Runs queue JDBSXProduct. The JDBSX case starts it together with the JDBSXOnsale worker,
        /// and teardown matches it as JDBSXPRODUCT after upper-casing.
        /// </summary>
        System.Threading.Thread JDBSXProductTR;//线程-JDBSX商品
        #endregion
        #region 线程-商品-京东闪购

        /// <summary>
        /// Ten tagged workers on queues JDFLASH0 to JDFLASH9. Each has its own abort comparison in
        /// teardown, independent of the untagged JDFLASH worker.
        /// </summary>
        System.Threading.Thread JDFLASHProduct0TR;//线程-商品
        System.Threading.Thread JDFLASHProduct1TR;//线程-商品
        System.Threading.Thread JDFLASHProduct2TR;//线程-商品
        System.Threading.Thread JDFLASHProduct3TR;//线程-商品
        System.Threading.Thread JDFLASHProduct4TR;//线程-商品
        System.Threading.Thread JDFLASHProduct5TR;//线程-商品
        System.Threading.Thread JDFLASHProduct6TR;//线程-商品
        System.Threading.Thread JDFLASHProduct7TR;//线程-商品
        System.Threading.Thread JDFLASHProduct8TR;//线程-商品
        System.Threading.Thread JDFLASHProduct9TR;//线程-商品
        #endregion
        #region 线程-商品-淘宝C2C
        /// <summary>
        /// TBC2CProductTR runs queue TBC2C, and TBC2CProduct0TR to TBC2CProduct9TR run TBC2C0 to
        /// TBC2C9. The TBC2C case starts all eleven plus TBC2CALL, while SYX starts only the
        /// untagged one.
        /// </summary>
        System.Threading.Thread TBC2CProductTR;//线程-商品-淘宝C2C
        System.Threading.Thread TBC2CProduct0TR;//线程-商品-淘宝C2C
        System.Threading.Thread TBC2CProduct1TR;//线程-商品-淘宝C2C
        System.Threading.Thread TBC2CProduct2TR;//线程-商品-淘宝C2C
        System.Threading.Thread TBC2CProduct3TR;//线程-商品-淘宝C2C
        System.Threading.Thread TBC2CProduct4TR;//线程-商品-淘宝C2C
        System.Threading.Thread TBC2CProduct5TR;//线程-商品-淘宝C2C
        System.Threading.Thread TBC2CProduct6TR;//线程-商品-淘宝C2C
        System.Threading.Thread TBC2CProduct7TR;//线程-商品-淘宝C2C
        System.Threading.Thread TBC2CProduct8TR;//线程-商品-淘宝C2C
        System.Threading.Thread TBC2CProduct9TR;//线程-商品-淘宝C2C

        #endregion

        #region -线程淘宝保健
        /// <summary>
        /// Runs queue TALRIBEX. Its export partner TALRIBEXProductALLTR runs queue TBBMALL, a name
        /// that differs from the field prefix, so trace these workers by the queue string rather
        /// than the field name.
        /// </summary>
        System.Threading.Thread TALRIBEXProductTR;//线程-商品-淘宝保健
        #endregion
        #region 线程-商品-淘宝优莱
        /// <summary>
        /// Runs queue TBUL, paired with TBULProductALLTR on TBULALL. The TBUL case is the only one
        /// that starts the pair.
        /// </summary>
        System.Threading.Thread TBULProductTR;//线程-商品-淘宝优莱
        #endregion
        #region 线程-商品-淘宝BSX
        /// <summary>
        /// Runs queue MIBERA. The matching export worker uses queue TBBSXALL rather than a
        /// MIBERA-prefixed name.
        /// </summary>
        System.Threading.Thread MIBERAProductTR;//线程-商品-淘宝BSX
        #endregion
        #region 线程-商品-拍拍
        /// <summary>
        /// Runs queue PaiPai. Both the PAIPAI and PRODUCT cases call its launcher, and the shared
        /// field stops one Process object from running it twice at once.
        /// </summary>
        System.Threading.Thread PaipaiProductTR;//线程-商品-拍拍
        #endregion
        #region 线程-商品-优乐
        /// <summary>
        /// Runs queue YouLe. Its launcher is spelled YouleProductExec, with a lower-case l.
        /// </summary>
        System.Threading.Thread YouLeProductTR;//线程-商品-优乐
        #endregion
        #region 线程-商品-当当
        System.Threading.Thread DangdangProductTR;//线程-商品-当当
        #endregion
        #region 线程-商品-易趣
        System.Threading.Thread EBayProductTR;//线程-商品-易趣
        #endregion
        #region 线程-商品-京东
        /// <summary>
        /// Runs queue _360BUY, with a leading underscore. The JD order worker's queue is
        /// 360BUYOrder, without one.
        /// </summary>
        System.Threading.Thread JDProductTR;//线程-商品-京东
        #endregion
        #region 线程-商品-红孩子
        System.Threading.Thread RedBabyProductTR;//线程-商品-红孩子
        #endregion
        #region 线程-商品-JalreLor
        System.Threading.Thread JalreLorProductTR;//线程-商品-JALRELOR
        #endregion
        #region 线程-商品-3G
        /// <summary>
        /// Runs queue _3G. The switch case that starts it is labelled 3G, without the underscore.
        /// </summary>
        System.Threading.Thread _3GProductTR;//线程-商品-3G体育
        #endregion
        #region 线程-商品-V+
        System.Threading.Thread VjiaProductTR;//线程-商品-V+
        #endregion
        #region 线程-商品-亚马逊
        System.Threading.Thread AmazonProductTR;//线程-商品-亚马逊
        #endregion
        #region 线程-商品-走秀
        /// <summary>
        /// Runs queue ZOUXIU and is started from the ZOUXIU and PRODUCT cases.
        /// </summary>
        System.Threading.Thread ZouxiuProductTR;//线程-商品-走秀
        #endregion
        #region 线程-商品-一号店-POP
        /// <summary>
        /// Runs queue Yihaodian. The SOP variant further down uses the separate queue YHDSOP.
        /// </summary>
        System.Threading.Thread YihaodianProductTR;//线程-商品-一号店
        #endregion
        #region 线程-商品-京东-女人街
        System.Threading.Thread JDWomenProductTR;//线程-商品-京东-女人街
        #endregion
        #region 线程-商品-京东-企业购
        /// <summary>
        /// Untagged worker on queue JDSOP, started from the SYX case. The JDSOP case starts the ten
        /// tagged workers and never this field.
        /// </summary>
        System.Threading.Thread JDSOPProductTR;//线程-商品-京东-企业购
        #endregion
        #region 线程-商品-NEWOKBUY
        /// <summary>
        /// Runs queue VELRETRA. Its export partner VelreTraProductALLTR runs queue OKBUYALL.
        /// </summary>
        System.Threading.Thread VelreTraProductTR;//线程-商品-NEWOKBUY
        /// <summary>
        /// Runs queue OKBUYSOP. The OKBUYSOP case starts it alone, with no export worker beside it.
        /// </summary>
        System.Threading.Thread OKBUYSOPProductTR;//线程-商品-OKBUYSOP
        /// <summary>
        /// Runs queue OKBUYSOPORDER and is started by the OKBUYSOPORDER case.
        /// </summary>
        System.Threading.Thread OKBUYSOPOrderTR;//线程-订单-OKBUYSOP
        #endregion
        #region 线程-商品-淘宝-全部
        /// <summary>
        /// 线程-商品-淘宝-全部
        /// </summary>
        System.Threading.Thread TaobaoProductALLTR;
        #endregion
        #region 线程-商品-淘宝保健-全部
        /// <summary>
        /// 线程-商品-淘宝保健-全部
        /// </summary>
        System.Threading.Thread TALRIBEXProductALLTR;
        #endregion
        #region 线程-商品-淘宝优莱-全部
        /// <summary>
        /// 线程-商品-淘宝优莱-全部
        /// </summary>
        System.Threading.Thread TBULProductALLTR;
        #endregion
        #region 线程-商品-淘宝C2C-全部
        /// <summary>
        /// 线程-商品-淘宝C2C-全部
        /// </summary>
        System.Threading.Thread TBC2CProductALLTR;
        #endregion
        #region 线程-商品-淘宝BSX-全部
        /// <summary>
        /// 线程-商品-淘宝BSX-全部
        /// </summary>
        System.Threading.Thread MIBERAProductALLTR;
        #endregion
        #region 线程-商品-拍拍-全部
        /// <summary>
        /// 线程-商品-拍拍-全部
        /// </summary>
        System.Threading.Thread PaipaiProductALLTR;
        #endregion
        #region 线程-商品-优乐-全部
        /// <summary>
        /// 线程-商品-优乐-全部
        /// </summary>
        System.Threading.Thread YouLeProductALLTR;
        #endregion
        #region 线程-商品-当当-全部
        /// <summary>
        /// 线程-商品-当当-全部
        /// </summary>
        System.Threading.Thread DangdangProductALLTR;
        #endregion
        #region 线程-商品-易趣-全部
        /// <summary>
        /// 线程-商品-易趣-全部
        /// </summary>
        System.Threading.Thread EBayProductALLTR;
        #endregion
        #region 线程-商品-京东-全部
        /// <summary>
        /// 线程-商品-京东-全部
        /// </summary>
        System.Threading.Thread JDProductALLTR;
        #endregion
        #region 线程-商品-红孩子-全部
        /// <summary>
        /// 线程-商品-红孩子-全部
        /// </summary>
        System.Threading.Thread RedBabyProductALLTR;
        #endregion
        #region 线程-商品-3G-全部
        /// <summary>
        /// 线程-商品-3G-全部
        /// </summary>
        System.Threading.Thread _3GProductALLTR;
        #endregion
        #region 线程-商品-V+-全部
        /// <summary>
        /// 线程-商品-V+-全部
        /// </summary>
        System.Threading.Thread VjiaProductALLTR;
        #endregion
        #region 线程-商品-亚马逊-全部
        /// <summary>
        /// 线程-商品-亚马逊-全部
        /// </summary>
        System.Threading.Thread AmazonProductALLTR;
        #endregion
        #region 线程-商品-走秀-全部
        /// <summary>
        /// 线程-商品-走秀-全部
        /// </summary>
        System.Threading.Thread ZouxiuProductALLTR;
        #endregion
        #region 线程-商品-一号店-全部
        /// <summary>
        /// 线程-商品-一号店-全部
        /// </summary>
        System.Threading.Thread YihaodianProductALLTR;
        #endregion
        #region 线程-商品-京东-女人街-全部
        /// <summary>
        /// 线程-商品-京东-女人街-全部
        /// </summary>
        System.Threading.Thread JDWomenProductALLTR;
        #endregion
        #region 线程-商品-京东-企业购-全部
        /// <summary>
        /// 线程-商品-京东-企业购-全部
        /// </summary>
        System.Threading.Thread JDSOPProductALLTR;
        #endregion
        #region 线程-商品-NEWOKBUY-全部
        /// <summary>
        /// 线程-商品-NEWOKBUY-全部
        /// </summary>
        System.Threading.Thread VelreTraProductALLTR;
        #endregion
        #region 线程-商品-JalreLor-全部
        /// <summary>
        /// 线程-商品-JalreLor-全部
        /// </summary>
        System.Threading.Thread JalreLorProductALLTR;
        #endregion
        #region 线程-商品-优购
        /// <summary>
        /// 线程-商品-优购
        /// </summary>
        System.Threading.Thread YouGouProductTR;
        #endregion
        #region 线程-商品-优购-全部
        /// <summary>
        /// 线程-商品-优购-全部
        /// </summary>
        System.Threading.Thread YouGouProductALLTR;
        #endregion
        #region 线程-订单-优购
        /// <summary>
        /// 线程-订单-优购
        /// </summary>
        System.Threading.Thread YouGouOrderTR;
        #endregion


        #region 线程-商品-京东-上架
        /// <summary>
        /// 线程-商品-京东-上架
        /// </summary>
        System.Threading.Thread JDOnSaleTR;
        #endregion
        #region 线程-商品-京东-女人街-上架
        /// <summary>
        /// 线程-商品-京东-女人街-上架
        /// </summary>
        System.Threading.Thread JDWomenOnSaleTR;
        #endregion
        #region 线程-商品-京东-POP-上架
        /// <summary>
        /// 线程-商品-京东-POP-上架
        /// </summary>
        System.Threading.Thread JDSOPOnSaleTR;
        #endregion
        #region 线程-商品-京东-TELDATIX-上架
        /// <summary>
        /// 线程-商品-京东-TELDATIX-上架
        /// </summary>
        System.Threading.Thread JDBSXOnSaleTR;
        #endregion

        #region 线程-订单-全部类型
        /// <summary>
        /// 线程-订单-全部类型
        /// </summary>
        System.Threading.Thread OrderTR;
        #endregion
        #region 线程-订单-OTHER
        /// <summary>
        /// 线程-订单-OTHER
        /// </summary>
        System.Threading.Thread OtherOrderTR;
        #endregion
        #region 线程-订单-V+
        /// <summary>
        /// 线程-订单-V+
        /// </summary>
        System.Threading.Thread VjiaOrderTR;
        #endregion
        #region 线程-库存-V+
        /// <summary>
        /// 线程-库存-V+
        /// </summary>
        System.Threading.Thread VjiaInvyTR;
        #endregion
        #region 线程-订单-VANCL
        /// <summary>
        /// 线程-订单-VANCL
        /// </summary>
        System.Threading.Thread VanclOrderTR;
        #endregion
        #region 线程-商品-VANCLSOP
        /// <summary>
        /// 线程-商品-VANCLSOP
        /// </summary>
        System.Threading.Thread VanclProductTR;
        #endregion
        #region 线程-订单-VJIASOP
        /// <summary>
        /// 线程-订单-VJIASOP
        /// </summary>
        System.Threading.Thread VJIASOPOrderTR;
        #endregion
        #region 线程-商品-VJIASOP
        /// <summary>
        /// 线程-商品-VJIASOP
        /// </summary>
        System.Threading.Thread VJIASOPProductTR;
        #endregion
        #region 线程-商品-VJIASOP-全部
        /// <summary>
        /// 线程-商品-VJIASOP-全部
        /// </summary>
        System.Threading.Thread VJIASOPProductALLTR;
        #endregion
        #region 线程-订单-淘宝
        /// <summary>
        /// 线程-订单-淘宝
        /// </summary>
        System.Threading.Thread TaobaoOrderTR;
        #endregion
        #region 线程-订单-淘宝-全部
        /// <summary>
        /// 线程-订单-淘宝-全部
        /// </summary>
        System.Threading.Thread TaobaoOrderALLTR;
        #endregion
        #region 线程-订单-淘宝-保存
        /// <summary>
        /// 线程-订单-淘宝-保存
        /// </summary>
        System.Threading.Thread TaobaoSaveOrderTR;
        #endregion
        #region 线程-订单-TBORDER
        /// <summary>
        /// 线程-订单-TBORDER
        /// </summary>
        System.Threading.Thread TBOrderXTR;
        #endregion
        #region 线程-订单-淘宝保健
        /// <summary>
        /// 线程-订单-淘宝保健
        /// </summary>
        System.Threading.Thread TALRIBEXOrderTR;
        #endregion
        #region 线程-订单-淘宝保健-全部
        /// <summary>
        /// 线程-订单-淘宝保健-全部
        /// </summary>
        System.Threading.Thread TALRIBEXOrderALLTR;
        #endregion
        #region 线程-订单-淘宝优莱
        /// <summary>
        /// 线程-订单-淘宝优莱
        /// </summary>
        System.Threading.Thread TBULOrderTR;
        #endregion
        #region 线程-订单-淘宝优莱-全部
        /// <summary>
        /// 线程-订单-淘宝优莱-全部
        /// </summary>
        System.Threading.Thread TBULOrderALLTR;
        #endregion
        #region 线程-订单-淘宝C2C
        /// <summary>
        /// 线程-订单-淘宝C2C
        /// </summary>
        System.Threading.Thread TBC2COrderTR;
        #endregion
        #region 线程-订单-淘宝C2C-全部
        /// <summary>
        /// 线程-订单-淘宝C2C-全部
        /// </summary>
        System.Threading.Thread TBC2COrderALLTR;
        #endregion
        #region 线程-订单-淘宝BSX
        /// <summary>
        /// 线程-订单-淘宝BSX
        /// </summary>
        System.Threading.Thread MIBERAOrderTR;
        #endregion
        #region 线程-订单-淘宝BSX-全部
        /// <summary>
        /// 线程-订单-淘宝BSX-全部
        /// </summary>
        System.Threading.Thread MIBERAOrderALLTR;
        #endregion
        #region 线程-订单-京东
        /// <summary>
        /// 线程-订单-京东
        /// </summary>
        System.Threading.Thread JDOrderTR;
        #endregion
        #region 线程-订单-当当
        /// <summary>
        /// 线程-订单-当当
        /// </summary>
        System.Threading.Thread DangdangOrderTR;
        #endregion
        #region 线程-订单-京东-女人街
        /// <summary>
        /// 线程-订单-京东-女人街
        /// </summary>
        System.Threading.Thread JDWomenOrderTR;
        #endregion
        #region 线程-订单-京东-POP
        /// <summary>
        /// 线程-订单-京东-POP
        /// </summary>
        System.Threading.Thread JDSOPOrderTR;
        #endregion
        #region 线程-订单-BUYQQ
        /// <summary>
        /// 线程-订单-BUYQQ
        /// </summary>
        System.Threading.Thread BUYQQOrderTR;
        #endregion
        #region 线程-订单-京东-TELDATIX
        /// <summary>
        /// 线程-订单-京东-TELDATIX
        /// </summary>
        System.Threading.Thread JDBSXOrderTR;
        #endregion

        #region 线程-商品-超级猫
        /// <summary>
        /// 线程-商品-超级猫
        /// </summary>
        System.Threading.Thread SuperMallProductTR;
        #endregion
        #region 线程-商品-超级猫-全部
        /// <summary>
        /// 线程-商品-超级猫-全部
        /// </summary>
        System.Threading.Thread SuperMallProductAllTR;
        #endregion
        #region 线程-订单-超级猫
        /// <summary>
        /// 线程-订单-超级猫
        /// </summary>
        System.Threading.Thread SuperMallOrderTR;
        #endregion

        #region 线程-商品-超级猫BSX
        /// <summary>
        /// 线程-商品-超级猫BSX
        /// </summary>
        System.Threading.Thread SuperMallTELDATIXProductTR;
        #endregion
        #region 线程-商品-超级猫BSX-全部
        /// <summary>
        /// 线程-商品-超级猫BSX-全部
        /// </summary>
        System.Threading.Thread SuperMallTELDATIXProductAllTR;
        #endregion

        #region 线程-商品-BuyQQ
        /// <summary>
        /// 线程-商品-BUYQQ
        /// </summary>
        System.Threading.Thread BUYQQProductTR;
        #endregion
        #region 线程-商品-BuyQQ-全部
        /// <summary>
        /// 线程-商品-BUYQQ-全部
        /// </summary>
        System.Threading.Thread BUYQQProductALLTR;
        #endregion
 
        #region 线程-商品-聚美优品
        /// <summary>
        /// 线程-商品-聚美优品
        /// </summary>
        System.Threading.Thread JUMEIProductTR;
        #endregion
        #region 线程-订单-聚美优品
        /// <summary>
        /// 线程-订单-聚美优品
        /// </summary>
        System.Threading.Thread JUMEIOrderTR;
        #endregion
        #region 线程-商品-微客多
        /// <summary>
        /// 线程-商品-微客多
        /// </summary>
        System.Threading.Thread WEIKEDUOProductTR;
        #endregion
        #region 线程-商品-微客多全部
        /// <summary>
        /// 线程-商品-微客多全部
        /// </summary>
        System.Threading.Thread WEIKEDUOProductALLTR;
        #endregion
        #region 线程-订单-微客多
        /// <summary>
        /// 线程-订单-微客多
        /// </summary>
        System.Threading.Thread WEIKEDUOOrderTR;
        #endregion
        #region 线程-订单-拍拍
        /// <summary>
        /// 线程-订单-拍拍
        /// </summary>
        System.Threading.Thread PAIPAIOrderTR;
        #endregion
        #region 线程-订单-亚马逊
        /// <summary>
        /// 线程-订单-亚马逊
        /// </summary>
        System.Threading.Thread AMAZONOrderTR;
        #endregion
        #region 线程-订单-SUNINGSOP
        /// <summary>
        /// 线程-订单-SUNINGSOP
        /// </summary>
        System.Threading.Thread SUNINGSOPOrderTR;
        #endregion
        #region 线程-商品-SUNINGSOP
        /// <summary>
        /// 线程-商品-SUNINGSOP
        /// </summary>
        System.Threading.Thread SUNINGSOPProductTR;
        #endregion
        #region 线程-商品-SUNINGSOP-ALL
        /// <summary>
        /// 线程-商品-SUNINGSOP-ALL
        /// </summary>
        System.Threading.Thread SUNINGSOPProductALLTR;
        #endregion
        #region 线程-订单-SUNING
        /// <summary>
        /// 线程-订单-SUNING
        /// </summary>
        System.Threading.Thread SUNINGOrderTR;
        #endregion
        #region 线程-商品-SUNING
        /// <summary>
        /// 线程-商品-SUNING
        /// </summary>
        System.Threading.Thread SUNINGProductTR;
        #endregion
        #region 线程-商品-SUNING-ALL
        /// <summary>
        /// 线程-商品-SUNING-ALL
        /// </summary>
        System.Threading.Thread SUNINGProductALLTR;
        #endregion
        #region 线程-订单-ALIPAYSOP
        /// <summary>
        /// 线程-订单-ALIPAYSOP
        /// </summary>
        System.Threading.Thread ALIPAYOrderTR;
        #endregion
        #region 线程-订单-YIHAODIANSOP
        /// <summary>
        /// 线程-订单-YIHAODIANSOP
        /// </summary>
        System.Threading.Thread YIHAODIANSOPOrderTR;
        #endregion
        #region 线程-商品-YIHAODIANSOP
        /// <summary>
        /// 线程-商品-YIHAODIANSOP
        /// </summary>
        System.Threading.Thread YIHAODIANSOPProductTR;
        #endregion
        #region 线程-商品-YIHAODIANSOP-ALL
        /// <summary>
        /// 线程-商品-YIHAODIANSOP-ALL
        /// </summary>
        System.Threading.Thread YIHAODIANSOPProductALLTR;
        #endregion
        #region 线程-订单-ALIEXPRESS
        /// <summary>
        /// 线程-订单-ALIEXPRESS
        /// </summary>
        System.Threading.Thread ALIEXPRESSOrderTR;
        #endregion
        #region 线程-商品-ALIEXPRESS
        /// <summary>
        /// 线程-商品-ALIEXPRESS
        /// </summary>
        System.Threading.Thread ALIEXPRESSProductTR;
        #endregion
        #region 线程-商品-ALIEXPRESS-ALL
        /// <summary>
        /// 线程-商品-ALIEXPRESS-ALL
        /// </summary>
        System.Threading.Thread ALIEXPRESSProductALLTR;
        #endregion

        #region 线程-订单-WISH
        /// <summary>
        /// 线程-订单-WISH
        /// </summary>
        System.Threading.Thread WISHOrderTR;
        #endregion
        #region 线程-商品-WISH
        /// <summary>
        /// 线程-商品-WISH
        /// </summary>
        System.Threading.Thread WISHProductTR;
        #endregion
        #region 线程-商品-WISH-ALL
        /// <summary>
        /// 线程-商品-WISH-ALL
        /// </summary>
        System.Threading.Thread WISHProductALLTR;
        #endregion

        #region 线程-订单-ICBC
        /// <summary>
        /// 线程-订单-ICBC
        /// </summary>
        System.Threading.Thread ICBCOrderTR;
        #endregion
        #region 线程-商品-ICBC
        /// <summary>
        /// 线程-商品-ICBC
        /// </summary>
        System.Threading.Thread ICBCProductTR;
        #endregion
        #region 线程-商品-ICBC-ALL
        /// <summary>
        /// 线程-商品-ICBC-ALL
        /// </summary>
        System.Threading.Thread ICBCProductALLTR;
        #endregion
        #region 线程-订单-LEFENG
        /// <summary>
        /// 线程-订单-LEFENG
        /// </summary>
        System.Threading.Thread LEFENGOrderTR;
        #endregion
        #region 线程-商品-LEFENG
        /// <summary>
        /// 线程-商品-LEFENG
        /// </summary>
        System.Threading.Thread LEFENGProductTR;
        #endregion
        #region 线程-商品-LEFENG-ALL
        /// <summary>
        /// 线程-商品-LEFENG-ALL
        /// </summary>
        System.Threading.Thread LEFENGProductALLTR;
        #endregion




        #region 线程-商品-京东-自营
        /// <summary>
        /// 线程-商品-京东-自营
        /// </summary>
        System.Threading.Thread JDBMProductTR;
        #endregion
        #region 线程-商品-京东-自营-ALL
        /// <summary>
        /// 线程-商品-京东-自营-ALL
        /// </summary>
        System.Threading.Thread JDBMProductALLTR;
        #endregion

        #region 线程-订单-京东-BM
        /// <summary>
        /// 线程-订单-京东-BM
        /// </summary>
        System.Threading.Thread JDBMOrderTR;
        #endregion
        #region 线程-商品-京东-BM-上架
        /// <summary>
        /// 线程-商品-京东-BM-上架
        /// </summary>
        System.Threading.Thread JDBMOnSaleTR;
        #endregion
        #region 线程-商品-京东-闪购
        /// <summary>
        /// 线程-商品-京东-闪购
        /// </summary>
        System.Threading.Thread JDFLASHProductTR;
        #endregion
        #region 线程-商品-京东-闪购-ALL
        /// <summary>
        /// 线程-商品-京东-闪购-ALL
        /// </summary>
        System.Threading.Thread JDFLASHProductALLTR;
        #endregion

        #region 线程-订单-京东-闪购
        /// <summary>
        /// 线程-订单-京东-闪购
        /// </summary>
        System.Threading.Thread JDFLASHOrderTR;
        #endregion
        #region 线程-商品-京东-闪购-上架
        /// <summary>
        /// 线程-商品-京东-闪购-上架
        /// </summary>
        System.Threading.Thread JDFLASHOnSaleTR;
        #endregion
        #region 线程-商品-易乐迈
        /// <summary>
        /// Runs queue DORDEDOR. The field name does not follow the queue name, so teardown aborts
        /// this field when the queue name is DORDEDOR.
        /// </summary>
        System.Threading.Thread ESMESKTR;
        #endregion
        #region 线程-订单-ESHOP
        /// <summary>
        /// 线程-订单-ESHOP
        /// </summary>
        System.Threading.Thread ESHOPOrderTR;
        #endregion


        #region 线程-商品-1688
        /// <summary>
        /// Runs queue 1688. The switch labels 1688 and 1688ORDER and these queue names are plain
        /// digit strings.
        /// </summary>
        System.Threading.Thread alibabaProductTR;//线程-商品-1688
        #endregion
        #region 线程-商品-1688-全部
        System.Threading.Thread alibabaProductALLTR;
        #endregion
        #region 线程-订单-1688
        System.Threading.Thread alibabaOrderTR;
        #endregion


        #region 线程-商品-贝贝
        System.Threading.Thread BEIBEIProductTR;//线程-商品-贝贝
        #endregion
        #region 线程-商品-贝贝-全部
        System.Threading.Thread BEIBEIProductALLTR;
        #endregion
        #region 线程-订单-贝贝
        System.Threading.Thread BEIBEIOrderTR;
        #endregion


        #region 线程-商品-雅虎商城
        System.Threading.Thread YAHOOMALLProductTR;//线程-商品-雅虎商城
        #endregion
        #region 线程-商品-雅虎商城-全部
        System.Threading.Thread YAHOOMALLProductALLTR;
        #endregion
        #region 线程-订单-雅虎商城
        System.Threading.Thread YAHOOMALLOrderTR;
        #endregion


        #region 线程-商品-MOMO
        System.Threading.Thread MOMOProductTR;//线程-商品-MOMO
        #endregion
        #region 线程-商品-MOMO-全部
        System.Threading.Thread MOMOProductALLTR;
        #endregion
        #region 线程-订单-MOMO
        System.Threading.Thread MOMOOrderTR;
        #endregion

        #region 线程-订单-淘宝存
        /// <summary>
        /// Runs queue TBCUNORDER. The product workers TBCUNProductTR and TBCUNProductALLTR use
        /// TBCUN and TBCUNALL.
        /// </summary>
        System.Threading.Thread TBCUNOrderTR;
        #endregion
        #region 线程-商品-淘宝存
        System.Threading.Thread TBCUNProductTR;
        #endregion
        #region 线程-商品-淘宝存-全部
        System.Threading.Thread TBCUNProductALLTR;
        #endregion

        #region 线程-商品-UDN
        System.Threading.Thread UDNProductTR;//线程-商品-UDN
        #endregion
        #region 线程-商品-UDN-全部
        System.Threading.Thread UDNProductALLTR;
        #endregion
        #region 线程-订单-UDN
        System.Threading.Thread UDNOrderTR;
        #endregion

        #region 线程-订单-唯品会
        /// <summary>
        /// Runs queue VIPOrder and is started by the VIPORDER case.
        /// </summary>
        System.Threading.Thread VIPOrderTR;
        #endregion
        #region 线程-订单-拼多多
        System.Threading.Thread PDDOrderTR;
        #endregion
        #region 线程-商品-拼多多
        System.Threading.Thread PDDProductTR;
        #endregion
        #region 线程-商品-拼多多ALL
        System.Threading.Thread PDDProductAllTR;
        #endregion
        #region 线程-商品-Lazada
        /// <summary>
        /// Runs queue LAZADANEW. The LAZADA case starts it first, then the next field.
        /// </summary>
        System.Threading.Thread LAZADAProductTR;//线程-商品-Lazada
        /// <summary>
        /// Runs queue LAZADANEWALL. The LAZADA case starts it right after LAZADAProductTR.
        /// </summary>
        System.Threading.Thread LAZADAProductOnsaleTR;//线程-商品-Lazada-全部
        #endregion
        #region 线程-订单-Lazada
        /// <summary>
        /// Runs queue LAZADANEWORDER and is started from the LAZADAORDER case.
        /// </summary>
        System.Threading.Thread LAZADAOrderTR;
        #endregion
        #region 线程-订单-Shopee
        /// <summary>
        /// Runs queue ShopeeOrder. The SHOPEEORDER case reaches it through ShopeeOrderDownLoadExec.
        /// </summary>
        System.Threading.Thread ShopeeOrderTR;
        #endregion
        #region 线程-商品-Shopee
        /// <summary>
        /// Runs queue ShopeeProduct through ShopeeInvyExec, from the SHOPEEPRODUCT case.
        /// </summary>
        System.Threading.Thread ShopeeProductTR;
        #endregion
        #region 线程-商品-ShopeeTELDATIX
        /// <summary>
        /// Runs queue ShopeeTeldatixProduct, and teardown aborts it on that name upper-cased.
        /// </summary>
        System.Threading.Thread ShopeeTeldatixProductTR;
        #endregion

        #endregion

        #endregion

        #region 公共属性
        /// <summary>
        /// 强制退出
        /// </summary>
        public bool StopFlag
        {
            // Plain read. Each worker reads it once per queue row, before handing the row to the
            // handler chain.
            get 
            {
                return _stopFlag;
            }
            // Setting true does not interrupt a row already inside HandleRequest. Each worker sees
            // the value at its next row, logs a cancel for that row and leaves its loop.
            set 
            {
                _stopFlag = value;
            }
        }
        #endregion

        #region 执行
        /// <summary>
        /// 执行同步
        /// </summary>
        public void Exec()
        {

            // AppSettings returns null for a missing ServiceObject key, so ToString throws before
            // any worker starts. The value picks the set of workers. The switch compares it
            // case-insensitively, but the Order check is exact.
            string operation = ConfigurationManager.AppSettings["ServiceObject"].ToString();
            // Keeps the setting as written, because the TBORDER branch uses the full original text
            // as the queue name. Example: ServiceObject tborder_b gives operation TBORDER and
            // oldType tborder_b, so TBOrderXExec starts queue tborder_b.
            string oldType = operation;
            // This test runs before the switch, so any setting whose upper-cased text contains
            // TBORDER goes to the TBORDER case, whatever else it holds. None of the other case
            // labels contains that substring, so none of them are shadowed.
            if (operation.ToUpper().Contains("TBORDER")) operation = "TBORDER";

            // Exact, case-sensitive match. Order runs the queue on the calling thread, so Exec
            // blocks until every Order row is processed. ORDER or order skip this test, find no
            // switch case, and nothing runs.
            if (operation == "Order")
            {

                // No thread field is involved here. The upper-cased name ORDER matches no teardown
                // comparison, so the method simply returns to Exec.
                ExecByMethod(operation);
            }
            else
            {
                // Each case only calls launchers. A launcher whose thread is still alive does
                // nothing, and an unknown setting matches no case, so Exec returns without
                // starting anything.
                switch (operation.ToUpper())
                {
                    #region 按服务对象启动线程
                    // SYX starts seven workers, on queues JDSOP, JDFLASH, YHDSOP, YouGou, TBC2C,
                    // ICBC and TaoBao. Each reads its own queue in parallel, and Exec returns as
                    // soon as they are started.
                    case "SYX":
                        //INV
                        JDSOPProductExec();
                        JDFLASHProductExec();
                        YIHAODIANSOPProductExec();
                        YouGouProductExec();
                        TBC2CProductExec();
                        ICBCProductExec();
                        //Product + OnSale
                        TaobaoProductExec();
                        break;
                    // Starts twelve Taobao workers: TaoBao, TaoBao0 to TaoBao9, and TaoBaoALL.
                    // Each numbered worker reads only the rows stored under its own queue name.
                    case "TAOBAO":
                        //Product
                        TaobaoProductExec();
                        TaobaoProduct0Exec();
                        TaobaoProduct1Exec();
                        TaobaoProduct2Exec();
                        TaobaoProduct3Exec();
                        TaobaoProduct4Exec();
                        TaobaoProduct5Exec();
                        TaobaoProduct6Exec();
                        TaobaoProduct7Exec();
                        TaobaoProduct8Exec();
                        TaobaoProduct9Exec();
                        //ProductAll
                        TaobaoProductALLExec();
                        break;
                    // Starts only the color-and-size worker, on queue TaoBaoAddColorSize.
                    case "TAOBAOADDCOLORSIZE":
                        //添加颜色与规格
                        TaobaoProductColorSizeExec();
                        break;
                    // Starts only the TaoBaoALL worker. This is the same field that the TAOBAO and
                    // PRODUCT cases fill.
                    case "TAOBAOPRODUCTALL":
                        //ProductAll
                        TaobaoProductALLExec();
                        break;
                    // Starts the TaoBaoExchange worker alone.
                    case "TAOBAOEXCHANGE":
                        TaobaoExchangeExec();
                        break;
                    // Starts queues TALRIBEX and TBBMALL.
                    case "TALRIBEX":
                        //ProductAll
                        TALRIBEXProductExec();
                        TALRIBEXProductALLExec();
                        break;
                    // Starts queues TBUL and TBULALL.
                    case "TBUL":
                        //ProductAll
                        TBULProductExec();
                        TBULProductALLExec();
                        break;

                    // Starts twelve workers: TBC2C, TBC2C0 to TBC2C9, and TBC2CALL.
                    case "TBC2C":
                        //Product
                        TBC2CProductExec();
                        TBC2CProduct0Exec();
                        TBC2CProduct1Exec();
                        TBC2CProduct2Exec();
                        TBC2CProduct3Exec();
                        TBC2CProduct4Exec();
                        TBC2CProduct5Exec();
                        TBC2CProduct6Exec();
                        TBC2CProduct7Exec();
                        TBC2CProduct8Exec();
                        TBC2CProduct9Exec();
                        //ProductAll
                        TBC2CProductALLExec();
                        break;
                    // For MIBERA, the download thread and the CSV export thread run side by side.
                    case "MIBERA":
                        //OnSale
                        MIBERAProductExec();//下载TBBSX产品
                        //ProductAll
                        MIBERAProductALLExec();//CSV导出TBBSX产品
                        break;
                    // Starts queues YouGou and YouGouALL. The order queue YouGouOrder has its own
                    // case.
                    case "YOUGOU":
                        //OnSale
                        YouGouProductExec();//下载YouGou产品
                        //ProductAll
                        YouGouProductALLExec();//CSV导出YouGou产品
                        break;

                    // Starts queues PaiPai and PaiPaiALL.
                    case "PAIPAI":
                        //OnSale
                        PaipaiProductExec();//下载拍拍产品
                        //ProductAll
                        PaipaiProductALLExec();//CSV导出拍拍产品
                        break;
                    // Starts queues BUYQQ and BUYQQALL through the BuyQQ-named launchers.
                    case "BUYQQ":
                        //OnSale
                        BuyQQProductExec();//下载BUYQQ产品
                        //ProductAll
                        BuyQQProductALLExec();//CSV导出BUYQQ产品
                        break;
                    // The label 3G starts queues _3G and _3GALL, which carry a leading underscore.
                    case "3G":
                        //OnSale
                        _3GProductExec();//下载3G体育产品
                        //ProductAll
                        _3GProductALLExec();//CSV导出3G体育产品
                        break;
                    // Starts queues YouLe and YouLeALL.
                    case "YOULE":
                        //OnSale
                        YouleProductExec();//下载优乐产品
                        //ProductAll
                        YouleProductALLExec();//CSV导出优乐产品
                        break;
                    // Starts queues Dangdang and DangdangALL.
                    case "DANGDANG":
                        //OnSale
                        DangdangProductExec();//下载当当产品
                        //ProductAll
                        DangdangProductALLExec();//CSV导出当当产品
                        break;
                    // Starts three workers, on queues _360BUY, _360BUYALL and _360BUYOnSale.
                    case "360BUY":
                        //OnSaleProduct+OnSale
                        JDProductExec();//下载京东产品
                        JDProductALLExec();//CSV导出京东产品
                        JDOnSaleExec();//下载京东ONSALE
                        break;
                    // Starts queues VELRETRA and OKBUYALL.
                    case "VELRETRA":
                        //Product
                        VelreTraProductExec();//下载OkBuy产品
                        //Product All
                        VelreTraProductALLExec();//CSV导出OkBuy产品
                        break;
                    // Starts only queue OKBUYSOP.
                    case "OKBUYSOP":

                        OKBUYSOPProductExec();//下载OKBUYSOP产品

                        break;
                    // Starts queues JALRELOR and JALRELORALL.
                    case "JALRELOR":
                        //Product
                        JalreLorProductExec();//下载JalreLor产品
                        //Product All
                        JalreLorProductALLExec();//CSV导出JalreLor产品
                        break;
                    // Starts queues JDWOMEN, JDWOMENALL and JDWOMENOnSale.
                    case "JDWOMEN":
                        //OnSale+Product
                        JDWomenProductExec();//下载京东女人街产品
                        JDWomenProductALLExec();//CSV导出京东女人街产品
                        JDWomenOnSaleExec();//下载京东女人街ONSALE
                        break;
                    // Starts twelve workers: JDSOP0 to JDSOP9, JDSOPALL and JDSOPOnSale. The
                    // untagged JDSOP queue is not among them; SYX starts that one.
                    case "JDSOP":
                        //OnSale
                        //OnSaleProduct
                        JDSOPProduct0Exec();//下载京东企业购产品
                        JDSOPProduct1Exec();//下载京东企业购产品
                        JDSOPProduct2Exec();//下载京东企业购产品
                        JDSOPProduct3Exec();//下载京东企业购产品
                        JDSOPProduct4Exec();//下载京东企业购产品
                        JDSOPProduct5Exec();//下载京东企业购产品
                        JDSOPProduct6Exec();//下载京东企业购产品
                        JDSOPProduct7Exec();//下载京东企业购产品
                        JDSOPProduct8Exec();//下载京东企业购产品
                        JDSOPProduct9Exec();//下载京东企业购产品
                        JDSOPProductALLExec();//CSV导出京东企业购


                        JDSOPOnSaleExec();//下载京东企业购ONSALE
                        break;
                    // Starts queues JDBM, JDBMALL and JDBMOnSale.
                    case "JDBM":
                        //Product
                        JDBMProductExec();//下载京东自营产品
                        //Product All
                        JDBMProductALLExec();//CSV导出京东自营产品
                        //OnSale
                        JDBMOnSaleExec();
                        break;
                    // Starts only the untagged JDFLASH worker.
                    case "JDFLASH":
                        JDFLASHProductExec();
                        break;
                    // Starts queues JDBSXProduct and JDBSXOnsale.
                    case "JDBSX":
                        //OnSale
                        JDBSXProductExec();//下载京东BSX
                        //OnSale All
                        JDBSXOnSaleExec();//下载京东BSXONSALE
                        break;
                    // Starts queues RedBaby and RedBabyALL.
                    case "REDBABY":
                        //OnSale
                        RedBabyProductExec();//下载红孩子产品
                        //OnSale All
                        RedBabyProductALLExec();//CSV导出红孩子产品
                        break;
                    // Starts queues Vjia and VjiaALL. Orders and inventory for this site come from
                    // the VJIAORDER case.
                    case "VJIA":
                        //OnSale
                        VjiaProductExec();//下载V+产品
                        //OnSale All
                        VjiaProductALLExec();//CSV导出V+产品
                        break;
                    // Starts queue VANCLSOP. The order queue VANCLSOPOrder has its own case.
                    case "VANCLSOP":
                        //Product
                        VanclProductExec();//下载VanclSOP产品
                        break;
                    // Starts queues VJIASOP and VJIASOPALL.
                    case "VJIASOP":
                        //Product All
                        VJIASOPProductExec();//下载VjiaSOP产品
                        VJIASOPProductALLExec();//CSV导出VjiaSOP产品
                        break;
                    // Starts queue JUMEI, with no export worker.
                    case "JUMEI":
                        //Product
                        JUMEIProductExec();//下载聚美优品产品 
                        break;
                    // Starts queues Amazon and AmazonALL.
                    case "AMAZON":
                        //OnSale
                        AmazonProductExec();//下载亚马逊产品
                        //OnSale Product All
                        AmazonProductALLExec();//CSV导出亚马逊产品
                        break;
                    // Starts queues ZOUXIU and ZOUXIUALL.
                    case "ZOUXIU":
                        //OnSale
                        ZouxiuProductExec();//下载走秀产品
                        //Product OnSale All
                        ZouxiuProductALLExec();//CSV导出走秀产品
                        break;
                    // Starts queues Yihaodian and YihaodianALL.
                    case "YIHAODIAN":
                        //OnSale
                        YihaodianProductExec();//下载一号店产品
                        //Product OnSale All
                        YihaodianProductALLExec();//CSV导出一号店产品
                        break;
                    // The label YHDSOP starts the YIHAODIANSOP launchers, whose queues are YHDSOP
                    // and YHDSOPALL.
                    case "YHDSOP":
                        //OnSale
                        YIHAODIANSOPProductExec();//下载一号店SOP产品
                        //Product OnSale All
                        YIHAODIANSOPProductALLExec();//CSV导出一号店SOP产品
                        break;
                    // Starts queues WEIKEDUO and WEIKEDUOALL.
                    case "WEIKEDUO":
                        //Product1
                        WEIKEDUOProductExec();//下载微客多产品
                        //Product All
                        WEIKEDUOProductALLExec();//CSV导出微客多产品
                        break;
                    // Starts queues SUNINGSOP and SUNINGSOPALL.
                    case "SUNINGSOP":
                        SUNINGSOPProductExec();//下载SUNINGSOP产品
                        //Product All
                        SUNINGSOPProductALLExec();//CSV导出SUNINGSOP产品
                        break;
                    // Starts queues SUNING and SUNINGALL.
                    case "SUNING":
                        SUNINGProductExec();//下载SUNING产品
                        //Product All
                        SUNINGProductALLExec();//CSV导出SUNING产品
                        break;
                    // Starts the order worker on queue SUNINGOrder.
                    case "SUNINGORDER":
                        //Order
                        SUNINGOrderExec();//下载SUNING订单
                        break;
                  
                    // Starts queues ALIEXPRESS and ALIEXPRESSALL.
                    case "ALIEXPRESS":
                      
                        ALIEXPRESSProductExec();//下载ALIEXPRESS产品
                        //Product All
                        ALIEXPRESSProductALLExec();//CSV导出ALIEXPRESS产品
                        break;
                    // Starts queues WISH and WISHALL.
                    case "WISH":

                       
                        WISHProductExec();//下载WISH产品
                        //Product All
                        WISHProductALLExec();//CSV导出WISH产品
                        break;
                    // Starts queues ICBC and ICBCALL. The ICBC download launcher is also called
                    // from SYX.
                    case "ICBC":

                       
                        ICBCProductExec();//下载ICBC产品
                        //Product All
                        ICBCProductALLExec();//CSV导出ICBC产品
                        break;
                    // Starts queues LEFENG and LEFENGALL.
                    case "LEFENG":

                        LEFENGProductExec();//下载LEFENG产品
                        //Product All
                        LEFENGProductALLExec();//CSV导出LEFENG产品
                        break;
                    // DORDEDOR has a single thread, used for this task only.
                    case "DORDEDOR":
                        // The launcher called here fills the ESMESKTR field and uses queue
                        // DORDEDOR.
                        ESMESKTRExec();
                        break;
                    // Starts the ESHOP order worker. Its queue name is ESHOP, with no Order
                    // suffix.
                    case "ESHOP":
                        ESHOPOrderTRExec();
                        break;
                    // Starts twenty-two workers: a download thread and an export thread for each
                    // of eleven marketplaces. These launchers share fields with the
                    // per-marketplace cases, so within one Process object a worker already running
                    // is not started again.
                    case "PRODUCT":

                        TaobaoProductExec();
                        TaobaoProductALLExec();
                        PaipaiProductExec();
                        PaipaiProductALLExec();
                        _3GProductExec();
                        _3GProductALLExec();
                        YouleProductExec();
                        YouleProductALLExec();
                        DangdangProductExec();
                        DangdangProductALLExec();
                        JDProductExec();
                        JDProductALLExec();
                        RedBabyProductExec();
                        RedBabyProductALLExec();
                        VjiaProductExec();
                        VjiaProductALLExec();
                        AmazonProductExec();
                        AmazonProductALLExec();
                        ZouxiuProductExec();
                        ZouxiuProductALLExec();
                        YihaodianProductExec();
                        YihaodianProductALLExec();
                        break;

                    // Starts queue VANCLSOPOrder.
                    case "VANCLSOPORDER":
                        //Order
                        VanclOrderExec();//下载Vanclsop订单
                        break;
                    // Starts queue VJIASOPOrder.
                    case "VJIASOPORDER":
                        //Order
                        VJIASOPOrderExec();//下载VjiaSOP订单
                        break;
                    // Starts two workers: orders on VJIAOrder and inventory on VJIAInvy.
                    case "VJIAORDER":
                        //Order
                        VjiaOrderExec();//下载VJIA订单
                        VjiaInvyExec();
                        break;
                    // Starts queue BUYQQOrder.
                    case "BUYQQORDER":
                        //Order
                        BUYQQOrderExec();//下载BUYQQ订单
                        break;
                    // Starts queues TaobaoOrder and TaobaoOrderALL.
                    case "TAOBAOORDER":
                        //Order
                        TaobaoOrderExec();//下载淘宝订单
                        //OnSale
                        TaobaoOrderALLExec();//导出淘宝订单CSV
                        break;
                    // The label TBBMORDER starts the TALRIBEX order launchers, on queues
                    // TALRIBEXOrder and TALRIBEXOrderALL.
                    case "TBBMORDER":
                        //Order
                        TALRIBEXOrderExec();//下载TBBM订单
                        //OnSale
                        TALRIBEXOrderALLExec();//导出TBBM订单CSV
                        break;
                    // Starts queues TBULOrder and TBULOrderALL.
                    case "TBULORDER":
                        //Order
                        TBULOrderExec();//下载TBUL订单
                        //OnSale
                        TBULOrderALLExec();//导出TBUL订单CSV
                        break;
                    // Starts queues TBC2COrder and TBC2COrderALL.
                    case "TBC2CORDER":
                        //Order
                        TBC2COrderExec();//下载TBC2C订单
                        //OnSale
                        TBC2COrderALLExec();//导出TBC2C订单CSV
                        break;
                    // The label TBBSXORDER starts the MIBERA order launchers, on queues
                    // MIBERAOrder and MIBERAOrderALL.
                    case "TBBSXORDER":
                        //Order
                        MIBERAOrderExec();//下载TBBSX订单
                        //OnSale
                        MIBERAOrderALLExec();//导出TBBSX订单CSV
                        break;
                    // Starts queue TaobaoSaveOrder.
                    case "TAOBAOSAVEORDER":
                        //Order
                        TaobaoSaveOrderExec();//保存淘宝订单
                        break;
                    // Starts queue 360BUYOrder, which lacks the underscore that the JD product
                    // queues use.
                    case "JDORDER":
                        //Order
                        JDOrderExec();//下载京东订单
                        break;
                    // Starts queue JDWomenOrder.
                    case "JDWOMENORDER":
                        //Order
                        JDWomenOrderExec();//下载京东女人街订单
                        break;
                    // Starts queue JDSOPOrder.
                    case "JDSOPORDER":
                        //Order
                        JDSOPOrderExec();//下载京东企业购订单
                        break;
                    // Starts queue JDBSXOrder.
                    case "JDBSXORDER":
                        //Order
                        JDBSXOrderExec();//下载京东BSX订单
                        break;
                    // Starts queue JDBMOrder.
                    case "JDBMORDER":
                        //Order
                        JDBMOrderExec();
                        break;

                    // Starts queue JDFLASHOrder.
                    case "JDFLASHORDER":
                        //Order
                        JDFLASHOrderExec();
                        break;

                    // Starts queue DangdangOrder.
                    case "DANGDANGORDER":
                        //Order
                        DangdangOrderExec();//下载当当订单
                        break;
                    // PDD starts only the download worker. The export worker has its own PDDALL
                    // case.
                    case "PDD":
                        //Product
                        PDDProductExec();//下载拼多多产品
                        break;
                    // Starts queue PDDALL alone.
                    case "PDDALL":
                        //Product
                        PDDProductALLExec();//拼多多产品-全部
                        break;
                    // Starts queue PDDOrder.
                    case "PDDORDER":
                        //Order
                        PDDOrderExec();//下载拼多多订单
                        break;
                    // Starts queues SuperMall and SuperMallAll.
                    case "SUPERMALL":
                        //Product
                        SuperMallProductExec();
                        SuperMallProductAllExec();
                        break;
                   
                    // The label SUPERMALLBSX starts queues SuperMallTELDATIX and
                    // SuperMallTELDATIXAll.
                    case "SUPERMALLBSX":
                        //Product
                        SuperMallTELDATIXProductExec();
                        SuperMallTELDATIXProductAllExec();
                        break;
                    // Starts queue JUMEIOrder.
                    case "JUMEIORDER":
                        //Order
                        JUMEIOrderExec();//下载聚美优品订单

                        break;
                    // Starts queue OtherOrder.
                    case "OTHERORDER":
                       //Order
                        OtherOrderExec();
                        break;
                    // Starts queue YouGouOrder.
                    case "YOUGOUORDER":
                        //Order
                        YouGouOrderExec();//下载优购订单
                        break;
                    // Starts queue WEIKEDUOOrder.
                    case "WEIKEDUOORDER":
                        //Order
                        WEIKEDUOOrderExec();//下载微客多订单
                        break;
                    // Starts queue PAIPAIORDER.
                    case "PAIPAIORDER":
                        //Order
                        PAIPAIOrderExec();//下载拍拍订单
                        break;
                    // Starts queue AMAZONORDER.
                    case "AMAZONORDER":
                        //Order
                        AMAZONOrderExec();//下载亚马逊订单
                        break;
                    // Starts queue OKBUYSOPORDER.
                    case "OKBUYSOPORDER":
                        //Order
                        OKBUYSOPOrderExec();//下载OKBUYSOP订单
                        break;
                    // Starts queue SUNINGSOPORDER.
                    case "SUNINGSOPORDER":
                        //Order
                        SUNINGSOPOrderExec();//下载SUNINGSOP订单
                        break;
                    // Starts queue ALIPAYORDER.
                    case "ALIPAYORDER":
                        //Order
                        ALIPAYOrderExec();//下载ALIPAY订单
                        break;
                    // Starts queue YHDSOPOrder.
                    case "YHDSOPORDER":
                        //Order
                        YIHAODIANSOPOrderExec();//下载一号店SOP订单
                        break;
                  
                    // Starts queue ALIEXPRESSOrder.
                    case "ALIEXPRESSORDER":
                        //Order
                        ALIEXPRESSOrderExec();//下载ALIEXPRESS订单
                        break;
                    // Starts queue WISHOrder.
                    case "WISHORDER":
                        //Order
                        WISHOrderExec();//下载WISH订单
                        break;
                    // Starts queue ICBCORDER.
                    case "ICBCORDER":
                        //Order
                        ICBCOrderExec();//下载ICBC订单
                        break;
                    // Starts queue LEFENGORDER.
                    case "LEFENGORDER":
                        //Order
                        LEFENGOrderExec();//下载LEFENG订单
                        break;
                    // Every setting mapped to TBORDER lands here, and the original text in oldType
                    // becomes the queue name. One field, TBOrderXTR, serves every TBORDER variant,
                    // so one Process object runs at most one variant at a time.
                    case "TBORDER":
                        //Order
                        TBOrderXExec(oldType);
                        break;
                    // Starts queues 1688 and 1688ALL.
                    case "1688":
                        //Product
                        alibabaProductExec();//下载1688产品
                        //Product All
                        alibabaProductALLExec();//CSV导出1688产品
                        break;
                    // Starts queue 1688ORDER.
                    case "1688ORDER":
                        //Order
                        alibabaOrderExec();//下载1688订单
                        break;
                    // Starts queues BEIBEI and BEIBEIALL.
                    case "BEIBEI":
                        //Product
                        BEIBEIProductExec();//下载贝贝产品
                        //Product All
                        BEIBEIProductALLExec();//CSV导出贝贝产品
                        break;
                    // Starts queue BEIBEIORDER.
                    case "BEIBEIORDER":
                        //Order
                        BEIBEIOrderExec();//下载贝贝订单
                        break;
                    // Starts queues YAHOOMALL and YAHOOMALLALL.
                    case "YAHOOMALL":
                        //Product
                        YAHOOMALLProductExec();//下载雅虎商城产品
                        //Product All
                        YAHOOMALLProductALLExec();//CSV导出雅虎商城产品
                        break;
                    // Starts queue YAHOOMALLORDER.
                    case "YAHOOMALLORDER":
                        //Order
                        YAHOOMALLOrderExec();//下载雅虎商城订单
                        break;
                    // Starts queues MOMO and MOMOALL.
                    case "MOMO":
                        //Product
                        MOMOProductExec();//下载MOMO产品
                        //Product All
                        MOMOProductALLExec();//CSV导出MOMO产品
                        break;
                    // Starts queue MOMOORDER.
                    case "MOMOORDER":
                        //Order
                        MOMOOrderExec();//下载MOMO订单
                        break;
                    // Starts queues UDN and UDNALL.
                    case "UDN":
                        //Product
                        UDNProductExec();//下载UDN产品
                        //Product All
                        UDNProductALLExec();//CSV导出UDN产品
                        break;
                    // Starts queue UDNORDER.
                    case "UDNORDER":
                        //Order
                        UDNOrderExec();//下载UDN订单
                        break;              
                    // Starts queues TBCUN and TBCUNALL.
                    case "TBCUN":
                        //Product
                        TBCUNProductExec();//下载淘宝存产品
                        //Product All
                        TBCUNProductALLExec();//CSV导出淘宝存产品
                        break;
                    // Starts queue TBCUNORDER.
                    case "TBCUNORDER":
                        //Order
                        TBCUNOrderExec();//下载淘宝存订单
                        break;
                    // Starts queue SuperMallOrder.
                    case "SUPERMALLORDER":                       
                        SuperMallOrderExec();//下载超级猫订单                 
                        break;
                    // Starts queue VIPOrder.
                    case "VIPORDER":
                        VIPOrderExec();//下载唯品会订单                 
                        break;
                    // Starts queues LAZADANEW and LAZADANEWALL, in that order.
                    case "LAZADA":
                      
                        LAZADAProductExec();
                       LAZADAProductOnsaleExec();

                        break;
                    // Starts queue LAZADANEWORDER.
                    case "LAZADAORDER":

                        LAZADAOrderExec();//下载LAZADA订单                 
                        break;
                    // Starts queue ShopeeOrder.
                    case "SHOPEEORDER":
                        ShopeeOrderDownLoadExec();
                        break;
                    // Starts queue ShopeeProduct.
                    case "SHOPEEPRODUCT":
                        ShopeeInvyExec();
                        break;
                    // Starts queue ShopeeTeldatixProduct.
                    case "SHOPEEBSXPRODUCT":
                        ShopeeInvyTeldatixExec();
                        break;
                    #endregion
                }
            }
        }
        #endregion

        /// <summary>
        /// 线程执行-商品-淘宝
        /// </summary>
        void TaobaoProductExec()
        {
            // Starts a worker only when the field is null, meaning it was never started, or its
            // state is exactly Stopped. While the previous worker is Unstarted, Running or
            // blocked, the call does nothing, so repeated Exec calls never put two threads on
            // queue TaoBao. Example: Exec runs again while TaoBao is halfway through its rows; the
            // state is Running, the test fails, and the live worker carries on.
            if (TaobaoProductTR == null || TaobaoProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                // The Thread is created over ExecByMethod, which takes one object argument, so the
                // parameterized start form is used. The field is assigned before Start, so when
                // the worker reaches teardown the field already points at that same thread.
                TaobaoProductTR = new System.Threading.Thread(ExecByMethod);
                // The string given to Start arrives in ExecByMethod as its method argument. It
                // picks the queue rows and, at the end, the teardown comparison that aborts this
                // field.
                TaobaoProductTR.Start("TaoBao");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝
        /// </summary>
        void TaobaoProduct0Exec()
        {
            // Queue TaoBao0. Only the TAOBAO case starts it, and teardown aborts this field on the
            // upper-cased name TAOBAO0.
            if (TaobaoProduct0TR == null || TaobaoProduct0TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TaobaoProduct0TR = new System.Threading.Thread(ExecByMethod);
                TaobaoProduct0TR.Start("TaoBao0");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝
        /// </summary>
        void TaobaoProduct1Exec()
        {
            // Queue TaoBao1, started by the TAOBAO case. Teardown matches TAOBAO1 and aborts this
            // field.
            if (TaobaoProduct1TR == null || TaobaoProduct1TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TaobaoProduct1TR = new System.Threading.Thread(ExecByMethod);
                TaobaoProduct1TR.Start("TaoBao1");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝
        /// </summary>
        void TaobaoProduct2Exec()
        {
            // Queue TaoBao2, with the same TAOBAO-only start and upper-cased teardown match as its
            // siblings.
            if (TaobaoProduct2TR == null || TaobaoProduct2TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TaobaoProduct2TR = new System.Threading.Thread(ExecByMethod);
                TaobaoProduct2TR.Start("TaoBao2");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝
        /// </summary>
        void TaobaoProduct3Exec()
        {
            // Queue TaoBao3. It is started with the other tagged Taobao workers and aborted on
            // TAOBAO3.
            if (TaobaoProduct3TR == null || TaobaoProduct3TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TaobaoProduct3TR = new System.Threading.Thread(ExecByMethod);
                TaobaoProduct3TR.Start("TaoBao3");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝
        /// </summary>
        void TaobaoProduct4Exec()
        {
            // Queue TaoBao4. The guard leaves a running TaoBao4 worker alone, so only rows still
            // queued under that name wait for the next start.
            if (TaobaoProduct4TR == null || TaobaoProduct4TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TaobaoProduct4TR = new System.Threading.Thread(ExecByMethod);
                TaobaoProduct4TR.Start("TaoBao4");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝
        /// </summary>
        void TaobaoProduct5Exec()
        {
            // Queue TaoBao5, started from the TAOBAO case and aborted in teardown on TAOBAO5.
            if (TaobaoProduct5TR == null || TaobaoProduct5TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TaobaoProduct5TR = new System.Threading.Thread(ExecByMethod);
                TaobaoProduct5TR.Start("TaoBao5");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝
        /// </summary>
        void TaobaoProduct6Exec()
        {
            // Queue TaoBao6. It follows the same null-or-Stopped guard and teardown match as the
            // other tagged launchers.
            if (TaobaoProduct6TR == null || TaobaoProduct6TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TaobaoProduct6TR = new System.Threading.Thread(ExecByMethod);
                TaobaoProduct6TR.Start("TaoBao6");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝
        /// </summary>
        void TaobaoProduct7Exec()
        {
            // Queue TaoBao7, started by the TAOBAO case. Teardown aborts it on TAOBAO7.
            if (TaobaoProduct7TR == null || TaobaoProduct7TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TaobaoProduct7TR = new System.Threading.Thread(ExecByMethod);
                TaobaoProduct7TR.Start("TaoBao7");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝
        /// </summary>
        void TaobaoProduct8Exec()
        {
            // Queue TaoBao8. The field points at this worker until a later call finds it Stopped.
            if (TaobaoProduct8TR == null || TaobaoProduct8TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TaobaoProduct8TR = new System.Threading.Thread(ExecByMethod);
                TaobaoProduct8TR.Start("TaoBao8");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝-规格与颜色
        /// </summary>
        void TaobaoProductColorSizeExec()
        {
            // Queue TaoBaoAddColorSize, started from the TAOBAOADDCOLORSIZE case. The worker ends
            // when ExecByMethod returns.
            if (TaobaoProductAddColorSizeTR == null || TaobaoProductAddColorSizeTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TaobaoProductAddColorSizeTR = new System.Threading.Thread(ExecByMethod);
                TaobaoProductAddColorSizeTR.Start("TaoBaoAddColorSize");
            }
        }
        /// <summary>
        /// Starts the TaoBaoExchange worker under the same null-or-Stopped guard as the other
        /// launchers. TAOBAOEXCHANGE is its caller in Exec, and teardown aborts it on
        /// TAOBAOEXCHANGE.
        /// </summary>
        void TaobaoExchangeExec()
        {
            if (TaobaoExchangeTR == null || TaobaoExchangeTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TaobaoExchangeTR = new System.Threading.Thread(ExecByMethod);
                TaobaoExchangeTR.Start("TaoBaoExchange");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝
        /// </summary>
        void TaobaoProduct9Exec()
        {
            // Queue TaoBao9, the last of the ten tagged Taobao workers. Teardown aborts it on
            // TAOBAO9.
            if (TaobaoProduct9TR == null || TaobaoProduct9TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TaobaoProduct9TR = new System.Threading.Thread(ExecByMethod);
                TaobaoProduct9TR.Start("TaoBao9");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝-全部
        /// </summary>
        void TaobaoProductALLExec()
        {
            // Queue TaoBaoALL. TAOBAO, TAOBAOPRODUCTALL and PRODUCT all call this launcher, and
            // the shared field keeps one ALL worker per object. Teardown compares TAOBAOALL twice;
            // the first match aborts the thread, so the second is never reached.
            if (TaobaoProductALLTR == null || TaobaoProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TaobaoProductALLTR = new System.Threading.Thread(ExecByMethod);
                TaobaoProductALLTR.Start("TaoBaoALL");
            }
        }

        #region 线程-商品-淘宝保健
        /// <summary>
        /// 线程执行-商品-淘宝保健
        /// </summary>
        void TALRIBEXProductExec()
        {
            // Queue TALRIBEX, started by the TALRIBEX case. Teardown aborts it on the same name.
            if (TALRIBEXProductTR == null || TALRIBEXProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TALRIBEXProductTR = new System.Threading.Thread(ExecByMethod);
                TALRIBEXProductTR.Start("TALRIBEX");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝保健-全部
        /// </summary>
        void TALRIBEXProductALLExec()
        {
            // Queue TBBMALL, the export partner of TALRIBEX. Teardown aborts this field on
            // TBBMALL.
            if (TALRIBEXProductALLTR == null || TALRIBEXProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TALRIBEXProductALLTR = new System.Threading.Thread(ExecByMethod);
                TALRIBEXProductALLTR.Start("TBBMALL");
            }
        }
      
        #endregion
        #region 线程-商品-淘宝优莱
        /// <summary>
        /// 线程执行-商品-淘宝优莱
        /// </summary>
        void TBULProductExec()
        {
            // Queue TBUL, started by the TBUL case and aborted in teardown on TBUL.
            if (TBULProductTR == null || TBULProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBULProductTR = new System.Threading.Thread(ExecByMethod);
                TBULProductTR.Start("TBUL");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝优莱-全部
        /// </summary>
        void TBULProductALLExec()
        {
            // Queue TBULALL. Teardown matches TBULALL and aborts this field.
            if (TBULProductALLTR == null || TBULProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBULProductALLTR = new System.Threading.Thread(ExecByMethod);
                TBULProductALLTR.Start("TBULALL");
            }
        }
        #endregion
        #region 线程-商品-淘宝C2C
        /// <summary>
        /// 线程执行-商品-淘宝C2C
        /// </summary>
        void TBC2CProductExec()
        {
            // Queue TBC2C. Both SYX and TBC2C call this launcher, and teardown aborts on TBC2C.
            if (TBC2CProductTR == null || TBC2CProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBC2CProductTR = new System.Threading.Thread(ExecByMethod);
                TBC2CProductTR.Start("TBC2C");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝C2C
        /// </summary>
        void TBC2CProduct0Exec()
        {
            // Queue TBC2C0, the first of ten tagged TBC2C workers. Only the TBC2C case starts it,
            // and teardown aborts it on TBC2C0.
            if (TBC2CProduct0TR == null || TBC2CProduct0TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBC2CProduct0TR = new System.Threading.Thread(ExecByMethod);
                TBC2CProduct0TR.Start("TBC2C0");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝C2C
        /// </summary>
        void TBC2CProduct1Exec()
        {
            // Queue TBC2C1, started with its siblings by the TBC2C case. Teardown aborts it on
            // TBC2C1.
            if (TBC2CProduct1TR == null || TBC2CProduct1TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBC2CProduct1TR = new System.Threading.Thread(ExecByMethod);
                TBC2CProduct1TR.Start("TBC2C1");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝C2C
        /// </summary>
        void TBC2CProduct2Exec()
        {
            // Queue TBC2C2. It uses the same guard and upper-cased teardown match as the other
            // tagged workers.
            if (TBC2CProduct2TR == null || TBC2CProduct2TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBC2CProduct2TR = new System.Threading.Thread(ExecByMethod);
                TBC2CProduct2TR.Start("TBC2C2");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝C2C
        /// </summary>
        void TBC2CProduct3Exec()
        {
            // Queue TBC2C3, started from the TBC2C case and aborted on TBC2C3.
            if (TBC2CProduct3TR == null || TBC2CProduct3TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBC2CProduct3TR = new System.Threading.Thread(ExecByMethod);
                TBC2CProduct3TR.Start("TBC2C3");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝C2C
        /// </summary>
        void TBC2CProduct4Exec()
        {
            // Queue TBC2C4. A running TBC2C4 worker blocks a restart until it reaches Stopped.
            if (TBC2CProduct4TR == null || TBC2CProduct4TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBC2CProduct4TR = new System.Threading.Thread(ExecByMethod);
                TBC2CProduct4TR.Start("TBC2C4");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝C2C
        /// </summary>
        void TBC2CProduct5Exec()
        {
            // Queue TBC2C5, aborted in teardown on TBC2C5.
            if (TBC2CProduct5TR == null || TBC2CProduct5TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBC2CProduct5TR = new System.Threading.Thread(ExecByMethod);
                TBC2CProduct5TR.Start("TBC2C5");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝C2C
        /// </summary>
        void TBC2CProduct6Exec()
        {
            // Queue TBC2C6, started by the TBC2C case.
            if (TBC2CProduct6TR == null || TBC2CProduct6TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBC2CProduct6TR = new System.Threading.Thread(ExecByMethod);
                TBC2CProduct6TR.Start("TBC2C6");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝C2C
        /// </summary>
        void TBC2CProduct7Exec()
        {
            // Queue TBC2C7. Teardown matches TBC2C7 for this field.
            if (TBC2CProduct7TR == null || TBC2CProduct7TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBC2CProduct7TR = new System.Threading.Thread(ExecByMethod);
                TBC2CProduct7TR.Start("TBC2C7");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝C2C
        /// </summary>
        void TBC2CProduct8Exec()
        {
            // Queue TBC2C8, started with the other tagged TBC2C workers.
            if (TBC2CProduct8TR == null || TBC2CProduct8TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBC2CProduct8TR = new System.Threading.Thread(ExecByMethod);
                TBC2CProduct8TR.Start("TBC2C8");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝C2C
        /// </summary>
        void TBC2CProduct9Exec()
        {
            // Queue TBC2C9, the last tagged TBC2C worker. Teardown aborts it on TBC2C9.
            if (TBC2CProduct9TR == null || TBC2CProduct9TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBC2CProduct9TR = new System.Threading.Thread(ExecByMethod);
                TBC2CProduct9TR.Start("TBC2C9");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝C2C-全部
        /// </summary>
        void TBC2CProductALLExec()
        {
            // Queue TBC2CALL, started by the TBC2C case. Teardown aborts it on TBC2CALL.
            if (TBC2CProductALLTR == null || TBC2CProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBC2CProductALLTR = new System.Threading.Thread(ExecByMethod);
                TBC2CProductALLTR.Start("TBC2CALL");
            }
        }
        #endregion
        #region 线程-商品-淘宝BSX
        /// <summary>
        /// 线程执行-商品-淘宝BSX
        /// </summary>
        void MIBERAProductExec()
        {
            // Queue MIBERA, started by the MIBERA case. The worker ends when ExecByMethod returns.
            if (MIBERAProductTR == null || MIBERAProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                MIBERAProductTR = new System.Threading.Thread(ExecByMethod);
                MIBERAProductTR.Start("MIBERA");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝BSX-全部
        /// </summary>
        void MIBERAProductALLExec()
        {
            // Queue TBBSXALL, the MIBERA export worker.
            if (MIBERAProductALLTR == null || MIBERAProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                MIBERAProductALLTR = new System.Threading.Thread(ExecByMethod);
                MIBERAProductALLTR.Start("TBBSXALL");
            }
        }
        #endregion
        #region 线程-商品-YouGou
        /// <summary>
        /// 线程执行-商品-YouGou
        /// </summary>
        void YouGouProductExec()
        {
            // Queue YouGou. Both SYX and YOUGOU call this launcher.
            if (YouGouProductTR == null || YouGouProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                YouGouProductTR = new System.Threading.Thread(ExecByMethod);
                YouGouProductTR.Start("YouGou");
            }
        }
        /// <summary>
        /// 线程执行-商品-YouGou-全部
        /// </summary>
        void YouGouProductALLExec()
        {
            // Queue YouGouALL, started from the YOUGOU case.
            if (YouGouProductALLTR == null || YouGouProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                YouGouProductALLTR = new System.Threading.Thread(ExecByMethod);
                YouGouProductALLTR.Start("YouGouALL");
            }
        }
        #endregion
        #region 线程-订单-YouGou
        /// <summary>
        /// 线程执行-订单-YouGou
        /// </summary>
        void YouGouOrderExec()
        {
            // Queue YouGouOrder, started from the YOUGOUORDER case.
            if (YouGouOrderTR == null || YouGouOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                YouGouOrderTR = new System.Threading.Thread(ExecByMethod);
                YouGouOrderTR.Start("YouGouOrder");
            }
        }
        #endregion
        /// <summary>
        /// 线程执行-商品-V+
        /// </summary>
        void VjiaProductExec()
        {
            // Queue Vjia. VJIA and PRODUCT both call this launcher, and teardown aborts it on
            // VJIA.
            if (VjiaProductTR == null || VjiaProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                VjiaProductTR = new System.Threading.Thread(ExecByMethod);
                VjiaProductTR.Start("Vjia");
            }
        }
        /// <summary>
        /// 线程执行-商品-V+-全部
        /// </summary>
        void VjiaProductALLExec()
        {
            // Queue VjiaALL. Teardown aborts this field on VJIAALL.
            if (VjiaProductALLTR == null || VjiaProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                VjiaProductALLTR = new System.Threading.Thread(ExecByMethod);
                VjiaProductALLTR.Start("VjiaALL");
            }
        }
        /// <summary>
        /// 线程执行-商品-VanclSOP
        /// </summary>
        void VanclProductExec()
        {
            // Queue VANCLSOP. Teardown aborts the VanclProductTR field on that name.
            if (VanclProductTR == null || VanclProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                VanclProductTR = new System.Threading.Thread(ExecByMethod);
                VanclProductTR.Start("VANCLSOP");
            }
        }
        /// <summary>
        /// 线程执行-商品-VJIASOP
        /// </summary>
        void VJIASOPProductExec()
        {
            // Queue VJIASOP, started by the VJIASOP case and aborted on the same name.
            if (VJIASOPProductTR == null || VJIASOPProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                VJIASOPProductTR = new System.Threading.Thread(ExecByMethod);
                VJIASOPProductTR.Start("VJIASOP");
            }
        }
        /// <summary>
        /// 线程执行-商品-VJIASOP-ALL
        /// </summary>
        void VJIASOPProductALLExec()
        {
            // Queue VJIASOPALL. Teardown aborts it on VJIASOPALL.
            if (VJIASOPProductALLTR == null || VJIASOPProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                VJIASOPProductALLTR = new System.Threading.Thread(ExecByMethod);
                VJIASOPProductALLTR.Start("VJIASOPALL");
            }
        }




        #region 线程-商品-京东-女人街
        /// <summary>
        /// 线程执行-商品-京东-女人街
        /// </summary>
        void JDWomenProductExec()
        {
            // Queue JDWOMEN, started by the JDWOMEN case and aborted on that name.
            if (JDWomenProductTR == null || JDWomenProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDWomenProductTR = new System.Threading.Thread(ExecByMethod);
                JDWomenProductTR.Start("JDWOMEN");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-女人街-全部
        /// </summary>
        void JDWomenProductALLExec()
        {
            // Queue JDWOMENALL. Teardown matches it and aborts this field.
            if (JDWomenProductALLTR == null || JDWomenProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDWomenProductALLTR = new System.Threading.Thread(ExecByMethod);
                JDWomenProductALLTR.Start("JDWOMENALL");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-女人街ONSALE
        /// </summary>
        void JDWomenOnSaleExec()
        {
            // Queue JDWOMENOnSale. Teardown compares upper-cased text, so it matches
            // JDWOMENONSALE.
            if (JDWomenOnSaleTR == null || JDWomenOnSaleTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDWomenOnSaleTR = new System.Threading.Thread(ExecByMethod);
                JDWomenOnSaleTR.Start("JDWOMENOnSale");
            }
        }
        #endregion



        #region 线程-商品-京东-POP
        /// <summary>
        /// 线程执行-商品-京东-POP
        /// </summary>
        void JDSOPProductExec()
        {
            // Queue JDSOP, started from the SYX case and aborted in teardown on JDSOP.
            if (JDSOPProductTR == null || JDSOPProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDSOPProductTR = new System.Threading.Thread(ExecByMethod);
                JDSOPProductTR.Start("JDSOP");
            }
        }

        /// <summary>
        /// 线程执行-商品-京东-POP
        /// </summary>
        void JDSOPProduct0Exec()
        {
            // Queue JDSOP0, the first of ten tagged JDSOP workers that the JDSOP case starts
            // together. Teardown aborts it on JDSOP0.
            if (JDSOPProduct0TR == null || JDSOPProduct0TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDSOPProduct0TR = new System.Threading.Thread(ExecByMethod);
                JDSOPProduct0TR.Start("JDSOP0");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-POP
        /// </summary>
        void JDSOPProduct1Exec()
        {
            // Queue JDSOP1, aborted on JDSOP1.
            if (JDSOPProduct1TR == null || JDSOPProduct1TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDSOPProduct1TR = new System.Threading.Thread(ExecByMethod);
                JDSOPProduct1TR.Start("JDSOP1");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-POP
        /// </summary>
        void JDSOPProduct2Exec()
        {
            // Queue JDSOP2. It uses the same guard and teardown match as its siblings.
            if (JDSOPProduct2TR == null || JDSOPProduct2TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDSOPProduct2TR = new System.Threading.Thread(ExecByMethod);
                JDSOPProduct2TR.Start("JDSOP2");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-POP
        /// </summary>
        void JDSOPProduct3Exec()
        {
            // Queue JDSOP3, started by the JDSOP case.
            if (JDSOPProduct3TR == null || JDSOPProduct3TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDSOPProduct3TR = new System.Threading.Thread(ExecByMethod);
                JDSOPProduct3TR.Start("JDSOP3");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-POP
        /// </summary>
        void JDSOPProduct4Exec()
        {
            // Queue JDSOP4, aborted in teardown on JDSOP4.
            if (JDSOPProduct4TR == null || JDSOPProduct4TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDSOPProduct4TR = new System.Threading.Thread(ExecByMethod);
                JDSOPProduct4TR.Start("JDSOP4");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-POP
        /// </summary>
        void JDSOPProduct5Exec()
        {
            // Queue JDSOP5. A running worker here blocks a second start on JDSOP5.
            if (JDSOPProduct5TR == null || JDSOPProduct5TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDSOPProduct5TR = new System.Threading.Thread(ExecByMethod);
                JDSOPProduct5TR.Start("JDSOP5");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-POP
        /// </summary>
        void JDSOPProduct6Exec()
        {
            // Queue JDSOP6, started with the other tagged workers.
            if (JDSOPProduct6TR == null || JDSOPProduct6TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDSOPProduct6TR = new System.Threading.Thread(ExecByMethod);
                JDSOPProduct6TR.Start("JDSOP6");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-POP
        /// </summary>
        void JDSOPProduct7Exec()
        {
            // Queue JDSOP7, aborted on JDSOP7.
            if (JDSOPProduct7TR == null || JDSOPProduct7TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDSOPProduct7TR = new System.Threading.Thread(ExecByMethod);
                JDSOPProduct7TR.Start("JDSOP7");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-POP
        /// </summary>
        void JDSOPProduct8Exec()
        {
            // Queue JDSOP8, started by the JDSOP case.
            if (JDSOPProduct8TR == null || JDSOPProduct8TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDSOPProduct8TR = new System.Threading.Thread(ExecByMethod);
                JDSOPProduct8TR.Start("JDSOP8");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-POP
        /// </summary>
        void JDSOPProduct9Exec()
        {
            // Queue JDSOP9, the last tagged JDSOP worker. Teardown aborts it on JDSOP9.
            if (JDSOPProduct9TR == null || JDSOPProduct9TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDSOPProduct9TR = new System.Threading.Thread(ExecByMethod);
                JDSOPProduct9TR.Start("JDSOP9");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-POP-全部
        /// </summary>
        void JDSOPProductALLExec()
        {
            // Queue JDSOPALL, started by the JDSOP case after the ten tagged workers. Teardown
            // aborts it on JDSOPALL.
            if (JDSOPProductALLTR == null || JDSOPProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDSOPProductALLTR = new System.Threading.Thread(ExecByMethod);
                JDSOPProductALLTR.Start("JDSOPALL");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-POP-上架
        /// </summary>
        void JDSOPOnSaleExec()
        {
            // Queue JDSOPOnSale, started last in the JDSOP case. Teardown matches JDSOPONSALE.
            if (JDSOPOnSaleTR == null || JDSOPOnSaleTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDSOPOnSaleTR = new System.Threading.Thread(ExecByMethod);
                JDSOPOnSaleTR.Start("JDSOPOnSale");
            }
        }
        #endregion





        #region 线程-商品-京东-TELDATIX
        /// <summary>
        /// 线程执行-商品-京东-TELDATIX
        /// </summary>
        void JDBSXProductExec()
        {
            // Queue JDBSXProduct, started from the JDBSX case. Teardown aborts it on JDBSXPRODUCT.
            if (JDBSXProductTR == null || JDBSXProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDBSXProductTR = new System.Threading.Thread(ExecByMethod);
                JDBSXProductTR.Start("JDBSXProduct");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-TELDATIX-上架
        /// </summary>
        void JDBSXOnSaleExec()
        {
            // Queue JDBSXOnsale, with a lower-case s. Teardown upper-cases both sides, so
            // JDBSXONSALE still matches.
            if (JDBSXOnSaleTR == null || JDBSXOnSaleTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDBSXOnSaleTR = new System.Threading.Thread(ExecByMethod);
                JDBSXOnSaleTR.Start("JDBSXOnsale");
            }
        }
        #endregion

        #region 线程-商品-京东-本司
        /// <summary>
        /// 线程执行-商品-京东-BM
        /// </summary>
        void JDBMProductExec()
        {
            // Queue JDBM, started from the JDBM case and aborted on JDBM.
            if (JDBMProductTR == null || JDBMProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDBMProductTR = new System.Threading.Thread(ExecByMethod);
                JDBMProductTR.Start("JDBM");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-BM-全部
        /// </summary>
        void JDBMProductALLExec()
        {
            // Queue JDBMALL. Teardown aborts it on JDBMALL.
            if (JDBMProductALLTR == null || JDBMProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDBMProductALLTR = new System.Threading.Thread(ExecByMethod);
                JDBMProductALLTR.Start("JDBMALL");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-BM-上架
        /// </summary>
        void JDBMOnSaleExec()
        {
            // Queue JDBMOnSale. Teardown matches JDBMONSALE.
            if (JDBMOnSaleTR == null || JDBMOnSaleTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDBMOnSaleTR = new System.Threading.Thread(ExecByMethod);
                JDBMOnSaleTR.Start("JDBMOnSale");
            }
        }
        #endregion

        #region 线程-商品-京东-闪购

        /// <summary>
        /// 线程执行-商品-京东-闪购
        /// </summary>
        void JDFLASHProduct0Exec()
        {
            // Queue JDFLASH0. Teardown aborts this field on JDFLASH0.
            if (JDFLASHProduct0TR == null || JDFLASHProduct0TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDFLASHProduct0TR = new System.Threading.Thread(ExecByMethod);
                JDFLASHProduct0TR.Start("JDFLASH0");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-闪购
        /// </summary>
        void JDFLASHProduct1Exec()
        {
            // Queue JDFLASH1, aborted on JDFLASH1.
            if (JDFLASHProduct1TR == null || JDFLASHProduct1TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDFLASHProduct1TR = new System.Threading.Thread(ExecByMethod);
                JDFLASHProduct1TR.Start("JDFLASH1");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-闪购
        /// </summary>
        void JDFLASHProduct2Exec()
        {
            // Queue JDFLASH2. It uses the same guard as the other tagged JDFLASH launchers.
            if (JDFLASHProduct2TR == null || JDFLASHProduct2TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDFLASHProduct2TR = new System.Threading.Thread(ExecByMethod);
                JDFLASHProduct2TR.Start("JDFLASH2");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-闪购
        /// </summary>
        void JDFLASHProduct3Exec()
        {
            // Queue JDFLASH3, aborted on JDFLASH3.
            if (JDFLASHProduct3TR == null || JDFLASHProduct3TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDFLASHProduct3TR = new System.Threading.Thread(ExecByMethod);
                JDFLASHProduct3TR.Start("JDFLASH3");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-闪购
        /// </summary>
        void JDFLASHProduct4Exec()
        {
            // Queue JDFLASH4. The field keeps this worker until it reaches Stopped.
            if (JDFLASHProduct4TR == null || JDFLASHProduct4TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDFLASHProduct4TR = new System.Threading.Thread(ExecByMethod);
                JDFLASHProduct4TR.Start("JDFLASH4");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-闪购
        /// </summary>
        void JDFLASHProduct5Exec()
        {
            // Queue JDFLASH5, aborted on JDFLASH5.
            if (JDFLASHProduct5TR == null || JDFLASHProduct5TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDFLASHProduct5TR = new System.Threading.Thread(ExecByMethod);
                JDFLASHProduct5TR.Start("JDFLASH5");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-闪购
        /// </summary>
        void JDFLASHProduct6Exec()
        {
            // Queue JDFLASH6, matched in teardown by its upper-cased name.
            if (JDFLASHProduct6TR == null || JDFLASHProduct6TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDFLASHProduct6TR = new System.Threading.Thread(ExecByMethod);
                JDFLASHProduct6TR.Start("JDFLASH6");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-闪购
        /// </summary>
        void JDFLASHProduct7Exec()
        {
            // Queue JDFLASH7, aborted on JDFLASH7.
            if (JDFLASHProduct7TR == null || JDFLASHProduct7TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDFLASHProduct7TR = new System.Threading.Thread(ExecByMethod);
                JDFLASHProduct7TR.Start("JDFLASH7");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-闪购
        /// </summary>
        void JDFLASHProduct8Exec()
        {
            // Queue JDFLASH8. It uses the same guard and teardown pattern as its siblings.
            if (JDFLASHProduct8TR == null || JDFLASHProduct8TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDFLASHProduct8TR = new System.Threading.Thread(ExecByMethod);
                JDFLASHProduct8TR.Start("JDFLASH8");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-闪购
        /// </summary>
        void JDFLASHProduct9Exec()
        {
            // Queue JDFLASH9, the last tagged JDFLASH worker.
            if (JDFLASHProduct9TR == null || JDFLASHProduct9TR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDFLASHProduct9TR = new System.Threading.Thread(ExecByMethod);
                JDFLASHProduct9TR.Start("JDFLASH9");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-闪购
        /// </summary>
        void JDFLASHProductExec()
        {
            // Queue JDFLASH. SYX and JDFLASH both call this launcher, and teardown aborts it on
            // JDFLASH.
            if (JDFLASHProductTR == null || JDFLASHProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDFLASHProductTR = new System.Threading.Thread(ExecByMethod);
                JDFLASHProductTR.Start("JDFLASH");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-闪购-全部
        /// </summary>
        void JDFLASHProductALLExec()
        {
            // Queue JDFLASHALL. Teardown aborts this field on JDFLASHALL.
            if (JDFLASHProductALLTR == null || JDFLASHProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDFLASHProductALLTR = new System.Threading.Thread(ExecByMethod);
                JDFLASHProductALLTR.Start("JDFLASHALL");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-闪购-上架
        /// </summary>
        void JDFLASHOnSaleExec()
        {
            // Queue JDFLASHOnSale. Teardown matches JDFLASHONSALE.
            if (JDFLASHOnSaleTR == null || JDFLASHOnSaleTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDFLASHOnSaleTR = new System.Threading.Thread(ExecByMethod);
                JDFLASHOnSaleTR.Start("JDFLASHOnSale");
            }
        }
        #endregion
        /// <summary>
        /// Starts the DORDEDOR thread with queue name DORDEDOR.
        /// </summary>
        void ESMESKTRExec()
        {
            // The worker is kept in the ESMESKTR field, and teardown aborts that field when the
            // queue name is DORDEDOR.
            if (ESMESKTR == null || ESMESKTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                ESMESKTR = new System.Threading.Thread(ExecByMethod);
                ESMESKTR.Start("DORDEDOR");
            }
        }
        #region 线程-订单-ESHOP
        /// <summary>
        /// 线程-订单-ESHOP
        /// </summary>
        void ESHOPOrderTRExec()
        {
            // Queue ESHOP, started from the ESHOP case. Teardown aborts it on ESHOP.
            if (ESHOPOrderTR == null || ESHOPOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                ESHOPOrderTR = new System.Threading.Thread(ExecByMethod);
                ESHOPOrderTR.Start("ESHOP");
            }

        }
        #endregion

        /// <summary>
        /// 线程执行-商品-京东
        /// </summary>
        void JDProductExec()
        {
            // Queue _360BUY. The 360BUY and PRODUCT cases call this launcher, and teardown aborts
            // it on _360BUY.
            if (JDProductTR == null || JDProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDProductTR = new System.Threading.Thread(ExecByMethod);
                JDProductTR.Start("_360BUY");
            }
        }
        /// <summary>
        /// 线程执行-商品-京东-全部
        /// </summary>
        void JDProductALLExec()
        {
            // Queue _360BUYALL. Teardown aborts it on the same name.
            if (JDProductALLTR == null || JDProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDProductALLTR = new System.Threading.Thread(ExecByMethod);
                JDProductALLTR.Start("_360BUYALL");
            }
        }

        #region 线程-商品-NEWOKBUY
        /// <summary>
        /// 线程执行-商品-NEWOKBUY
        /// </summary>
        void VelreTraProductExec()
        {
            // Queue VELRETRA, started by the VELRETRA case. Teardown aborts it on VELRETRA.
            if (VelreTraProductTR == null || VelreTraProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                VelreTraProductTR = new System.Threading.Thread(ExecByMethod);
                VelreTraProductTR.Start("VELRETRA");
            }

        }

        /// <summary>
        /// Starts queue OKBUYSOP under the usual null-or-Stopped guard. Teardown aborts this field
        /// on OKBUYSOP.
        /// </summary>
        void OKBUYSOPProductExec()
        {
            if (OKBUYSOPProductTR == null || OKBUYSOPProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                OKBUYSOPProductTR = new System.Threading.Thread(ExecByMethod);
                OKBUYSOPProductTR.Start("OKBUYSOP");
            }

        }

        /// <summary>
        /// 线程执行-商品-NEWOKBUY-全部
        /// </summary>
        void VelreTraProductALLExec()
        {
            // Queue OKBUYALL, started from the VELRETRA case.
            if (VelreTraProductALLTR == null || VelreTraProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                VelreTraProductALLTR = new System.Threading.Thread(ExecByMethod);
                VelreTraProductALLTR.Start("OKBUYALL");
            }
        }
        #endregion
        #region 线程-商品-JalreLor
        /// <summary>
        /// 线程执行-商品-JalreLor
        /// </summary>
        void JalreLorProductExec()
        {
            // Queue JALRELOR, started from the JALRELOR case and aborted on that name.
            if (JalreLorProductTR == null || JalreLorProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JalreLorProductTR = new System.Threading.Thread(ExecByMethod);
                JalreLorProductTR.Start("JALRELOR");
            }
        }
        /// <summary>
        /// 线程执行-商品-JalreLor-全部
        /// </summary>
        void JalreLorProductALLExec()
        {
            // Queue JALRELORALL. Teardown aborts it on JALRELORALL.
            if (JalreLorProductALLTR == null || JalreLorProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JalreLorProductALLTR = new System.Threading.Thread(ExecByMethod);
                JalreLorProductALLTR.Start("JALRELORALL");
            }
        }
        #endregion
        /// <summary>
        /// 线程执行-商品-京东-上架
        /// </summary>
        void JDOnSaleExec()
        {
            // Queue _360BUYOnSale, started by the 360BUY case. Teardown matches it after
            // upper-casing.
            if (JDOnSaleTR == null || JDOnSaleTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDOnSaleTR = new System.Threading.Thread(ExecByMethod);
                JDOnSaleTR.Start("_360BUYOnSale");
            }
        }
        /// <summary>
        /// 线程执行-商品-拍拍
        /// </summary>
        void PaipaiProductExec()
        {
            // Queue PaiPai, started from PAIPAI or PRODUCT. Teardown aborts it on PAIPAI.
            if (PaipaiProductTR == null || PaipaiProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                PaipaiProductTR = new System.Threading.Thread(ExecByMethod);
                PaipaiProductTR.Start("PaiPai");
            }
        }
        /// <summary>
        /// 线程执行-商品-拍拍全部
        /// </summary>
        void PaipaiProductALLExec()
        {
            // Queue PaiPaiALL. Teardown aborts it on PAIPAIALL.
            if (PaipaiProductALLTR == null || PaipaiProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                PaipaiProductALLTR = new System.Threading.Thread(ExecByMethod);
                PaipaiProductALLTR.Start("PaiPaiALL");
            }
        }

        #region 线程-商品-BUYQQ
        /// <summary>
        /// 线程执行-商品-BUYQQ
        /// </summary>
        void BuyQQProductExec()
        {
            // Queue BUYQQ, kept in BUYQQProductTR. Teardown aborts it on BUYQQ.
            if (BUYQQProductTR == null || BUYQQProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                BUYQQProductTR = new System.Threading.Thread(ExecByMethod);
                BUYQQProductTR.Start("BUYQQ");
            }
        }
        /// <summary>
        /// 线程执行-商品-BUYQQ全部
        /// </summary>
        void BuyQQProductALLExec()
        {
            // Queue BUYQQALL. Teardown aborts it on BUYQQALL.
            if (BUYQQProductALLTR == null || BUYQQProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                BUYQQProductALLTR = new System.Threading.Thread(ExecByMethod);
                BUYQQProductALLTR.Start("BUYQQALL");
            }
        }
        #endregion
        #region 线程-商品-优乐
        /// <summary>
        /// 线程执行-商品-优乐
        /// </summary>
        void YouleProductExec()
        {
            // Queue YouLe, started from YOULE or PRODUCT. Teardown aborts it on YOULE.
            if (YouLeProductTR == null || YouLeProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                YouLeProductTR = new System.Threading.Thread(ExecByMethod);
                YouLeProductTR.Start("YouLe");
            }
        }
        /// <summary>
        /// 线程执行-商品-优乐全部
        /// </summary>
        void YouleProductALLExec()
        {
            // Queue YouLeALL. Teardown aborts it on YOULEALL.
            if (YouLeProductALLTR == null || YouLeProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                YouLeProductALLTR = new System.Threading.Thread(ExecByMethod);
                YouLeProductALLTR.Start("YouLeALL");
            }
        }
        #endregion
        #region 线程-商品-当当
        /// <summary>
        /// 线程执行-商品-当当
        /// </summary>
        void DangdangProductExec()
        {
            // Queue Dangdang, started from DANGDANG or PRODUCT. Teardown aborts it on DANGDANG.
            if (DangdangProductTR == null || DangdangProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                DangdangProductTR = new System.Threading.Thread(ExecByMethod);
                DangdangProductTR.Start("Dangdang");
            }
        }
        /// <summary>
        /// 线程执行-商品-当当全部
        /// </summary>
        void DangdangProductALLExec()
        {
            // Queue DangdangALL. Teardown aborts it on DANGDANGALL.
            if (DangdangProductALLTR == null || DangdangProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                DangdangProductALLTR = new System.Threading.Thread(ExecByMethod);
                DangdangProductALLTR.Start("DangdangALL");
            }
        }
        #endregion
        /// <summary>
        /// 线程执行-商品-易趣
        /// </summary>
        void EBayProductExec()
        {
            // Queue EBay. Teardown aborts this field on EBAY.
            if (EBayProductTR == null || EBayProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                EBayProductTR = new System.Threading.Thread(ExecByMethod);
                EBayProductTR.Start("EBay");
            }
        }
        /// <summary>
        /// 线程执行-商品-易趣-全部
        /// </summary>
        void EBayProductALLExec()
        {
            // Queue EBayALL. Teardown aborts it on EBAYALL.
            if (EBayProductALLTR == null || EBayProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                EBayProductALLTR = new System.Threading.Thread(ExecByMethod);
                EBayProductALLTR.Start("EBayALL");
            }
        }
        /// <summary>
        /// 线程执行-商品-红孩子
        /// </summary>
        void RedBabyProductExec()
        {
            // Queue RedBaby, started from REDBABY or PRODUCT. Teardown aborts it on REDBABY.
            if (RedBabyProductTR == null || RedBabyProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                RedBabyProductTR = new System.Threading.Thread(ExecByMethod);
                RedBabyProductTR.Start("RedBaby");
            }
        }
        /// <summary>
        /// 线程执行-商品-红孩子-全部
        /// </summary>
        void RedBabyProductALLExec()
        {
            // Queue RedBabyALL. Teardown aborts it on REDBABYALL.
            if (RedBabyProductALLTR == null || RedBabyProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                RedBabyProductALLTR = new System.Threading.Thread(ExecByMethod);
                RedBabyProductALLTR.Start("RedBabyALL");
            }
        }

        #region 线程-商品-走秀
        /// <summary>
        /// 线程执行-商品-走秀
        /// </summary>
        void ZouxiuProductExec()
        {
            // Queue ZOUXIU, started from ZOUXIU or PRODUCT. Teardown aborts it on ZOUXIU.
            if (ZouxiuProductTR == null || ZouxiuProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                ZouxiuProductTR = new System.Threading.Thread(ExecByMethod);
                ZouxiuProductTR.Start("ZOUXIU");
            }
        }
        /// <summary>
        /// 线程执行-商品-走秀-全部
        /// </summary>
        void ZouxiuProductALLExec()
        {
            // Queue ZOUXIUALL. Teardown aborts it on ZOUXIUALL.
            if (ZouxiuProductALLTR == null || ZouxiuProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                ZouxiuProductALLTR = new System.Threading.Thread(ExecByMethod);
                ZouxiuProductALLTR.Start("ZOUXIUALL");
            }
        }
        #endregion

        #region 线程-商品-一号店-POP
        /// <summary>
        /// 线程执行-商品-一号店
        /// </summary>
        void YihaodianProductExec()
        {
            // Queue Yihaodian, started from YIHAODIAN or PRODUCT. Teardown aborts it on YIHAODIAN.
            if (YihaodianProductTR == null || YihaodianProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                YihaodianProductTR = new System.Threading.Thread(ExecByMethod);
                YihaodianProductTR.Start("Yihaodian");
            }
        }
        /// <summary>
        /// 线程执行-商品-一号店-全部
        /// </summary>
        void YihaodianProductALLExec()
        {
            // Queue YihaodianALL. Teardown aborts it on YIHAODIANALL.
            if (YihaodianProductALLTR == null || YihaodianProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                YihaodianProductALLTR = new System.Threading.Thread(ExecByMethod);
                YihaodianProductALLTR.Start("YihaodianALL");
            }
        }
        #endregion

        /// <summary>
        /// 线程执行-商品-3G
        /// </summary>
        void _3GProductExec()
        {
            // Queue _3G, started from the 3G or PRODUCT case. Teardown aborts it on _3G.
            if (_3GProductTR == null || _3GProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                _3GProductTR = new System.Threading.Thread(ExecByMethod);
                _3GProductTR.Start("_3G");
            }
        }
        /// <summary>
        /// 线程执行-商品-3G-全部
        /// </summary>
        void _3GProductALLExec()
        {
            // Queue _3GALL. Teardown aborts it on _3GALL.
            if (_3GProductALLTR == null || _3GProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                _3GProductALLTR = new System.Threading.Thread(ExecByMethod);
                _3GProductALLTR.Start("_3GALL");
            }
        }
        /// <summary>
        /// 线程执行-商品-亚马逊
        /// </summary>
        void AmazonProductExec()
        {
            // Queue Amazon, started from AMAZON or PRODUCT. Teardown aborts it on AMAZON.
            if (AmazonProductTR == null || AmazonProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                AmazonProductTR = new System.Threading.Thread(ExecByMethod);
                AmazonProductTR.Start("Amazon");
            }
        } 
        /// <summary>
        /// 线程执行-商品-亚马逊-全部
        /// </summary>
        void AmazonProductALLExec()
        {
            // Queue AmazonALL. Teardown aborts it on AMAZONALL.
            if (AmazonProductALLTR == null || AmazonProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                AmazonProductALLTR = new System.Threading.Thread(ExecByMethod);
                AmazonProductALLTR.Start("AmazonALL");
            }
        } 


        #region 线程-商品-聚美优品
        /// <summary>
        /// 线程执行-商品-聚美优品
        /// </summary>
        void JUMEIProductExec()
        {
            // Queue JUMEI, started by the JUMEI case and aborted on JUMEI.
            if (JUMEIProductTR == null || JUMEIProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JUMEIProductTR = new System.Threading.Thread(ExecByMethod);
                JUMEIProductTR.Start("JUMEI");
            }
        } 
        #endregion

        #region 线程-商品-微客多
        /// <summary>
        /// 线程执行-商品-微客多
        /// </summary>
        void WEIKEDUOProductExec()
        {
            // Queue WEIKEDUO. Teardown aborts it on WEIKEDUO.
            if (WEIKEDUOProductTR == null || WEIKEDUOProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                WEIKEDUOProductTR = new System.Threading.Thread(ExecByMethod);
                WEIKEDUOProductTR.Start("WEIKEDUO");
            }
        }
        /// <summary>
        /// 线程执行-商品-微客多-全部
        /// </summary>
        void WEIKEDUOProductALLExec()
        {
            // Queue WEIKEDUOALL. Teardown aborts it on WEIKEDUOALL.
            if (WEIKEDUOProductALLTR == null || WEIKEDUOProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                WEIKEDUOProductALLTR = new System.Threading.Thread(ExecByMethod);
                WEIKEDUOProductALLTR.Start("WEIKEDUOALL");
            }
        }
        #endregion

        #region 线程-商品-SUNINGSOP
        /// <summary>
        /// 线程执行-商品-SUNINGSOP
        /// </summary>
        void SUNINGSOPProductExec()
        {
            // Queue SUNINGSOP, started by the SUNINGSOP case. Teardown aborts it on SUNINGSOP.
            if (SUNINGSOPProductTR == null || SUNINGSOPProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                SUNINGSOPProductTR = new System.Threading.Thread(ExecByMethod);
                SUNINGSOPProductTR.Start("SUNINGSOP");
                
            }
        }
        /// <summary>
        /// 线程执行-商品-SUNINGSOP-全部
        /// </summary>
        void SUNINGSOPProductALLExec()
        {
            // Queue SUNINGSOPALL, started right after the SUNINGSOP download worker.
            if (SUNINGSOPProductALLTR == null || SUNINGSOPProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                SUNINGSOPProductALLTR = new System.Threading.Thread(ExecByMethod);
                SUNINGSOPProductALLTR.Start("SUNINGSOPALL");
               
            }
        }
        /// <summary>
        /// 线程执行-商品-PDD
        /// </summary>
        void PDDProductExec()
        {
            // Queue PDD, started by the PDD case. Teardown aborts it on PDD.
            if (PDDProductTR == null || PDDProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                PDDProductTR = new System.Threading.Thread(ExecByMethod);
                PDDProductTR.Start("PDD");

            }
        }
        /// <summary>
        /// Starts queue PDDALL under the same guard. Only the PDDALL case calls it.
        /// </summary>
        void PDDProductALLExec()
        {
            if (PDDProductAllTR == null || PDDProductAllTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                PDDProductAllTR = new System.Threading.Thread(ExecByMethod);
                PDDProductAllTR.Start("PDDALL");

            }
        }
        #endregion
        #region 线程-商品-SUNING
        /// <summary>
        /// 线程执行-商品-SUNING
        /// </summary>
        void SUNINGProductExec()
        {
            // Queue SUNING, started by the SUNING case. Teardown aborts it on SUNING.
            if (SUNINGProductTR == null || SUNINGProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                SUNINGProductTR = new System.Threading.Thread(ExecByMethod);
                SUNINGProductTR.Start("SUNING");
            }
        }
        /// <summary>
        /// 线程执行-商品-SUNING-全部
        /// </summary>
        void SUNINGProductALLExec()
        {
            // Queue SUNINGALL, started from the SUNING case.
            if (SUNINGProductALLTR == null || SUNINGProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                SUNINGProductALLTR = new System.Threading.Thread(ExecByMethod);
                SUNINGProductALLTR.Start("SUNINGALL");
            }
        }
        #endregion
        #region 线程-商品-YIHAODIANSOP
        /// <summary>
        /// 线程执行-商品-YIHAODIANSOP
        /// </summary>
        void YIHAODIANSOPProductExec()
        {
            // Queue YHDSOP. Both SYX and YHDSOP call this launcher.
            if (YIHAODIANSOPProductTR == null || YIHAODIANSOPProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                YIHAODIANSOPProductTR = new System.Threading.Thread(ExecByMethod);
                YIHAODIANSOPProductTR.Start("YHDSOP");
            }
        }
        /// <summary>
        /// 线程执行-商品-YIHAODIANSOP-ALL
        /// </summary>
        void YIHAODIANSOPProductALLExec()
        {
            // Queue YHDSOPALL, started from the YHDSOP case.
            if (YIHAODIANSOPProductALLTR == null || YIHAODIANSOPProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                YIHAODIANSOPProductALLTR = new System.Threading.Thread(ExecByMethod);
                YIHAODIANSOPProductALLTR.Start("YHDSOPALL");
            }
        }
        #endregion
        #region 线程-商品-WISH
        /// <summary>
        /// 线程执行-商品-WISH
        /// </summary>
        void WISHProductExec()
        {
            // Queue WISH. Teardown aborts it on WISH.
            if (WISHProductTR == null || WISHProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                WISHProductTR = new System.Threading.Thread(ExecByMethod);
                WISHProductTR.Start("WISH");
            }
        }
        /// <summary>
        /// 线程执行-商品-WISH-全部
        /// </summary>
        void WISHProductALLExec()
        {
            // Queue WISHALL. Teardown aborts it on WISHALL.
            if (WISHProductALLTR == null || WISHProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                WISHProductALLTR = new System.Threading.Thread(ExecByMethod);
                WISHProductALLTR.Start("WISHALL");
            }
        }
        #endregion
        #region 线程-商品-ALIEXPRESS
        /// <summary>
        /// 线程执行-商品-ALIEXPRESS
        /// </summary>
        void ALIEXPRESSProductExec()
        {
            // Queue ALIEXPRESS. Teardown aborts it on ALIEXPRESS.
            if (ALIEXPRESSProductTR == null || ALIEXPRESSProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                ALIEXPRESSProductTR = new System.Threading.Thread(ExecByMethod);
                ALIEXPRESSProductTR.Start("ALIEXPRESS");
            }
        }
        /// <summary>
        /// 线程执行-商品-ALIEXPRESS-全部
        /// </summary>
        void ALIEXPRESSProductALLExec()
        {
            // Queue ALIEXPRESSALL. Teardown aborts it on ALIEXPRESSALL.
            if (ALIEXPRESSProductALLTR == null || ALIEXPRESSProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                ALIEXPRESSProductALLTR = new System.Threading.Thread(ExecByMethod);
                ALIEXPRESSProductALLTR.Start("ALIEXPRESSALL");
            }
        }
        #endregion
        #region 线程-商品-ICBC
        /// <summary>
        /// 线程执行-商品-ICBC
        /// </summary>
        void ICBCProductExec()
        {
            // Queue ICBC, called from SYX and ICBC. Teardown aborts it on ICBC.
            if (ICBCProductTR == null || ICBCProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                ICBCProductTR = new System.Threading.Thread(ExecByMethod);
                ICBCProductTR.Start("ICBC");
            }
        }
        /// <summary>
        /// 线程执行-商品-ICBC-全部
        /// </summary>
        void ICBCProductALLExec()
        {
            // Queue ICBCALL. Teardown aborts it on ICBCALL.
            if (ICBCProductALLTR == null || ICBCProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                ICBCProductALLTR = new System.Threading.Thread(ExecByMethod);
                ICBCProductALLTR.Start("ICBCALL");
            }
        }
        #endregion
        #region 线程-商品-LEFENG
        /// <summary>
        /// 线程执行-商品-LEFENG
        /// </summary>
        void LEFENGProductExec()
        {
            // Queue LEFENG. Teardown aborts it on LEFENG.
            if (LEFENGProductTR == null || LEFENGProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                LEFENGProductTR = new System.Threading.Thread(ExecByMethod);
                LEFENGProductTR.Start("LEFENG");
            }
        }
        /// <summary>
        /// 线程执行-商品-LEFENG-全部
        /// </summary>
        void LEFENGProductALLExec()
        {
            // Queue LEFENGALL. Teardown aborts it on LEFENGALL.
            if (LEFENGProductALLTR == null || LEFENGProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                LEFENGProductALLTR = new System.Threading.Thread(ExecByMethod);
                LEFENGProductALLTR.Start("LEFENGALL");
            }
        }
        #endregion
        #region 线程-商品-1688
        /// <summary>
        /// 线程执行-商品-1688
        /// </summary>
        void alibabaProductExec()
        {
            // Queue 1688. Teardown aborts alibabaProductTR on 1688.
            if (alibabaProductTR == null || alibabaProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                alibabaProductTR = new System.Threading.Thread(ExecByMethod);
                alibabaProductTR.Start("1688");
            }
        }
        /// <summary>
        /// 线程执行-商品-1688-全部
        /// </summary>
        void alibabaProductALLExec()
        {
            // Queue 1688ALL. Teardown aborts it on 1688ALL.
            if (alibabaProductALLTR == null || alibabaProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                alibabaProductALLTR = new System.Threading.Thread(ExecByMethod);
                alibabaProductALLTR.Start("1688ALL");
            }
        }
        #endregion
        #region 线程-商品-贝贝
        /// <summary>
        /// 线程执行-商品-贝贝
        /// </summary>
        void BEIBEIProductExec()
        {
            // Queue BEIBEI. Teardown aborts it on BEIBEI.
            if (BEIBEIProductTR == null || BEIBEIProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                BEIBEIProductTR = new System.Threading.Thread(ExecByMethod);
                BEIBEIProductTR.Start("BEIBEI");
            }
        }
        /// <summary>
        /// 线程执行-商品-贝贝-全部
        /// </summary>
        void BEIBEIProductALLExec()
        {
            // Queue BEIBEIALL. Teardown aborts it on BEIBEIALL.
            if (BEIBEIProductALLTR == null || BEIBEIProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                BEIBEIProductALLTR = new System.Threading.Thread(ExecByMethod);
                BEIBEIProductALLTR.Start("BEIBEIALL");
            }
        }
        #endregion
        #region 线程-商品-雅虎商城
        /// <summary>
        /// 线程执行-商品-雅虎商城
        /// </summary>
        void YAHOOMALLProductExec()
        {
            // Queue YAHOOMALL. Teardown aborts it on YAHOOMALL.
            if (YAHOOMALLProductTR == null || YAHOOMALLProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                YAHOOMALLProductTR = new System.Threading.Thread(ExecByMethod);
                YAHOOMALLProductTR.Start("YAHOOMALL");
            }
        }
        /// <summary>
        /// 线程执行-商品-雅虎商城-全部
        /// </summary>
        void YAHOOMALLProductALLExec()
        {
            // Queue YAHOOMALLALL. Teardown aborts it on YAHOOMALLALL.
            if (YAHOOMALLProductALLTR == null || YAHOOMALLProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                YAHOOMALLProductALLTR = new System.Threading.Thread(ExecByMethod);
                YAHOOMALLProductALLTR.Start("YAHOOMALLALL");
            }
        }
        #endregion
        #region 线程-商品-MOMO
        /// <summary>
        /// 线程执行-商品-MOMO
        /// </summary>
        void MOMOProductExec()
        {
            // Queue MOMO. Teardown aborts it on MOMO.
            if (MOMOProductTR == null || MOMOProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                MOMOProductTR = new System.Threading.Thread(ExecByMethod);
                MOMOProductTR.Start("MOMO");
            }
        }
        /// <summary>
        /// 线程执行-商品-MOMO-全部
        /// </summary>
        void MOMOProductALLExec()
        {
            // Queue MOMOALL. Teardown aborts it on MOMOALL.
            if (MOMOProductALLTR == null || MOMOProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                MOMOProductALLTR = new System.Threading.Thread(ExecByMethod);
                MOMOProductALLTR.Start("MOMOALL");
            }
        }
        #endregion

        #region 线程-商品-淘宝存
        /// <summary>
        /// 线程执行-商品-淘宝存
        /// </summary>
        void TBCUNProductExec()
        {
            // Queue TBCUN. Teardown aborts it on TBCUN.
            if (TBCUNProductTR == null || TBCUNProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBCUNProductTR = new System.Threading.Thread(ExecByMethod);
                TBCUNProductTR.Start("TBCUN");
            }
        }
        /// <summary>
        /// 线程执行-商品-淘宝存-全部
        /// </summary>
        void TBCUNProductALLExec()
        {
            // Queue TBCUNALL. Teardown aborts it on TBCUNALL.
            if (TBCUNProductALLTR == null || TBCUNProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBCUNProductALLTR = new System.Threading.Thread(ExecByMethod);
                TBCUNProductALLTR.Start("TBCUNALL");
            }
        }
        #endregion

        #region 线程-商品-UDN
        /// <summary>
        /// 线程执行-商品-UDN
        /// </summary>
        void UDNProductExec()
        {
            // Queue UDN. Teardown aborts it on UDN.
            if (UDNProductTR == null || UDNProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                UDNProductTR = new System.Threading.Thread(ExecByMethod);
                UDNProductTR.Start("UDN");
            }
        }
        /// <summary>
        /// 线程执行-商品-UDN-全部
        /// </summary>
        void UDNProductALLExec()
        {
            // Queue UDNALL. Teardown aborts it on UDNALL.
            if (UDNProductALLTR == null || UDNProductALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                UDNProductALLTR = new System.Threading.Thread(ExecByMethod);
                UDNProductALLTR.Start("UDNALL");
            }
        }
        #endregion


        #region 线程-订单-WISH
        /// <summary>
        /// 线程执行-订单-WISH
        /// </summary>
        void WISHOrderExec()
        {
            // Queue WISHOrder. Teardown upper-cases it to WISHORDER and aborts this field.
            if (WISHOrderTR == null || WISHOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                WISHOrderTR = new System.Threading.Thread(ExecByMethod);
                WISHOrderTR.Start("WISHOrder");
            }
        }
        #endregion
        #region 线程-订单-ALIEXPRESS
        /// <summary>
        /// 线程执行-订单-ALIEXPRESS
        /// </summary>
        void ALIEXPRESSOrderExec()
        {
            // Queue ALIEXPRESSOrder. Teardown matches ALIEXPRESSORDER.
            if (ALIEXPRESSOrderTR == null || ALIEXPRESSOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                ALIEXPRESSOrderTR = new System.Threading.Thread(ExecByMethod);
                ALIEXPRESSOrderTR.Start("ALIEXPRESSOrder");
            }
        }
        #endregion
        #region 线程-订单-ICBC
        /// <summary>
        /// 线程执行-订单-ICBC
        /// </summary>
        void ICBCOrderExec()
        {
            // Queue ICBCORDER. Teardown aborts it on the same name.
            if (ICBCOrderTR == null || ICBCOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                ICBCOrderTR = new System.Threading.Thread(ExecByMethod);
                ICBCOrderTR.Start("ICBCORDER");
            }
        }
        #endregion
        #region 线程-订单-LEFENG
        /// <summary>
        /// 线程执行-订单-LEFENG
        /// </summary>
        void LEFENGOrderExec()
        {
            // Queue LEFENGORDER. Teardown aborts it on the same name.
            if (LEFENGOrderTR == null || LEFENGOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                LEFENGOrderTR = new System.Threading.Thread(ExecByMethod);
                LEFENGOrderTR.Start("LEFENGORDER");
            }
        }
        #endregion
        #region 线程-订单-1688
        /// <summary>
        /// 线程执行-订单-1688
        /// </summary>
        void alibabaOrderExec()
        {
            // Queue 1688ORDER. Teardown aborts alibabaOrderTR on it.
            if (alibabaOrderTR == null || alibabaOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                alibabaOrderTR = new System.Threading.Thread(ExecByMethod);
                alibabaOrderTR.Start("1688ORDER");
            }
        }
        #endregion
        #region 线程-订单-贝贝
        /// <summary>
        /// 线程执行-订单-贝贝
        /// </summary>
        void BEIBEIOrderExec()
        {
            // Queue BEIBEIORDER. Teardown aborts it on the same name.
            if (BEIBEIOrderTR == null || BEIBEIOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                BEIBEIOrderTR = new System.Threading.Thread(ExecByMethod);
                BEIBEIOrderTR.Start("BEIBEIORDER");
            }
        }
        #endregion
        #region 线程-订单-YIHAODIANSOP
        /// <summary>
        /// 线程执行-订单-YIHAODIANSOP
        /// </summary>
        void YIHAODIANSOPOrderExec()
        {
            // Queue YHDSOPOrder, started from the YHDSOPORDER case.
            if (YIHAODIANSOPOrderTR == null || YIHAODIANSOPOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                YIHAODIANSOPOrderTR = new System.Threading.Thread(ExecByMethod);
                YIHAODIANSOPOrderTR.Start("YHDSOPOrder");
            }
        }
        #endregion

        #region 线程-订单-微客多
        /// <summary>
        /// 线程执行-订单-微客多
        /// </summary>
        void WEIKEDUOOrderExec()
        {
            // Queue WEIKEDUOOrder. Teardown matches WEIKEDUOORDER.
            if (WEIKEDUOOrderTR == null || WEIKEDUOOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                WEIKEDUOOrderTR = new System.Threading.Thread(ExecByMethod);
                WEIKEDUOOrderTR.Start("WEIKEDUOOrder");
            }
        }
        #endregion
        #region 线程-订单-拍拍
        /// <summary>
        /// 线程执行-订单-拍拍
        /// </summary>
        void PAIPAIOrderExec()
        {
            // Queue PAIPAIORDER. Teardown aborts it on the same name.
            if (PAIPAIOrderTR == null || PAIPAIOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                PAIPAIOrderTR = new System.Threading.Thread(ExecByMethod);
                PAIPAIOrderTR.Start("PAIPAIORDER");
            }
        }
        #endregion
        #region 线程-订单-亚马逊
        /// <summary>
        /// 线程执行-订单-亚马逊
        /// </summary>
        void AMAZONOrderExec()
        {
            // Queue AMAZONORDER. Teardown aborts it on the same name.
            if (AMAZONOrderTR == null || AMAZONOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                AMAZONOrderTR = new System.Threading.Thread(ExecByMethod);
                AMAZONOrderTR.Start("AMAZONORDER");
            }
        }
        #endregion
        #region 线程-订单-聚美优品
        /// <summary>
        /// 线程执行-订单-聚美优品
        /// </summary>
        void JUMEIOrderExec()
        {
            // Queue JUMEIOrder. Teardown matches JUMEIORDER.
            if (JUMEIOrderTR == null || JUMEIOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JUMEIOrderTR = new System.Threading.Thread(ExecByMethod);
                JUMEIOrderTR.Start("JUMEIOrder");
            }
        }
        #endregion
        #region 线程-订单-V+
        /// <summary>
        /// 线程执行-订单-V+
        /// </summary>
        void VjiaOrderExec()
        {
            // Queue VJIAOrder, started by the VJIAORDER case together with the inventory worker.
            // Teardown aborts it on VJIAORDER.
            if (VjiaOrderTR == null || VjiaOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                VjiaOrderTR = new System.Threading.Thread(ExecByMethod);
                VjiaOrderTR.Start("VJIAOrder");
            }
        }
        #endregion
        #region 线程-订单-VANCLSOP
        /// <summary>
        /// 线程执行-订单-VANCLSOP
        /// </summary>
        void VanclOrderExec()
        {
            // Queue VANCLSOPOrder, started from the VANCLSOPORDER case.
            if (VanclOrderTR == null || VanclOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                VanclOrderTR = new System.Threading.Thread(ExecByMethod);
                VanclOrderTR.Start("VANCLSOPOrder");
            }
        }
        #endregion
        #region 线程-订单-VJIASOP
        /// <summary>
        /// 线程执行-订单-VJIASOP
        /// </summary>
        void VJIASOPOrderExec()
        {
            // Queue VJIASOPOrder. Teardown aborts it on VJIASOPORDER.
            if (VJIASOPOrderTR == null || VJIASOPOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                VJIASOPOrderTR = new System.Threading.Thread(ExecByMethod);
                VJIASOPOrderTR.Start("VJIASOPOrder");
            }
        }
        #endregion
        #region 线程-库存-V+
        /// <summary>
        /// 线程执行-库存-V+
        /// </summary>
        void VjiaInvyExec()
        {
            // Queue VJIAInvy, started beside the V+ order worker. Teardown aborts it on VJIAINVY.
            if (VjiaInvyTR == null || VjiaInvyTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                VjiaInvyTR = new System.Threading.Thread(ExecByMethod);
                VjiaInvyTR.Start("VJIAInvy");
            }
        }
        #endregion
        #region 线程-订单-BUYQQ
        /// <summary>
        /// 线程执行-订单-BUYQQ
        /// </summary>
        void BUYQQOrderExec()
        {
            // Queue BUYQQOrder, started from the BUYQQORDER case.
            if (BUYQQOrderTR == null || BUYQQOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                BUYQQOrderTR = new System.Threading.Thread(ExecByMethod);
                BUYQQOrderTR.Start("BUYQQOrder");
            }
        }
        #endregion
        #region 线程-订单-京东
        /// <summary>
        /// 线程执行-订单-京东
        /// </summary>
        void JDOrderExec()
        {
            // Queue 360BUYOrder, started from the JDORDER case.
            if (JDOrderTR == null || JDOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDOrderTR = new System.Threading.Thread(ExecByMethod);
                JDOrderTR.Start("360BUYOrder");
            }
        }
        /// <summary>
        /// 线程执行-订单-京东-女人街
        /// </summary>
        void JDWomenOrderExec()
        {
            // Queue JDWomenOrder, started from the JDWOMENORDER case.
            if (JDWomenOrderTR == null || JDWomenOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDWomenOrderTR = new System.Threading.Thread(ExecByMethod);
                JDWomenOrderTR.Start("JDWomenOrder");
            }
        }
        /// <summary>
        /// 线程执行-订单-京东-POP
        /// </summary>
        void JDSOPOrderExec()
        {
            // Queue JDSOPOrder. Teardown aborts it on JDSOPORDER.
            if (JDSOPOrderTR == null || JDSOPOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDSOPOrderTR = new System.Threading.Thread(ExecByMethod);
                JDSOPOrderTR.Start("JDSOPOrder");
            }
        }
        #endregion
        #region 线程-订单-京东-TELDATIX
        /// <summary>
        /// 线程执行-订单-京东-TELDATIX
        /// </summary>
        void JDBSXOrderExec()
        {
            // Queue JDBSXOrder. Teardown aborts it on JDBSXORDER.
            if (JDBSXOrderTR == null || JDBSXOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDBSXOrderTR = new System.Threading.Thread(ExecByMethod);
                JDBSXOrderTR.Start("JDBSXOrder");
            }
        }
        #endregion
        #region 线程-订单-京东-BM
        /// <summary>
        /// 线程执行-订单-京东-BM
        /// </summary>
        void JDBMOrderExec()
        {
            // Queue JDBMOrder. Teardown aborts it on JDBMORDER.
            if (JDBMOrderTR == null || JDBMOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDBMOrderTR = new System.Threading.Thread(ExecByMethod);
                JDBMOrderTR.Start("JDBMOrder");
            }
        }
        #endregion

        #region 线程-订单-京东-闪购
        /// <summary>
        /// 线程执行-订单-京东-闪购
        /// </summary>
        void JDFLASHOrderExec()
        {
            // Queue JDFLASHOrder. Teardown aborts it on JDFLASHORDER.
            if (JDFLASHOrderTR == null || JDFLASHOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                JDFLASHOrderTR = new System.Threading.Thread(ExecByMethod);
                JDFLASHOrderTR.Start("JDFLASHOrder");
            }
        }
        #endregion

        #region 线程-订单-淘宝
        /// <summary>
        /// 线程执行-订单-淘宝
        /// </summary>
        void TaobaoOrderExec()
        {
            // Queue TaobaoOrder, started by the TAOBAOORDER case. Teardown aborts it on
            // TAOBAOORDER.
            if (TaobaoOrderTR == null || TaobaoOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TaobaoOrderTR = new System.Threading.Thread(ExecByMethod);
                TaobaoOrderTR.Start("TaobaoOrder");
            }
        }

        /// <summary>
        /// Starts a TBORDER worker whose queue name is whatever text the caller passes, which in
        /// Exec is the raw setting. One field guards every variant, so a second variant cannot
        /// start while one is alive. Teardown aborts it when the upper-cased name contains TBORDER.
        /// </summary>
        void TBOrderXExec(string param)
        {
            if (TBOrderXTR == null || TBOrderXTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBOrderXTR = new System.Threading.Thread(ExecByMethod);
                TBOrderXTR.Start(param);
            }
        }

        /// <summary>
        /// 线程执行-订单-淘宝-全部
        /// </summary>
        void TaobaoOrderALLExec()
        {
            // Queue TaobaoOrderALL. Teardown aborts it on TAOBAOORDERALL.
            if (TaobaoOrderALLTR == null || TaobaoOrderALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TaobaoOrderALLTR = new System.Threading.Thread(ExecByMethod);
                TaobaoOrderALLTR.Start("TaobaoOrderALL");
            }
        }
        /// <summary>
        /// 线程执行-订单-淘宝-保存
        /// </summary>
        void TaobaoSaveOrderExec()
        {
            // Queue TaobaoSaveOrder, started from the TAOBAOSAVEORDER case.
            if (TaobaoSaveOrderTR == null || TaobaoSaveOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TaobaoSaveOrderTR = new System.Threading.Thread(ExecByMethod);
                TaobaoSaveOrderTR.Start("TaobaoSaveOrder");
            }
        }
        #endregion
        #region 线程-订单-淘宝保健
        /// <summary>
        /// 线程执行-订单-淘宝保健
        /// </summary>
        void TALRIBEXOrderExec()
        {
            // Queue TALRIBEXOrder, started from the TBBMORDER case.
            if (TALRIBEXOrderTR == null || TALRIBEXOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TALRIBEXOrderTR = new System.Threading.Thread(ExecByMethod);
                TALRIBEXOrderTR.Start("TALRIBEXOrder");
            }
        }
        /// <summary>
        /// 线程执行-订单-淘宝保健-全部
        /// </summary>
        void TALRIBEXOrderALLExec()
        {
            // Queue TALRIBEXOrderALL, started from the TBBMORDER case.
            if (TALRIBEXOrderALLTR == null || TALRIBEXOrderALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TALRIBEXOrderALLTR = new System.Threading.Thread(ExecByMethod);
                TALRIBEXOrderALLTR.Start("TALRIBEXOrderALL");
            }
        }
        #endregion
        
        #region 线程-订单-淘宝优莱
        /// <summary>
        /// 线程执行-订单-淘宝优莱
        /// </summary>
        void TBULOrderExec()
        {
            // Queue TBULOrder, started from the TBULORDER case.
            if (TBULOrderTR == null || TBULOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBULOrderTR = new System.Threading.Thread(ExecByMethod);
                TBULOrderTR.Start("TBULOrder");
            }
        }
        /// <summary>
        /// 线程执行-订单-淘宝优莱-全部
        /// </summary>
        void TBULOrderALLExec()
        {
            // Queue TBULOrderALL, started from the TBULORDER case.
            if (TBULOrderALLTR == null || TBULOrderALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBULOrderALLTR = new System.Threading.Thread(ExecByMethod);
                TBULOrderALLTR.Start("TBULOrderALL");
            }
        }
        #endregion
        #region 线程-订单-淘宝C2C
        /// <summary>
        /// 线程执行-订单-淘宝C2C
        /// </summary>
        void TBC2COrderExec()
        {
            // Queue TBC2COrder, started from the TBC2CORDER case.
            if (TBC2COrderTR == null || TBC2COrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBC2COrderTR = new System.Threading.Thread(ExecByMethod);
                TBC2COrderTR.Start("TBC2COrder");
            }
        }
        /// <summary>
        /// 线程执行-订单-淘宝C2C-全部
        /// </summary>
        void TBC2COrderALLExec()
        {
            // Queue TBC2COrderALL, started from the TBC2CORDER case.
            if (TBC2COrderALLTR == null || TBC2COrderALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBC2COrderALLTR = new System.Threading.Thread(ExecByMethod);
                TBC2COrderALLTR.Start("TBC2COrderALL");
            }
        }
        #endregion
        #region 线程-订单-淘宝BSX
        /// <summary>
        /// 线程执行-订单-淘宝BSX
        /// </summary>
        void MIBERAOrderExec()
        {
            // Queue MIBERAOrder, started from the TBBSXORDER case.
            if (MIBERAOrderTR == null || MIBERAOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                MIBERAOrderTR = new System.Threading.Thread(ExecByMethod);
                MIBERAOrderTR.Start("MIBERAOrder");
            }
        }
        /// <summary>
        /// 线程执行-订单-淘宝BSX-全部
        /// </summary>
        void MIBERAOrderALLExec()
        {
            // Queue MIBERAOrderALL, started from the TBBSXORDER case.
            if (MIBERAOrderALLTR == null || MIBERAOrderALLTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                MIBERAOrderALLTR = new System.Threading.Thread(ExecByMethod);
                MIBERAOrderALLTR.Start("MIBERAOrderALL");
            }
        }
        #endregion

        #region 线程-订单-当当
        /// <summary>
        /// 线程执行-订单-当当
        /// </summary>
        void DangdangOrderExec()
        {
            // Queue DangdangOrder, started from the DANGDANGORDER case.
            if (DangdangOrderTR == null || DangdangOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                DangdangOrderTR = new System.Threading.Thread(ExecByMethod);
                DangdangOrderTR.Start("DangdangOrder");
            }
        }
        #endregion
        #region 线程-订单-OTHER
        /// <summary>
        /// 线程执行-订单-OTHER
        /// </summary>
        void OtherOrderExec()
        {
            // Queue OtherOrder, started from the OTHERORDER case.
            if (OtherOrderTR == null || OtherOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                OtherOrderTR = new System.Threading.Thread(ExecByMethod);
                OtherOrderTR.Start("OtherOrder");
            }
        }
        #endregion
        #region 线程-订单-SUNING
        /// <summary>
        /// 线程执行-订单-SUNING
        /// </summary>
        void SUNINGOrderExec()
        {
            // Queue SUNINGOrder. Teardown matches SUNINGORDER.
            if (SUNINGOrderTR == null || SUNINGOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                SUNINGOrderTR = new System.Threading.Thread(ExecByMethod);
                SUNINGOrderTR.Start("SUNINGOrder");
            }
        }
        #endregion
        #region 线程-订单-Pinduoduo
        /// <summary>
        /// 线程执行-订单-pdd
        /// </summary>
        void PDDOrderExec()
        {
            // Queue PDDOrder. Teardown matches PDDORDER.
            if (PDDOrderTR == null || PDDOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                PDDOrderTR = new System.Threading.Thread(ExecByMethod);
                PDDOrderTR.Start("PDDOrder");
            }
        }
        #endregion
        /// <summary>
        /// 线程执行-商品-超级猫
        /// </summary>
        void SuperMallProductExec()
        {
            // Queue SuperMall. Teardown upper-cases it to SUPERMALL and aborts this field.
            if (SuperMallProductTR == null || SuperMallProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                SuperMallProductTR = new System.Threading.Thread(ExecByMethod);
                SuperMallProductTR.Start("SuperMall");
               
            }
        }

        /// <summary>
        /// 线程执行-商品-超级猫-全部
        /// </summary>
        void SuperMallProductAllExec()
        {
            // Queue SuperMallAll. Teardown matches SUPERMALLALL.
            if (SuperMallProductAllTR == null || SuperMallProductAllTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                SuperMallProductAllTR = new System.Threading.Thread(ExecByMethod);
                SuperMallProductAllTR.Start("SuperMallAll");

            }
        }
        /// <summary>
        /// Starts queue SuperMallOrder for the SUPERMALLORDER case. Teardown aborts it on
        /// SUPERMALLORDER.
        /// </summary>
        void SuperMallOrderExec()
        {
            if (SuperMallOrderTR == null || SuperMallOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                SuperMallOrderTR = new System.Threading.Thread(ExecByMethod);
                SuperMallOrderTR.Start("SuperMallOrder");
            }
        }
       /// <summary>
       /// Starts queue VIPOrder for the VIPORDER case. Teardown aborts it on VIPORDER.
       /// </summary>
       void VIPOrderExec()
        {
            if (VIPOrderTR == null || VIPOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                VIPOrderTR = new System.Threading.Thread(ExecByMethod);
                VIPOrderTR.Start("VIPOrder");
            }
        }
        /// <summary>
        /// Starts queue LAZADANEW for the LAZADA case.
        /// </summary>
        void LAZADAProductExec()
       {
            if (LAZADAProductTR == null || LAZADAProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                LAZADAProductTR = new System.Threading.Thread(ExecByMethod);
                LAZADAProductTR.Start("LAZADANEW");

            }
        }
        /// <summary>
        /// Starts queue LAZADANEWALL, called in the LAZADA case right after the download launcher.
        /// </summary>
        void LAZADAProductOnsaleExec()
        {
            if (LAZADAProductOnsaleTR == null || LAZADAProductOnsaleTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                LAZADAProductOnsaleTR = new System.Threading.Thread(ExecByMethod);
                LAZADAProductOnsaleTR.Start("LAZADANEWALL");

            }
        }
        /// <summary>
        /// Starts queue LAZADANEWORDER for the LAZADAORDER case.
        /// </summary>
        void LAZADAOrderExec()
        {
            if (LAZADAOrderTR == null || LAZADAOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                LAZADAOrderTR = new System.Threading.Thread(ExecByMethod);
                LAZADAOrderTR.Start("LAZADANEWORDER");

            }
        }
        /// <summary>
        /// 线程执行-商品-超级猫BSX
        /// </summary>
        void SuperMallTELDATIXProductExec()
        {
            // Queue SuperMallTELDATIX, started from the SUPERMALLBSX case.
            if (SuperMallTELDATIXProductTR == null || SuperMallTELDATIXProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                SuperMallTELDATIXProductTR = new System.Threading.Thread(ExecByMethod);
                SuperMallTELDATIXProductTR.Start("SuperMallTELDATIX");

            }
        }

        /// <summary>
        /// 线程执行-商品-超级猫BSX-全部
        /// </summary>
        void SuperMallTELDATIXProductAllExec()
        {
            // Started from the SUPERMALLBSX case. Teardown aborts this field on
            // SUPERMALLTELDATIXALL.
            if (SuperMallTELDATIXProductAllTR == null || SuperMallTELDATIXProductAllTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                SuperMallTELDATIXProductAllTR = new System.Threading.Thread(ExecByMethod);
                // The SuperMall TELDATIX export reads queue SuperMallTELDATIXAll.
                SuperMallTELDATIXProductAllTR.Start("SuperMallTELDATIXAll");

            }
        }

        /// <summary>
        /// 线程执行-订单-OKBUYSOP
        /// </summary>
        void OKBUYSOPOrderExec()
        {
            // Queue OKBUYSOPORDER. Teardown aborts it on the same name.
            if (OKBUYSOPOrderTR == null || OKBUYSOPOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                OKBUYSOPOrderTR = new System.Threading.Thread(ExecByMethod);
                OKBUYSOPOrderTR.Start("OKBUYSOPORDER");
            }
        }

        /// <summary>
        /// 线程执行-订单-SUNINGSOP
        /// </summary>
        void SUNINGSOPOrderExec()
        {
            // Queue SUNINGSOPORDER. Teardown aborts it on the same name.
            if (SUNINGSOPOrderTR == null || SUNINGSOPOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                SUNINGSOPOrderTR = new System.Threading.Thread(ExecByMethod);
                SUNINGSOPOrderTR.Start("SUNINGSOPORDER");
            }
        }
        /// <summary>
        /// 线程执行-订单-ALIPAYSOP
        /// </summary>
        void ALIPAYOrderExec()
        {
            // Queue ALIPAYORDER. Teardown aborts it on the same name.
            if (ALIPAYOrderTR == null || ALIPAYOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                ALIPAYOrderTR = new System.Threading.Thread(ExecByMethod);
                ALIPAYOrderTR.Start("ALIPAYORDER");
            }
        }

        #region 线程-订单-雅虎商城
        /// <summary>
        /// 线程执行-订单-雅虎商城
        /// </summary>
        void YAHOOMALLOrderExec()
        {
            // Queue YAHOOMALLORDER. Teardown aborts it on the same name.
            if (YAHOOMALLOrderTR == null || YAHOOMALLOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                YAHOOMALLOrderTR = new System.Threading.Thread(ExecByMethod);
                YAHOOMALLOrderTR.Start("YAHOOMALLORDER");
            }
        }
        #endregion
        #region 线程-订单-UDN
        /// <summary>
        /// 线程执行-订单-UDN
        /// </summary>
        void UDNOrderExec()
        {
            // Queue UDNORDER. Teardown aborts it on the same name.
            if (UDNOrderTR == null || UDNOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                UDNOrderTR = new System.Threading.Thread(ExecByMethod);
                UDNOrderTR.Start("UDNORDER");
            }
        }
        #endregion
        #region 线程-订单-MOMO
        /// <summary>
        /// 线程执行-订单-MOMO
        /// </summary>
        void MOMOOrderExec()
        {
            // Queue MOMOORDER. Teardown aborts it on the same name.
            if (MOMOOrderTR == null || MOMOOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                MOMOOrderTR = new System.Threading.Thread(ExecByMethod);
                MOMOOrderTR.Start("MOMOORDER");
            }
        }
        #endregion
        #region 线程-订单-淘宝存
        /// <summary>
        /// 线程执行-订单-淘宝存
        /// </summary>
        void TBCUNOrderExec()
        {
            // Queue TBCUNORDER. Teardown aborts it on the same name.
            if (TBCUNOrderTR == null || TBCUNOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                TBCUNOrderTR = new System.Threading.Thread(ExecByMethod);
                TBCUNOrderTR.Start("TBCUNORDER");
            }
        }
        #endregion

        #region shopee订单，产品
        /// <summary>
        /// Starts queue ShopeeOrder for the SHOPEEORDER case under the null-or-Stopped guard.
        /// Teardown aborts it on SHOPEEORDER.
        /// </summary>
        void ShopeeOrderDownLoadExec()
        {
            if (ShopeeOrderTR == null || ShopeeOrderTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                ShopeeOrderTR = new System.Threading.Thread(ExecByMethod);
                ShopeeOrderTR.Start("ShopeeOrder");
            }
        }
        /// <summary>
        /// Starts queue ShopeeProduct for the SHOPEEPRODUCT case. Teardown aborts it on
        /// SHOPEEPRODUCT.
        /// </summary>
        void ShopeeInvyExec()
        {
            if (ShopeeProductTR == null || ShopeeProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                ShopeeProductTR = new System.Threading.Thread(ExecByMethod);
                ShopeeProductTR.Start("ShopeeProduct");
            }
        }
        /// <summary>
        /// Starts the Shopee TELDATIX product thread. It is reached from SHOPEEBSXPRODUCT.
        /// </summary>
        void ShopeeInvyTeldatixExec()
        {
            // Queue ShopeeTeldatixProduct. Teardown aborts it on the upper-cased name.
            if (ShopeeTeldatixProductTR == null || ShopeeTeldatixProductTR.ThreadState == System.Threading.ThreadState.Stopped)
            {
                ShopeeTeldatixProductTR = new System.Threading.Thread(ExecByMethod);
                ShopeeTeldatixProductTR.Start("ShopeeTeldatixProduct");
            }
        }
        #endregion



        /// <summary>
        /// 线程执行-订单
        /// </summary>
        void OrderExec()
        {
        }


        /// <summary>
        /// 按方法执行，要考虑对象是大类还是临时新增的一例
        /// </summary>
        #region 
        private void ExecByMethod(object method)
        {
            // Application.CompanyName comes from the entry assembly's company attribute.
            // Upper-casing it makes the next comparison ignore case.
            string TBMID = Application.CompanyName.ToUpper();
            // The queue looked up is the method string itself, or that string with hand appended
            // when the company name equals the literal here. For example, TaoBao becomes
            // TaoBaohand. Only this lookup sees the suffix; teardown still compares the plain
            // method string. The second argument is always -1.
            UMSyncDS.ExecuteDataTable oExecuteTable = ExecuteBLL.Instance.GetDtQueueByObject(TBMID== "UNIONMALLPRO1" ?(method.ToString() + "hand"): method.ToString(),-1);
            // With no rows, the whole handler set is skipped and control goes straight to
            // teardown, so a worker whose queue is empty ends at once.
            if (oExecuteTable.Count >0)
            {
                #region execute
                // Every call builds its own handler objects as locals, so parallel workers each
                // walk a separate chain and share no handler instance. State kept inside a handler
                // lasts only for this one run.
                TaobaoCategory oTaobaoCategory = new TaobaoCategory();

                TaobaoProperty oTaobaoProperty = new TaobaoProperty();
                TaobaoOnSale oTaobaoOnSale = new TaobaoOnSale();
                TaobaoExchange oTaobaoExchange = new TaobaoExchange();
                PaipaiCategory oPaipaiCategory = new PaipaiCategory();
                PaipaiProperty oPaipaiProperty = new PaipaiProperty();
                TaobaoProduct oTaobaoProduct = new TaobaoProduct();
                PaipaiProduct oPaipaiProduct = new PaipaiProduct();
                YouLeProduct oYouLeProduct = new YouLeProduct();

                TaobaoOrder oTaobaoOrder = new TaobaoOrder();
                PaipaiOrder oPaipaiOrder = new PaipaiOrder();
                PaipaiOnSale oPaipaiOnSale = new PaipaiOnSale();
                VJIAOrder oVJIAOrder = new VJIAOrder();
                YihaodianOrder oYihaodianOrder = new YihaodianOrder();
                YouLeOrder oYouLeOrder = new YouLeOrder();
                DangdangProduct oDangdangProduct = new DangdangProduct();
                DangdangOrder oDangdangOrder = new DangdangOrder();
                M18Order oM18Order = new M18Order();
                _360BUYOrder oJDOrder = new _360BUYOrder();
                _360BUYProduct oJDProduct = new _360BUYProduct();
                _360BUYOnSale oJDOnSale = new _360BUYOnSale();


                AmazonOrder oAmazonOrder = new AmazonOrder();

                RedBabyProduct oRedBabyProduct = new RedBabyProduct();
                RedBabyOrder oRedBabyOrder = new RedBabyOrder();
                EBayProduct oEBayProduct = new EBayProduct();
                _3GProduct o3GProduct = new _3GProduct();
                _3GOrder o3GOrder = new _3GOrder();
                _3GOnSale o3GOnSale = new _3GOnSale();
                BelvaTixOrder oBelvaTixOrder = new BelvaTixOrder();
                EBayOrder oEBayOrder = new EBayOrder();
                VJIAProduct oVJIAProduct = new VJIAProduct();
                VJIAOnSale oVJIAOnSale = new VJIAOnSale();
                YouLeOnSale oYouLeOnSale = new YouLeOnSale();
                DangdangOnSale oDangdangOnSale = new DangdangOnSale();
                AmazonOnSale oAmazonOnSale = new AmazonOnSale();
                RalvaTraOrder oRalvaTraOrder = new RalvaTraOrder();
                // Variable names here do not always follow the type names. For example,
                // oSuNingDalmetoOrder holds a SuNingSOPOrder and oSuNingProduct holds a
                // SuNingOSProduct, so check the declared type when tracing a link.
                SuNingSOPOrder oSuNingDalmetoOrder = new SuNingSOPOrder();
                SuNingSOPProduct oSuNingDalmetoProduct = new SuNingSOPProduct();
                SuNingOSProduct oSuNingProduct = new SuNingOSProduct();
                SuNingOSOrder oSuNingOrder = new SuNingOSOrder();
                ZouGalsatiaProduct oZouGalsatiaProduct = new ZouGalsatiaProduct();
                ZouGalsatiaOrder oZouGalsatiaOrder = new ZouGalsatiaOrder();
                YihaodianProduct oYihaodianProduct = new YihaodianProduct();
                YihaodianOnSale oYihaodianOnSale = new YihaodianOnSale();
                VelreTraOrder oNewVelreTraOrder = new VelreTraOrder();
                VelreTraProduct oNewVelreTraProduct = new VelreTraProduct();
                VelreTraOnSale oNewVelreTraOnSale = new VelreTraOnSale();
                JalreLorOrder oJalreLorOrder = new JalreLorOrder();
                JalreLorProduct oJalreLorProduct = new JalreLorProduct();
                JalreLorOnSale oJalreLorOnSale = new JalreLorOnSale();
                JDWomenProduct oJDWomenProduct = new JDWomenProduct();
                JDWomenOrder oJDWomenOrder = new JDWomenOrder();
                JDWomenOnSale oJDWomenOnSale = new JDWomenOnSale();
                JDSOPProduct oJDSOPDalmetoProduct = new JDSOPProduct();
                JDSOPOrder oJDSOPDalmetoOrder = new JDSOPOrder();
                JDSOPOnSale oJDSOPDalmetoOnSale = new JDSOPOnSale();
                SELVONIXOrder oSELVONIXDalmetoOrder = new SELVONIXOrder();
                SELVONIXProduct oSELVONIXDalmetoProduct = new SELVONIXProduct();
                SELVONIXOnSale oSELVONIXDalmetoOnSale = new SELVONIXOnSale();
                SuperMallProduct oSuperMallProduct = new SuperMallProduct();
                SuperMallOrder oSuperMallOrder = new SuperMallOrder();
                BuyQQProduct oBuyQQProduct = new BuyQQProduct();
                BuyQQOrder oBuyQQOrder = new BuyQQOrder();
                VANCLSOPProduct oVanclDalmetoProduct = new VANCLSOPProduct();
                VANCLSOPOrder oVanclDalmetoOrder = new VANCLSOPOrder();
                VJIASOPProduct oVJIADalmetoProduct = new VJIASOPProduct();
                VJIASOPOrder oVJIADalmetoOrder = new VJIASOPOrder();
                VJIASOPOnSale oVJIADalmetoOnSale = new VJIASOPOnSale();
                JUMEIOrder oJUMEIOrder = new JUMEIOrder();
                JUMEIProduct oJUMEIProduct = new JUMEIProduct();
                // These two locals reuse their type names as variable names. The SetSuccessor
                // calls made on them below act on these instances.
                YouGouProduct YouGouProduct=new YouGouProduct();
                YouGouOrder YouGouOrder=new YouGouOrder();
                WEIKEDUOProduct WEIKEDUOProduct = new WEIKEDUOProduct();
                WEIKEDUOOrder oWEIKEDUOOrder = new WEIKEDUOOrder();
                OKBUYSOPProduct oOKBuysopProduct = new OKBUYSOPProduct();
                OKBUYSOPOrder oOKBuysopOrder = new OKBUYSOPOrder();
                ALIPAYOrder oOkBuysopOrder = new ALIPAYOrder();
                SuperMallTELDATIXProduct oSuperMallTELDATIXProduct = new SuperMallTELDATIXProduct();

                YHDSOPProduct oYhdDalmetoProduct = new YHDSOPProduct();
                YHDSOPOrder oYhdDalmetoOrder = new YHDSOPOrder();

                ICBCOrder oICBCOrder=new ICBCOrder();
                ICBCProduct oICBCProduct = new ICBCProduct();
                AliExpressOrder oAliExpressOrde = new AliExpressOrder();
                ALiExpressProduct oAliExpressProduct = new ALiExpressProduct();
                 LEFENGOrder oLEFENGOrder = new LEFENGOrder();
             LEFENGProduct oLEFENGProduct = new LEFENGProduct();
             JDBMOrder oJDBMOrder = new JDBMOrder();
             JDBMProduct oJDBMProduct = new JDBMProduct();
             JDBMOnSale oJDBMOnSale = new JDBMOnSale();
             JDFLASHOrder oJDFLASHOrder = new JDFLASHOrder();
             JDFLASHProduct oJDFLASHProduct = new JDFLASHProduct();
             JDFLASHOnSale oJDFLASHOnSale = new JDFLASHOnSale();
             PDDProduct oPDDProduct = new PDDProduct();
             PDDOrder oPDDOrder = new PDDOrder();
             TALRIBEXProduct oTALRIBEXProduct = new TALRIBEXProduct();
             TALRIBEXOrder oTALRIBEXOrder = new TALRIBEXOrder();
             TBULOrder oTBULOrder = new TBULOrder();
             TBULProduct oTBULProduct = new TBULProduct();
             DORDEDORProduct oDORDEDORProduct = new DORDEDORProduct();

             TBC2COrder oTBC2COrder = new TBC2COrder();
             TBC2CProduct oTBC2CProduct = new TBC2CProduct();
             MIBERAOrder oMIBERAOrder = new MIBERAOrder();
             MIBERAProduct oMIBERAProduct = new MIBERAProduct();
             WishOrder oWISHOrder = new WishOrder();
             WishProduct oWISHProduct = new WishProduct();
             EshopOrder oEshopOrder = new EshopOrder();
             AlibabaProduct oAlibabaProduct = new AlibabaProduct();
             AlibabaOrder oAlibabaOrder = new AlibabaOrder();
             BEIBEIProduct oBEIBEIProduct = new BEIBEIProduct();
             BEIBEIOrder oBEIBEIOrder = new BEIBEIOrder();
             YahooMallProduct oYahooMallProduct = new YahooMallProduct();
             YahooMallOrder oYahooMallOrder = new YahooMallOrder();
             MOMOProduct oMOMOProduct = new MOMOProduct();
             MOMOOrder oMOMOOrder = new MOMOOrder();
             UDNProduct oUDNProduct = new UDNProduct();
             UDNOrder oUDNOrder = new UDNOrder();

             TBCUNProduct oTBCUNProduct = new TBCUNProduct();
             TBCUNOrder oTBCUNOrder = new TBCUNOrder();

             VIPOrder oVIPOrder = new VIPOrder();
             LazadaNewProduct oLAZADAProduct = new LazadaNewProduct();
             LazadaNewOrder oLAZADAOrder = new LazadaNewOrder();
             ShopeeOrder oShopeeOrder= new ShopeeOrder();
             ShopeeProduct oShopeeProduct = new ShopeeProduct();
             ShopeeTeldatixProduct oShopeeTeldatixProduct = new ShopeeTeldatixProduct();
             AlibabaCategory oAlibabaCategory = new AlibabaCategory();
             AlibabaOnSale oAlibabaOnSale = new AlibabaOnSale();
             AlibabaProperty oAlibabaProperty = new AlibabaProperty();
             AmazonProduct oAmazonProduct = new AmazonProduct();
             BuyQQCategory oBuyQQCategory = new BuyQQCategory();
             BuyQQProperty oBuyQQProperty = new BuyQQProperty();
             DangdangCategory oDangdangCategory = new DangdangCategory();
             DangdangProperty oDangdangProperty = new DangdangProperty();
             DangdangStatement oDangdangStatement = new DangdangStatement();
             // These types are written with a namespace prefix because no using directive at the
             // top covers them.
             HiTao.HiTaoOrder oHiTaoOrder = new HiTao.HiTaoOrder();
             HiTao.HiTaoProduct oHiTaoProduct = new HiTao.HiTaoProduct();
             JDJunior.JDJuniorOrder oJDJuniorOrder = new JDJunior.JDJuniorOrder();
             JDJunior.JDJuniorProduct oJDJuniorProduct = new JDJunior.JDJuniorProduct();
             JalreLorStatement oJalreLorStatement = new JalreLorStatement();
             LADYGO.LADYGOOrder oLADYGOOrder = new LADYGO.LADYGOOrder();
             LEFENGCategory oLEFENGCategory = new LEFENGCategory();
             LaShou.LaShouOrder oLaShouOrder = new LaShou.LaShouOrder();
             LaShou.LaShouProduct oLaShouProduct = new LaShou.LaShouProduct();
             MIBERACategory oMIBERACategory = new MIBERACategory();
             MIBERAOnSale oMIBERAOnSale = new MIBERAOnSale();
             MOMOCategory oMOMOCategory = new MOMOCategory();
             MOMOProperty oMOMOProperty = new MOMOProperty();
             NuoMi.NuoMiOrder oNuoMiOrder = new NuoMi.NuoMiOrder();
             PDDCategory oPDDCategory = new PDDCategory();
             RalvaTraOnSale oRalvaTraOnSale = new RalvaTraOnSale();
             RalvaTraStatement oRalvaTraStatement = new RalvaTraStatement();
             RedBabyCategory oRedBabyCategory = new RedBabyCategory();
             RedBabyProperty oRedBabyProperty = new RedBabyProperty();
             SELVONIXStatement oSELVONIXStatement = new SELVONIXStatement();
             SuNingOSCategory oSuNingOSCategory = new SuNingOSCategory();
             SuNingOSOnSale oSuNingOSOnSale = new SuNingOSOnSale();
             SuNingSOPStatement oSuNingSOPStatement = new SuNingSOPStatement();
             SuperMallProperty oSuperMallProperty = new SuperMallProperty();
             TALRIBEXOnSale oTALRIBEXOnSale = new TALRIBEXOnSale();
             TBC2CLAZADA.TBC2CLAZADAOnSale oTBC2CLAZADAOnSale = new TBC2CLAZADA.TBC2CLAZADAOnSale();
             TBC2CLAZADA.TBC2CLAZADAOrder oTBC2CLAZADAOrder = new TBC2CLAZADA.TBC2CLAZADAOrder();
             TBC2CLAZADA.TBC2CLAZADAProduct oTBC2CLAZADAProduct = new TBC2CLAZADA.TBC2CLAZADAProduct();
             TBC2COnSale oTBC2COnSale = new TBC2COnSale();
             TBULOnSale oTBULOnSale = new TBULOnSale();
             VJIASOPStatement oVJIASOPStatement = new VJIASOPStatement();
             VJIAStatement oVJIAStatement = new VJIAStatement();
             VelreTraStatement oVelreTraStatement = new VelreTraStatement();
             WEIKEDUOCategory oWEIKEDUOCategory = new WEIKEDUOCategory();
             WEIKEDUOProperty oWEIKEDUOProperty = new WEIKEDUOProperty();
             YihaodianStatement oYihaodianStatement = new YihaodianStatement();
             Yoho.YohoOrder oYohoOrder = new Yoho.YohoOrder();
             Yoho.YohoProduct oYohoProduct = new Yoho.YohoProduct();
             YouGouOnSale oYouGouOnSale = new YouGouOnSale();
             YouLeCategory oYouLeCategory = new YouLeCategory();
             YouLeProperty oYouLeProperty = new YouLeProperty();
             YouLeStatement oYouLeStatement = new YouLeStatement();
             _3GStatement o_3GStatement = new _3GStatement();

                // Links every handler into one list through SetSuccessor, with oTaobaoCategory at
                // the head. Each row is handed only to the head, so a handler can be reached only
                // through these links. A new handler needs a predecessor pointed at it and must
                // itself point at the next link.
                oTaobaoCategory.SetSuccessor(oTaobaoProperty);
                oTaobaoProperty.SetSuccessor(oPaipaiCategory);
                oPaipaiCategory.SetSuccessor(oTaobaoExchange);
                oTaobaoExchange.SetSuccessor(oPaipaiProperty);
                oPaipaiProperty.SetSuccessor(oTaobaoProduct);
                oTaobaoProduct.SetSuccessor(oPaipaiProduct);
                  oPaipaiProduct.SetSuccessor(oTaobaoOrder);
                oTaobaoOrder.SetSuccessor(oPaipaiOrder);
                oPaipaiOrder.SetSuccessor(oPaipaiOnSale);
                oPaipaiOnSale.SetSuccessor(oVJIAOrder);
                oVJIAOrder.SetSuccessor(oYihaodianOrder);
                oYihaodianOrder.SetSuccessor(oYouLeOrder);
                oYouLeOrder.SetSuccessor(oYouLeProduct);
                oYouLeProduct.SetSuccessor(oDangdangProduct);
                oDangdangProduct.SetSuccessor(oDangdangOrder);
                oDangdangOrder.SetSuccessor(oM18Order);
                oM18Order.SetSuccessor(oJDOrder);
                oJDOrder.SetSuccessor(oAmazonOrder);
                oAmazonOrder.SetSuccessor(oJDProduct);
                oJDProduct.SetSuccessor(oRedBabyProduct);
                oRedBabyProduct.SetSuccessor(oRedBabyOrder);
                oRedBabyOrder.SetSuccessor(o3GProduct);
                o3GProduct.SetSuccessor(o3GOrder);
                o3GOrder.SetSuccessor(oBelvaTixOrder);
                oBelvaTixOrder.SetSuccessor(oEBayOrder);
                oEBayOrder.SetSuccessor(oEBayProduct);
                oEBayProduct.SetSuccessor(oJDOnSale);
                oJDOnSale.SetSuccessor(oTaobaoOnSale);
                oTaobaoOnSale.SetSuccessor(oVJIAProduct);
                oVJIAProduct.SetSuccessor(oVJIAOnSale);
                oVJIAOnSale.SetSuccessor(oYouLeOnSale);
                oYouLeOnSale.SetSuccessor(oDangdangOnSale);
                oDangdangOnSale.SetSuccessor(oAmazonOnSale);
                oAmazonOnSale.SetSuccessor(oRalvaTraOrder);
                oRalvaTraOrder.SetSuccessor(o3GOnSale);
                o3GOnSale.SetSuccessor(oSuNingDalmetoOrder);
                oSuNingDalmetoOrder.SetSuccessor(oZouGalsatiaProduct);
                oZouGalsatiaProduct.SetSuccessor(oZouGalsatiaOrder);
                oZouGalsatiaOrder.SetSuccessor(oYihaodianProduct);
                oYihaodianProduct.SetSuccessor(oYihaodianOnSale);
                oYihaodianOnSale.SetSuccessor(oNewVelreTraOrder);
                oNewVelreTraOrder.SetSuccessor(oNewVelreTraProduct);
                oNewVelreTraProduct.SetSuccessor(oNewVelreTraOnSale);
                oNewVelreTraOnSale.SetSuccessor(oJDWomenProduct);
                oJDWomenProduct.SetSuccessor(oJDWomenOrder);
                oJDWomenOrder.SetSuccessor(oJDWomenOnSale);
                oJDWomenOnSale.SetSuccessor(oJalreLorOrder);
                oJalreLorOrder.SetSuccessor(oJalreLorProduct);
                oJalreLorProduct.SetSuccessor(oSuperMallProduct);
                oSuperMallProduct.SetSuccessor(oSuperMallOrder);
                oSuperMallOrder.SetSuccessor(oBuyQQProduct);
                oBuyQQProduct.SetSuccessor(oJDSOPDalmetoProduct);
                oJDSOPDalmetoProduct.SetSuccessor(oJDSOPDalmetoOrder);
                oJDSOPDalmetoOrder.SetSuccessor(oJDSOPDalmetoOnSale);
                oJDSOPDalmetoOnSale.SetSuccessor(oSELVONIXDalmetoProduct);
                oSELVONIXDalmetoProduct.SetSuccessor(oSELVONIXDalmetoOrder);
                oSELVONIXDalmetoOrder.SetSuccessor(oSELVONIXDalmetoOnSale);
                oSELVONIXDalmetoOnSale.SetSuccessor(oJalreLorOnSale);
                oJalreLorOnSale.SetSuccessor(oBuyQQOrder);
                oBuyQQOrder.SetSuccessor(oVanclDalmetoProduct);
                oVanclDalmetoProduct.SetSuccessor(oVanclDalmetoOrder);
                oVanclDalmetoOrder.SetSuccessor(oVJIADalmetoProduct);
                oVJIADalmetoProduct.SetSuccessor(oVJIADalmetoOrder);
                oVJIADalmetoOrder.SetSuccessor(oVJIADalmetoOnSale);
                oVJIADalmetoOnSale.SetSuccessor(oJUMEIOrder);
                oJUMEIOrder.SetSuccessor(oJUMEIProduct);
                oJUMEIProduct.SetSuccessor(YouGouProduct);
                YouGouProduct.SetSuccessor(YouGouOrder);
                YouGouOrder.SetSuccessor(oWEIKEDUOOrder);
                oWEIKEDUOOrder.SetSuccessor(WEIKEDUOProduct);
                WEIKEDUOProduct.SetSuccessor(oOKBuysopOrder);
               oOKBuysopOrder.SetSuccessor(oOKBuysopProduct);
               oOKBuysopProduct.SetSuccessor(oSuNingDalmetoProduct);
               // This handler is declared as ALIPAYOrder under the variable name oOkBuysopOrder.
               // It sits between the SuNing SOP product handler and the SuperMall TELDATIX product
               // handler.
               oSuNingDalmetoProduct.SetSuccessor(oOkBuysopOrder);
               oOkBuysopOrder.SetSuccessor(oSuperMallTELDATIXProduct);
               oSuperMallTELDATIXProduct.SetSuccessor(oYhdDalmetoProduct);
               oYhdDalmetoProduct.SetSuccessor(oYhdDalmetoOrder);
               oYhdDalmetoOrder.SetSuccessor(oICBCOrder);
               oICBCOrder.SetSuccessor(oICBCProduct);
               oICBCProduct.SetSuccessor(oAliExpressOrde);
               oAliExpressOrde.SetSuccessor(oAliExpressProduct);
               oAliExpressProduct.SetSuccessor(oLEFENGOrder);
               oLEFENGOrder.SetSuccessor(oLEFENGProduct);
               oLEFENGProduct.SetSuccessor(oJDBMOrder);
               oJDBMOrder.SetSuccessor(oJDBMProduct);
               oJDBMProduct.SetSuccessor(oJDBMOnSale);
               oJDBMOnSale.SetSuccessor(oJDFLASHProduct);
               oJDFLASHProduct.SetSuccessor(oJDFLASHOrder);
               oJDFLASHOrder.SetSuccessor(oJDFLASHOnSale);
               oJDFLASHOnSale.SetSuccessor(oTALRIBEXOrder);
               oTALRIBEXOrder.SetSuccessor(oTALRIBEXProduct);
               oTALRIBEXProduct.SetSuccessor(oDORDEDORProduct);
                oDORDEDORProduct.SetSuccessor(oTBULOrder);
                oTBULOrder.SetSuccessor(oTBULProduct);
                oTBULProduct.SetSuccessor(oTBC2COrder);
                oTBC2COrder.SetSuccessor(oTBC2CProduct);
                oTBC2CProduct.SetSuccessor(oWISHOrder);
                oWISHOrder.SetSuccessor(oWISHProduct);
                oWISHProduct.SetSuccessor(oMIBERAOrder);
                oMIBERAOrder.SetSuccessor(oMIBERAProduct);
                oMIBERAProduct.SetSuccessor(oEshopOrder);
                oEshopOrder.SetSuccessor(oAlibabaProduct);
                oAlibabaProduct.SetSuccessor(oAlibabaOrder);
                oAlibabaOrder.SetSuccessor(oBEIBEIOrder);
                oBEIBEIOrder.SetSuccessor(oBEIBEIProduct);
                oBEIBEIProduct.SetSuccessor(oYahooMallProduct);
                oYahooMallProduct.SetSuccessor(oYahooMallOrder);
                oYahooMallOrder.SetSuccessor(oMOMOProduct);
                oMOMOProduct.SetSuccessor(oMOMOOrder);
                oMOMOOrder.SetSuccessor(oUDNProduct);
                oUDNProduct.SetSuccessor(oUDNOrder);
                oUDNOrder.SetSuccessor(oTBCUNProduct);
              
                oTBCUNProduct.SetSuccessor(oTBCUNOrder);
                oTBCUNOrder.SetSuccessor(oVIPOrder);
                oVIPOrder.SetSuccessor(oPDDProduct);
                oPDDProduct.SetSuccessor(oPDDOrder);
                oPDDOrder.SetSuccessor(oSuNingOrder);
                oSuNingOrder.SetSuccessor(oSuNingProduct);
                oSuNingProduct.SetSuccessor(oLAZADAProduct);
                oLAZADAProduct.SetSuccessor(oLAZADAOrder);
                oLAZADAOrder.SetSuccessor(oShopeeOrder);
                oShopeeOrder.SetSuccessor(oShopeeProduct);
                // o_3GStatement is the last link and gets no successor. A request no handler
                // accepts ends here, and HandleRequest reports the outcome.
                oShopeeProduct.SetSuccessor(oShopeeTeldatixProduct);
                // From the Shopee TELDATIX product handler on, the list continues through
                // category, property, on-sale and statement handlers for many sites. A request
                // reaches these only after being passed along every earlier link.
                oShopeeTeldatixProduct.SetSuccessor(oAlibabaCategory);
                oAlibabaCategory.SetSuccessor(oAlibabaOnSale);
                oAlibabaOnSale.SetSuccessor(oAlibabaProperty);
                oAlibabaProperty.SetSuccessor(oAmazonProduct);
                oAmazonProduct.SetSuccessor(oBuyQQCategory);
                oBuyQQCategory.SetSuccessor(oBuyQQProperty);
                oBuyQQProperty.SetSuccessor(oDangdangCategory);
                oDangdangCategory.SetSuccessor(oDangdangProperty);
                oDangdangProperty.SetSuccessor(oDangdangStatement);
                oDangdangStatement.SetSuccessor(oHiTaoOrder);
                oHiTaoOrder.SetSuccessor(oHiTaoProduct);
                oHiTaoProduct.SetSuccessor(oJDJuniorOrder);
                oJDJuniorOrder.SetSuccessor(oJDJuniorProduct);
                oJDJuniorProduct.SetSuccessor(oJalreLorStatement);
                oJalreLorStatement.SetSuccessor(oLADYGOOrder);
                oLADYGOOrder.SetSuccessor(oLEFENGCategory);
                oLEFENGCategory.SetSuccessor(oLaShouOrder);
                oLaShouOrder.SetSuccessor(oLaShouProduct);
                oLaShouProduct.SetSuccessor(oMIBERACategory);
                oMIBERACategory.SetSuccessor(oMIBERAOnSale);
                oMIBERAOnSale.SetSuccessor(oMOMOCategory);
                oMOMOCategory.SetSuccessor(oMOMOProperty);
                oMOMOProperty.SetSuccessor(oNuoMiOrder);
                oNuoMiOrder.SetSuccessor(oPDDCategory);
                oPDDCategory.SetSuccessor(oRalvaTraOnSale);
                oRalvaTraOnSale.SetSuccessor(oRalvaTraStatement);
                oRalvaTraStatement.SetSuccessor(oRedBabyCategory);
                oRedBabyCategory.SetSuccessor(oRedBabyProperty);
                oRedBabyProperty.SetSuccessor(oSELVONIXStatement);
                oSELVONIXStatement.SetSuccessor(oSuNingOSCategory);
                oSuNingOSCategory.SetSuccessor(oSuNingOSOnSale);
                oSuNingOSOnSale.SetSuccessor(oSuNingSOPStatement);
                oSuNingSOPStatement.SetSuccessor(oSuperMallProperty);
                oSuperMallProperty.SetSuccessor(oTALRIBEXOnSale);
                oTALRIBEXOnSale.SetSuccessor(oTBC2CLAZADAOnSale);
                oTBC2CLAZADAOnSale.SetSuccessor(oTBC2CLAZADAOrder);
                oTBC2CLAZADAOrder.SetSuccessor(oTBC2CLAZADAProduct);
                oTBC2CLAZADAProduct.SetSuccessor(oTBC2COnSale);
                oTBC2COnSale.SetSuccessor(oTBULOnSale);
                oTBULOnSale.SetSuccessor(oVJIASOPStatement);
                oVJIASOPStatement.SetSuccessor(oVJIAStatement);
                oVJIAStatement.SetSuccessor(oVelreTraStatement);
                oVelreTraStatement.SetSuccessor(oWEIKEDUOCategory);
                oWEIKEDUOCategory.SetSuccessor(oWEIKEDUOProperty);
                oWEIKEDUOProperty.SetSuccessor(oYihaodianStatement);
                oYihaodianStatement.SetSuccessor(oYohoOrder);
                oYohoOrder.SetSuccessor(oYohoProduct);
                oYohoProduct.SetSuccessor(oYouGouOnSale);
                oYouGouOnSale.SetSuccessor(oYouLeCategory);
                oYouLeCategory.SetSuccessor(oYouLeProperty);
                oYouLeProperty.SetSuccessor(oYouLeStatement);
                // Appending a handler past this point needs a SetSuccessor call on o_3GStatement,
                // since nothing points beyond it.
                oYouLeStatement.SetSuccessor(o_3GStatement);

                // Select with no filter returns every row of the loaded table as one array, taken
                // once before the loop. Rows are then processed one at a time, in that order, on
                // this worker thread.
                UMSyncDS.ExecuteRow[] rows = (UMSyncDS.ExecuteRow[])oExecuteTable.Select();
                foreach (UMSyncDS.ExecuteRow oExecuteRow in rows)
                {
                    //检查取消
                    if (StopFlag)
                    {
                        // Logs the cancel against the current row with status F and leaves the
                        // loop. This row and every later row in the array get neither a handler
                        // call nor an AfterExecute stamp in this run.
                        ExecuteBLL.Instance.LogProcess(oExecuteRow.Sequence, "用户取消操作", "F");
                        break;
                    }
                    int processCount = oExecuteRow.IsProcessCountNull() ? 0 : Convert.ToInt32(oExecuteRow.ProcessCount);
                    // A new delegate per row wraps Handler_ProcessRequestEvent. Handlers report
                    // progress through it, and each message is logged with the sequence carried in
                    // its ProcessArgs.
                    Handler.ProcessRequestEventHandler handler = new Handler.ProcessRequestEventHandler(Handler_ProcessRequestEvent);
                    bool success = false;
                    // Hands the row's Sequence, Site, Object, Method and Para to the head of the
                    // chain with the progress delegate. The returned bool alone decides whether
                    // the row is stamped Y or F below.
                    success = oTaobaoCategory.HandleRequest(oExecuteRow.Sequence, oExecuteRow.Site, oExecuteRow.Object, oExecuteRow.Method, oExecuteRow.Para, handler);
                   
                   
                     // The host's addresses are resolved from DNS once per row, inside the loop,
                     // and joined with a trailing bar after each. For example, two addresses A and
                     // B give A|B|.
                     var hostInfo = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
                     string szLocalIP = "";
                    for (int i = 0; i < hostInfo.AddressList.Count(); i++)
                        szLocalIP += hostInfo.AddressList[i] + "|";
                     bool ltestIP = false;
                    // The flag turns on when the joined address text holds the literal address
                    // written here after its first character. It changes only the timestamp
                    // written below, not the status.
                    if (szLocalIP.IndexOf("10.13.0.8")>0)ltestIP=true;

                   

                    // Success stamps the row Y and failure stamps F. Every row that reaches
                    // HandleRequest gets exactly one AfterExecute call.
                    if (success)
                    {
                        if (ltestIP)
                        {
                            // With the address flag set, the completion time is the local clock
                            // plus eight hours; otherwise it is DateTime.Now unchanged.
                            ExecuteBLL.Instance.AfterExecute(oExecuteRow.Sequence, DateTime.Now.AddHours(8), "Y");
                        }
                        else
                        {
                            ExecuteBLL.Instance.AfterExecute(oExecuteRow.Sequence, DateTime.Now, "Y");
                        }
                       
                    }
                    else
                    {
                        // Same timestamp choice as the success branch, with status F.
                        if (ltestIP)
                        {
                            ExecuteBLL.Instance.AfterExecute(oExecuteRow.Sequence, DateTime.Now.AddHours(8), "F");
                        }else
                        ExecuteBLL.Instance.AfterExecute(oExecuteRow.Sequence, DateTime.Now, "F");
                    }
                }
                #endregion
            }
            //线程关闭（中间不会有新的使用数据库的线程添加，所以可以直接使用）
            if (method.ToString().ToUpper() == "TaoBao".ToUpper()) TaobaoProductTR.Abort();
            // Around here the worker matches its own queue name against each launcher's name and
            // aborts that launcher's Thread field, which is the worker itself. Abort on the
            // current thread raises ThreadAbortException at that point, so the method ends there
            // and no later comparison runs. A name with no match just returns, which also ends the
            // thread; ORDER from the synchronous Order path matches nothing.
            if (method.ToString().ToUpper() == "TaoBao0".ToUpper()) TaobaoProduct0TR.Abort();
            if (method.ToString().ToUpper() == "TaoBao1".ToUpper()) TaobaoProduct1TR.Abort();
            if (method.ToString().ToUpper() == "TaoBao2".ToUpper()) TaobaoProduct2TR.Abort();
            if (method.ToString().ToUpper() == "TaoBao3".ToUpper()) TaobaoProduct3TR.Abort();
            if (method.ToString().ToUpper() == "TaoBao4".ToUpper()) TaobaoProduct4TR.Abort();
            if (method.ToString().ToUpper() == "TaoBao5".ToUpper()) TaobaoProduct5TR.Abort();
            if (method.ToString().ToUpper() == "TaoBao6".ToUpper()) TaobaoProduct6TR.Abort();
            if (method.ToString().ToUpper() == "TaoBao7".ToUpper()) TaobaoProduct7TR.Abort();
            if (method.ToString().ToUpper() == "TaoBao8".ToUpper()) TaobaoProduct8TR.Abort();
            if (method.ToString().ToUpper() == "TaoBao9".ToUpper()) TaobaoProduct9TR.Abort();
            // TaoBaoALL is compared again further down. The abort here ends the thread first, so
            // that later comparison is never evaluated for it.
            if (method.ToString().ToUpper() == "TaoBaoALL".ToUpper()) TaobaoProductALLTR.Abort();
            if (method.ToString().ToUpper() == "TaobaoOrder".ToUpper()) TaobaoOrderTR.Abort();
            if (method.ToString().ToUpper() == "TaobaoOrderALL".ToUpper()) TaobaoOrderALLTR.Abort();
            if (method.ToString().ToUpper() == "TaoBaoExchange".ToUpper()) TaobaoExchangeTR.Abort();

            if (method.ToString().ToUpper() == "TALRIBEX") TALRIBEXProductTR.Abort();
            if (method.ToString().ToUpper() == "TBBMALL") TALRIBEXProductALLTR.Abort();
            if (method.ToString().ToUpper() == "TALRIBEXOrder") TALRIBEXOrderTR.Abort();
            if (method.ToString().ToUpper() == "TALRIBEXOrderALL") TALRIBEXOrderALLTR.Abort();

            if (method.ToString().ToUpper() == "TBUL") TBULProductTR.Abort();
            if (method.ToString().ToUpper() == "TBULALL") TBULProductALLTR.Abort();
            if (method.ToString().ToUpper() == "TBULOrder") TBULOrderTR.Abort();
            if (method.ToString().ToUpper() == "TBULOrderALL") TBULOrderALLTR.Abort();

            // These comparisons cover the untagged TBC2C worker, the ten tagged ones and TBC2CALL.
            if (method.ToString().ToUpper() == "TBC2C") TBC2CProductTR.Abort();
            if (method.ToString().ToUpper() == "TBC2C0") TBC2CProduct0TR.Abort();
            if (method.ToString().ToUpper() == "TBC2C1") TBC2CProduct1TR.Abort();
            if (method.ToString().ToUpper() == "TBC2C2") TBC2CProduct2TR.Abort();
            if (method.ToString().ToUpper() == "TBC2C3") TBC2CProduct3TR.Abort();
            if (method.ToString().ToUpper() == "TBC2C4") TBC2CProduct4TR.Abort();
            if (method.ToString().ToUpper() == "TBC2C5") TBC2CProduct5TR.Abort();
            if (method.ToString().ToUpper() == "TBC2C6") TBC2CProduct6TR.Abort();
            if (method.ToString().ToUpper() == "TBC2C7") TBC2CProduct7TR.Abort();
            if (method.ToString().ToUpper() == "TBC2C8") TBC2CProduct8TR.Abort();
            if (method.ToString().ToUpper() == "TBC2C9") TBC2CProduct9TR.Abort();
            if (method.ToString().ToUpper() == "TBC2CALL") TBC2CProductALLTR.Abort();
            if (method.ToString().ToUpper() == "TBC2COrder") TBC2COrderTR.Abort();
            if (method.ToString().ToUpper() == "TBC2COrderALL") TBC2COrderALLTR.Abort();

            // ToString on a string literal returns the same text, so each comparison here is an
            // upper-case match against the literal.
            if (method.ToString().ToUpper() == "PaiPai".ToString().ToUpper()) PaipaiProductTR.Abort();
            if (method.ToString().ToUpper() == "YouLe".ToString().ToUpper()) YouLeProductTR.Abort();
            if (method.ToString().ToUpper() == "Dangdang".ToString().ToUpper()) DangdangProductTR.Abort();
            if (method.ToString().ToUpper() == "EBay".ToString().ToUpper()) EBayProductTR.Abort();
            if (method.ToString().ToUpper() == "RedBaby".ToString().ToUpper()) RedBabyProductTR.Abort();
            if (method.ToString().ToUpper() == "_3G".ToString().ToUpper()) _3GProductTR.Abort();
            if (method.ToString().ToUpper() == "Vjia".ToString().ToUpper()) VjiaProductTR.Abort();
            if (method.ToString().ToUpper() == "VJIAOrder".ToString().ToUpper()) VjiaOrderTR.Abort();
            if (method.ToString().ToUpper() == "VJIAInvy".ToString().ToUpper()) VjiaInvyTR.Abort();
            if (method.ToString().ToUpper() == "_360BUY".ToString().ToUpper()) JDProductTR.Abort();
            if (method.ToString().ToUpper() == "JDWOMEN".ToString().ToUpper()) JDWomenProductTR.Abort();
            if (method.ToString().ToUpper() == "Amazon".ToString().ToUpper()) AmazonProductTR.Abort();
            if (method.ToString().ToUpper() == "VelreTra".ToString().ToUpper()) VelreTraProductTR.Abort();
            if (method.ToString().ToUpper() == "JalreLor".ToString().ToUpper()) JalreLorProductTR.Abort();

            if (method.ToString().ToUpper() == "ZOUXIU".ToString().ToUpper()) ZouxiuProductTR.Abort();
            if (method.ToString().ToUpper() == "Yihaodian".ToString().ToUpper()) YihaodianProductTR.Abort();

            if (method.ToString().ToUpper() == "TaoBaoALL".ToString().ToUpper()) TaobaoProductALLTR.Abort();
            if (method.ToString().ToUpper() == "PaiPaiALL".ToString().ToUpper()) PaipaiProductALLTR.Abort();
            if (method.ToString().ToUpper() == "YouLeALL".ToString().ToUpper()) YouLeProductALLTR.Abort();
            if (method.ToString().ToUpper() == "DangdangALL".ToString().ToUpper()) DangdangProductALLTR.Abort();
            if (method.ToString().ToUpper() == "EBayALL".ToString().ToUpper()) EBayProductALLTR.Abort();
            if (method.ToString().ToUpper() == "RedBabyALL".ToString().ToUpper()) RedBabyProductALLTR.Abort();
            if (method.ToString().ToUpper() == "_3GALL".ToString().ToUpper()) _3GProductALLTR.Abort();
            if (method.ToString().ToUpper() == "VjiaALL".ToString().ToUpper()) VjiaProductALLTR.Abort();
            if (method.ToString().ToUpper() == "_360BUYALL".ToString().ToUpper()) JDProductALLTR.Abort();
            if (method.ToString().ToUpper() == "JDWOMENALL".ToString().ToUpper()) JDWomenProductALLTR.Abort();
            if (method.ToString().ToUpper() == "AmazonALL".ToString().ToUpper()) AmazonProductALLTR.Abort();
            if (method.ToString().ToUpper() == "VelreTraALL".ToString().ToUpper()) VelreTraProductALLTR.Abort();
            if (method.ToString().ToUpper() == "JalreLorALL".ToString().ToUpper()) JalreLorProductALLTR.Abort();
            if (method.ToString().ToUpper() == "ZOUXIUALL".ToString().ToUpper()) ZouxiuProductALLTR.Abort();
            if (method.ToString().ToUpper() == "YihaodianALL".ToString().ToUpper()) YihaodianProductALLTR.Abort();

            if (method.ToString().ToUpper() == "_360BUYOnSale".ToString().ToUpper()) JDOnSaleTR.Abort();

            if (method.ToString().ToUpper() == "JDWOMENOnSale".ToString().ToUpper()) JDWomenOnSaleTR.Abort();
            // The SuperMall comparisons follow, keyed by upper-cased queue names.
            if (method.ToString().ToUpper() == "SUPERMALL".ToUpper()) SuperMallProductTR.Abort();

            if (method.ToString().ToUpper() == "SUPERMALLALL".ToString().ToUpper()) SuperMallProductAllTR.Abort();
            if (method.ToString().ToUpper() == "SUPERMALLORDER".ToString().ToUpper()) SuperMallOrderTR.Abort();
            if (method.ToString().ToUpper() == "SUPERMALLBSX".ToString().ToUpper()) SuperMallTELDATIXProductTR.Abort();
            if (method.ToString().ToUpper() == "SuperMallTELDATIXAll".ToString().ToUpper()) SuperMallTELDATIXProductAllTR.Abort();
            if (method.ToString().ToUpper() == "BUYQQ".ToString().ToUpper()) BUYQQProductTR.Abort();
            if (method.ToString().ToUpper() == "BUYQQALL".ToString().ToUpper()) BUYQQProductALLTR.Abort();
            // The untagged JDSOP worker and the ten tagged JDSOP workers are matched one name at a
            // time.
            if (method.ToString().ToUpper() == "JDSOP".ToString().ToUpper()) JDSOPProductTR.Abort();
            if (method.ToString().ToUpper() == "JDSOP0".ToString().ToUpper()) JDSOPProduct0TR.Abort();
            if (method.ToString().ToUpper() == "JDSOP1".ToString().ToUpper()) JDSOPProduct1TR.Abort();
            if (method.ToString().ToUpper() == "JDSOP2".ToString().ToUpper()) JDSOPProduct2TR.Abort();
            if (method.ToString().ToUpper() == "JDSOP3".ToString().ToUpper()) JDSOPProduct3TR.Abort();
            if (method.ToString().ToUpper() == "JDSOP4".ToString().ToUpper()) JDSOPProduct4TR.Abort();
            if (method.ToString().ToUpper() == "JDSOP5".ToString().ToUpper()) JDSOPProduct5TR.Abort();
            if (method.ToString().ToUpper() == "JDSOP6".ToString().ToUpper()) JDSOPProduct6TR.Abort();
            if (method.ToString().ToUpper() == "JDSOP7".ToString().ToUpper()) JDSOPProduct7TR.Abort();
            if (method.ToString().ToUpper() == "JDSOP8".ToString().ToUpper()) JDSOPProduct8TR.Abort();
            if (method.ToString().ToUpper() == "JDSOP9".ToString().ToUpper()) JDSOPProduct9TR.Abort();

            // The JDBSX order, product and on-sale workers are matched here.
            if (method.ToString().ToUpper() == "JDBSXORDER".ToString().ToUpper()) JDBSXOrderTR.Abort();
            if (method.ToString().ToUpper() == "JDBSXPRODUCT".ToString().ToUpper()) JDBSXProductTR.Abort();
            if (method.ToString().ToUpper() == "JDBSXONSALE".ToString().ToUpper()) JDBSXOnSaleTR.Abort();

            if (method.ToString().ToUpper() == "JDSOPALL".ToString().ToUpper()) JDSOPProductALLTR.Abort();
            if (method.ToString().ToUpper() == "JDSOPOnSale".ToString().ToUpper()) JDSOPOnSaleTR.Abort();
            if (method.ToString().ToUpper() == "JDSOPOrder".ToString().ToUpper()) JDSOPOrderTR.Abort();
            if (method.ToString().ToUpper() == "VANCLSOP".ToString().ToUpper()) VanclProductTR.Abort();
            if (method.ToString().ToUpper() == "VJIASOP".ToString().ToUpper()) VJIASOPProductTR.Abort();
            if (method.ToString().ToUpper() == "VJIASOPALL".ToString().ToUpper()) VJIASOPProductALLTR.Abort();
            if (method.ToString().ToUpper() == "VJIASOPOrder".ToString().ToUpper()) VJIASOPOrderTR.Abort();
            if (method.ToString().ToUpper() == "JUMEI".ToString().ToUpper()) JUMEIProductTR.Abort();
            if (method.ToString().ToUpper() == "JUMEIOrder".ToString().ToUpper()) JUMEIOrderTR.Abort();
            if (method.ToString().ToUpper() == "WEIKEDUO".ToString().ToUpper()) WEIKEDUOProductTR.Abort();
            if (method.ToString().ToUpper() == "WEIKEDUOALL".ToString().ToUpper()) WEIKEDUOProductALLTR.Abort();
            if (method.ToString().ToUpper() == "WEIKEDUOOrder".ToString().ToUpper()) WEIKEDUOOrderTR.Abort();
            if (method.ToString().ToUpper() == "PAIPAIOrder".ToString().ToUpper()) PAIPAIOrderTR.Abort();
            if (method.ToString().ToUpper() == "AMAZONOrder".ToString().ToUpper()) AMAZONOrderTR.Abort();
            if (method.ToString().ToUpper() == "OKBUYSOP".ToString().ToUpper()) OKBUYSOPProductTR.Abort();
            if (method.ToString().ToUpper() == "OKBUYSOPORDER".ToString().ToUpper()) OKBUYSOPOrderTR.Abort();
            if (method.ToString().ToUpper() == "SUNINGSOPORDER".ToString().ToUpper()) SUNINGSOPOrderTR.Abort();
            if (method.ToString().ToUpper() == "SUNINGSOP".ToString().ToUpper()) SUNINGSOPProductTR.Abort();
            if (method.ToString().ToUpper() == "SUNINGSOPTALL".ToString().ToUpper()) SUNINGSOPProductALLTR.Abort();
            if (method.ToString().ToUpper() == "ALIPAYORDER".ToString().ToUpper()) ALIPAYOrderTR.Abort();
            if (method.ToString().ToUpper() == "YIHAODIANSOP".ToString().ToUpper()) YIHAODIANSOPProductTR.Abort();
            if (method.ToString().ToUpper() == "YIHAODIANSOPALL".ToString().ToUpper()) YIHAODIANSOPProductALLTR.Abort();
            if (method.ToString().ToUpper() == "YIHAODIANSOPORDER".ToString().ToUpper()) YIHAODIANSOPOrderTR.Abort();
            
            if (method.ToString().ToUpper() == "ALIEXPRESS".ToString().ToUpper()) ALIEXPRESSProductTR.Abort();
            if (method.ToString().ToUpper() == "ALIEXPRESSALL".ToString().ToUpper()) ALIEXPRESSProductALLTR.Abort();
            if (method.ToString().ToUpper() == "ALIEXPRESSORDER".ToString().ToUpper()) ALIEXPRESSOrderTR.Abort();
            if (method.ToString().ToUpper() == "WISH".ToString().ToUpper()) WISHProductTR.Abort();
            if (method.ToString().ToUpper() == "WISHALL".ToString().ToUpper()) WISHProductALLTR.Abort();
            if (method.ToString().ToUpper() == "WISHORDER".ToString().ToUpper()) WISHOrderTR.Abort();
            if (method.ToString().ToUpper() == "ICBC".ToString().ToUpper()) ICBCProductTR.Abort();
            if (method.ToString().ToUpper() == "ICBCALL".ToString().ToUpper()) ICBCProductALLTR.Abort();
            if (method.ToString().ToUpper() == "ICBCORDER".ToString().ToUpper()) ICBCOrderTR.Abort();
            
            if (method.ToString().ToUpper() == "LEFENG".ToString().ToUpper()) LEFENGProductTR.Abort();
            if (method.ToString().ToUpper() == "LEFENGALL".ToString().ToUpper()) LEFENGProductALLTR.Abort();
            if (method.ToString().ToUpper() == "LEFENGORDER".ToString().ToUpper()) LEFENGOrderTR.Abort();
            if (method.ToString().ToUpper() == "JDBM".ToString().ToUpper()) JDBMProductTR.Abort();
            if (method.ToString().ToUpper() == "JDBMALL".ToString().ToUpper()) JDBMProductALLTR.Abort();
            if (method.ToString().ToUpper() == "JDBMONSALE".ToString().ToUpper()) JDBMOnSaleTR.Abort();
            if (method.ToString().ToUpper() == "JDBMORDER".ToString().ToUpper()) JDBMOrderTR.Abort();
            // The untagged JDFLASH worker, the ten tagged JDFLASH workers, and the ALL, on-sale
            // and order workers are matched here.
            if (method.ToString().ToUpper() == "JDFLASH".ToString().ToUpper()) JDFLASHProductTR.Abort();
            if (method.ToString().ToUpper() == "JDFLASH0".ToString().ToUpper()) JDFLASHProduct0TR.Abort();
            if (method.ToString().ToUpper() == "JDFLASH1".ToString().ToUpper()) JDFLASHProduct1TR.Abort();
            if (method.ToString().ToUpper() == "JDFLASH2".ToString().ToUpper()) JDFLASHProduct2TR.Abort();
            if (method.ToString().ToUpper() == "JDFLASH3".ToString().ToUpper()) JDFLASHProduct3TR.Abort();
            if (method.ToString().ToUpper() == "JDFLASH4".ToString().ToUpper()) JDFLASHProduct4TR.Abort();
            if (method.ToString().ToUpper() == "JDFLASH5".ToString().ToUpper()) JDFLASHProduct5TR.Abort();
            if (method.ToString().ToUpper() == "JDFLASH6".ToString().ToUpper()) JDFLASHProduct6TR.Abort();
            if (method.ToString().ToUpper() == "JDFLASH7".ToString().ToUpper()) JDFLASHProduct7TR.Abort();
            if (method.ToString().ToUpper() == "JDFLASH8".ToString().ToUpper()) JDFLASHProduct8TR.Abort();
            if (method.ToString().ToUpper() == "JDFLASH9".ToString().ToUpper()) JDFLASHProduct9TR.Abort();
            if (method.ToString().ToUpper() == "JDFLASHALL".ToString().ToUpper()) JDFLASHProductALLTR.Abort();
            if (method.ToString().ToUpper() == "JDFLASHONSALE".ToString().ToUpper()) JDFLASHOnSaleTR.Abort();
            if (method.ToString().ToUpper() == "JDFLASHORDER".ToString().ToUpper()) JDFLASHOrderTR.Abort();
            // The DORDEDOR queue aborts the ESMESKTR field.
            if (method.ToString().ToUpper() == "DORDEDOR".ToString().ToUpper()) ESMESKTR.Abort();
            // Any queue name containing TBORDER aborts TBOrderXTR, the same field Exec uses for
            // every TBORDER variant.
            if (method.ToString().ToUpper().Contains("TBORDER")) TBOrderXTR.Abort();
          
            // The ESHOP order worker is matched by its queue name ESHOP.
            if (method.ToString().ToUpper() == "ESHOP".ToString().ToUpper()) ESHOPOrderTR.Abort();

            // The 1688 product, export and order workers are matched here.
            if (method.ToString().ToUpper() == "1688".ToString().ToUpper()) alibabaProductTR.Abort();
            if (method.ToString().ToUpper() == "1688ALL".ToString().ToUpper()) alibabaProductALLTR.Abort();
            if (method.ToString().ToUpper() == "1688ORDER".ToString().ToUpper()) alibabaOrderTR.Abort();
            if (method.ToString().ToUpper() == "BEIBEI".ToString().ToUpper()) BEIBEIProductTR.Abort();
            if (method.ToString().ToUpper() == "BEIBEIALL".ToString().ToUpper()) BEIBEIProductALLTR.Abort();
            if (method.ToString().ToUpper() == "BEIBEIORDER".ToString().ToUpper()) BEIBEIOrderTR.Abort();
            if (method.ToString().ToUpper() == "YAHOOMALL".ToString().ToUpper()) YAHOOMALLProductTR.Abort();
            if (method.ToString().ToUpper() == "YAHOOMALLALL".ToString().ToUpper()) YAHOOMALLProductALLTR.Abort();
            if (method.ToString().ToUpper() == "YAHOOMALLORDER".ToString().ToUpper()) YAHOOMALLOrderTR.Abort();
            if (method.ToString().ToUpper() == "MOMO".ToString().ToUpper()) MOMOProductTR.Abort();
            if (method.ToString().ToUpper() == "MOMOALL".ToString().ToUpper()) MOMOProductALLTR.Abort();
            if (method.ToString().ToUpper() == "MOMOORDER".ToString().ToUpper()) MOMOOrderTR.Abort();
            if (method.ToString().ToUpper() == "TBCUN".ToString().ToUpper()) TBCUNProductTR.Abort();
            if (method.ToString().ToUpper() == "TBCUNALL".ToString().ToUpper()) TBCUNProductALLTR.Abort();
            if (method.ToString().ToUpper() == "TBCUNORDER".ToString().ToUpper()) TBCUNOrderTR.Abort();
            if (method.ToString().ToUpper() == "UDN".ToString().ToUpper()) UDNProductTR.Abort();
            if (method.ToString().ToUpper() == "UDNALL".ToString().ToUpper()) UDNProductALLTR.Abort();
            if (method.ToString().ToUpper() == "UDNORDER".ToString().ToUpper()) UDNOrderTR.Abort();
            // The VIP, PDD, SUNING, LAZADA and Shopee workers are matched from here to the end of
            // the list.
            if (method.ToString().ToUpper() == "VIPORDER".ToString().ToUpper()) VIPOrderTR.Abort();
            if (method.ToString().ToUpper() == "PDD".ToString().ToUpper()) PDDProductTR.Abort();
            if (method.ToString().ToUpper() == "PDDORDER".ToString().ToUpper()) PDDOrderTR.Abort();
            if (method.ToString().ToUpper() == "SUNINGORDER".ToString().ToUpper()) SUNINGOrderTR.Abort();
            if (method.ToString().ToUpper() == "SUNING".ToString().ToUpper()) SUNINGProductTR.Abort();
            if (method.ToString().ToUpper() == "LAZADA".ToString().ToUpper()) LAZADAProductTR.Abort();
            if (method.ToString().ToUpper() == "LAZADAORDER".ToString().ToUpper()) LAZADAOrderTR.Abort();
            // The Shopee order, product and TELDATIX product workers each abort their own field.
            if (method.ToString().ToUpper() == "ShopeeOrder".ToString().ToUpper()) ShopeeOrderTR.Abort();
            if (method.ToString().ToUpper() == "ShopeeProduct".ToString().ToUpper()) ShopeeProductTR.Abort();
            if (method.ToString().ToUpper() == "ShopeeTeldatixProduct".ToString().ToUpper()) ShopeeTeldatixProductTR.Abort();

        
      }
        #endregion
        /// <summary>
        /// Runs on whichever worker thread raised the event. Debug.Print is compiled only into
        /// DEBUG builds, while LogProcess runs in every build and writes the message and status
        /// against the row's execution sequence.
        /// </summary>
        private void Handler_ProcessRequestEvent(Object sender, ProcessArgs e)
        {
            System.Diagnostics.Debug.Print(e.ProcessMessage);
            ExecuteBLL.Instance.LogProcess(e.ExecuteSequence, e.ProcessMessage, e.Status);
        }

    }
}
