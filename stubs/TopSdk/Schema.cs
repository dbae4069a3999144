// Stands in for Taobao's .NET SDK (Top.Schema): the field XML of Tmall's schema APIs
// (<itemRule><field id name type>...</field></itemRule>), read into fields and written back
// with their values as <itemParam>.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Top.Schema.Enums;
using Top.Schema.Factory;
using Top.Schema.Fields;
using Top.Schema.Options;
using Top.Schema.Rules;
using Top.Schema.Values;

namespace Top.Schema.Enums
{
    public enum FieldTypeEnum
    {
        INPUT, MULTIINPUT, SINGLECHECK, MULTICHECK, COMPLEX, MULTICOMPLEX, LABEL
    }
}

namespace Top.Schema.Values
{
    /// <summary>
    /// 单选/多选字段的一个值
    /// </summary>
    public class Value
    {
        internal string value;

        public Value(string value)
        {
            this.value = value;
        }
    }

    /// <summary>
    /// 复合字段的值：子字段 id -> 带值的子字段
    /// </summary>
    public class ComplexValue
    {
        internal IDictionary<string, Field> fields = new Dictionary<string, Field>();

        public ICollection<string> GetFieldKeySet()
        {
            return fields.Keys;
        }

        public void SetInputFieldValue(string fieldId, string value)
        {
            InputField f = new InputField();
            f.Id = fieldId;
            f.Value = value;
            fields[fieldId] = f;
        }

        public void SetSingleCheckFieldValue(string fieldId, Value value)
        {
            SingleCheckField f = new SingleCheckField();
            f.Id = fieldId;
            f.SetValue(value == null ? null : value.value);
            fields[fieldId] = f;
        }

        public void SetMultiCheckFieldValues(string fieldId, List<Value> values)
        {
            MultiCheckField f = new MultiCheckField();
            f.Id = fieldId;
            f.SetValues(values);
            fields[fieldId] = f;
        }

        public void SetComplexFieldValue(string fieldId, ComplexValue value)
        {
            ComplexField f = new ComplexField();
            f.Id = fieldId;
            f.SetComplexValue(value);
            fields[fieldId] = f;
        }

        public void SetMultiComplexFieldValues(string fieldId, List<ComplexValue> values)
        {
            MultiComplexField f = new MultiComplexField();
            f.Id = fieldId;
            f.SetComplexValues(values);
            fields[fieldId] = f;
        }

        public ComplexValue GetComplexFieldValue(string fieldId)
        {
            Field f;
            if (!fields.TryGetValue(fieldId, out f) || !(f is ComplexField)) return null;
            return ((ComplexField)f).complexValue;
        }
    }
}

namespace Top.Schema.Options
{
    public class Option
    {
        private string displayName;

        public string Value { get; set; }

        public string DisplayName()
        {
            return displayName;
        }

        public string GetDisplayName()
        {
            return displayName;
        }

        public void SetDisplayName(string displayName)
        {
            this.displayName = displayName;
        }
    }
}

namespace Top.Schema.Rules
{
    public class Rule
    {
        public string Name { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// 规则生效的条件（depend-group），没有时为 null
        /// </summary>
        public DependGroup DependGroup { get; set; }
    }

    /// <summary>
    /// 规则的依赖条件组：&lt;depend-group operator&gt; 下的 depend-express
    /// </summary>
    public class DependGroup
    {
        internal List<DependExpress> expresses = new List<DependExpress>();

        public List<DependExpress> GetDependExpressList()
        {
            return expresses;
        }
    }

    /// <summary>
    /// 一个依赖条件：字段 fieldId 与值 value
    /// </summary>
    public class DependExpress
    {
        public string FieldId { get; set; }

        public string Value { get; set; }
    }
}

namespace Top.Schema.Fields
{
    public abstract class Field
    {
        internal List<Rule> rules = new List<Rule>();

        public string Id { get; set; }

        public string Name { get; set; }

        public FieldTypeEnum Type { get; protected set; }

        public List<Rule> GetRules()
        {
            return rules;
        }

        /// <summary>
        /// 读 default-value(s) / default-complex-values
        /// </summary>
        internal virtual void ReadDefaults(XElement e)
        {
        }

        /// <summary>
        /// 写本字段的值（field 元素的内容）
        /// </summary>
        internal virtual void WriteValue(XElement e)
        {
        }

        internal static string Text(XElement e)
        {
            return e == null ? null : e.Value;
        }

        internal static List<string> Texts(XElement e, string name)
        {
            return e == null ? new List<string>() : e.Elements(name).Select(x => x.Value).ToList();
        }
    }

    public class InputField : Field
    {
        private string defaultValue;

        public InputField()
        {
            Type = FieldTypeEnum.INPUT;
        }

        public string Value { get; set; }

        public string GetDefaultValue()
        {
            return defaultValue;
        }

        internal override void ReadDefaults(XElement e)
        {
            defaultValue = Text(e.Element("default-value"));
            Value = Text(e.Element("value"));
        }

