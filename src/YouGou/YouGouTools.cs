/*
 * Maps error code strings from a remote API to err objects, through a singleton that is created on
 * first access under a lock. err holds an error flag, a code, a message and a return string.
 * FormField pairs a key with a value, set only through its constructor and read through two
 * getters.
 */
using UnionMallSync;

namespace UnionMallSync.YouGou
{
    public class YouGouTools
    {
        /// <summary>
        /// This stays null until the first Instance read; padlock guards its creation.
        /// </summary>
        private static YouGouTools instance = null;
        private static readonly object padlock = new object();

        /// <summary>
        /// 单类实体 已再此类为准 内部方法使用
        /// </summary>
        public static YouGouTools Instance
        {
            get
            {

                // The lock is taken on every read, not only the first, so at most one instance is
                // ever created and concurrent readers wait briefly for each other.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new YouGouTools();
                    }
                    return instance;
                }
            }
        }
        /// <summary>
        /// 对CODE进行解释
        /// </summary>
        public err GetErrMsg(string errCode)
        {
            // A new err is built per call, so a caller can change the result without affecting
            // other callers.
            err msg = new err();
            // A null code falls to the default branch as well.
            switch (errCode)
            {
                case "100":
                    msg.ErrCode = "100";
                    msg.ErrMsg = "业务请求方式异常(系统只支持 GET 或 POST)--请用大写的POST或GET，如果有图片等信息传入则一定要用POST才可以";
                    msg.IsError = true;
                    break;
                // "200" is the only code with IsError false; every other listed code and every
                // unknown one set it to true.
                case "200":
                    msg.ErrCode = "200";
                    msg.ErrMsg = "业务处理成功";
                    msg.IsError = false;
                    break;
                case "403":
                    msg.ErrCode = "403";
                    msg.ErrMsg = "业务禁止访问";
                    msg.IsError = true;
                    break;
                case "500":
                    msg.ErrCode = "500";
                    msg.ErrMsg = "业务处理异常(致命)";
                    msg.IsError = true;
                    break;
                case "501":
                    msg.ErrCode = "501";
                    msg.ErrMsg = "业务处理异常(一般)";
                    msg.IsError = true;
                    break;
                case "502":
                    msg.ErrCode = "502";
                    msg.ErrMsg = "输入/输出异常(一般)--文件处理异常";
                    msg.IsError = true;
                    break;
                case "10000":
                    msg.ErrCode = "10000";
                    msg.ErrMsg = "缺少必需的业务参数值--请按错误提示传入的缺少的参数字段";
                    msg.IsError = true;
                    break;
                case "10001":
                    msg.ErrCode = "10001";
                    msg.ErrMsg = "参数类型不匹配--请按错误提示传入正确的参数类型";
                    msg.IsError = true;
                    break;
                case "10002":
                    msg.ErrCode = "10002";
                    msg.ErrMsg = "正规表达式不匹配--请检查传入参数是否符合优购apidoc中规定的要求";
                    msg.IsError = true;
                    break;
                case "10003":
                    msg.ErrCode = "10003";
                    msg.ErrMsg = "超出字符串最小长度--请检查传入参数是否小于优购要求的最小长度";
                    msg.IsError = true;
                    break;
                case "10004":
                    msg.ErrCode = "10004";
                    msg.ErrMsg = "超出字符串最大长度--请检查传入参数是否大于优购要求的最大长度";
                    msg.IsError = true;
                    break;
                case "10005":
                    msg.ErrCode = "10005";
                    msg.ErrMsg = "超出数字最小值--请检查传入参数是否小于优购要求的最小值";
                    msg.IsError = true;
                    break;
                case "10006":
                    msg.ErrCode = "10006";
                    msg.ErrMsg = "超出数字最大值--请检查传入参数是否大于优购要求的最大值";
                    msg.IsError = true;
                    break;
                case "10007":
                    msg.ErrCode = "10007";
                    msg.ErrMsg = "空字符串--请检查传入参数是否为空";
                    msg.IsError = true;
                    break;
                case "10100":
                    msg.ErrCode = "10100";
                    msg.ErrMsg = "API app_version 无效--优购网API版本现在为1.0";
                    msg.IsError = true;
                    break;
                case "10101":
                    msg.ErrCode = "10101";
                    msg.ErrMsg = "API method 无效--请确传入的method 在优购提供的列表内";
                    msg.IsError = true;
                    break;
                case "10102":
                    msg.ErrCode = "10102";
                    msg.ErrMsg = "API timestamp 无效--传入的参数timestamp格式为yyyy-MM-dd HH:mm:ss，且与优购系统时间误差正负6分钟，例如：2012-03-25 20:00:00";
                    msg.IsError = true;
                    break;
                case "10103":
                    msg.ErrCode = "10103";
                    msg.ErrMsg = "API sign 无效 可能是填写的错误的APP_KEY信息，例如：将测试环境APP_KEY信息填写至正式环境，具体签名算法请见：http://open.yougou.com";
                    msg.IsError = true;
                    break;
                case "10104":
                    msg.ErrCode = "10104";
                    msg.ErrMsg = "API sign_method 无效--优购网只支持MD5、SHA-1两种签名方法";
                    msg.IsError = true;
                    break;
                case "10105":
                    msg.ErrCode = "10105";
                    msg.ErrMsg = "API app_key 无效--请确认您正在使用的APP_KEY是否为优购网分发给您的";
                    msg.IsError = true;
                    break;
                case "10106":
                    msg.ErrCode = "10106";
                    msg.ErrMsg = "API app_key 禁用--您的APP_KEY被优购禁用，详细情况请联系优购系统支持人员";
                    msg.IsError = true;
                    break;
                case "10107":
                    msg.ErrCode = "10107";
                    msg.ErrMsg = "API page_index/page_size 无效--请确认您调用分页接口时是否提供了必需的页索引、页大小参数";
                    msg.IsError = true;
                    break;
                case "10108":
                    msg.ErrCode = "10108";
                    msg.ErrMsg = "API 授权认证失败--请确认您调用的API接口是否在优购网给予的权限范围之内";
                    msg.IsError = true;
                    break;
                case "10109":
                    msg.ErrCode = "10109";
                    msg.ErrMsg = "API timestamp 误差范围超出--请确认传入的timestamp是否与优购时间误差范围超出6分钟，优购时间可通过yougou.time.get获取";
                    msg.IsError = true;
                    break;
                case "11005":
                    msg.ErrCode = "11005";
                    msg.ErrMsg = "参数组长度不匹配--请确认参数组长度是否一致，有效格式如：参数A与参数B是一组，参数A=[1,2,3]、参数B=[3,2,1]";
                    msg.IsError = true;
                    break;
                // An unknown code is replaced by "99999", so the original value is not kept;
                // "404", for example, comes back as 99999 with 未知错误.
                default:
                    msg.ErrCode = "99999";
                    msg.ErrMsg = "未知错误";
                    msg.IsError = true;
                    break;

            }
            return msg;
        }
    }
	/// <summary>
	/// GetErrMsg never sets ReturnStr, so it stays null unless a caller assigns it.
	/// </summary>
	public class err
    {
        public bool IsError;
        public string ErrCode;
        public string ErrMsg;
        public string ReturnStr;
    }
	/// <summary>
	/// Nothing can change either value after construction, so each instance keeps the key and value
	/// it was built with.
	/// </summary>
	public class FormField
    {
        /// <summary>
        /// 构造
        /// </summary>
        public FormField()
        {
        }


        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public FormField(string key, string value)
        {
            // The parameterless constructor leaves both key and value null, and the getters then
            // return null.
            _key = key;
            _value = value;
        }


        private string _key;
        /// <summary>
        /// 获取表单域KEY
        /// </summary>
        /// <returns>表单域KEY</returns>
        public string getKey()
        {
            return _key;
        }


        private string _value;
        /// <summary>
        /// 获取表单域VALUE
        /// </summary>
        /// <returns>表单域VALUE</returns>
        public string getValue()
        {
            return _value;
        }

    }
}
