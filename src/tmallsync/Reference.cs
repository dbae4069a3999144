namespace UnionMallSync.tmallsync {
    using System.Runtime.Serialization;
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.FlagsAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Refund_Status", Namespace="http://schemas.datacontract.org/2004/07/TMallSyncService")]
    public enum Refund_Status : int {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WAIT_SELLER_AGREE = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WAIT_BUYER_RETURN_GOODS = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WAIT_SELLER_CONFIRM_GOODS = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SELLER_REFUSE_BUYER = 3,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CLOSED = 4,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SUCCESS = 5,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EMPTY = 6,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.FlagsAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Stuff_Status", Namespace="http://schemas.datacontract.org/2004/07/TMallSyncService")]
    public enum Stuff_Status : int {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NEW = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UNUSED = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SECOND = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EMPTY = 3,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.FlagsAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Trade_Status", Namespace="http://schemas.datacontract.org/2004/07/TMallSyncService")]
    public enum Trade_Status : int {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TRADE_NO_CREATE_PAY = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WAIT_BUYER_PAY = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SELLER_CONSIGNED_PART = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WAIT_SELLER_SEND_GOODS = 3,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WAIT_BUYER_CONFIRM_GOODS = 4,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TRADE_BUYER_SIGNED = 5,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TRADE_FINISHED = 6,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TRADE_CLOSED = 7,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TRADE_CLOSED_BY_TAOBAO = 8,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EMPTY = 9,
    }
}
