/*
 * Sends an XML body over HTTPS with a client certificate and collects the reply, and defines small
 * data and sorting helpers. Callers set the public fields or properties (URI, method, body bytes,
 * certificate folder) on an HttpRequestT and then call OpenRequest, which clears the text buffer,
 * posts the bytes and fills the buffer that HtmlDocument reads. IDS holds sku attribute strings,
 * and four comparers order Top Sku, IDS and UmSkun lists by quantity, status, on-hand count or
 * size id.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Text;
using System.Security.Cryptography.X509Certificates;

// HTTP请求类
public class HttpRequestT
{
    public HttpStatusCode __StatusCode__;
    /// <summary>
    /// Folder holding the .pfx certificate file; OpenRequest joins it with a backslash, so a
    /// Windows-style path is expected.
    /// </summary>
    public string _path = null;
    public string __Uri__ = null;
    public string __Referer__ = null;
    public string __Headers__ = null;
    public string __Accept__ = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*";
    public string __Method__ = null;
    public string __Data__ = null;
    /// <summary>
    /// Request body for POST; it must be set before OpenRequest, because its Length is read outside
    /// any try block and a null value throws there.
    /// </summary>
    public byte[] mybytes = null;
    public string __CharacterSet__ = null;
    /// <summary>
    /// Reply text from the last OpenRequest call; it is emptied at the start of each call and
    /// exposed through HtmlDocument.
    /// </summary>
    public StringBuilder __Html_Text__ = new StringBuilder();

    public HttpRequestT()
    {
        __CharacterSet__ = "GB2312";
    }

    public string OpenRequest()
    {
        string url;
        // Clearing first keeps HtmlDocument from mixing this reply with an earlier one; after a
        // failed call it stays empty or partial.
        __Html_Text__.Remove(0, __Html_Text__.Length);
        HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(__Uri__);
        req.AllowAutoRedirect = true;
        string path = _path + "\\EAI_partner_public_pro.pfx";
        // The client certificate is loaded from disk on every call, so a missing file or wrong
        // password throws here before any request is sent.
        req.ClientCertificates.Add(new X509Certificate2(path,"CERT_PASSWORD"));
        // Server certificates pass only when the TLS stack reports no policy errors at all.
        ServicePointManager.ServerCertificateValidationCallback +=
          delegate(object sender, X509Certificate certificate,
              X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };
        
        // This is a process-wide setting that allows TLS 1.0, 1.1 and 1.2 for every later
        // connection, not just this request.
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
        req.KeepAlive = true;
        // The timeout is in milliseconds, so 100000 gives 100 seconds.
        req.Timeout = Int32.Parse("100000");
        req.Method = __Method__;
        req.Accept = __Accept__;
        req.Referer = __Referer__;
        req.Method = this.__Method__;
        // Only POST reaches the network; any other method returns a fixed text without sending
        // anything.
        if (__Method__ == "POST")
        {
            req.ContentType = "text/xml";
            byte[] buff = mybytes;
            // The body length is taken from mybytes; for example, a 512-byte array gives
            // ContentLength 512.
            req.ContentLength = buff.Length;
            try
            {
                using (Stream reqStream = req.GetRequestStream())
                {
                    reqStream.Write(buff, 0, buff.Length);
                    reqStream.Close();
                }
            }
            catch (Exception e)
            {
                // A failed write returns the exception message with a fixed suffix, so the same
                // return string carries either a URI or an error text.
                url = e.Message+"请求过程错误";
                return url;
            }
            try
            {
                req.Method = __Method__;
                using (Stream replyStream = req.GetResponse().GetResponseStream())
                {
                    System.IO.StreamReader readerData =
    new System.IO.StreamReader(replyStream, System.Text.Encoding.GetEncoding("utf-8"));
                    __Html_Text__.Append(readerData.ReadToEnd());
                    readerData.Close();
                    replyStream.Close();
                }
                
               
            }
            catch (Exception e)
            {
                // A failed read also returns the message with its own suffix, and the buffer may
                // stay empty.
                url = e.Message+"接受过程错误";
                return url;
            }
            // Because AllowAutoRedirect is true, ResponseUri gives the final address after any
            // redirects.
            url = req.GetResponse().ResponseUri.ToString();
            req.Abort();
        }
        else
        {
            url = "错误不明";
        }

        return url;
    }
    //编码
    public string CharacterSet
    {
        get
        {
            return __CharacterSet__;
        }
        set
        {
            __CharacterSet__ = value;
        }
    }
    //URI
    public string RequestUriString
    {
        get
        {
            return __Uri__;
        }
        set
        {
            __Uri__ = value;
        }
    }
    //接收类型
    public string Accept
    {
        get
        {
            return __Accept__;
        }
        set
        {
            __Accept__ = value;
        }
    }

    //Html document
    public string HtmlDocument
    {
        get
        {
            // Returns the buffered reply; it is empty before the first call and after a failed
            // write.
            return __Html_Text__.ToString();
        }
    }
   }

#region
public class MyPolicy : System.Net.ICertificatePolicy
{//通过看服务器验证
    public bool CheckValidationResult(System.Net.ServicePoint srvPoint, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Net.WebRequest request, int certificateProblem)
    {
        // A certificate passes only when the reported problem code is 0.
        return certificateProblem == 0;
    }
}

// skun自定义clss，用于存储下载后排序的skun。
public class IDS
{
    /// <summary>
    /// Plain string holders with no checks; any field may be null until it is set.
    /// </summary>
    private string sizePID;
    //尺寸id
    private string sizeVID;
    //尺寸id
    private string sizeID;
    private string sizeName;
    private string colrPID;
    //颜色id
    private string colrVID;
    //颜色id
    private string colrID;
    //颜色名称，在数据库中根据segment2+colrName复合区别不同颜色
    private string colrName;
    //状态
    private string status;
    //款式编码
    private string styleID;
    private string skunID;
    //衣型pid
    private string prop3PID;
    //衣型vid
    private string prop3VID;
    //衣型id
    private string prop3ID;
    //衣型名称
    private string prop3Name;




    public string SizePID
    {
        get
        {
            return sizePID;
        }
        set
        {
            sizePID = value;
        }
    }
    public string SizeVID
    {
        get
        {
            return sizeVID;
        }
        set
        {
            sizeVID = value;
        }
    }
    public string SizeID
    {
        get
        {
            return sizeID;
        }
        set
        {
            sizeID = value;
        }
    }
    public string SizeName
    {
        get
        {
            return sizeName;
        }
        set
        {
            sizeName = value;
        }
    }
    public string ColrPID
    {
        get
        {
            return colrPID;
        }
        set
        {
            colrPID = value;
        }
    }

    public string ColrVID
    {
        get
        {
            return colrVID;
        }
        set
        {
            colrVID = value;
        }
    }
    public string ColrID
    {
        get
        {
            return colrID;
        }
        set
        {
            colrID = value;
        }
    }
    public string ColrName
    {
        get
        {
            return colrName;
        }
        set
        {
            colrName = value;
        }
    }
    public string Status
    {

        get
        {
            return status;
        }
        set
        {
            status = value;
        }
    }
    public string StyleID
    {
        get
        {
            return styleID;
        }
        set
        {
            styleID = value;
        }
    }
    public string SkunID
    {
        get
        {
            return skunID;
        }
        set
        {
            skunID = value;
        }
    }
    public string Prop3PID
    {
        get
        {
            return prop3PID;
        }
        set
        {
            prop3PID = value;
        }
    }
    public string Prop3VID
    {
        get
        {
            return prop3VID;
        }
        set
        {
            prop3VID = value;
        }
    }
    public string Prop3ID
    {
        get
        {
            return prop3ID;
        }
        set
        {
            prop3ID = value;
        }
    }
    public string Prop3Name
    {
        get
        {
            return prop3Name;
        }
        set
        {
            prop3Name = value;
        }
    }
}


//top销售度排序类
public class CmpClassName : IComparer<Top.Api.Domain.Sku>
{

    int IComparer<Top.Api.Domain.Sku>.Compare(Top.Api.Domain.Sku c1, Top.Api.Domain.Sku c2)
    {
        // Orders skus by Quantity in ascending order, so the smallest quantity comes first.
        return (c1.Quantity).CompareTo(c2.Quantity);
    }
}
//定义一个status排序类
public class StatusSort : IComparer<IDS>
{
    int IComparer<IDS>.Compare(IDS s1, IDS s2)
    { 
        // The arguments are swapped, so Status sorts in descending string order: for "9" and "10",
        // "9" comes first because the characters are compared one by one; a null Status on s2
        // throws.
        return (s2.Status).CompareTo(s1.Status);     
    }
}

//定义一个onhand排序类
public class onhandSort : IComparer<UnionMallBll.UmSkun>
{
    int IComparer<UnionMallBll.UmSkun>.Compare(UnionMallBll.UmSkun u1, UnionMallBll.UmSkun u2)
    {
        // The arguments are swapped, so the largest Onhand comes first.
        return u2.Onhand.CompareTo(u1.Onhand);
    }
}
//定义一个size的排序类
public class sizeSort : IComparer<UnionMallBll.UmSkun>
{
    int IComparer<UnionMallBll.UmSkun>.Compare(UnionMallBll.UmSkun u1, UnionMallBll.UmSkun u2)
    {
        // Ascending by SizeID; a null SizeID on u1 throws.
        return u1.SizeID.CompareTo(u2.SizeID);
    }
}
#endregion
