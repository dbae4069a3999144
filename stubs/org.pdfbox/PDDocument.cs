// Stand-in for org.pdfbox.pdmodel.PDDocument of PDFBox: a PDF file loaded from disk; the served
// PdfPig package parses it.
using UglyToad.PdfPig;

namespace org.pdfbox.pdmodel
{
    public class PDDocument
    {
        private PDDocument(PdfDocument document)
        {
            Document = document;
        }

        internal PdfDocument Document { get; private set; }

        public static PDDocument load(string fileName)
        {
            return new PDDocument(PdfDocument.Open(fileName));
        }
    }
}
