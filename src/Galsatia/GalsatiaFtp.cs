using System;
using System.IO;
using System.Net;

namespace UnionMallSync.Galsatia
{
    /// <summary>
    /// The mall's picture FTP, opened at one folder (for example "/SELBEVO/" + styleID).
    /// </summary>
    public class GalsatiaFtp
    {
        private string folder;

        public GalsatiaFtp(string folder)
        {
            this.folder = folder.TrimEnd('/');
        }

        private FtpWebRequest Create(string name, string method)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + GalsatiaSetting.FtpHost + folder + "/" + name);
            request.Method = method;
            request.Credentials = new NetworkCredential(GalsatiaSetting.FtpUser, GalsatiaSetting.FtpPassword);
            request.UseBinary = true;
            return request;
        }

        private string[] List()
        {
            FtpWebRequest request = Create("", WebRequestMethods.Ftp.ListDirectory);
            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd().Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        /// Whether this folder holds an entry of that name (a folder or a file).
        /// </summary>
        public bool DirectoryExist(string name)
        {
            foreach (string entry in List())
            {
                if (Path.GetFileName(entry) == name)
                {
                    return true;
                }
            }
            return false;
        }

        public bool FileExist(string name)
        {
            return DirectoryExist(name);
        }

        /// <summary>
        /// The name of the first file in this folder, or "" when it is empty or missing.
        /// </summary>
        public string FileExist2()
        {
            try
            {
                string[] entries = List();
                return entries.Length > 0 ? Path.GetFileName(entries[0]) : string.Empty;
            }
            catch (WebException)
            {
                return string.Empty;
            }
        }

        public void MakeDir(string name)
        {
            FtpWebRequest request = Create(name, WebRequestMethods.Ftp.MakeDirectory);
            request.GetResponse().Close();
        }

        /// <summary>
        /// Uploads the local file under its own name; false when the server refuses it.
        /// </summary>
        public bool Upload(string fullName, long length)
        {
            try
            {
                FtpWebRequest request = Create(Path.GetFileName(fullName), WebRequestMethods.Ftp.UploadFile);
                request.ContentLength = length;
                using (Stream stream = request.GetRequestStream())
                using (FileStream file = File.OpenRead(fullName))
                {
                    file.CopyTo(stream);
                }
                request.GetResponse().Close();
                return true;
            }
            catch (WebException)
            {
                return false;
            }
        }
    }
}