        internal override void WriteValue(XElement e)
        {
            if (Value != null) e.Add(new XElement("value", Value));
        }
    }

    /// <summary>
    /// Unlike the SDK's MultiInputField, which has methods to add and set values and to read
    /// default values, this stub has no setter and reads no defaults. Its values list therefore
    /// stays empty, and WriteValue never writes a values element for it.
    /// </summary>
    public class MultiInputField : Field
    {
        private List<string> values = new List<string>();

        public MultiInputField()
        {
            Type = FieldTypeEnum.MULTIINPUT;
        }

        internal override void WriteValue(XElement e)
        {
            if (values.Count > 0) e.Add(new XElement("values", values.Select(v => new XElement("value", v))));
        }
    }

    public class LabelField : Field
    {
        public LabelField()
        {
            Type = FieldTypeEnum.LABEL;
        }
    }

    public abstract class OptionsField : Field
    {
        internal List<Option> options = new List<Option>();

        public List<Option> GetOptions()
        {
            return options;
        }
    }

    public class SingleCheckField : OptionsField
    {
        private string value;
        private string defaultValue;

        public SingleCheckField()
        {
            Type = FieldTypeEnum.SINGLECHECK;
        }

        public void SetValue(string value)
        {
            this.value = value;
        }

        public string GetDefaultValue()
        {
            return defaultValue;
        }

        internal override void ReadDefaults(XElement e)
        {
            defaultValue = Text(e.Element("default-value"));
        }

        internal override void WriteValue(XElement e)
        {
            if (value != null) e.Add(new XElement("value", value));
        }
    }

    public class MultiCheckField : OptionsField
    {
        private List<string> values = new List<string>();
        private List<string> defaultValues = new List<string>();

        public MultiCheckField()
        {
            Type = FieldTypeEnum.MULTICHECK;
        }

        public void AddValue(string value)
        {
            values.Add(value);
        }

        public void SetValues(List<Value> values)
        {
            this.values = values.Select(v => v.value).ToList();
        }

        public List<string> GetDefaultValues()
        {
            return defaultValues;
        }

        public List<Value> GetDefaultValuesDO()
        {
            return defaultValues.Select(v => new Value(v)).ToList();
        }

        internal override void ReadDefaults(XElement e)
        {
            defaultValues = Texts(e.Element("default-values"), "default-value");
        }

        internal override void WriteValue(XElement e)
        {
            if (values.Count > 0) e.Add(new XElement("values", values.Select(v => new XElement("value", v))));
        }
    }

    public class ComplexField : Field
    {
        internal List<Field> fields = new List<Field>();
        internal ComplexValue complexValue;
        private ComplexValue defaultComplexValue;

        public ComplexField()
        {
            Type = FieldTypeEnum.COMPLEX;
        }

        public List<Field> GetFieldList()
        {
            return fields;
        }

        public IDictionary<string, Field> GetFieldMap()
        {
            return SchemaReader.ToMap(fields);
        }

        public void SetComplexValue(ComplexValue value)
        {
            complexValue = value;
        }

        public ComplexValue GetDefaultComplexValue()
        {
            return defaultComplexValue;
        }

        internal override void ReadDefaults(XElement e)
        {
            XElement d = e.Element("default-complex-values");
            if (d != null) defaultComplexValue = SchemaReader.ReadComplexValue(d);
        }

        internal override void WriteValue(XElement e)
        {
            if (complexValue != null) e.Add(SchemaWriter.WriteComplexValue(complexValue));
        }
    }

    public class MultiComplexField : Field
    {
        internal List<Field> fields = new List<Field>();
        private List<ComplexValue> complexValues = new List<ComplexValue>();
        private List<ComplexValue> defaultComplexValues = new List<ComplexValue>();

        public MultiComplexField()
        {
            Type = FieldTypeEnum.MULTICOMPLEX;
        }

        public List<Field> GetFieldList()
        {
            return fields;
        }

        public IDictionary<string, Field> getFieldMap()
        {
            return SchemaReader.ToMap(fields);
        }

        public void AddComplexValue(ComplexValue value)
        {
            complexValues.Add(value);
        }

        public void SetComplexValues(List<ComplexValue> values)
        {
            complexValues = values;
        }

        public List<ComplexValue> GetDefaultComplexValues()
        {
            return defaultComplexValues;
        }

        internal override void ReadDefaults(XElement e)
        {
            defaultComplexValues = e.Elements("default-complex-values").Select(SchemaReader.ReadComplexValue).ToList();
        }

        internal override void WriteValue(XElement e)
        {
            foreach (ComplexValue cv in complexValues) e.Add(SchemaWriter.WriteComplexValue(cv));
        }
    }
}

namespace Top.Schema.Factory
{
    /// <summary>
    /// 读规则 XML：根元素下的 field 元素
    /// </summary>
    public static class SchemaReader
    {
        public static List<Field> ReadXmlForList(string xml)
        {
            return XElement.Parse(xml).Elements("field").Select(ReadField).ToList();
        }

