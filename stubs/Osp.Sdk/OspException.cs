// Stand-in for Osp.Sdk.Exception.OspException of VIP's OSP SDK: the gateway's error answer
// (returnCode other than "0", and its message).
namespace Osp.Sdk.Exception
{
    public class OspException : System.Exception
    {
        public OspException(string returnCode, string returnMessage)
            : base(returnCode + ":" + returnMessage)
        {
            ReturnCode = returnCode;
            ReturnMessage = returnMessage;
        }

        public string ReturnCode { get; private set; }

        public string ReturnMessage { get; private set; }

        public override string ToString()
        {
            return "OspException[" + ReturnCode + "] " + ReturnMessage;
        }
    }
}
