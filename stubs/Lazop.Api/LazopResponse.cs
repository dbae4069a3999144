// Stand-in for Lazop.Api.LazopResponse of Lazada's open-platform SDK: the answer's JSON text
// (Body) and its error fields; code "0" is success.
namespace Lazop.Api
{
    public class LazopResponse
    {
        public string Code { get; set; }

        public string Message { get; set; }

        public string Body { get; set; }

        public bool IsError()
        {
            return Code != null && Code != "0";
        }
    }
}
