/*
 * Moves EDI files between local folders and an FTP host for Amazon, with one folder pair for each
 * remote directory, GZWYM and AAG1Q. UpLoadFTP sends every file in each upload folder and moves
 * each file it sends into an OK subfolder, so an upload folder holds only files still waiting.
 * DownLoadFTP lists each remote directory and copies every listed file into the matching local NEW
 * folder. The host and both credential pairs come from AmazonSetting: UpName/UpPSW for uploads and
 * DownName/DownPSW for downloads. A failure on one file is mailed to the recipients that
 * GetEmailRole returns, and the loop goes on to the next file.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace UnionMallSync.Amazon
{
    public class AmazonAPI
    {
        /// <summary>
        /// 上传ftp 
        /// </summary>
        public static void UpLoadFTP()
        {
            string pathpomgzw = "D:\\UnionMall\\amazonedi\\UPLOAD\\GZWYM";
            // GetFiles sits outside the try, so a missing or unreachable folder throws out of
            // UpLoadFTP and the AAG1Q folder below is not processed either.
            string[] files = System.IO.Directory.GetFiles(pathpomgzw);
            for (int i = 0; i < files.Length; i++)
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(files[i]);
                try
                {
                    // When UploadFile returns false, the file is neither moved nor reported, so it
                    // stays in the folder and the next UpLoadFTP call sends it again.
                    if (FTPControl.UploadFile(fi, "GZWYM", AmazonSetting.ftphost, AmazonSetting.UpName, AmazonSetting.UpPSW))
                    {
                        string destDir = fi.DirectoryName + "\\OK\\";
                        string destFileName = destDir + fi.Name;
                        // The OK subfolder must already exist. MoveTo throws if it does not, or if
                        // a file of the same name is already there; the catch then mails the error
                        // and the file stays in the upload folder, so the next run uploads it
                        // again.
                        fi.MoveTo(destFileName);
                    }
                }
                catch (Exception ex)
                {
                    // Each failed file sends its own mail with the full exception text, so a run
                    // with many failures sends many mails.
                    Tiger.Common.SystemFunction.SendMail(
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                        "AMAZON上传EDI文件出错",
                        "上传EDI文件出错:详细错误信息\n" + ex.ToString());
                }
            }
            // The second pass repeats the same steps for the AAG1Q folder on the network share,
            // using the same host and upload credentials.
            pathpomgzw = "\\\\fileserver.example\\d$\\UnionMall\\amazonedi\\UPLOAD\\AAG1Q\\";
            files = System.IO.Directory.GetFiles(pathpomgzw);
            for (int i = 0; i < files.Length; i++)
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(files[i]);
                try
                {
                    if (FTPControl.UploadFile(fi, "AAG1Q", AmazonSetting.ftphost, AmazonSetting.UpName, AmazonSetting.UpPSW))
                    {
                        string destDir = fi.DirectoryName + "\\OK\\";
                        string destFileName = destDir + fi.Name;
                        fi.MoveTo(destFileName);
                    }
                }
                catch (Exception ex)
                {
                    Tiger.Common.SystemFunction.SendMail(
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                        "AMAZON上传EDI文件出错",
                        "上传EDI文件出错:详细错误信息\n" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// 从ftp下载
        /// </summary>
        public static void DownLoadFTP()
        {
            //本地下载路径
            string WEBEDIDOWNLOADPATH = @"\\fileserver.example\d$\UnionMall\amazonedi\NEW\GZWYM\";
            // The listing runs outside the try, so a listing failure throws out of DownLoadFTP
            // before any file is fetched and also skips the AAG1Q directory.
            List<string> fileslist = FTPControl.ListDirectory("GZWYM", AmazonSetting.ftphost, AmazonSetting.DownName, AmazonSetting.DownPSW, "*");
            for (int i = 0; i < fileslist.Count; i++)
            {
                try
                {
                    // Each name from the listing is fetched from the GZWYM remote directory into
                    // the local folder above; one failed download does not stop the rest.
                    FTPControl.DownloadFile(WEBEDIDOWNLOADPATH, "GZWYM", fileslist[i], AmazonSetting.ftphost, AmazonSetting.DownName, AmazonSetting.DownPSW);
                }
                catch (Exception ex)
                {

                    Tiger.Common.SystemFunction.SendMail(
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                        "AMAZON下载EDI文件出错",
                        "下载EDI文件出错:详细错误信息\n" + ex.ToString());
                }

            }
            // The local target and the remote directory both switch to AAG1Q before the second
            // loop.
            WEBEDIDOWNLOADPATH = @"\\fileserver.example\d$\UnionMall\amazonedi\NEW\AAG1Q\";
            fileslist = FTPControl.ListDirectory("AAG1Q", AmazonSetting.ftphost, AmazonSetting.DownName, AmazonSetting.DownPSW, "*");
            for (int i = 0; i < fileslist.Count; i++)
            {
                try
                {
                    FTPControl.DownloadFile(WEBEDIDOWNLOADPATH, "AAG1Q", fileslist[i], AmazonSetting.ftphost, AmazonSetting.DownName, AmazonSetting.DownPSW);
                }
                catch (Exception ex)
                {
                    Tiger.Common.SystemFunction.SendMail(
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                        "AMAZON下载EDI文件出错",
                        "下载EDI文件出错:详细错误信息\n" + ex.ToString());
                }
            }
        }
    }
}
