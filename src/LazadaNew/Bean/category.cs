/*
 * Field-only classes for a category tree and the attributes of each category; tree nodes nest
 * through children, and attributes list their allowed options by name.
 */
using System.Collections.Generic;

namespace UnionMallSync.LazadaNew.Bean
{
    public class CategoryOptions
    {
        public string name;
    }

    public class LazadaCategoryAttributes
    {
        public int is_sale_prop;
        public string name;
        public string input_type;
        public List<CategoryOptions> options;
        public int is_mandatory;
        public string attribute_type;
        public string label;
    }

    public class LazadaCategoryTree
    {
        public int category_id;
        /// <summary>
        /// The @ prefix lets the C# keyword serve as a field name; the name itself is var.
        /// </summary>
        public bool @var;
        public string name;
        public bool leaf;
        public List<LazadaCategoryTree> children;
    }
}
