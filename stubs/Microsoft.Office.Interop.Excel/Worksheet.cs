// Stand-in for Microsoft.Office.Interop.Excel.Worksheet of Microsoft Excel's COM automation: the
// cells of one sheet, kept in memory, written to and read from a CSV file (RFC 4180, UTF-8).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Microsoft.Office.Interop.Excel
{
    public class Worksheet
    {
        internal const int MaxRows = 1048576;
        internal const int MaxColumns = 16384;

        private readonly Workbook workbook;
        private readonly Dictionary<long, object> cells = new Dictionary<long, object>();
        private readonly Dictionary<int, double> columnWidths = new Dictionary<int, double>();
        private readonly Dictionary<int, double> rowHeights = new Dictionary<int, double>();
        private readonly Shapes shapes = new Shapes();

        internal Worksheet(Workbook workbook, string name)
        {
            this.workbook = workbook;
            Name = name;
        }

        public string Name { get; set; }

        public Application Application
        {
            get { return workbook.Application; }
        }

        /// <summary>
        /// The workbook that holds the sheet.
        /// </summary>
        public object Parent
        {
            get { return workbook; }
        }

        public Shapes Shapes
        {
            get { return shapes; }
        }

        public Range Cells
        {
            get { return new XlRange(this, 1, 1, MaxRows, MaxColumns, XlRange.Kind.Cells); }
        }

        public Range Rows
        {
            get { return new XlRange(this, 1, 1, MaxRows, MaxColumns, XlRange.Kind.Rows); }
        }

        /// <summary>
        /// From the first to the last row and column that hold a value (A1 on an empty sheet).
        /// </summary>
        public Range UsedRange
        {
            get
            {
                if (cells.Count == 0)
                {
                    return new XlRange(this, 1, 1, 1, 1, XlRange.Kind.Cells);
                }
                int r1 = int.MaxValue, c1 = int.MaxValue, r2 = 0, c2 = 0;
                foreach (long key in cells.Keys)
                {
                    int r = (int)(key / (MaxColumns + 1));
                    int c = (int)(key % (MaxColumns + 1));
                    r1 = Math.Min(r1, r);
                    c1 = Math.Min(c1, c);
                    r2 = Math.Max(r2, r);
                    c2 = Math.Max(c2, c);
                }
                return new XlRange(this, r1, c1, r2, c2, XlRange.Kind.Cells);
            }
        }

        public Range get_Range(object Cell1, object Cell2 = null)
        {
            return Cells[Cell1, Cell2];
        }

        public object Select(object Replace = null)
        {
            workbook.Worksheets.Active = this;
            return true;
        }

        /// <summary>
        /// FileFormat and every argument after Filename are ignored in this stub, which always
        /// writes the sheet as UTF-8 CSV, while Excel saves in the format that FileFormat names.
        /// </summary>
        public void SaveAs(string Filename, object FileFormat = null, object Password = null, object WriteResPassword = null, object ReadOnlyRecommended = null, object CreateBackup = null, object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null, object Local = null)
        {
            // The workbook is then saved under this file, as a later Save shows.
            Write(Path.GetFullPath(Filename));
            workbook.FullName = Path.GetFullPath(Filename);
        }

        internal object GetValue(int row, int column)
        {
            object value;
            cells.TryGetValue(Key(row, column), out value);
            return value;
        }

        internal void SetValue(int row, int column, object value)
        {
            if (value == null || (value is string && ((string)value).Length == 0))
            {
                cells.Remove(Key(row, column));
            }
            else
            {
                cells[Key(row, column)] = value;
            }
        }

        internal double GetColumnWidth(int column)
        {
            double width;
            return columnWidths.TryGetValue(column, out width) ? width : 8.43;
        }

        internal void SetColumnWidth(int column, double width)
        {
            columnWidths[column] = width;
        }

        internal double GetRowHeight(int row)
        {
            double height;
            return rowHeights.TryGetValue(row, out height) ? height : 15;
        }

        internal void SetRowHeight(int row, double height)
        {
            rowHeights[row] = height;
        }

        internal void Write(string path)
        {
            int rows = 0, columns = 0;
            foreach (long key in cells.Keys)
            {
                rows = Math.Max(rows, (int)(key / (MaxColumns + 1)));
                columns = Math.Max(columns, (int)(key % (MaxColumns + 1)));
            }
            StringBuilder csv = new StringBuilder();
            for (int r = 1; r <= rows; r++)
            {
                for (int c = 1; c <= columns; c++)
                {
                    if (c > 1)
                    {
                        csv.Append(',');
                    }
                    string text = Format(GetValue(r, c));
                    if (text.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0)
                    {
                        text = "\"" + text.Replace("\"", "\"\"") + "\"";
                    }
                    csv.Append(text);
                }
                csv.Append("\r\n");
            }
            File.WriteAllText(path, csv.ToString(), new UTF8Encoding(true));
        }

        /// <summary>
        /// Every field is stored as a string in this stub, so a number or date read back is text,
        /// whereas Excel, opening a CSV, turns such fields into numbers and dates.
        /// </summary>
        internal void Load(string path)
        {
            string text = File.ReadAllText(path, Encoding.UTF8);
            int row = 1, column = 1, i = 0;
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            while (i < text.Length)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (ch == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(ch);
                    }
                }
                else if (ch == '"')
                {
                    quoted = true;
                }
                else if (ch == ',')
                {
                    SetValue(row, column++, field.ToString());
                    field.Length = 0;
                }
                else if (ch == '\r' || ch == '\n')
                {
                    SetValue(row++, column, field.ToString());
                    field.Length = 0;
                    column = 1;
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                }
                else
                {
                    field.Append(ch);
                }
                i++;
            }
            if (field.Length > 0 || column > 1)
            {
                SetValue(row, column, field.ToString());
            }
        }

        internal static string Format(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            if (value is bool)
            {
                return (bool)value ? "TRUE" : "FALSE";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static long Key(int row, int column)
        {
            return (long)row * (MaxColumns + 1) + column;
        }
    }
}
