using System;
using System.ServiceModel;
using Tiger.EShop.Entity;
using Tiger.EShop.BusinessLogic;
using UnionMallSync.PayCheck;

namespace UnionMallSync.MALLHTML
{
   [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.6.1586.0")]
   [System.Diagnostics.DebuggerStepThrough]
   [System.ComponentModel.DesignerCategory("code")]
   public class ET_syncAutoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal ET_syncAutoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public int Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (int)results[0];
            }
        }

        public int currdft
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (int)results[1];
            }
        }

        public ulong currsucc
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (ulong)results[2];
            }
        }
    }

   [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.6.1586.0")]
   [System.Diagnostics.DebuggerStepThrough]
   [System.ComponentModel.DesignerCategory("code")]
   public class ET_CheckPwdAutoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
   {
       private object[] results;

       internal ET_CheckPwdAutoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
           : base(exception, cancelled, userState)
       {
           this.results = results;
       }

       public int Result
       {
           get
           {
               RaiseExceptionIfNecessary();
               return (int)results[0];
           }
       }

       public int currdft
       {
           get
           {
               RaiseExceptionIfNecessary();
               return (int)results[1];
           }
       }

       public ulong currsucc
       {
           get
           {
               RaiseExceptionIfNecessary();
               return (ulong)results[2];
           }
       }
   }

   [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.6.1586.0")]
   [System.Diagnostics.DebuggerStepThrough]
   [System.ComponentModel.DesignerCategory("code")]
   public class GetTaobaoRefundStatusCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
   {
       private object[] results;

       internal GetTaobaoRefundStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
           : base(exception, cancelled, userState)
       {
           this.results = results;
       }

       public RefundStatus Result
       {
           get
           {
               RaiseExceptionIfNecessary();
               return (RefundStatus)results[0];
           }
       }
   }

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.6.1586.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class GetOutListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetOutListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public System.Data.DataSet Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (System.Data.DataSet)results[0];
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.6.1586.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class GetOutLetSettingCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetOutLetSettingCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public System.Data.DataSet Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (System.Data.DataSet)results[0];
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.6.1586.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class GetOutLetSkuDetailCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetOutLetSkuDetailCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public System.Data.DataSet Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (System.Data.DataSet)results[0];
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.6.1586.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class GetRetailListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetRetailListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public System.Data.DataSet Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (System.Data.DataSet)results[0];
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.6.1586.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class GetInputStyleListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetInputStyleListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public System.Data.DataSet Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (System.Data.DataSet)results[0];
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.6.1586.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class GetInputStyleDetailCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetInputStyleDetailCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public System.Data.DataSet Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (System.Data.DataSet)results[0];
            }
        }
    }
}
