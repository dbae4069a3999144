// Stand-in for suning_api_sdk.Logger.SuningLogger of Suning's open-platform SDK: when IsLogDebug
// is set, each call's method, request and answer go to the trace listeners.
using System.Diagnostics;

namespace suning_api_sdk.Logger
{
    public class SuningLogger
    {
        public static bool IsLogDebug { get; set; }

        internal static void Debug(string message)
        {
            Trace.WriteLine(message, "suning");
        }
    }
}
