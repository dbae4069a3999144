/*
 * Holds one name and value pair passed as a Dangdang API parameter.
 */
namespace UnionMallSync.DangDang
{
    /// <summary>
    /// 当当接口参数(名称,值)
    /// </summary>
    public class DangDangFiled
    {
        public string Key;
        public string Value;
        public DangDangFiled(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }
    }
}
