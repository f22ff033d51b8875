/*
 * Builds the questionnaire PDF at Outfile. The first page of the embedded "Page 1
 * Questionnaire.pdf" is stamped with the title, month heading, child and parent details and page
 * number. Then every page after the first of the month template named by profile.Asq is appended
 * with the patient banner and its page number. The text comes from AsqProfile getters filled by
 * RefreshProfileData, so an unrefreshed profile prints empty fields. Positions are in points, 72
 * to an inch, and any exception is logged and returns false.
 */
using System;
using GalvoZa.BMXNet.Model;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System.Collections.Generic;


namespace GalvoZa.Xo.Components.ASQ.Pdf
{
    public class AsqQuestionairePdfGenerator : PdfGenerator
    {
        public const string
            DOC_TITLE = "Ages & Stages Questionnaires: A Parent-Completed, Child-Monitoring System",
            DOC_TITLE_SUB = "Third Edition";

        public AsqProfile AsqProfile
        {
            get;
            set;
        }

        /// <summary>
        /// Prints the AsqProfile property, which must be set first.
        /// </summary>
        public override bool Print()
        {
            return Print(AsqProfile);
        }

        // Your XGraphics instance MUST be one created from the page you want to
        // use it on.
        public void WriteASQVersion(XGraphics gfx)
        {
            // HALF_INCH is 36 points, so the title sits at y 36 and the subtitle at y 46.8.
            _drawCentered(gfx, DOC_TITLE, _fontVersion14, HALF_INCH);
            _drawCentered(gfx, DOC_TITLE_SUB, _fontVersion12, (HALF_INCH * 1.3));
        }


        // Your XGraphics instance MUST be one created from the page you want to
        // use it on.
        public void WriteChildTable(XGraphics gfx, AsqProfile profile)
        {
            // Date of test is drawn with an empty value, while the other values come straight from
            // the profile getters.
            var labels = new List<Tuple<string, string>>() // Label, value
            {
                new Tuple<string, string> ("Child's name:",                     profile.PatientName),
                new Tuple<string, string> ("Chart number:",                     profile.Chart),
                new Tuple<string, string> ("Date of birth:",                    profile.Dob),
                new Tuple<string, string> ("Sex:",                              profile.Sex),
                new Tuple<string, string> ("Gestational Age (weeks):",          profile.gestage),
                new Tuple<string, string> ("Date of test:",                     ""),
                new Tuple<string, string> ("Next valid test time:",             profile.Next)
            };
            XPoint xy = new XPoint(90, 270d);

            // (Count * 20) / Count is always 20 for a non-empty list, so the seven rows land at y
            // 270, 290 and so on up to 390.
            int spacing = ((labels.Count * 20) / labels.Count);
            // Values start 144 points right of the labels, at x 234.
            var labelToValueSpacing = 4 * HALF_INCH;
            for (int i = 0; i < labels.Count; i++)
            {
                var pair = labels[i];
                gfx.DrawString(pair.Item1, _fontTableLabel10, _black, xy.X, xy.Y + (spacing * i));
                gfx.DrawString(pair.Item2, _fontTableData11, _black, xy.X + labelToValueSpacing, xy.Y + (spacing * i));
            }
        }

        // Your XGraphics instance MUST be one created from the page you want to
        // use it on.
        public void WriteMonthTitle(XGraphics gfx, AsqProfile profile)
        {
            string monthTitle = profile.Month + " Months";

            // Drawn at y 162, so a Month of "24" prints "24 Months".
            _drawCentered(gfx, monthTitle, _fontAgeHeader48, (HALF_INCH * 4.5));
        }

        // Your XGraphics instance MUST be one created from the page you want to
        // use it on.
        public void WritePageBanner(XGraphics gfx, AsqProfile profile)
        {
            // The date shown is today's date in the current culture's short format, not a stored
            // test date.
            string header = "Child: " + profile.PatientName + "       Chart: " + profile.Chart + "       Date of test:  " + DateTime.Now.ToShortDateString();

            _drawCentered(gfx, header, _fontBanner10, (HALF_INCH * .8));
        }

