// Stand-in for suning_api_sdk.BizResponse.CustomCustomResponse of Suning's open-platform SDK: the
// response types of these APIs, with the fields their callers read.

namespace suning_api_sdk.BizResponse.CustomCustomResponse
{
    public class PicAddResponse : SuningResponse
    {
    }

    public class PicDeleteResponse : SuningResponse
    {
    }

    public class NPicAddResponse : SuningResponse
    {
        public string picUrl { get; set; }
    }
}
