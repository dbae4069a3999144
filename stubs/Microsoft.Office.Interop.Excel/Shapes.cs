// Stand-in for Microsoft.Office.Interop.Excel.Shapes (and Shape) of Microsoft Excel's COM
// automation, and for MsoTriState of the Office core library (office.dll): the pictures placed
// on a sheet, kept in memory (a CSV file carries none).
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoCTrue = 1,
        msoFalse = 0
    }
}

namespace Microsoft.Office.Interop.Excel
{
    public class Shape
    {
        public string FileName { get; internal set; }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }
    }

    public class Shapes
    {
        private readonly List<Shape> list = new List<Shape>();

        public Shape AddPicture(string Filename, Microsoft.Office.Core.MsoTriState LinkToFile, Microsoft.Office.Core.MsoTriState SaveWithDocument, float Left, float Top, float Width, float Height)
        {
            Shape shape = new Shape();
            shape.FileName = Filename;
            shape.Left = Left;
            shape.Top = Top;
            shape.Width = Width;
            shape.Height = Height;
            list.Add(shape);
            return shape;
        }
    }
}
