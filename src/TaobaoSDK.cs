using System.ServiceModel;

namespace UnionMallSync
{
    /// <summary>
    /// Wraps one UMSDK.SDKClient so callers get a channel that is replaced by a newly opened one
    /// if it has been closed before use.
    /// </summary>
    public class TaobaoSDK
    {
        private UMSDK.SDKClient _umSDKClient;
        public UMSDK.SDKClient UMSDKClient
        {
            get
            {
                if (_umSDKClient == null)
                {
                    _umSDKClient = new UMSDK.SDKClient();
                }
                // Only Closed and Closing are replaced; a Faulted client is handed back as it is.
                if (_umSDKClient.State == CommunicationState.Closed || _umSDKClient.State == CommunicationState.Closing)
                {
                    _umSDKClient = new UMSDK.SDKClient();
                    _umSDKClient.Open();
                }

                return _umSDKClient;
            }
            set { _umSDKClient = value; }
		}
    }
}
