/*
 * Builds the ASQ questionnaire PDF for one AsqProfile. It imports the cover sheet "Page 1
 * Questionnaire.pdf" and the template named by profile.Asq, then draws patient data over the
 * copied pages. Page 1 gets the title, month heading, child and parent tables and a page number.
 * Template pages from index 1 onward get a banner and a number. Page 0 of the template is not
 * copied, since the cover sheet takes its place, so the total shown equals the template's page
 * count. Derived classes replace Print(profile) and reuse the drawing helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Drawing;

using GalvoZa.Xo.Components.ASQ;

namespace GalvoZa.Xo.Components.ASQ.Pdf
{
    class AsqQuestionairePdfGenerator : PdfGenerator
    {
        #region attributes

        public const string DOC_TITLE = "Ages & Stages Questionnaires: A Parent-Completed, Child-Monitoring System";
        public const string DOC_TITLE_SUB = "Third Edition";
        #endregion

    
        /// <summary>
        /// An instance of a Session bound to the fileman database.
        /// </summary>
        public AsqProfile AsqProfile
        {
            // Must be set before the parameterless Print is called.
            get; set;
        }

        #region Static Fonts
        static readonly XBrush _black = XBrushes.Black;

        /// <summary>
        /// The fonts are static and shared by every instance. Sizes are in world units, matching
        /// the point coordinates used in the drawing calls.
        /// </summary>
        static readonly XFont _fontAgeHeader48 = new XFont(
            new Font("Times New Roman", 48, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.World));
        static readonly XFont _fontBanner10 = new XFont(
            new Font("Times New Roman", 10, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.World));
        static readonly XFont _fontPageNumber = new XFont(
            new Font("Times New Roman", 10, FontStyle.Bold, GraphicsUnit.World));
        static readonly XFont _fontTableData11 = new XFont(
            new Font("Arial", 11, FontStyle.Bold, GraphicsUnit.World));
        static readonly XFont _fontTableLabel10 = new XFont(
            new Font("Arial", 10, GraphicsUnit.World));
        static readonly XFont _fontVersion12 = new XFont(
            new Font("Times New Roman", 12, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.World));
        static readonly XFont _fontVersion14 = new XFont(
            new Font("Times New Roman", 14, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.World));
        #endregion Static Fonts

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

        public void WriteASQVersion(XGraphics gfx)
        {
            
            _drawCentered(gfx, DOC_TITLE, _fontVersion14, HALF_INCH);
            _drawCentered(gfx, DOC_TITLE_SUB, _fontVersion12, 46.8);
        }

        /// <summary>
        ///  Just a table of Patient information
        /// </summary>
        public void WriteChildTable(XGraphics gfx, AsqProfile profile)
        {
            // "Date of test" has no value, so its row is printed as a label with a blank.
            List<Tuple<string, string>> dataFields = new List<Tuple<string, string>>() {
                Tuple.Create("Child's name:", profile.PatientName),
                Tuple.Create("Chart number:", profile.Chart),
                Tuple.Create("Date of birth:", profile.Dob),
                Tuple.Create("Sex:", profile.Sex),
                Tuple.Create("Gestational Age (weeks):", profile.gestage),
                Tuple.Create("Date of test:", ""),
                Tuple.Create("Next valid test time:", profile.Next)
            };

            // Rows start at y = 270 and are 20 points apart, so the seventh row sits at 270 + 6*20
            // = 390. Values start 144 points right of their labels.
            XPoint drawPoint = new XPoint(90, 270);
            int row_height = 20;
            double labelToValueSpacing = 144;
            for (int i = 0; i < dataFields.Count; i++)
            {
                Tuple<string, string> cell = dataFields[i];
                gfx.DrawString(cell.Item1, _fontTableLabel10, _black, drawPoint.X, drawPoint.Y + (row_height * i));
                gfx.DrawString(cell.Item2, _fontTableData11, _black, drawPoint.X + labelToValueSpacing, drawPoint.Y + (row_height * i));
            }
        }

        public void WriteMonthTitle(XGraphics gfx, AsqProfile profile)
        {
            string monthTitle = profile.Month + " Months";
            // Example: a Month of "12" draws "12 Months".
            _drawCentered(gfx, monthTitle, _fontAgeHeader48, 162);
        }

        /// <summary>
        /// Write the entire page header
        /// </summary>
        public void WritePageBanner(XGraphics gfx, AsqProfile profile)
        {
            string demographicInfo = "Child: " + profile.PatientName
                + "       Chart: " + profile.Chart
                + "       Date of test:  " + DateTime.Now.ToShortDateString();

            // The date printed is today's date at print time, not the visit date.
            _drawCentered(gfx, demographicInfo, _fontBanner10, 28.8);
        }

        public void WritePageNumber(XGraphics gfx, int current, int total)
        {
            // Page 2 and pages 3 through total−1 each get a white box at a different spot before
            // the number is drawn; page 1 and the last page get none. The number is right-aligned
            // at (576, 774), for example "3 of 8".
            if (current == 2)
            {
                gfx.DrawRectangle(XBrushes.White, 504, 720, INCH_AND_HALF, INCH);
            }
            else if ((current > 2) && (current != total))
            {
                gfx.DrawRectangle(XBrushes.White, 532.8, 18, INCH_AND_HALF, 32.4);
            }
            gfx.DrawString(String.Format("{0} of {1}", current, total), _fontPageNumber, _black, 576, 774, XStringFormats.CenterRight);
        }

        public void WriteParentTable(XGraphics gfx, AsqProfile profile)
        {
            double left = 90;
            double parentInfoRowHeight = 40;
            double labelAndDataSpacing = 17;
            double parentY = 446.4;

            // Rows step 40 points down from 446.4. The first row is a label only; the others put
            // their value 17 points below the label.
            gfx.DrawString("Person filling out this Questionnaire/relationship to the child:",
                _fontTableLabel10, _black, left, parentY);

            parentY += parentInfoRowHeight;
            gfx.DrawString("Home phone:", _fontTableLabel10, _black, left, parentY);
            gfx.DrawString(profile.Phone, _fontTableData11, _black, left, parentY + labelAndDataSpacing);

            parentY += parentInfoRowHeight;
            gfx.DrawString("Mailing Address:", _fontTableLabel10, _black, left, parentY);
            gfx.DrawString(profile.MailingAddress(), _fontTableData11, _black, left, parentY + labelAndDataSpacing);
        }
 
        /// <summary>
        /// Print the appropriate version of the ASQ questionnaire for the age of the current patient.
        /// Treating patients from 1 month to 5 years old
        /// </summary>
        /// <returns>Whether or not the document was printed successfully</returns>
        protected virtual bool Print(AsqProfile profile)
        {
            try
            {
                // The output document is bound to Outfile and is written when Close is called.
                using (PdfDocument outDoc = new PdfDocument(Outfile))
                {
                    using (Stream coverSheetStream = OpenPdfStream("Page 1 Questionnaire.pdf"))
                    using (Stream questionairePageStream = OpenPdfStream(profile.Asq))
                    {
                        using (PdfDocument coverSheetDoc = PdfReader.Open(coverSheetStream, PdfDocumentOpenMode.Import))
                        using (PdfDocument questionairePageDoc = PdfReader.Open(questionairePageStream, PdfDocumentOpenMode.Import))
                        using (XGraphics gfx = XGraphics.FromPdfPage(outDoc.AddPage(coverSheetDoc.Pages[0])))
                        {
                            int pageCount = questionairePageDoc.PageCount;

                            WriteASQVersion(gfx);
                            WriteMonthTitle(gfx, profile);
                            WriteChildTable(gfx, profile);
                            WriteParentTable(gfx, profile);
                            WritePageNumber(gfx, 1, pageCount);
                            // Starts at 1 because page 0 of the template is replaced by the cover
                            // sheet.
                            for (int iTemplatePage = 1; iTemplatePage < questionairePageDoc.PageCount; iTemplatePage++)
                            {
                                using (XGraphics pageGfx = XGraphics.FromPdfPage(outDoc.AddPage(questionairePageDoc.Pages[iTemplatePage])))
                                {
                                    WritePageBanner(pageGfx, profile);
                                    WritePageNumber(pageGfx, iTemplatePage + 1, questionairePageDoc.PageCount);
                                }
                            }

                            outDoc.Close();
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing template, is reported on stderr and returns
                // false.
                Console.Error.WriteLine(ex.Message); // tests are looking at this to see if they passed.
                Console.Error.WriteLine(ex.StackTrace);
                return false;
            }
        }


        void _drawCentered(XGraphics gfx, string text, XFont font, double y)
        {
            XSize size = gfx.MeasureString(text, font);
            double textWidth = size.Width;
            // Centers horizontally on the page. Example: a page 612 wide and text 200 wide start
            // at x = 206.
            double startX = (gfx.PageSize.Width - textWidth) / 2;
            gfx.DrawString(text, font, _black, startX, y);
        }
        #endregion
    }
}
