/*
 * Wraps FtpWebRequest for file transfer and directory work on an FTP server. Each operation builds
 * a fresh request through GetRequest, which sets credentials and turns KeepAlive off so the
 * control connection closes after every call. The static UploadFile and DownloadFile move data
 * under a GUID-named temporary file and rename it only once the data is complete. The static
 * ListDirectory returns null on failure. MakeDir, delDir, Rename and the recursive upload are
 * instance members reached through Instance, and they show errors in a message box instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace UnionMallSync
{
    /// <summary>
    /// FTP操作类
    /// </summary>
    public class FTPControl
    {
        #region 单例模式设计
        private static FTPControl instance = null;
        private static readonly object padlock = new object();
        /// <summary>
        /// Every read takes the lock, so concurrent first calls still create a single instance, and
        /// all callers share it, including its FileName field.
        /// </summary>
        public static FTPControl Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new FTPControl();
                    }
                    return instance;
                }
            }
        }
        #endregion
        /// <summary>
        /// Callers set Method and the transfer options afterwards. An FtpWebRequest serves one
        /// request or response only, which is why every step below asks for a new one.
        /// </summary>
        static FtpWebRequest GetRequest(string URI, string username, string password)
        {
            //根据服务器信息FtpWebRequest创建类的对象
            FtpWebRequest result = (FtpWebRequest)WebRequest.Create(URI);
            //提供身份验证信息
            result.Credentials = new System.Net.NetworkCredential(username, password);
            //设置请求完成之后是否保持到FTP服务器的控制连接，默认值为true
            result.KeepAlive = false;
            return result;
        }
        #region[ 方法一：上传文件 方法：UploadFile(string filename, string targetDir, string hostname, string username, string password) ]
        /// <summary>
        /// 上传
        /// </summary>
        /// <param name="info"></param>
        /// <param name="targetDir"></param>
        /// <param name="hostname"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static bool UploadFile(FileInfo fileinfo, string targetDir, string hostname, string username, string password)
        {
            // Returns false without contacting the server when targetDir is empty or only spaces.
            bool flag = false;
            //##判断目录是否为空
            if (targetDir.Trim() == "")
                return flag;
            //##创建临时文件名称
            string tempFileName = Guid.NewGuid().ToString();
            //##创建上传文件名称路径
            string uri = "FTP://" + hostname + "/" + targetDir + "/" + tempFileName;
            // The data is first stored under a new GUID name in targetDir, so a partly written
            // file never carries the final name; the rename below gives it fileinfo.Name.
            FtpWebRequest request = GetRequest(uri, username, password);
            //##设置操作模式为STOR
            request.Method = WebRequestMethods.Ftp.UploadFile;
            //使用二进制传送
            request.UseBinary = true;
            //传输结束不关闭此链接
            request.UsePassive = true;
            // ContentLength comes from the local file's length before any bytes are read.
            request.ContentLength = fileinfo.Length;

            //本地文件读取缓冲
            int buffLength = 2048;
            byte[] buff = new byte[buffLength];
            int contentLen;

            //打开一个文件流 (System.IO.FileStream) 去读上传的文件
            using (FileStream fs = fileinfo.OpenRead())
            {
                // Any failure while opening or writing the request stream becomes a false result.
                // The method then returns before the rename, and the local file stream is closed
                // either way.
                try
                {
                    //把上传的文件写入流
                    using (Stream strm = request.GetRequestStream())
                    {
                        //如果文件没有结束则持续上传
                        do
                        {
                            //每次上传缓冲数据
                            contentLen = fs.Read(buff, 0, buffLength);
                            // The loop stops after the first read that returns fewer than 2048
                            // bytes. A 5000-byte file goes out as 2048, 2048 and 904 bytes, and a
                            // 4096-byte file ends with a read of 0 bytes that writes nothing.
                            strm.Write(buff, 0, contentLen);
                        } while (contentLen >= buffLength);

                        strm.Close();
                        flag = true;
                    }
                }
                catch (Exception ex)
                {
                    //##处理异常
                    flag = false;
                }
                finally
                {
                    fs.Close();
                }
            }
            request = null;
            // The rename runs only after a complete write; a failed transfer returns false here.
            if (!flag)
                return flag;

            //##重新创建上传名称路径
            request = GetRequest(uri, username, password);
            //##设置操作模式为RENAME
            request.Method = WebRequestMethods.Ftp.Rename;
            //##进行重命名
            request.RenameTo = fileinfo.Name;
            try
            {
                // The server renames the GUID file to fileinfo.Name in the same directory, and
                // success leaves the result true.
                request.GetResponse();
                flag = true;
            }
            catch (Exception ex)
            {
                //##如果重命名失败则删除己存在文件，然后跑出异常并终止程序
                request = GetRequest(uri, username, password);
                //##设置操作模式为DELETE
                request.Method = WebRequestMethods.Ftp.DeleteFile;
                // When the rename fails, the temporary upload is deleted and the rename's
                // exception is rethrown. If that delete also fails, the delete's exception
                // propagates instead.
                request.GetResponse();
                throw ex;
            }
            finally
            {
            }
            request = null;
            return flag;
        }
        #endregion

        #region[ 方法二：下载文件 方法：DownloadFile(string LocalFile, string FtpPath,string FtpfileName, string hostname, string username, string password) ]
        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="LocalFile"></param>
        /// <param name="FtpPath"></param>
        /// <param name="FtpfileName"></param>
        /// <param name="hostname"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        public static void DownloadFile(string localDir, string FtpDir, string FtpFile, string hostname, string username, string password)
        {
            // The remote file is first written to a GUID-named file in localDir, then moved over
            // localDir\FtpFile, and finally deleted from the server. A successful call therefore
            // removes the remote copy.
            string uri = "FTP://" + hostname + "/" + FtpDir + "/" + FtpFile;
            //##创建临时名称
            string tempFileName = Guid.NewGuid().ToString();
            string TempFile = localDir + "\\" + tempFileName;
            FtpWebRequest request = GetRequest(uri, username, password);
            //##设置文件传送模式为Download
            request.Method = WebRequestMethods.Ftp.DownloadFile;
            //##设置二进制传送
            request.UseBinary = true;
            request.UsePassive = true;
            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
            {
                // FileMode.CreateNew throws if the temporary name already exists, so no existing
                // local file is overwritten during the transfer.
                using (Stream stream = response.GetResponseStream())
                using (FileStream ms = new FileStream(TempFile, FileMode.CreateNew))
                {
                    try
                    {
                        //持续循环直到下载文件结束
                        byte[] buffer = new byte[2048];
                        int readCout = 0;
                        do
                        {
                            // Reads continue until the stream returns 0; unlike UploadFile, a
                            // short read does not end the loop.
                            readCout = stream.Read(buffer, 0, buffer.Length);
                            ms.Write(buffer, 0, readCout);

                        } while (readCout != 0);
                        //使用完成后释放资源
                        stream.Close();
                        ms.Flush();
                        ms.Close();
                    }
                    catch (Exception ex)
                    {
                        // On a read or write failure, the partial temporary file is closed and
                        // deleted before the exception is rethrown, so no incomplete file remains
                        // under either name.
                        ms.Close();
                        File.Delete(TempFile);
                        throw;
                    }
                    finally
                    {
                        stream.Close();
                    }

                }
                response.Close();
            }
            //##重命名下载文件为本地文件
            //##设置本地文件名称
            try
            {
                // File.Delete does nothing when the target is absent. It clears an older local
                // copy before File.Move, which throws on an existing destination.
                File.Delete(localDir + "\\" + FtpFile);
                File.Move(TempFile, localDir + "\\" + FtpFile);
                //##删除远程服务器文件
                request = null;
                request = GetRequest(uri, username, password);
                //##设置操作模式为DELETE
                request.Method = WebRequestMethods.Ftp.DeleteFile;
                // The remote file is deleted only after the local move has succeeded.
                request.GetResponse();
            }
            catch (Exception ex)
            {
                // Only the temporary path is deleted here. If the move had already succeeded and
                // the remote delete failed, the new local file stays, the remote file remains, and
                // the exception is rethrown.
                File.Delete(TempFile);
                throw ex;
            }
            request = null;
        }
        #endregion

        #region[ 方法三：获取指定目录清单 方法：ListDirectory(string targetDir, string hostname, string username, string password)]
        /// <summary>
        /// 获取指定路径清单
        /// </summary>
        /// <param name="targetDir">目录：images</param>
        /// <param name="hostname">主机地址：192.168.0.219</param>
        /// <param name="username">账号：ftpUser</param>
        /// <param name="password">密码：123456</param>
        /// <returns>目录中文件名字集合</returns>
        public static List<string> ListDirectory(string targetDir, string hostname, string username, string password, string SearchPattern)
        {

            List<string> fileList = new List<string>();
            try
            {
                //##创建目录
                string uri = "FTP://" + hostname + "/" + targetDir + "/" + SearchPattern;
                FtpWebRequest request = GetRequest(uri, username, password);
                //##设置操作模式为ListDirectory
                request.Method = WebRequestMethods.Ftp.ListDirectory;
                request.UsePassive = true;
                request.UseBinary = true;
                string result = GetStringResponse(request);
                // Line endings are normalized to single carriage returns before splitting. For
                // example, "a.jpg" CRLF "b.jpg" CRLF becomes "a.jpg" CR "b.jpg" and yields two
                // names, while an empty listing yields an empty list.
                result = result.Replace("\r\n", "\r").TrimEnd('\r');
                result = result.Replace("\n", "\r");
                //##Split words  
                if (result != String.Empty)
                    fileList.AddRange(result.Split('\r'));
                //##返回集合
                return fileList;
            }
            catch
            {

            }
            // Any exception, such as an unreachable server or a missing directory, ends here and
            // yields null, so callers must tell null (failure) apart from an empty list (no
            // entries).
            return null;
        }
        #endregion        

        #region[ 方法四：获取响应流结果 方法：GetStringResponse(FtpWebRequest ftp)]
        static String GetStringResponse(FtpWebRequest ftp)
        {
            //##声明结果
            String result = "";
            //##创建FTP连接
            using (FtpWebResponse response = (FtpWebResponse)ftp.GetResponse())
            {
                long size = response.ContentLength;
                //##使用流读取完整文件
                using (Stream datastream = response.GetResponseStream())
                {
                    // The body is decoded with Encoding.Default, the system's active code page, so
                    // file names are read in that code page.
                    using (StreamReader sr = new StreamReader(datastream, System.Text.Encoding.Default))
                    {
                        result = sr.ReadToEnd();
                        //##关闭流
                        sr.Close();
                    }
                    datastream.Close();
                }
                response.Close();
            }
            return result;
        }
        #endregion

        #region[ 附加功能：创建/删除目录 方法：MakeDir/delDir(string dirName,string ftpHostIP, string username, string password)]
        /// <summary>
        /// 创建目录
        /// </summary>
        public void MakeDir(string dirName, string ftpHostIP, string username, string password)
        {
            try
            {
                string uri = "ftp://" + ftpHostIP + "/" + dirName;
                FtpWebRequest ftp = GetRequest(uri, username, password);
                ftp.Method = WebRequestMethods.Ftp.MakeDirectory;
                FtpWebResponse response = (FtpWebResponse)ftp.GetResponse();
                response.Close();
            }
            catch (Exception ex)
            {
                // The error is shown in a modal message box and not rethrown, so the caller cannot
                // tell whether the directory was created, and execution waits until the box is
                // closed.
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 删除目录
        /// </summary>
        public void delDir(string dirName, string ftpHostIP, string username, string password)
        {
            try
            {
                string uri = "ftp://" + ftpHostIP + "/" + dirName;
                FtpWebRequest ftp = GetRequest(uri, username, password);
                ftp.Method = WebRequestMethods.Ftp.RemoveDirectory;
                FtpWebResponse response = (FtpWebResponse)ftp.GetResponse();
                response.Close();
            }
            catch (Exception ex)
            {

                // As in MakeDir, failure is only shown in a message box and the caller sees no
                // result.
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region[ 附加功能：重命名 方法：Rename(string currentFilename,string newFilename, string ftpServerIP, string username, string password) ]
        /// <summary>
        /// 重命名   
        /// </summary>
        /// <param name="currentFilename">当前的文件名</param>
        /// <param name="newFilename">新文件名</param>
        public void Rename(string currentFilename, string newFilename, string ftpServerIP, string username, string password)
        {
            try
            {
                FileInfo fileInf = new FileInfo(currentFilename);
                string uri = "ftp://" + ftpServerIP + "/" + fileInf.Name;
                FtpWebRequest ftp = GetRequest(uri, username, password);
                ftp.Method = WebRequestMethods.Ftp.Rename;
                ftp.RenameTo = newFilename;
                FtpWebResponse response = (FtpWebResponse)ftp.GetResponse();
                response.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region[ 附加功能：递归目录上传 ]
        /// <summary>
        /// Root folder name that GetFileSystemInfos compares directory names with and uses as the
        /// start of its relative-path pattern; it starts empty.
        /// </summary>
        string FileName = string.Empty;
        //##递归文件夹上传
        private void GetFileSystemInfos(FileSystemInfo file)
        {
            // Walks a local tree depth first. Each file is uploaded into a remote folder derived
            // from its path, and each subfolder is created remotely before the walk descends into
            // it. The host and the anonymous login are fixed in every call below.
            string dirName = file.Name;           
            //##如果文件路径在服务器上面不存在，所建文件夹目录
            if (!ftpIsExistsFile(dirName, "192.168.0.172", "Anonymous", ""))
            {
                //##如果当前文件夹名等于当前的文件名则说明文件夹已经到了不可再分的情况
                if (file.Name.Equals(FileName))
                {
                    //##先创建父文件夹目录
                    MakeDir(dirName, "192.168.0.172", "Anonymous", "");
                }
            }
            // Stops for a path that no longer exists or for a plain file given as the root; only
            // directories are expanded.
            if (!file.Exists)
                return;
            //##是否为文件夹
            DirectoryInfo directoryInfo = file as DirectoryInfo;
            if (directoryInfo == null)
                return;
            //##获取子一级的文件
            FileSystemInfo[] fsi = directoryInfo.GetFileSystemInfos();
            for (int i = 0; i < fsi.Length; i++)
            {
                //##是否为文件(如果该文件是文件则直接上传到相应的目录)
                FileInfo FilesInfo = fsi[i] as FileInfo;
                if (FilesInfo != null)
                {
                    //##得到子文件的父文件夹名称(还是当前文件夹以上)
                    DirectoryInfo fileInfo = FilesInfo.Directory;
                    string fileName = fileInfo.Name;
                    if (FileName.Equals(fileName))
                    {
                        UploadFile(FilesInfo, fileName, "192.168.0.172", "Anonymous", "");
                    }
                    else
                    {
                        //##获取相对路径(不包含文件名称)
                        Match _Match = Regex.Match(fsi[i].FullName, Regex.Escape(FileName) + "+.*" + Regex.Escape(fileName));
                        // The pattern matches greedily from the first occurrence of FileName to
                        // the last occurrence of the parent folder name. With FileName "root" and
                        // a file at D:\x\root\sub\a.txt, the match is root\sub, which becomes the
                        // upload directory.
                        UploadFile(FilesInfo, _Match.ToString(), "192.168.0.172", "Anonymous", "");
                    }
                }
                else
                {
                    string[] _directoryInfo = fsi[i].FullName.Split('\\');
                    string directoryName = fsi[i].Name;
                    //##获取相对路径(不包含文件夹名称)
                    Match _Match = Regex.Match(fsi[i].FullName, Regex.Escape(FileName) + "+.*" + Regex.Escape(directoryName));

                    //##检测该目录是否存在(如果不存在则新建一个文件夹)
                    MakeDir(_Match.ToString(), "192.168.0.172", "Anonymous", "");
                    //##递归操作序列
                    GetFileSystemInfos(fsi[i]);
                }
            }
        }
        //##验证FTP服务器是否存在某文件夹
        private bool ftpIsExistsFile(string dirName, string ftpHostIP, string username, string password)
        {
            // Returns true only when a listing of the path succeeds. Any error, whether a missing
            // folder, a refused login or a network fault, reads as not existing.
            bool flag = true;
            try
            {
                string uri = "ftp://" + ftpHostIP + "/" + dirName;
                FtpWebRequest ftp = GetRequest(uri, username, password);
                ftp.Method = WebRequestMethods.Ftp.ListDirectory;
                FtpWebResponse response = (FtpWebResponse)ftp.GetResponse();
                response.Close();
            }
            catch (System.Exception ex)
            {
                flag = false;
            }
            return flag;
        }
        #endregion

    }
}
