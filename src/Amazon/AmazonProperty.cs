/*
 * Both sync operations throw NotSupportedException, so any call to DownLoad or Upload fails.
 */
using System;


namespace UnionMallSync.Amazon
{
    /// <summary>
    /// 亚马逊库存及价格文件上传与下载
    /// </summary>
    public class AmazonProperty:ISyncProperty
    {
        public void DownLoad()
        {
            throw new NotSupportedException();
        }

        public void Upload()
        {
            throw new NotSupportedException();
        }
    }
}
