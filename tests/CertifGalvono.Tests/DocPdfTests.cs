/*
 * Fills a field of Templates/Template.pdf with iTextSharp's PdfStamper, merges the result onto
 * Templates/Blank.pdf through DocPDF, then checks the page count and size and that the field text
 * reached a content stream. A second test checks the rectangle DocPDF gives for one field. The
 * templates are opened by paths relative to the working directory; outputs go to the temp folder.
 */
extern alias program;
using System;
using System.IO;
using System.Text;
using iTextSharp.text.pdf;
using program::CertifGalvono.ViewModel;
using Xunit;

namespace CertifGalvono.Tests
{
    /// <summary>
    /// The parts of DocPDF that need no WPF, on the shipped templates in the output folder.
    /// </summary>
    public class DocPdfTests
    {
        private static string Output(string name)
        {
            return Path.Combine(Path.GetTempPath(), name);
        }

        [Fact]
        public void MergeLaysTheFilledTemplateOverTheBlank()
        {
            string filled = Output("Filled$.pdf"), merged = Output("Merged$.pdf");
            var template = new PdfReader(@"Templates/Template.pdf");
            var stamper = new PdfStamper(template, new FileStream(filled, FileMode.Create));
            stamper.AcroFields.SetField("F1#0", "Ivanov");
            // Flattening turns the field into page content, so its text appears as a PDF string in
            // a content stream rather than only as a field value.
            stamper.FormFlattening = true;
            stamper.Close();

            DocPDF.MergeTwoPdfsToSingle(@"Templates/Blank.pdf", filled, merged, false);

            var blank = new PdfReader(@"Templates/Blank.pdf");
            var result = new PdfReader(merged);
            Assert.Equal(1, result.NumberOfPages);
            Assert.Equal(blank.GetPageSize(1).Width, result.GetPageSize(1).Width);
            Assert.Equal(blank.GetPageSize(1).Height, result.GetPageSize(1).Height);
            var streams = new StringBuilder();
            // Object 0 is the head of the free list in a PDF cross-reference table, so the scan
            // starts at 1.
            for (int i = 1; i < result.XrefSize; i++)
            {
                var stream = result.GetPdfObject(i) as PrStream;
                if (stream != null)
                {
                    // ISO-8859-1 maps each byte to one character, so the stream bytes are searched
                    // unchanged.
                    streams.Append(Encoding.GetEncoding("iso-8859-1").GetString(PdfReader.GetStreamBytes(stream)));
                }
            }
            Assert.Contains("(Ivanov)", streams.ToString());

            // With the last argument true the same inputs must fail; any exception type passes.
            Assert.ThrowsAny<Exception>(() => DocPDF.MergeTwoPdfsToSingle(@"Templates/Blank.pdf", filled, Output("Two$.pdf"), true));
        }

        [Fact]
        public void GetRectangleInsertGivesTheFieldsRectangle()
        {
            var rect = DocPDF.GetRectangleInsert("F10");

            // Compared in the order Left, Bottom, Right, Top: F10 spans 430 to 560 across and 380
            // to 396 up, a box 130 by 16 units.
            Assert.Equal(new[] { 430f, 380f, 560f, 396f }, new[] { rect.Left, rect.Bottom, rect.Right, rect.Top });
        }
    }
}
