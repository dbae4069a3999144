// Stand-in for Microsoft.Office.Interop.Excel (Workbooks, Workbook, Sheets) of Microsoft Excel's
// COM automation: workbooks held in memory; Open reads a CSV file into one sheet, Save/SaveAs
// write the active sheet as a CSV file.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    public class Workbooks
    {
        private readonly Application application;
        private readonly List<Workbook> list = new List<Workbook>();

        internal Workbooks(Application application)
        {
            this.application = application;
        }

        internal Workbook Active
        {
            get { return list[list.Count - 1]; }
        }

        public Workbook Add(object Template = null)
        {
            Workbook workbook = new Workbook(application, "Book" + (list.Count + 1));
            workbook.Worksheets.Add();
            list.Add(workbook);
            return workbook;
        }

        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null, object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null, object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            string path = Path.GetFullPath(Filename);
            Workbook workbook = new Workbook(application, Path.GetFileName(path));
            workbook.FullName = path;
            Worksheet sheet = (Worksheet)workbook.Worksheets.Add();
            sheet.Name = Path.GetFileNameWithoutExtension(path);
            sheet.Load(path);
            list.Add(workbook);
            return workbook;
        }

        public void Close()
        {
            list.Clear();
        }

        internal void Remove(Workbook workbook)
        {
            list.Remove(workbook);
        }
    }

    public class Workbook
    {
        private readonly Application application;
        private readonly Sheets sheets;

        internal Workbook(Application application, string name)
        {
            this.application = application;
            Name = name;
            sheets = new Sheets(this);
        }

        internal string Name { get; private set; }

        internal string FullName { get; set; }

        public Application Application
        {
            get { return application; }
        }

        public Sheets Worksheets
        {
            get { return sheets; }
        }

        public object ActiveSheet
        {
            get { return sheets.Active; }
        }

        public bool Saved { get; set; }

        public void Save()
        {
            string path = FullName ?? Path.GetFullPath(Name + ".csv");
            sheets.Active.Write(path);
            FullName = path;
            Saved = true;
        }

        public void SaveAs(object Filename = null, object FileFormat = null, object Password = null, object WriteResPassword = null, object ReadOnlyRecommended = null, object CreateBackup = null, object AccessMode = null, object ConflictResolution = null, object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null, object Local = null)
        {
            string path = Path.GetFullPath(Convert.ToString(Filename));
            sheets.Active.Write(path);
            FullName = path;
            Name = Path.GetFileName(path);
            Saved = true;
        }

        /// <summary>
        /// Writes the active sheet to the file; the workbook keeps its own name and path.
        /// </summary>
        public void SaveCopyAs(object Filename)
        {
            sheets.Active.Write(Path.GetFullPath(Convert.ToString(Filename)));
        }

        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            if (SaveChanges is bool && (bool)SaveChanges)
            {
                if (Filename is string)
                {
                    SaveAs(Filename);
                }
                else
                {
                    Save();
                }
            }
            application.Workbooks.Remove(this);
        }
    }

    public class Sheets
    {
        private readonly Workbook workbook;
        private readonly List<Worksheet> list = new List<Worksheet>();

        internal Sheets(Workbook workbook)
        {
            this.workbook = workbook;
        }

        internal Worksheet Active { get; set; }

        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// A sheet by its number (from 1) or its name.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public object this[object Index]
        {
            get { return get_Item(Index); }
        }

        public object get_Item(object Index)
        {
            string name = Index as string;
            if (name != null)
            {
                return list.Find(s => s.Name == name);
            }
            return list[Convert.ToInt32(Index) - 1];
        }

        /// <summary>
        /// A new sheet after the given one (else before the given one, else at the end).
        /// </summary>
        public object Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            Worksheet sheet = new Worksheet(workbook, "Sheet" + (list.Count + 1));
            if (After is Worksheet)
            {
                list.Insert(list.IndexOf((Worksheet)After) + 1, sheet);
            }
            else if (Before is Worksheet)
            {
                list.Insert(list.IndexOf((Worksheet)Before), sheet);
            }
            else
            {
                list.Add(sheet);
            }
            if (Active == null)
            {
                Active = sheet;
            }
            return sheet;
        }
    }
}
