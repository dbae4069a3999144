/*
 * Holds one process-wide TaobaoClient and hands out a SyncServiceClient WCF proxy. The proxy is
 * rebuilt whenever the previous one is faulted, closing or closed. Instance creates the singleton
 * lazily under a lock, and SyncClient checks the proxy state on every read.
 */
using UnionMallSync.tmallsync;

namespace UnionMallSync
{
    public class TaobaoClient
    {
        private static TaobaoClient instance = null;
        private static readonly object padlock = new object();
        private SyncServiceClient _tbclient;
        public static TaobaoClient Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new TaobaoClient();
                    }
                    return instance;
                }
            }
        }

        public SyncServiceClient SyncClient
        {
            get
            {
                // A faulted channel cannot be closed normally, so it is aborted to release it
                // before the next line replaces it. SyncClient itself takes no lock.
                if (_tbclient != null && _tbclient.State == System.ServiceModel.CommunicationState.Faulted) _tbclient.Abort();
                if (_tbclient == null || _tbclient.State == System.ServiceModel.CommunicationState.Closed || _tbclient.State == System.ServiceModel.CommunicationState.Closing || _tbclient.State == System.ServiceModel.CommunicationState.Faulted) _tbclient = new SyncServiceClient();
                return _tbclient;
            }
        }
    }
}
