// Stand-in for suning_api_sdk.BizRequest.CustomCustomRequest of Suning's open-platform SDK: the
// request types of these APIs, with the fields their callers set.
using suning_api_sdk.BizResponse.CustomCustomResponse;

namespace suning_api_sdk.BizRequest.CustomCustomRequest
{
    public class PicAddRequest : SuningRequest<PicAddResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.pic.add";
        }

        public override string GetBizName()
        {
            return "addPic";
        }

        public string filePath { get; set; }
    }

    public class PicDeleteRequest : SuningRequest<PicDeleteResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.pic.delete";
        }

        public override string GetBizName()
        {
            return "deletePic";
        }

        public string picUrl { get; set; }
    }

    public class NPicAddRequest : SuningRequest<NPicAddResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.npic.add";
        }

        public override string GetBizName()
        {
            return "addNPic";
        }

        private string picFilePath;

        /// <summary>
        /// The local picture file that MultiPartExecute uploads.
        /// </summary>
        public void SetPicFileData(string filePath)
        {
            picFilePath = filePath;
        }

        internal override byte[] GetFileData()
        {
            return System.IO.File.ReadAllBytes(picFilePath);
        }

        internal override string GetFileName()
        {
            return picFilePath;
        }
    }
}
