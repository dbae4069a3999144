// Stand-in for Microsoft.Office.Interop.Excel (_Application, Application, ApplicationClass) of
// Microsoft Excel's COM automation. Excel is a host program that can't run here: this
// application keeps its workbooks in memory and saves and opens them as CSV files.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public interface _Application
    {
        Workbooks Workbooks { get; }

        bool Visible { get; set; }

        bool DisplayAlerts { get; set; }

        bool UserControl { get; set; }

        void Quit();
    }

    /// <summary>
    /// An interface as in the interop assembly, so that new Application() makes an
    /// ApplicationClass.
    /// </summary>
    [ComImport, Guid("000208D5-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass))]
    public interface Application : _Application
    {
        Application Application { get; }

        /// <summary>
        /// The cells of the active sheet of the workbook added or opened last.
        /// </summary>
        Range Cells { get; }

        bool AlertBeforeOverwriting { get; set; }
    }

    public class ApplicationClass : Application
    {
        private readonly Workbooks workbooks;

        public ApplicationClass()
        {
            workbooks = new Workbooks(this);
        }

        public Application Application
        {
            get { return this; }
        }

        public Workbooks Workbooks
        {
            get { return workbooks; }
        }

        public Range Cells
        {
            get { return ((Worksheet)workbooks.Active.ActiveSheet).Cells; }
        }

        public bool Visible { get; set; }

        public bool DisplayAlerts { get; set; }

        public bool UserControl { get; set; }

        public bool AlertBeforeOverwriting { get; set; }

        public void Quit()
        {
            workbooks.Close();
        }
    }

    public enum XlWBATemplate
    {
        xlWBATWorksheet = -4167
    }

    public enum XlHAlign
    {
        xlHAlignCenter = -4108,
        xlHAlignLeft = -4131
    }

    public enum XlVAlign
    {
        xlVAlignCenter = -4108
    }
}
