/*
 * Builds a one-page PDF in a temp file, lets PdfMetadataManipulator.SetVersion write a version,
 * and reads it back from the /Version entry of the document information dictionary.
 */
using System;
using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace IxveNor.Tests.PdfMetadata
{
    public class PdfMetadataManipulatorTests
    {
        [Fact]
        public void SetVersionWritesVersionIntoDocumentInfo()
        {
            // A GUID name keeps parallel runs from sharing a file.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                using (var document = new PdfDocument())
                {
                    // PdfSharp will not save a document with no pages, so one page is added.
                    document.AddPage();
                    document.Save(file);
                }

                PdfMetadataManipulator.PdfMetadataManipulator.SetVersion(file, "2.4.1");

                // Import mode is enough to read the Info dictionary.
                using (var document = PdfReader.Open(file, PdfDocumentOpenMode.Import))
                {
                    Assert.Equal("2.4.1", document.Info.Elements.GetString("/Version"));
                }
            }
            finally
            {
                // The finally block deletes the file even when an assertion fails.
                File.Delete(file);
            }
        }
    }
}
