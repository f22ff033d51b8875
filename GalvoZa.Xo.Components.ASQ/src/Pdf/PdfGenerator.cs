using System;
using System.Reflection;
using System.IO;
using GalvoZa.BMXNet;
using GalvoZa.BMXNet.Model;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace GalvoZa.Xo.Components.ASQ.Pdf
{
    /// <summary>
    /// Base for the PDF builders. Output always goes to a fresh temp file whose name ends in
    /// TempFileExtension.
    /// </summary>
    public abstract class PdfGenerator
    {
        // This list is only used to clean up the PDF files
        // from previous sessions.
        public static void ClearTempFiles()
        {
            // Deletes every matching file in the user's temp folder, including any still open
            // elsewhere. Delete failures are ignored.
            var files = System.IO.Directory.GetFiles(System.IO.Path.GetTempPath(), "*" + TempFileExtension);
            foreach (var f in files)
            {
                try
                {
                    File.Delete(f);
                }
                catch
                {
                    // empty on purpose
                }
            }
        }

        public const double HALF_INCH = 36.0,
            INCH = 2 * HALF_INCH,
            INCH_AND_HALF = HALF_INCH * 3;

        public static string TempFileExtension = ".garralin.pdf";

        private string _sourceDirectory = ".";

        /// <summary>
        /// Outfile is a random name in the temp folder ending in TempFileExtension, so ClearTempFiles
        /// matches the PDF; nothing is created until Print writes it.
        /// </summary>
        public PdfGenerator()
        {
            // Text needs the font resolver in place before any XFont is made.
            LiberationFontResolver.Register();
            // Outfile is the /dev/null of pdfs for this application.
            this.Outfile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + TempFileExtension);

            SourceDirectory = Path.Combine(
                Path.Combine(
                    Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        "GARRALIN"),
                    "WCM"),
                "ASQ");
        }

        public abstract bool Print();

        protected virtual Stream OpenPdfStream(string aTemplateName)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // Templates are embedded resources under this prefix. GetManifestResourceStream
            // returns null when no resource has that name.
            return assembly.GetManifestResourceStream("GalvoZa.Xo.Components.ASQ.Pdf.Templates." + aTemplateName);
        }

        protected string SourceDirectory
        {
            get { return _sourceDirectory; }
            set { _sourceDirectory = value; }
        }

        private string _outfile;
        public string Outfile
        {
            get { return _outfile; }
            set { _outfile = value; }
        }
    }
}
