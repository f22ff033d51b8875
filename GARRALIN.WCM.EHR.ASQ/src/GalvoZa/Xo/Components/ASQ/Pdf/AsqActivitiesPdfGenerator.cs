using System;
using System.Linq;
using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Drawing;

using GalvoZa.Xo.Components.ASQ;

namespace GalvoZa.Xo.Components.ASQ.Pdf
{
    /// <summary>
    /// Prints the one-page activity sheet named by InterventionFormFileName, stamped with the
    /// banner. LoadInterventionFormFileName must have been called first.
    /// </summary>
    class AsqActivitiesPdfGenerator : AsqQuestionairePdfGenerator
    {
        #region Constructors

        public AsqActivitiesPdfGenerator()
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Print the appropriate version of the ASQ questionnaire for the age of the current patient.
        /// Treating patients from 1 month to 5 years old
        /// </summary>
        /// <returns>Whether or not the document was printed successfully</returns>
        public override bool Print()
        {
            return Print(this.AsqProfile);
        }
        
        /// <summary>
        /// for unit testing purposed
        /// </summary>
        protected override bool Print(AsqProfile profile)
        {
            try
            {
                using (PdfDocument outDoc = new PdfDocument(Outfile))
                {
                    using (Stream inputStream = OpenPdfStream(profile.InterventionFormFileName))
                    {
                        using (PdfDocument inDoc = PdfReader.Open(inputStream, PdfDocumentOpenMode.Import))
                        {
                            // Only the first page of the template is used.
                            PdfPage inPage = inDoc.Pages[0];
                            PdfPage outPage = outDoc.Pages.Add(inPage);

                            XGraphics gfx;

                            gfx = XGraphics.FromPdfPage(outPage);

                            // Next must rotate for that Landscape!
                            // see http://www.pdfsharp.net/wiki/PDFsharpSamples.ashx#RotateText_sample
                            gfx.RotateAtTransform(-90, new XPoint(outPage.Height / 2, outPage.Width / 2));

                            gfx.TranslateTransform(0, (outPage.Width - outPage.Height) / 2);

                            WritePageBanner(gfx, profile);
                            outPage.Rotate = 0; // after write the page is in portrait view again.

                            // The page content is finished before the document is closed.
                            gfx.Dispose();
                            outDoc.Close();

                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message); // tests are looking at this to see if they passed.
                Console.Error.WriteLine(ex.StackTrace);

                //DeleteOutfile
                if (File.Exists(Outfile))
                {
                    try
                    {
                        File.Delete(Outfile);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("Well Child ASQ - Unable to delete '" + Outfile + "': " + e.Message); // logging
                        Console.Error.WriteLine("Well Child ASQ - " + e.StackTrace);
                    }
                }
                return false;
            }
        }
        #endregion

    }
}