        public static IDictionary<string, Field> ReadXmlForMap(string xml)
        {
            return ToMap(ReadXmlForList(xml));
        }

        internal static IDictionary<string, Field> ToMap(List<Field> fields)
        {
            IDictionary<string, Field> map = new Dictionary<string, Field>();
            foreach (Field f in fields) map[f.Id] = f;
            return map;
        }

        internal static Field ReadField(XElement e)
        {
            Field f;
            switch ((string)e.Attribute("type"))
            {
                case "input": f = new InputField(); break;
                case "multiInput": f = new MultiInputField(); break;
                case "singleCheck": f = new SingleCheckField(); break;
                case "multiCheck": f = new MultiCheckField(); break;
                case "complex": f = new ComplexField(); break;
                case "multiComplex": f = new MultiComplexField(); break;
                case "label": f = new LabelField(); break;
                default: throw new FormatException("unknown field type: " + (string)e.Attribute("type"));
            }
            f.Id = (string)e.Attribute("id");
            f.Name = (string)e.Attribute("name");
            XElement rules = e.Element("rules");
            if (rules != null)
            {
                f.rules = rules.Elements("rule").Select(r => new Rule { Name = (string)r.Attribute("name"), Value = (string)r.Attribute("value"), DependGroup = ReadDependGroup(r.Element("depend-group")) }).ToList();
            }
            OptionsField of = f as OptionsField;
            XElement options = e.Element("options");
            if (of != null && options != null)
            {
                foreach (XElement o in options.Elements("option"))
                {
                    Option op = new Option();
                    op.Value = (string)o.Attribute("value");
                    op.SetDisplayName((string)o.Attribute("displayName"));
                    of.options.Add(op);
                }
            }
            XElement sub = e.Element("fields");
            if (sub != null)
            {
                List<Field> children = sub.Elements("field").Select(ReadField).ToList();
                if (f is ComplexField) ((ComplexField)f).fields = children;
                if (f is MultiComplexField) ((MultiComplexField)f).fields = children;
            }
            f.ReadDefaults(e);
            return f;
        }

        /// <summary>
        /// 读规则的 depend-group 及其 depend-express
        /// </summary>
        internal static DependGroup ReadDependGroup(XElement e)
        {
            if (e == null) return null;
            DependGroup g = new DependGroup();
            g.expresses = e.Elements("depend-express").Select(d => new DependExpress { FieldId = (string)d.Attribute("fieldId"), Value = (string)d.Attribute("value") }).ToList();
            return g;
        }

        /// <summary>
        /// 读 default-complex-values 下各子字段的值
        /// </summary>
        internal static ComplexValue ReadComplexValue(XElement e)
        {
            ComplexValue cv = new ComplexValue();
            foreach (XElement fe in e.Elements("field"))
            {
                string id = (string)fe.Attribute("id");
                switch ((string)fe.Attribute("type"))
                {
                    case "input":
                        cv.SetInputFieldValue(id, Field.Text(fe.Element("value")));
                        break;
                    case "singleCheck":
                        cv.SetSingleCheckFieldValue(id, new Value(Field.Text(fe.Element("value"))));
                        break;
                    case "multiCheck":
                        cv.SetMultiCheckFieldValues(id, Field.Texts(fe.Element("values"), "value").Select(v => new Value(v)).ToList());
                        break;
                    case "complex":
                        XElement c = fe.Element("complex-values");
                        cv.SetComplexFieldValue(id, c == null ? new ComplexValue() : ReadComplexValue(c));
                        break;
                    case "multiComplex":
                        cv.SetMultiComplexFieldValues(id, fe.Elements("complex-values").Select(ReadComplexValue).ToList());
                        break;
                }
            }
            return cv;
        }
    }

    /// <summary>
    /// 写参数 XML：&lt;itemParam&gt; 下每个字段及其值
    /// </summary>
    public static class SchemaWriter
    {
        public static string WriteParamXmlString(List<Field> fields)
        {
            return new XElement("itemParam", fields.Select(WriteField)).ToString(SaveOptions.DisableFormatting);
        }

        internal static XElement WriteField(Field f)
        {
            XElement e = new XElement("field", new XAttribute("id", f.Id ?? ""), new XAttribute("type", TypeName(f.Type)));
            if (f.Name != null) e.SetAttributeValue("name", f.Name);
            f.WriteValue(e);
            return e;
        }

        internal static XElement WriteComplexValue(ComplexValue cv)
        {
            return new XElement("complex-values", cv.fields.Values.Select(WriteField));
        }

        private static string TypeName(FieldTypeEnum type)
        {
            switch (type)
            {
                case FieldTypeEnum.INPUT: return "input";
                case FieldTypeEnum.MULTIINPUT: return "multiInput";
                case FieldTypeEnum.SINGLECHECK: return "singleCheck";
                case FieldTypeEnum.MULTICHECK: return "multiCheck";
                case FieldTypeEnum.COMPLEX: return "complex";
                case FieldTypeEnum.MULTICOMPLEX: return "multiComplex";
                default: return "label";
            }
        }
    }
}
