// Stand-in for Microsoft.Office.Interop.Excel.Range (see Range.cs): Select, which makes the
// range's sheet the active one.
namespace Microsoft.Office.Interop.Excel
{
    public partial interface Range
    {
        object Select();
    }

    public partial class XlRange
    {
        public object Select()
        {
            return sheet.Select();
        }
    }
}
