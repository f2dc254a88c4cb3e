using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace PdfMetadataManipulator
{
    public static class PdfMetadataManipulator
    {
        /// <summary>
        /// A version that is already present is overwritten, because the Info dictionary holds one
        /// entry per key.
        /// </summary>
        public static void SetVersion(string filename, string version)
        {
            // PdfReader.Open defaults to modify mode, which lets Save write back to the same path
            // it was read from.
            PdfDocument document = PdfReader.Open(filename);

            // Set the version entry in the document info
            document.Info.Elements["/Version"] = new PdfString(version);

            // Save the document
            document.Save(filename);
        }
    }
}