        // Your XGraphics instance MUST be one created from the page you want to
        // use it on.
        public void WritePageNumber(XGraphics gfx, int current, int total)
        {
            // Clear the area with a white box
            if (current == 2)
            {
                // Q page
                gfx.DrawRectangle(XBrushes.White, 7 * INCH, 10 * INCH, 1.5 * INCH, 1 * INCH);
            }
            else if (current > 2 && (current != total)) // .Xo report page and activity response page
            {
                // White boxes blank out areas of the template. Page 2 gets a 108 by 72 point box
                // at (504, 720). Later pages except the last get a 108 by 32.4 box at (532.8, 18).
                // The first and last pages get none.
                gfx.DrawRectangle(XBrushes.White, 7.4 * INCH, HALF_INCH * .5, 1.5 * INCH, HALF_INCH * .9);
            }

            // The text is right-aligned on x 576 (8 inches) at y 774.
            gfx.DrawString(String.Format("{0} of {1}", current, total), _fontPageNumber, _black, (8 * INCH), 774, XStringFormats.CenterRight);
        }
        // Your XGraphics instance MUST be one created from the page you want to
        // use it on.
        public void WriteParentTable(XGraphics gfx, AsqProfile profile)
        {
            // LEFT is 72 + 18 = 90 points. Rows start at y 446.4 and step down by 40, with each
            // value 17 points under its label, and the first label gets no value.
            const double LEFT = INCH + (HALF_INCH * 0.5);
            const double DATA_SPACING = 40;
            const double LABEL_AND_DATA_SPACING = 17;
            double y = 62 * 7.2;//447

            gfx.DrawString("Person filling out this Questionnaire/relationship to the child:", _fontTableLabel10, _black, LEFT, y);
            y += DATA_SPACING;

            gfx.DrawString("Home phone:", _fontTableLabel10, _black, LEFT, y);
            gfx.DrawString(profile.Phone, _fontTableData11, _black, LEFT, y + LABEL_AND_DATA_SPACING);
            y += DATA_SPACING;

            gfx.DrawString("Mailing Address:", _fontTableLabel10, _black, LEFT, y);
            gfx.DrawString(profile.MailingAddress(), _fontTableData11, _black, LEFT, y + LABEL_AND_DATA_SPACING);
        }

        protected virtual bool Print(AsqProfile profile)
        {
            try
            {
                // Created on Outfile, so the Close call at the end writes the finished document
                // there.
                using (var resultDoc = new PdfDocument(Outfile))
                {
                    using (var parentInfoStream = OpenPdfStream("Page 1 Questionnaire.pdf"))
                    {
                        using (var monthInfoStream = OpenPdfStream(profile.Asq))
                        {
                            using (var pageOneDoc = PdfReader.Open(parentInfoStream, PdfDocumentOpenMode.Import))
                            using (var pageMonthDoc = PdfReader.Open(monthInfoStream, PdfDocumentOpenMode.Import))
                            using (var xgfx = XGraphics.FromPdfPage(resultDoc.AddPage(pageOneDoc.Pages[0])))
                            {
                                // The total is the month template's page count because its first
                                // page is replaced by the page-one template. A six-page month file
                                // gives six pages numbered "1 of 6" to "6 of 6".
                                int pages = pageMonthDoc.PageCount;

                                WriteASQVersion(xgfx);
                                WriteMonthTitle(xgfx, profile);
                                WriteChildTable(xgfx, profile);
                                WriteParentTable(xgfx, profile);
                                WritePageNumber(xgfx, 1, pages);

                                // Starts at 1 to skip the month template's first page.
                                for (int i = 1; i < pageMonthDoc.PageCount; i++)
                                {
                                    using (var pageGfx = XGraphics.FromPdfPage(resultDoc.AddPage(pageMonthDoc.Pages[i])))
                                    {
                                        WritePageBanner(pageGfx, profile);
                                        WritePageNumber(pageGfx, i + 1, pageMonthDoc.PageCount);
                                    }
                                }

                                resultDoc.Close();

                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(e.StackTrace);

                return false;
            }
        }

        // The fonts below need the font resolver, and static fields are made before the base
        // constructor registers it.
        private static readonly bool _fontResolverRegistered = RegisterFontResolver();

        /// <summary>
        /// Returns true only so the registration can run as a static field initializer.
        /// </summary>
        private static bool RegisterFontResolver()
        {
            LiberationFontResolver.Register();
            return true;
        }

        private static readonly XBrush
            _black = XBrushes.Black;

        /// <summary>
        /// Static field initializers run in textual order, so these fonts are made after
        /// _fontResolverRegistered has run. Moving them above it would create them before the
        /// resolver is registered.
        /// </summary>
        private static readonly XFont
            _fontAgeHeader48 = new XFont("Times New Roman", 48, XFontStyleEx.BoldItalic),
            _fontBanner10 = new XFont("Times New Roman", 10, XFontStyleEx.BoldItalic),
            _fontPageNumber = new XFont("Times New Roman", 10, XFontStyleEx.Bold),
            _fontTableData11 = new XFont("Arial", 11, XFontStyleEx.Bold),
            _fontTableLabel10 = new XFont("Arial", 10, XFontStyleEx.Regular),
            _fontVersion12 = new XFont("Times New Roman", 12, XFontStyleEx.BoldItalic),
            _fontVersion14 = new XFont("Times New Roman", 14, XFontStyleEx.BoldItalic);

        // Your XGraphics instance MUST be one created from the page you want to
        // use it on.
        private void _drawCentered(XGraphics gfx, string text, XFont font, double y)
        {
            // x = (page width - text width) / 2, so on a 612-point-wide page a 200-point string
            // starts at x 206.
            double xSize = gfx.MeasureString(text, font).Width;
            double x = (gfx.PageSize.Width - xSize) / 2;
            gfx.DrawString(text, font, _black, x, y);
        }
    }
}
