// Stand-in for Lazop.Api.LazopRequest of Lazada's open-platform SDK: the API path, the HTTP
// method and the business parameters of one call, as src/LazadaNew sets them.
using System.Collections.Generic;

namespace Lazop.Api
{
    public class LazopRequest
    {
        private string apiName;
        private string httpMethod = "POST";
        private readonly IDictionary<string, string> apiParams = new Dictionary<string, string>();

        public LazopRequest()
        {
        }

        public LazopRequest(string apiName)
        {
            this.apiName = apiName;
        }

        public void SetApiName(string apiName)
        {
            this.apiName = apiName;
        }

        internal string GetApiName()
        {
            return apiName;
        }

        public void SetHttpMethod(string httpMethod)
        {
            this.httpMethod = httpMethod;
        }

        internal string GetHttpMethod()
        {
            return httpMethod;
        }

        public void AddApiParameter(string key, string value)
        {
            apiParams[key] = value;
        }

        internal IDictionary<string, string> GetParameters()
        {
            return apiParams;
        }
    }
}
