/*
 * Data holder for one attribute entry returned by a Lazada attribute query: its type, input kind,
 * mandatory flag, labels and plain string options.
 */
using System.Collections.Generic;

namespace UnionMallSync.Lazada.bean
{
    /// <summary>
    /// 获取产品属性返回的body属性
    /// </summary>
    public class AttributeBody
    {
        public string attributeType { get; set; }
        public string inputType { get; set; }
        public int isMandatory { get; set; }
        public string label { get; set; }
        public string name { get; set; }
        public List<string> options { get; set; }
    }
}
