// Stand-in for LeFeng.POP.OpenAPI.Utils.FileItem of Lefeng's POP open-API SDK: a local file that
// WebUtils.DoPost uploads as one part of a multipart form.
using System.IO;

namespace LeFeng.POP.OpenAPI.Utils
{
    public class FileItem
    {
        private readonly string filePath;

        public FileItem(string filePath)
        {
            this.filePath = filePath;
        }

        internal string GetFileName()
        {
            return Path.GetFileName(filePath);
        }

        internal byte[] GetContent()
        {
            return File.ReadAllBytes(filePath);
        }

        internal string GetMimeType()
        {
            switch (Path.GetExtension(filePath).ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg":
                    return "image/jpeg";
                case ".png":
                    return "image/png";
                case ".gif":
                    return "image/gif";
                default:
                    return "application/octet-stream";
            }
        }
    }
}
