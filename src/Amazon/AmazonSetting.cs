/*
 * Static settings for this mall: the notification recipients, mall IDs and display name, plus the
 * FTP host, separate download and upload credentials, and a share path.
 */
namespace UnionMallSync.Amazon
{
    public class AmazonSetting
    {
        /// <summary>
        /// The recipients are kept as one semicolon-separated string, and CCMail is left empty.
        /// </summary>
        public const string ToMail = "user1@mail.example;user2@mail.example;user3@mail.example;user4@mail.example";//收件人
        public const string CCMail = ""; //抄送

        public static string UNION_MALL_ID = "AMAZON";
        public static string UNION_MALL_ID_Create = "AMAZONCreate";
        public static string UNION_MALL_ID2= "AMAZON2";
        public static string UNION_MALL_NAME = "卓越亚马逊";

        public static string ftphost = "ftp-cn.amazon.com";
        public static string DownName = "download_user";
        public static string DownPSW = "<DOWNLOAD_PASSWORD>";
        public static string UpName = "upload_user";
        public static string UpPSW = "<UPLOAD_PASSWORD>";
        public static string Path = @"\\fileserver.example\UPLOAD\";

    }
}
