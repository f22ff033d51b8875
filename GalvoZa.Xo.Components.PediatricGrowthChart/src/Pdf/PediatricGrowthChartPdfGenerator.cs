/*
 * Renders each chart in Charts to an in-memory PNG and places it, scaled, on its own Letter page
 * between the banner lines and a footer, then saves the document to Outfile. Patient, User,
 * PrintHrn and Charts must be set before Print runs, since the text lines are built once from them
 * and reused on every page. Any exception ends in the catch, so a failed chart means no file at
 * all.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using GalvoZa.BMXNet.Model;
using GalvoZa.Xo.Components.ASQ.Pdf;
using GalvoZa.Xo.Components.PediatricGrowthChart.Logging;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Pdf
{
    /// <summary>
    /// Writes the growth charts to Outfile, one page per chart in the given order: a banner with
    /// the patient (and the chart number when PrintHrn is set), the chart title, the drawn chart
    /// and who printed it when.
    /// </summary>
    internal class PediatricGrowthChartPdfGenerator : PdfGenerator
    {
        public List<InteractiveChart> Charts { get; set; } = new List<InteractiveChart>();

        public Patient Patient { get; set; }

        public User User { get; set; }

        public bool PrintHrn { get; set; }

        /// <summary>
        /// Returns false, with the partial file deleted, when anything fails.
        /// </summary>
        public override bool Print()
        {
            try
            {
                var banner = new XFont("Arial", 11, XFontStyleEx.Bold);
                var small = new XFont("Arial", 9, XFontStyleEx.Regular);
                // A missing Dob drops the DOB part entirely instead of printing an empty field.
                var patientLine = Patient.PatientName + (PrintHrn ? "    Chart #: " + Patient.HealthRecordNumber : "")
                                  + (Patient.Dob.HasValue ? "    DOB: " + Patient.Dob.Value.ToString("MM/dd/yyyy") : "")
                                  + "    Sex: " + Patient.Sex;
                // A null User gives "Printed by  on ..." with a blank name instead of throwing.
                var printedLine = "Printed by " + User?.Name + " on " + DateTime.Now.ToString("MM/dd/yyyy HH:mm");
                using (var document = new PdfDocument())
                {
                    document.Info.Title = "Pediatric Growth Charts";
                    foreach (var chart in Charts)
                    {
                        var page = document.AddPage();
                        page.Size = PageSize.Letter;
                        using (var gfx = XGraphics.FromPdfPage(page))
                        using (var png = new MemoryStream())
                        {
                            using (var drawn = chart.DrawnImage())
                                drawn.Save(png, ImageFormat.Png);
                            // The bitmap was just written into png, leaving the position at its
                            // end, so it must be rewound or XImage.FromStream would read nothing.
                            png.Position = 0;
                            gfx.DrawString(patientLine, banner, XBrushes.Black, HALF_INCH, HALF_INCH);
                            gfx.DrawString(chart.Title, banner, XBrushes.Black, HALF_INCH, HALF_INCH + 16);
                            gfx.DrawString(printedLine, small, XBrushes.Black, HALF_INCH, page.Height.Point - HALF_INCH);
                            using (var image = XImage.FromStream(png))
                            {
                                // The chart fills the space between the banner and the footer,
                                // keeping its proportions.
                                var width = page.Width.Point - INCH;
                                var height = page.Height.Point - INCH_AND_HALF - INCH;
                                // The smaller ratio wins, so the image fits both ways: a 1000×800
                                // image in a 500×600 box scales by 0.5 to 500×400.
                                var scale = Math.Min(width / image.PixelWidth, height / image.PixelHeight);
                                // The image's top sits at one inch, below the patient and title
                                // lines drawn at half an inch and 16 points lower.
                                gfx.DrawImage(image, HALF_INCH, INCH, image.PixelWidth * scale, image.PixelHeight * scale);
                            }
                        }
                    }
                    document.Save(Outfile);
                }
                return true;
            }
            catch (Exception x)
            {
                LogService.Error(x);
                // File.Delete does not throw for a missing file, and the empty catch keeps a
                // failed delete from replacing the false result with an exception.
                try { File.Delete(Outfile); } catch { }
                return false;
            }
        }
    }
}
