/*
 * Produces a one-page PDF at Outfile from the first page of the embedded template named by the
 * profile's InterventionFormFileName, so LoadInterventionFormFileName must have filled that name
 * first. The patient banner is stamped onto the page through a rotated drawing frame. Any
 * exception is logged to standard error, the partly written output is deleted, and false is
 * returned.
 */
using System;

using System.IO;

using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Drawing;

namespace GalvoZa.Xo.Components.ASQ.Pdf
{
    public class AsqActivitiesPdfGenerator : AsqQuestionairePdfGenerator
    {
        public AsqActivitiesPdfGenerator()
        {
        }

        public override bool Print()
        {
            // Uses the AsqProfile property, which must be set before this is called.
            return Print(AsqProfile);
        }

        protected override bool Print(AsqProfile profile)
        {
            try
            {
                // A document created on a file name is written to that file when Close is called
                // further down.
                using (PdfDocument resultDoc = new PdfDocument(Outfile))
                {
                    using (Stream inputStream = OpenPdfStream(profile.InterventionFormFileName))
                    {
                        using (PdfDocument inputDoc = PdfReader.Open(inputStream, PdfDocumentOpenMode.Import))
                        {
                            PdfPage page = inputDoc.Pages[0];
                            var resultPage = resultDoc.Pages.Add(page);

                            // The drawing frame is turned -90 degrees about (height/2, width/2)
                            // and then shifted by (width - height)/2. For a 612 by 792 point page
                            // the pivot is (396, 306) and the shift is -90 points.
                            XGraphics gfx = XGraphics.FromPdfPage(resultPage);

                            // Rotate 90 degrees counter-clickwise
                            gfx.RotateAtTransform(-90, new XPoint(resultPage.Height.Point / 2, resultPage.Width.Point / 2));

                            // Find the middle of the paper based on though rotation
                            gfx.TranslateTransform(0, (resultPage.Width.Point - resultPage.Height.Point) / 2);

                            // Put the banner on the page
                            WritePageBanner(gfx, profile);

                            // Since the lib won't assign it, do it manually
                            resultPage.Rotate = 0;

                            // The page content is finished before the document is closed.
                            gfx.Dispose();
                            resultDoc.Close();

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(e.StackTrace);

                // Delete the file so it doesn't stick around
                if (File.Exists(Outfile))
                {
                    // A delete that fails is only logged, and the method still returns false.
                    try
                    {
                        File.Delete(Outfile);
                    }
                    catch (Exception ee)
                    {
                        Console.Error.WriteLine("Well Child ASQ - Unable to delete '" + Outfile + "': " + ee.Message);
                        Console.Error.WriteLine("Well Child ASQ - " + ee.StackTrace);
                    }
                }

                return false;
            }
        }
    }
}
