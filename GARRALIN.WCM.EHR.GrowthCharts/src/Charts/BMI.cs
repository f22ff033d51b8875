/*
 * Builds the BMI-for-age chart for ages 2 to 20. The constructor picks the title and background
 * image by the patient's sex. GeneratePoints turns each tilde-delimited visit record into at most
 * one BMI point on the single scale, with age in months on X and BMI on Y, plus percentile text
 * for the visit's age in days. A failure on any record leaves the chart with no points.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using GalvoZa.Xo.Components.PediatricGrowthChart.Logging;
using GalvoZa.Xo.Components.PediatricGrowthChart.Model;
using GalvoZa.Xo.Components.PediatricGrowthChart.Percentile;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Charts
{
    internal class BMI : InteractiveChart
    {
        protected override Rectangle LegendRegion { get; set; } = new Rectangle(1, 46, 346, 48);
        /// <summary>
        /// Refers to the static _bmiScale declared below. Static initializers finish before any
        /// instance exists, so this array never holds null.
        /// </summary>
        protected override ChartScale[] SubCharts { get; set; } = { _bmiScale };

        /// <summary>
        /// Maps 24 to 240 months and 11 to 37 BMI onto pixels 41 to 500 across and 615 up to 0. The
        /// Y range is 11 to 33 up to and including 168 months, and 11 to 36 after that.
        /// </summary>
        private static readonly ChartScale _bmiScale = new ChartScale(24D, 11D, 240D, 37D, 41, 615, 500, 0){
            MinMaxYRanges = new MinMaxRangeCalculator
            {
                new MinMaxRangeHandler(0.0, x => new Tuple<double, double>(11.0, 33.0)), 
                new MinMaxRangeHandler(168.0, x => new Tuple<double, double>(11.0, 36.0))
            }
        };

        public BMI(PatientInfo ptInfo)
        {
            if (ptInfo.Sex == Sex.Male)
            {
                Title = "Body Mass Index (BMI) Boys";
                BackgroundImageFileName = "CDC - BMI 2-20 boys.png";
            }
            else
            {
                Title = "Body Mass Index (BMI) Girls";
                BackgroundImageFileName = "CDC - BMI 2-20 girls.png";
            }
        }

        protected override void GeneratePoints(string[] visitsInfo, PatientInfo ptInfo)
        {
            Points = new List<ChartPoint>();

            try
            {
                foreach (var visitInfo in visitsInfo)
                {
                    // Empty records are skipped rather than split and parsed.
                    if (visitInfo.Length == 0)
                    {
                        continue;
                    }
                    
                    // Piece 0 is the visit date used for the percentile age, piece 1 is age in
                    // months (the X value) and piece 6 is BMI, blank when the record ends before
                    // it. Any parse or index error drops every point via the catch.
                    var split = RpmsString.TildePeices(visitInfo);
                    var ageInMonths = double.Parse(split[1], CultureInfo.InvariantCulture);
                    var bmiStr = split.Length > 6 ? split[6] : "";

                    var label = MonthYearString(ageInMonths);

                    // A blank or non-numeric BMI adds no point and the loop goes on. Points under
                    // 24 months are still added but hidden, because the X axis starts at 24: an
                    // 18-month visit gets DisplayOnGraph false, while exactly 24.0 is shown.
                    if (double.TryParse(bmiStr, NumberStyles.Float, CultureInfo.InvariantCulture, out var bmi)) Points.Add(new ChartPoint(_bmiScale, ageInMonths, bmi)
                    {
                        Age = label,
                        Label = "BMI",
                        LabelX = bmiStr + " kg/m^2",
                        LabelY = label + " - BMI",
                        DisplayOnGraph = ageInMonths >= 24.0,
                        Percentile = PercentileService.GetBmiText(ptInfo.Sex, ptInfo.AgeInDaysAsOfDate(split[0]), bmi)
                    });
                }
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
                // We failed so hide as much as possible
                Points.Clear();
            }
        }

        protected override string LabelForShape(ChartPointShape shape)
        {
            // Only circles have a legend label on this chart; every other shape gets null.
            switch (shape)
            {
                case ChartPointShape.Circle: return "BMI";
            }

            return null;
        }
    }
}
