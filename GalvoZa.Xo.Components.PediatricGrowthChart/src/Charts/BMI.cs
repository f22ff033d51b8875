/*
 * Builds the BMI growth chart on the 2-20 BMI background. The constructor picks a boys or girls
 * title and image from the patient's sex. GeneratePoints turns each tilde-delimited visit into a
 * ChartPoint on the single static _bmiScale, with percentile text from PercentileService. That
 * scale maps 24 to 240 months and BMI 11 to 37 onto pixels from (41, 615) to (500, 0).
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
        /// <summary>
        ///     This chart has one portion drawn using the BMI scale.
        /// </summary>
        private static readonly ChartScale _bmiScale = new ChartScale(24, 11, 240, 37, 41, 615, 500, 0)
        {
            MinMaxYRanges = new MinMaxRangeCalculator
            {
                new MinMaxRangeHandler(0, x => new Tuple<double, double>(11, 33)),
                new MinMaxRangeHandler(168, x => new Tuple<double, double>(11, 36))
            }
        };

        protected override Rectangle LegendRegion { get; set; } = new Rectangle(1, 46, 346, 48);

        /// <summary>
        /// On this one sub-chart, each month past 24 moves a point (500 - 41) / (240 - 24) = 2.125
        /// pixels right, and each BMI unit moves it 615 / 26 ≈ 23.65 pixels up. CoordinateForValues
        /// therefore places 60 months at BMI 16 near (117.5, 496.7).
        /// </summary>
        protected override ChartScale[] SubCharts { get; set; } = {_bmiScale};

        public BMI(PatientInfo ptInfo)
        {
            // Any sex value other than Male gets the girls title and image, not only Female.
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

        protected override void GeneratePoints(
            string[] visitsInfo,
            PatientInfo ptInfo )
        {
            // Points is replaced on every call, so results from an earlier call never carry over.
            Points = new List<ChartPoint>();
            try
            {
                foreach (var visit in visitsInfo)
                {
                    // Empty visit strings are skipped before they are split.
                    if (visit.Length == 0) continue;
                    var pieces = RpmsString.TildePeices(visit);

                    // Pieces used: 0 is passed to AgeInDaysAsOfDate for the percentile, 1 is age
                    // in months and 6 is BMI, blank when the visit ends before it. A non-numeric or
                    // missing age throws into the catch below.
                    var eventAge = double.Parse(pieces[1], CultureInfo.InvariantCulture);
                    // Visits before 24 months still become points, but they are flagged not to be
                    // drawn, since the scale starts at 24 months.
                    var displayOnGraph = eventAge >= 24;
                    var bmi = pieces.Length > 6 ? pieces[6] : "";
                    var age = MonthYearString(eventAge);

                    // A blank or non-numeric BMI quietly omits the point for that visit instead of
                    // failing the chart.
                    if (double.TryParse(bmi, NumberStyles.Float, CultureInfo.InvariantCulture, out var bmiValue))
                        Points.Add(
                            new ChartPoint(_bmiScale, eventAge, bmiValue)
                            {
                                Age = age,
                                Label = "BMI",
                                LabelX = bmi + " kg/m^2",
                                LabelY = age + " - BMI",
                                DisplayOnGraph = displayOnGraph,
                                Percentile = PercentileService.GetBmiText(ptInfo.Sex, ptInfo.AgeInDaysAsOfDate(pieces[0]),
                                    bmiValue)
                            });
                }
            }
            catch (Exception ex)
            {
                // Any exception, even from a single bad visit, is logged, and every point already
                // gathered is then discarded, leaving the chart empty.
                LogService.Error(ex);
                Points.Clear();
            }
        }

        protected override string LabelForShape(ChartPointShape shape)
        {
            // Only Circle has a legend label here; every other shape maps to null.
            return shape switch
            {
                ChartPointShape.Circle => "BMI",
                _ => null
            };
        }
    }
}
