// Stands in for Taobao's .NET SDK (Top.Api.Util): what the WEIKEDUO handlers' own open-platform
// client (src/WEIKEDUO/WEIKEDUOApi.cs) reads of a file to upload when it builds its multipart post.
namespace Top.Api.Util
{
    public partial class FileItem
    {
        public byte[] ReadContent()
        {
            return GetContent();
        }

        public string ReadMimeType()
        {
            return GetMimeType();
        }
    }
}
