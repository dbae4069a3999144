// Stand-in for org.pdfbox.util.PDFTextStripper of PDFBox: the text of every page of a document,
// in page order, one line per text line of the page.
using System.Text;
using org.pdfbox.pdmodel;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace org.pdfbox.util
{
    public class PDFTextStripper
    {
        public string getText(PDDocument document)
        {
            StringBuilder text = new StringBuilder();
            foreach (Page page in document.Document.GetPages())
            {
                text.Append(ContentOrderTextExtractor.GetText(page));
                text.Append("\n");
            }
            return text.ToString();
        }
    }
}
