/*
 * Builds the infant chart that combines head circumference by age with weight-for-length on one
 * WHO background, choosing boys or girls text and image from the patient's sex. GeneratePoints
 * reads each tilde-delimited visit and can add up to two points for it. One is a head
 * circumference point on the _foc scale, which plots 0 to 24 months against 30 to 53 cm. The other
 * is a triangle weight-for-length point on the _wfl scale, which plots 45 to 110 cm against 0 to
 * 24 kg. Inches and pounds are converted to metric before plotting and before PercentileService is
 * asked for percentile text.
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
    internal class HeadCircumferenceAndWFL : InteractiveChart
    {
        /// <summary>
        ///     One portion of this chart is drawn using a FOC scale.
        /// </summary>
        private static readonly ChartScale _foc = new ChartScale(0, 30, 24, 53, 54, 376, 453, 28)
        {
            MinMaxYRanges = new MinMaxRangeCalculator
            {
                new MinMaxRangeHandler(0, x => new Tuple<double, double>(29.2 + x * .5583333, 53))
            }
        };

        /// <summary>
        ///     and one portion is drawn using a WFL scale.
        /// </summary>
        private static readonly ChartScale _wfl = new ChartScale(45, 0, 110, 24, 54, 638, 450, 202)
        {
            MinMaxYRanges = new MinMaxRangeCalculator
            {
                new MinMaxRangeHandler(0, x => new Tuple<double, double>(0, 13.2 + (x - 45) * .170992)),
                new MinMaxRangeHandler(63.50, x => new Tuple<double, double>(3.8, 13.2 + (x - 45) * .170992))
            }
        };

        protected override Rectangle LegendRegion { get; set; } = new Rectangle(168, 637, 340, 34);

        /// <summary>
        /// Both sub-charts share one image. _foc spans pixels (54, 376) to (453, 28), which is
        /// 16.625 pixels per month and about 15.1 per cm. _wfl spans (54, 638) to (450, 202), about
        /// 6.1 pixels per cm of length and 18.2 per kg. The _wfl upper Y bound grows with length,
        /// for example 13.2 + 65 * 0.170992 ≈ 24.3 at 110 cm. Its lower bound becomes 3.8 only
        /// above 63.5 cm, because the range lookup stops at the first handler whose start is at or
        /// above x.
        /// </summary>
        protected override ChartScale[] SubCharts { get; set; } = {_foc, _wfl};

        public HeadCircumferenceAndWFL(PatientInfo ptInfo)
        {
            // Any sex other than Male gets the girls title and image.
            if (ptInfo.Sex == Sex.Male)
            {
                Title = "Head Circumference (FOC) & Weight-for-Length Boys";
                BackgroundImageFileName = "WHO - Weight-For-Length 0-24 boys.png";
            }
            else
            {
                Title = "Head Circumference (FOC) & Weight-for-Length Girls";
                BackgroundImageFileName = "WHO - Weight-For-Length 0-24 girls.png";
            }
        }

        protected override void GeneratePoints(
            string[] visitsInfo,
            PatientInfo ptInfo)
        {
            Points = new List<ChartPoint>();

            try
            {
                foreach (var visit in visitsInfo)
                {
                    var pieces = RpmsString.TildePeices(visit);

                    // Records with fewer than six pieces have no length piece and are skipped;
                    // piece 6 may still be absent.
                    if (pieces.Length < 6) continue;

                    // Pieces used: 0 is the date for age in days, 1 is age in months and 2 is
                    // weight in pounds. Piece 4 (length) is the inch length used as the
                    // weight-for-length X value, and piece 6 (foc) is head circumference in
                    // inches, blank when the visit ends before it.
                    var ageInDays = ptInfo.AgeInDaysAsOfDate(pieces[0]);
                    // A bad age throws here, and the catch then empties the whole chart.
                    var ageInMonths = float.Parse(pieces[1], CultureInfo.InvariantCulture);
                    var lbs = pieces[2];
                    var length = pieces[4];
                    var foc = (pieces.Length > 6 ? pieces[6] : "").Trim();
                    var ageStr = MonthYearString(ageInMonths);

                    // The FOC point does not depend on weight or length; a blank or non-numeric
                    // value just omits it.
                    if (double.TryParse(foc, NumberStyles.Float, CultureInfo.InvariantCulture, out var dFoc))
                    {
                        var cm = InchesToCms(dFoc);

                        var chartPointFoc = new ChartPoint(_foc, ageInMonths, cm)
                        {
                            Age = ageStr,
                            Label = "FOC",
                            LabelX = CmLabel(cm) + ", " + InchLabel(dFoc),
                            LabelY = ageStr + " - FOC",
                            Percentile = PercentileService.GetHeadCircText(ptInfo.Sex, ageInDays, cm)
                        };

                        Points.Add(chartPointFoc);
                    }

                    // if requirements for weight-for-length are met, calculate and add in
                    if (!double.TryParse(lbs, NumberStyles.Float, CultureInfo.InvariantCulture, out var dLbs) || !double.TryParse(length, NumberStyles.Float, CultureInfo.InvariantCulture, out var dLength)) continue;

                    // This point is reached only when both weight and length parsed. A visit with
                    // FOC but no length still keeps its FOC point.
                    var xCm = InchesToCms(dLength);
                    var kg = LbsToKgs(dLbs);

                    // Here X is the length in cm rather than age, so the point is positioned by
                    // body length on the _wfl scale.
                    var chartPointWfl = new ChartPoint(_wfl, xCm, kg)
                    {
                        Age = ageStr,
                        Label = "Weight-for-Length",
                        LabelX = CmLabel(xCm) + ", " + InchLabel(dLength),
                        LabelY = KgLabel(kg) + ", " + LbsLabel(dLbs),
                        Percentile = PercentileService.GetWeightForLengthText(ptInfo.Sex, xCm, kg),
                        Shape = ChartPointShape.Triangle
                    };

                    // GridText is built before LabelY gets its " - WFL" suffix, so the grid text
                    // lacks that suffix. A percentile text such as "Percentile: 42" is shortened
                    // to "(42)".
                    if (string.IsNullOrEmpty(chartPointWfl.Percentile))
                        chartPointWfl.GridText = chartPointWfl.LabelX + " @ " + chartPointWfl.LabelY;
                    else
                        chartPointWfl.GridText = chartPointWfl.LabelX + " @ " + chartPointWfl.LabelY + " (" +
                                                 chartPointWfl.Percentile.Replace("Percentile: ", "") + ")";

                    chartPointWfl.LabelY += " - WFL";
                    Points.Add(chartPointWfl);
                }
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
                // An exception is reported through Failed, and Points is reset to an empty list.
                // This drops the points from visits that were already processed.
                Failed(ex);
                Points = new List<ChartPoint>();
            }
        }

        protected override string LabelForShape(ChartPointShape shape)
        {
            // Circle maps to the FOC label and Triangle to the weight-for-length label; other
            // shapes get null.
            return shape switch
            {
                ChartPointShape.Circle => "FOC",
                ChartPointShape.Triangle => "Weight/Length",
                _ => null
            };
        }
    }
}
