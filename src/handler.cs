/*
 * Base class for sync handlers arranged as a chain of responsibility. HandleRequest compares the
 * concrete class name with the requested site and object. On a match it calls the named method by
 * reflection; otherwise it forwards the request to the successor set through SetSuccessor. A
 * matching handler stores the request's sequence and event callback, and Log then reports every
 * message through that callback, tagged with the sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnionMallBll;
using UnionMallEntity;
using System.Security.Cryptography;
using System.Web;
using System.Reflection;
using System.Diagnostics;
namespace UnionMallSync
{
    public class Handler
    {
        /// <summary>
        /// Next handler in the chain; null marks the end.
        /// </summary>
        protected Handler successor;
        protected Guid executeSequence = Guid.Empty;

        public delegate void ProcessRequestEventHandler(object sender, ProcessArgs e);

        #region Event
        public event ProcessRequestEventHandler ProcessRequestEvent;
        //定义添加事件
        #endregion

        #region 定义请求的对象
        public void SetSuccessor(Handler successor)
        {
            this.successor = successor;
        }
        #endregion

        #region 判断请求是否存在

        public bool HandleRequest(Guid sequence, string site, string obj, string method, string param, ProcessRequestEventHandler e)
        {
            // The request matches when the upper-cased class name equals site plus obj
            // upper-cased, after the aliases below. For example, site "Suning" with obj "Order"
            // gives SUNINGORDER, which is mapped to SUNINGOSORDER and taken by a class of that
            // name in any letter case.
            string className = this.GetType().Name.ToUpper();
            Log(className);
            string item = (site + obj).ToUpper();
            if (item == "SUNINGORDER")
            {
                item = "SUNINGOSORDER";//蘇寧訂單
            }
            else if (item == "TAOBAOEXCHANGEORDER")
            {
                item = "TAOBAOEXCHANGE";//淘宝丢货退款
            }
            // Class names containing SELVONIX are compared as if that part read JDBSX.
            if (className.Contains("SELVONIX"))
                className = className.Replace("SELVONIX", "JDBSX");

            if (item == "LAZADAORDER")
            {
                item = "LAZADANEWORDER";//來電訂單
            }
            if (item == "LAZADAPRODUCT")
            {
                item = "LAZADANEWPRODUCT";//來電產品
            }
            if (className == item)//是否是同一对象
            {
                executeSequence = sequence;
                // Assigning the event replaces any earlier subscribers with this request's
                // callback, so later Log calls reach only that callback.
                ProcessRequestEvent = e;
                Log("开始处理：" + site + obj + "." + method + "(" + param.Trim() + ")");
                Type t = this.GetType();
                MethodInfo m = null;
                // With no parameter, the overload without parameters is taken. A missing method
                // leaves m as null, and that error is caught and logged below.
                if (string.IsNullOrEmpty(param.Trim()))
                {
                    m = t.GetMethod(method, Type.EmptyTypes);
                }
                else
                {
                    m = t.GetMethod(method, new Type[] {typeof(string)});
                }
                try
                {
                    if (string.IsNullOrEmpty(param))
                    {
                        m.Invoke(this, null);
                    }
                    else
                    {
                        m.Invoke(this, new Object[] {param});
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    // Reflection wraps the called method's exception in an outer one. The loop
                    // therefore logs the whole InnerException chain, each entry with status F, and
                    // the request reports false.
                    for (Exception e1 = ex; e1 != null; e1 = e1.InnerException)
                    {
                        string msg = string.Format("Error Message: {0}\\r\\n;Stack:{1};\\r\\nSource:{2}", e1.Message, e1.StackTrace, e1.Source);
                        Log(msg, "F");
                    }
                    return false;
                }
                finally
                {
                }
            }
            else
            {
                // Reaching the end of the chain without a match returns true, the same value as a
                // successful call, so the caller cannot tell an unhandled request from a handled
                // one.
                if (successor == null)
                {
                    return true;
                }
                else
                {
                    return successor.HandleRequest(sequence, site, obj, method, param, e);
                }
            }
        }

        #endregion

        #region 记录日志流程

        protected void Log(string message, string status)
        {
            Debug.WriteLine(message);
            // The message carries the sequence stored by the last matching HandleRequest. Before
            // any match that sequence is Guid.Empty, and with no callback set the message goes
            // only to Debug output.
            ProcessArgs myArgs=new ProcessArgs(executeSequence,message,status);
            if (ProcessRequestEvent != null)
            {
                ProcessRequestEvent(this, myArgs);
            }
            if(status.ToUpper()=="F")
            {
            }
            
        }

        protected void Log(string message)
        {
            Debug.WriteLine(message);
            ProcessArgs myArgs = new ProcessArgs(executeSequence, message, "");
            if (ProcessRequestEvent != null)
            {
                ProcessRequestEvent(this, myArgs);
            }
        }

        #endregion
    }
}
