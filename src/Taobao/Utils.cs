using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Linq;

namespace UnionMallSync.Taobao
{
    /// <summary>
    /// 序列化
    /// </summary>
    public class Utils
    {
        #region 序列化

        /// <summary>
        /// 根据对象序列化成Xml文件
        /// </summary>
        /// <param name="filePath">String类型，Xml文件路径</param>
        /// <param name="obj">泛型对象</param>
        public static void SerializeToXml<T>(string filePath, T obj)
        {
            // Any failure to open or write the file is swallowed, so the caller never learns the
            // file was not written and may be left with a partial file.
            try
            {
                using (StreamWriter sw = new StreamWriter(filePath))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                    xmlSerializer.Serialize(sw, obj);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 根据对象序列化成Xml序列化
        /// </summary>
        /// <param name="obj">泛型对象</param>
        /// <returns></returns>
        public static string SerializeToXmlString<T>(T obj)
        {
            //使用XmlSerializer序列化为xml
            XmlSerializer mySerializer = new XmlSerializer(typeof(T));
            // An empty prefix mapped to an empty namespace stops the serializer from adding the
            // xsi and xsd declarations to the root element.
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            MemoryStream ms = new MemoryStream();
            StreamWriter writer = new StreamWriter(ms, System.Text.Encoding.UTF8);
            mySerializer.Serialize(writer, obj, ns);
            // Decoding the whole buffer includes the UTF-8 byte order mark the writer emits, so
            // the returned string may start with an invisible BOM character.
            string res = System.Text.Encoding.UTF8.GetString(ms.ToArray());
            // The writer is closed after the buffer has already been read and the stream closed.
            ms.Close();
            writer.Close();
            return res;
        }

        #endregion

        #region 反序列化

        /// <summary>
        ///   通过XmlReader加载反序列化（指定命名空间）
        /// 类名必须与XML根节点同名，XML必须以UTF-8编码，第一个节点必须包含xsi和xsd两个字段
        /// 只要字段顺序与类中的相同即可。
        /// <root xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:xsd="http://www.w3.org/2001/XMLSchema">
        /// </summary>
        /// <typeparam name="T">类</typeparam>
        /// <param name="filePath">xml地址 </param>
        public static T DeserializeFromXmlFile<T>(string filePath)
        {
            // Both a missing file and a parse error end up returning default(T), so null cannot
            // tell the two apart.
            try
            {
                if (!File.Exists(filePath))
                    throw new ArgumentNullException(filePath + " not Exists");
                using (StreamReader sr = new StreamReader(filePath))
                {
                    // The root element must carry this default namespace or deserialization fails
                    // and default(T) is returned.
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(T), "http://www.selbevo.com/");
                    T t = (T)xmlSerializer.Deserialize(sr);
                    return t;
                }
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        /// <summary>
        /// 通过XmlReader加载反序列化（没有指定命名空间）
        /// 类名必须与XML根节点同名，XML必须以UTF-8编码，第一个节点必须包含xsi和xsd两个字段
        /// 只要字段顺序与类中的相同即可。
        /// <root xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:xsd="http://www.w3.org/2001/XMLSchema">
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="inputStream"></param>
        /// <returns></returns>
        public static T DeserializeFromXml<T>(Stream inputStream)
        {
            // This reader is never used; parsing reads straight from inputStream.
            StreamReader sr = new StreamReader(inputStream);

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            try
            {
                // The reader is created over the raw stream, so the stream's current position is
                // where parsing starts.
                using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(inputStream))
                {
                    T t = (T)xmlSerializer.Deserialize(xmlReader);
                    return t;
                }
            }
            catch (Exception)
            {
                // Any parse failure gives default(T) with no message; use the string overload when
                // the reason is needed.
                return default(T);
            }
        }

        /// <summary>
        /// 通过XmlReader加载反序列化（没有指定命名空间）
        /// </summary>
        /// <typeparam name="T">类</typeparam>
        /// <param name="xml">Xml字符串</param>
        /// <param name="msg">异常信息</param>
        /// <returns></returns>

        public static T DeserializeFromXml<T>(string xml, out string msg)
        {
            // Empty msg means success; on failure it holds the exception message and the result is
            // default(T).
            msg = string.Empty;

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            try
            {
                using (TextReader reader = new StringReader(xml))
                {
                    T obj = (T)xmlSerializer.Deserialize(reader);
                    return obj;
                }
            }
            catch (Exception e)
            {
                msg = e.Message;
                return default(T);
            }

        }

        #endregion
    }
    /// <summary>Features extension methods for interoperability between XmlDocument and XDocument.
    /// </summary>
    public static class XmlDocumentExtensions
    {
        /// <summary>Converts an XmlDocument object into an XDocument.</summary>
        /// <param name="document">The XmlDocument object which to convert.</param>
        public static XDocument ToXDocument(XmlDocument document)
        {
            return ToXDocument(document, LoadOptions.None);
        }
        /// <summary>Converts an XmlDocument object into an XDocument.</summary>
        /// <param name="document">The XmlDocument object which to convert.</param>
        /// <param name="options">Options for copying the base URI when converting the XmlDocument object to an XDocument. For the available options, see the LoadOptions enumeration.</param>
        public static XDocument ToXDocument(XmlDocument document, LoadOptions options)
        {
            using (XmlNodeReader xmlNodeReader = new XmlNodeReader(document))
                return XDocument.Load(xmlNodeReader, options);
        }
    }
}
