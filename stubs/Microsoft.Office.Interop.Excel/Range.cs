// Stand-in for Microsoft.Office.Interop.Excel.Range (and its Interior, Font) of Microsoft
// Excel's COM automation: a block of cells of a sheet kept in memory. Values are read and written
// for real; column widths and row heights are kept on the sheet (they place its pictures); the
// other formatting (colours, fonts, alignment) is kept on the range object only, since a CSV file
// carries none.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    public partial interface Range
    {
        /// <summary>
        /// Cells[row, column] (from 1, relative to the range), Rows[row], Columns[column], or an
        /// address: Range["A1:C3"], Range["A1", "C3"].
        /// </summary>
        dynamic this[object RowIndex, object ColumnIndex = null] { get; set; }

        Range Range { get; }

        Range Cells { get; }

        Range Rows { get; }

        Range Columns { get; }

        Range EntireColumn { get; }

        int Count { get; }

        dynamic Value2 { get; set; }

        dynamic Text { get; }

        dynamic NumberFormat { get; set; }

        dynamic NumberFormatLocal { get; set; }

        dynamic HorizontalAlignment { get; set; }

        dynamic VerticalAlignment { get; set; }

        dynamic MergeCells { get; set; }

        dynamic ColumnWidth { get; set; }

        dynamic RowHeight { get; set; }

        Interior Interior { get; }

        Font Font { get; }

        object AutoFit();

        void Merge(object Across = null);

        object ClearContents();

        /// <summary>
        /// Distance in points from the sheet's left edge (Top: from its top edge).
        /// </summary>
        dynamic Left { get; }

        dynamic Top { get; }
    }

    public class Interior
    {
        public dynamic ColorIndex { get; set; }
    }

    public class Font
    {
        public dynamic Bold { get; set; }

        public dynamic Size { get; set; }

        public dynamic Name { get; set; }
    }

    /// <summary>
    /// The implementation of Range (public, so that calls through dynamic reach it).
    /// </summary>
    public partial class XlRange : Range
    {
        internal enum Kind { Cells, Rows, Columns }

        private static readonly Regex CellAddress = new Regex(@"^\$?([A-Za-z]+)\$?(\d+)$");

        private readonly Worksheet sheet;
        private readonly int r1, c1, r2, c2;
        private readonly Kind kind;
        private readonly Interior interior = new Interior();
        private readonly Font font = new Font();

        internal XlRange(Worksheet sheet, int r1, int c1, int r2, int c2, Kind kind)
        {
            this.sheet = sheet;
            this.r1 = r1;
            this.c1 = c1;
            this.r2 = r2;
            this.c2 = c2;
            this.kind = kind;
        }

        public dynamic this[object RowIndex, object ColumnIndex = null]
        {
            get { return At(RowIndex, ColumnIndex); }
            set
            {
                Range target = At(RowIndex, ColumnIndex);
                Range source = value as Range;
                target.Value2 = source != null ? source.Value2 : value;
            }
        }

        private Range At(object rowIndex, object columnIndex)
        {
            if (rowIndex is string || rowIndex is XlRange)
            {
                int[] a = Corners(rowIndex);
                int[] b = Given(columnIndex) ? Corners(columnIndex) : a;
                return new XlRange(sheet, Math.Min(a[0], b[0]), Math.Min(a[1], b[1]), Math.Max(a[2], b[2]), Math.Max(a[3], b[3]), Kind.Cells);
            }
            int index = Convert.ToInt32(rowIndex);
            if (kind == Kind.Rows && !Given(columnIndex))
            {
                return new XlRange(sheet, r1 + index - 1, c1, r1 + index - 1, c2, Kind.Cells);
            }
            if (kind == Kind.Columns && !Given(columnIndex))
            {
                return new XlRange(sheet, r1, c1 + index - 1, r2, c1 + index - 1, Kind.Cells);
            }
            if (!Given(columnIndex))
            {
                int width = c2 - c1 + 1;
                return new XlRange(sheet, r1 + (index - 1) / width, c1 + (index - 1) % width, r1 + (index - 1) / width, c1 + (index - 1) % width, Kind.Cells);
            }
            int row = r1 + index - 1;
            int column = c1 + Convert.ToInt32(columnIndex) - 1;
            return new XlRange(sheet, row, column, row, column, Kind.Cells);
        }

        private static bool Given(object index)
        {
            return index != null && !(index is System.Reflection.Missing);
        }

        /// <summary>
        /// A range (a corner such as Cells[r, c]) or an address as first row, first column, last
        /// row, last column.
        /// </summary>
        private static int[] Corners(object cell)
        {
            XlRange range = cell as XlRange;
            return range != null ? new int[] { range.r1, range.c1, range.r2, range.c2 } : Parse((string)cell);
        }

        /// <summary>
        /// "B2" or "A1:C3" as first row, first column, last row, last column.
        /// </summary>
        private static int[] Parse(string address)
        {
            string[] parts = address.Split(':');
            int[] first = Cell(parts[0]);
            int[] last = parts.Length > 1 ? Cell(parts[1]) : first;
            return new int[] { first[0], first[1], last[0], last[1] };
        }

        private static int[] Cell(string address)
        {
            Match m = CellAddress.Match(address.Trim());
            int column = 0;
            foreach (char ch in m.Groups[1].Value.ToUpperInvariant())
            {
                column = column * 26 + (ch - 'A' + 1);
            }
            return new int[] { int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), column };
        }

        public Range Range
        {
            get { return new XlRange(sheet, 1, 1, Worksheet.MaxRows, Worksheet.MaxColumns, Kind.Cells); }
        }

        public Range Cells
        {
            get { return new XlRange(sheet, r1, c1, r2, c2, Kind.Cells); }
        }

        public Range Rows
        {
            get { return new XlRange(sheet, r1, c1, r2, c2, Kind.Rows); }
        }

        public Range Columns
        {
            get { return new XlRange(sheet, r1, c1, r2, c2, Kind.Columns); }
        }

        public Range EntireColumn
        {
            get { return new XlRange(sheet, 1, c1, Worksheet.MaxRows, c2, Kind.Columns); }
        }

        public int Count
        {
            get
            {
                if (kind == Kind.Rows)
                {
                    return r2 - r1 + 1;
                }
                if (kind == Kind.Columns)
                {
                    return c2 - c1 + 1;
                }
                return (r2 - r1 + 1) * (c2 - c1 + 1);
            }
        }

        /// <summary>
        /// One cell: its value. Several: an object[,] from 1 by 1. Setting an object[,] fills the
        /// cells from it; setting one value fills every cell of the range with it.
        /// </summary>
        public dynamic Value2
        {
            get
            {
                if (r1 == r2 && c1 == c2)
                {
                    return sheet.GetValue(r1, c1);
                }
                Array values = Array.CreateInstance(typeof(object), new int[] { r2 - r1 + 1, c2 - c1 + 1 }, new int[] { 1, 1 });
                for (int r = r1; r <= r2; r++)
                {
                    for (int c = c1; c <= c2; c++)
                    {
                        values.SetValue(sheet.GetValue(r, c), r - r1 + 1, c - c1 + 1);
                    }
                }
                return values;
            }
            set
            {
                object given = value;
                Array values = given as Array;
                if (values != null && values.Rank == 2)
                {
                    int lr = values.GetLowerBound(0), lc = values.GetLowerBound(1);
                    for (int r = 0; r < values.GetLength(0) && r1 + r <= r2; r++)
                    {
                        for (int c = 0; c < values.GetLength(1) && c1 + c <= c2; c++)
                        {
                            sheet.SetValue(r1 + r, c1 + c, values.GetValue(lr + r, lc + c));
                        }
                    }
                    return;
                }
                for (int r = r1; r <= r2; r++)
                {
                    for (int c = c1; c <= c2; c++)
                    {
                        sheet.SetValue(r, c, given);
                    }
                }
            }
        }

        public dynamic Text
        {
            get { return Worksheet.Format(sheet.GetValue(r1, c1)); }
        }

        public dynamic NumberFormat { get; set; }

        public dynamic NumberFormatLocal { get; set; }

        public dynamic HorizontalAlignment { get; set; }

        public dynamic VerticalAlignment { get; set; }

        public dynamic MergeCells { get; set; }

        public dynamic ColumnWidth
        {
            get { return sheet.GetColumnWidth(c1); }
            set
            {
                for (int c = c1; c <= c2; c++)
                {
                    sheet.SetColumnWidth(c, Convert.ToDouble(value));
                }
            }
        }

        public dynamic RowHeight
        {
            get { return sheet.GetRowHeight(r1); }
            set
            {
                for (int r = r1; r <= Math.Min(r2, r1 + 10000); r++)
                {
                    sheet.SetRowHeight(r, Convert.ToDouble(value));
                }
            }
        }

        public dynamic Left
        {
            get
            {
                double left = 0;
                for (int c = 1; c < c1; c++)
                {
                    left += sheet.GetColumnWidth(c) * 5.25 + 3.75;
                }
                return left;
            }
        }

        public dynamic Top
        {
            get
            {
                double top = 0;
                for (int r = 1; r < r1; r++)
                {
                    top += sheet.GetRowHeight(r);
                }
                return top;
            }
        }

        public Interior Interior
        {
            get { return interior; }
        }

        public Font Font
        {
            get { return font; }
        }

        public object AutoFit()
        {
            return true;
        }

        public void Merge(object Across = null)
        {
            MergeCells = true;
        }

        public object ClearContents()
        {
            for (int r = r1; r <= Math.Min(r2, Worksheet.MaxRows); r++)
            {
                for (int c = c1; c <= c2; c++)
                {
                    sheet.SetValue(r, c, null);
                }
            }
            return true;
        }
    }
}
