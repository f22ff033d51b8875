/*
 * Builds the height and weight chart, choosing one of three backgrounds and scale pairs from the
 * patient's current age in months: WHO 0-24 below 24 months, CDC 0-36 below 36, and otherwise CDC
 * 2-20 stature. GeneratePoints turns each tilde-delimited visit into up to two points, a triangle
 * weight point and a height point. Pounds and inches are converted to kg and cm, and each point
 * gets percentile text from PercentileService. The constructor fixes the scale pair, the legend
 * region and the flag that hides visits from the first two years. GeneratePoints reuses the same
 * age cut-off to decide whether the X axis is in months or years.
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
    internal class LengthWeight : InteractiveChart
    {
        private const string TITLE_BOYS = "Boys Height and Weight";
        private const string TITLE_GIRLS = "Girls Height and Weight";

        /// <summary>
        /// This is set only for the 2-20 chart, whose X axis starts at age two.
        /// </summary>
        private readonly bool _hideFirstTwoYears;

        /// <summary>
        /// Both scale fields point at shared static scales chosen by the constructor. They also
        /// give the SubCharts order, length first.
        /// </summary>
        private readonly ChartScale _lengthScale;

        private readonly ChartScale _weightScale;

        /// <summary>
        ///     This chart has one portion drawn using the "Length" scale.
        /// </summary>
        private static readonly ChartScale _lengthCDC = new ChartScale(0, 40, 36, 105, 54, 434, 453, 28)
        {
            MinMaxYRanges = new MinMaxRangeCalculator
            {
                new MinMaxRangeHandler(0, x => new Tuple<double, double>(5, 107)),
                new MinMaxRangeHandler(10, x => new Tuple<double, double>(30, 107))
            }
        };

        /// <summary>
        ///     This chart has one portion drawn using the "Length" scale.
        /// </summary>
        private static readonly ChartScale _lengthWHO = new ChartScale(0, 40, 24, 100, 64, 408, 463, 33)
        {
            MinMaxYRanges = new MinMaxRangeCalculator
            {
                new MinMaxRangeHandler(0, x => new Tuple<double, double>(0, 103)),
                new MinMaxRangeHandler(6.75, x => new Tuple<double, double>(17, 103))
            }
        };

        /// <summary>
        ///     And it has one portion drawn using the "Weight" scale.
        /// </summary>
        private static readonly ChartScale _weightCDC = new ChartScale(0, 2, 36, 18, 54, 652, 453, 153)
        {
            MinMaxYRanges = new MinMaxRangeCalculator
            {
                new MinMaxRangeHandler(0, x => new Tuple<double, double>(1.6, 22)),
                new MinMaxRangeHandler(10, x => new Tuple<double, double>(6.4, 22))
            }
        };

        /// <summary>
        ///     And it has one portion drawn using the "Weight" scale.
        /// </summary>
        private static readonly ChartScale _weightWHO = new ChartScale(0, 2, 24, 18, 64, 657, 463, 158)
        {
            MinMaxYRanges = new MinMaxRangeCalculator
            {
                new MinMaxRangeHandler(0, x => new Tuple<double, double>(1.6, 22.6)),
                new MinMaxRangeHandler(6.75, x => new Tuple<double, double>(5.4, 22.6))
            }
        };

        /// <summary>
        ///     This chart has one portion drawn using the "Length" scale.
        /// </summary>
        private static readonly ChartScale _lengthCDCto20 = new ChartScale(2, 75, 20, 195, 53, 528, 456, 23)
        {
            MinMaxYRanges = new MinMaxRangeCalculator
            {
                new MinMaxRangeHandler(0, x => new Tuple<double, double>(45, 165)),
                new MinMaxRangeHandler(11.5, x => new Tuple<double, double>(45, 197))
            }
        };

        /// <summary>
        ///     And it has one portion drawn using the "Weight" scale.
        /// </summary>
        private static readonly ChartScale _weightCDCto20 = new ChartScale(2, 10, 20, 110, 53, 654, 456, 234)
        {
            MinMaxYRanges = new MinMaxRangeCalculator
            {
                new MinMaxRangeHandler(0, x => new Tuple<double, double>(8, 130)),
                new MinMaxRangeHandler(11.5, x => new Tuple<double, double>(8, 162))
            }
        };

        public LengthWeight(PatientInfo ptInfo)
        {
            Title = ptInfo.Sex == Sex.Male ? TITLE_BOYS : TITLE_GIRLS;

            // These tiers use ptInfo.AgeInMonths, the patient's age now, not the age at each
            // visit. A 30-month-old's whole history, newborn visits included, is therefore drawn
            // on the 0-36 chart.
            if (ptInfo.AgeInMonths < 24)
            {
                BackgroundImageFileName = ptInfo.Sex == Sex.Male
                    ? "WHO - Length-Weight 0-24 boys.png"
                    : "WHO - Length-Weight 0-24 girls.png";
                _lengthScale = _lengthWHO;
                _weightScale = _weightWHO;
                LegendRegion = new Rectangle(176, 615, 343, 60);
            }
            else if (ptInfo.AgeInMonths < 36)
            {
                BackgroundImageFileName = ptInfo.Sex == Sex.Male
                    ? "CDC - Length-Weight 0-36 boys.png"
                    : "CDC - Length-Weight 0-36 girls.png";
                _lengthScale = _lengthCDC;
                _weightScale = _weightCDC;
                LegendRegion = new Rectangle(166, 593, 343, 78);
            }
            else
            {
                BackgroundImageFileName = ptInfo.Sex == Sex.Male
                    ? "CDC - Stature-Weight 2-20 boys.png"
                    : "CDC - Stature-Weight 2-20 girls.png";
                // On these scales X is in years from 2 to 20. That gives (456 - 53) / 18 ≈ 22.4
                // pixels per year and (528 - 23) / 120 ≈ 4.2 pixels per cm of height.
                _lengthScale = _lengthCDCto20;
                _weightScale = _weightCDCto20;
                _hideFirstTwoYears = true;
                LegendRegion = new Rectangle(1, 80, 264, 62);
            }

            // SubCharts and LegendRegion have no initializers, so this constructor is the only
            // place they get values.
            SubCharts = new[] {_lengthScale, _weightScale};
        }

        protected override Rectangle LegendRegion { get; set; }

        protected override ChartScale[] SubCharts { get; set; }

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

                    if (pieces.Length < 6) continue;

                    var ageInDays = ptInfo.AgeInDaysAsOfDate(pieces[0]);
                    var ageInMonths = float.Parse(pieces[1], CultureInfo.InvariantCulture);
                    // This mirrors the constructor's cut-off: the 0-24 and 0-36 scales take months
                    // and the 2-20 scales take years. For a five-year-old, a visit at 30 months
                    // becomes 2.5.
                    var ageForScale = ptInfo.AgeInMonths < 36 ? ageInMonths : ageInMonths / 12;
                    var weight = pieces[2];
                    var length = pieces[4];
                    var bmi = pieces.Length > 6 ? pieces[6] : "";
                    // On the 2-20 chart a visit at exactly 24 months is also hidden, because the
                    // test is strictly greater. Hidden points are still added to Points.
                    var displayOnGraph = _hideFirstTwoYears ? ageInMonths > 24 : true;
                    var ageStr = MonthYearString(ageInMonths);

                    // Weight and height are handled separately. A bad weight skips only the weight
                    // point, and a bad length ends the visit after its weight point.
                    if (double.TryParse(weight, NumberStyles.Float, CultureInfo.InvariantCulture, out var dWeight))
                    {
                        var kg = LbsToKgs(dWeight);

                        var chartPointWeight = new ChartPoint(_weightScale, ageForScale, kg)
                        {
                            Age = ageStr,
                            Label = "Weight",
                            LabelX = KgLabel(kg) + ", " + LbsLabel(dWeight),
                            LabelY = MonthYearString(ageInMonths) + " - Weight",
                            Percentile = PercentileService.GetWeightText(ptInfo.Sex, ageInDays, kg),
                            DisplayOnGraph = displayOnGraph,
                            Shape = ChartPointShape.Triangle
                        };

                        Points.Add(chartPointWeight);
                    }

                    if (!double.TryParse(length, NumberStyles.Float, CultureInfo.InvariantCulture, out var dLength)) continue;

                    var cm = InchesToCms(dLength);

                    // With the 2-20 length scale, CoordinateForValues places 90 cm at 2.5 years
                    // near (64.2, 464.9): 53 + 0.5 * 22.4 across and 528 - 15 * 4.21 down from the
                    // top.
                    var chartPointHeight = new ChartPoint(_lengthScale, ageForScale, cm)
                    {
                        Age = ageStr,
                        Label = "Height",
                        LabelX = CmLabel(cm) + ", " + InchLabel(dLength),
                        LabelY = MonthYearString(ageInMonths) + " - Height",
                        Percentile = PercentileService.GetLengthText(ptInfo.Sex, ageInDays, cm),
                        DisplayOnGraph = displayOnGraph
                    };

                    Points.Add(chartPointHeight);
                }
            }
            catch (Exception ex)
            {
                // An exception from any visit is logged and reported through Failed. The chart is
                // then left with no points at all, not just without that visit.
                LogService.Error(ex);
                Failed(ex);
                Points = new List<ChartPoint>();
            }
        }

        protected override string LabelForShape(ChartPointShape shape)
        {
            // Circle maps to the Height label and Triangle to the Weight label; other shapes get
            // null.
            return shape switch
            {
                ChartPointShape.Circle => "Height",
                ChartPointShape.Triangle => "Weight",
                _ => null
            };
        }
    }
}
