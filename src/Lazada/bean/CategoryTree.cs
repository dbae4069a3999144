/*
 * Maps the Lazada category tree JSON. The top-level SuccessResponse carries a Head plus a Body
 * list of ChildrenItem nodes. Each node holds its own children list of the same type, so Json.NET
 * builds the whole nested tree in one deserialization pass.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace UnionMallSync.Lazada.bean
{
    public class CategoryTree
    { 
         /// <summary>
         /// Binds the JSON key SuccessResponse to this property explicitly.
         /// </summary>
         [JsonProperty(PropertyName = "SuccessResponse")]
         public LazadaSuccessResponse SuccessResponse { get; set; }
        public class Head
        {
            public string RequestAction { get; set; }
            public string RequestId { get; set; }
            public string ResponseType { get; set; }
            public string Timestamp { get; set; }
        }

        public class ChildrenItem
        {
            public int categoryId { get; set; }
            public List<ChildrenItem> children { get; set; }
            public bool leaf { get; set; }
            public string name { get; set; }
            public bool var { get; set; }
            public override string ToString()
            {
                int cnt = 0;
                if (children != null)
                {
                    cnt = children.Count;
                }

                // Only id and name appear in the text; for example, id 10 named Shirts gives
                // "categoryId=10  name=Shirts".
                return "categoryId="+ categoryId + "  name=" + name ;
            }
        }
        public class LazadaSuccessResponse
        { 
            public Head Head { get; set; }
            public List<ChildrenItem> Body { get; set; }
        }
    }
}
