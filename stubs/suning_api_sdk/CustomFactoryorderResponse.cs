// Stand-in for suning_api_sdk.BizResponse.CustomFactoryorderResponse of Suning's open-platform SDK: the
// response types of these APIs, with the fields their callers read.

namespace suning_api_sdk.BizResponse.CustomFactoryorderResponse
{
    public class OrderAddResponse : SuningResponse
    {
    }
}
