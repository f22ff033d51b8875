/*
 * Builds the height-and-weight-for-age chart. From the patient's current age it picks one of three
 * backgrounds and scale pairs: WHO 0 to 24 months, CDC 0 to 36 months, or CDC 2 to 20 years.
 * GeneratePoints then reads each visit record of at least six pieces and adds up to two points per
 * visit. These are weight in kg and height in cm, both plotted against age on the scales chosen in
 * the constructor. Any exception is logged and passed to Failed, and Points is left empty.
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
        private const string TITLE_BOYS  = "Boys Height and Weight";
        private const string TITLE_GIRLS = "Girls Height and Weight";

        /// <summary>
        /// The four infant scales take X in months. Their Y bounds switch at 10 months (CDC) or
        /// 6.75 months (WHO), and the earlier range still applies at the boundary itself.
        /// </summary>
        private static readonly ChartScale _lengthCDC = new ChartScale(0.0, 40.0, 36.0, 105.0, 54, 434, 453, 28){
            MinMaxYRanges = new MinMaxRangeCalculator
            {
                new MinMaxRangeHandler(0.0, x => new Tuple<double, double>(5.0, 107.0)),
                new MinMaxRangeHandler(10.0, x => new Tuple<double, double>(30.0, 107.0))
            }
        };
        private static readonly ChartScale _lengthWHO = new ChartScale(0.0, 40.0, 24.0, 100.0, 64, 408, 463, 33){
            MinMaxYRanges = new MinMaxRangeCalculator
            {
                new MinMaxRangeHandler(0.0, x => new Tuple<double, double>(0.0, 103.0)), 
                new MinMaxRangeHandler(6.75, x => new Tuple<double, double>(17.0, 103.0))
            }
        };
        private static readonly ChartScale _weightCDC = new ChartScale(0.0, 2.0, 36.0, 18.0, 54, 652, 453, 153){
            MinMaxYRanges = new MinMaxRangeCalculator
            {
                new MinMaxRangeHandler(0.0, x => new Tuple<double, double>(1.6, 22.0)), 
                new MinMaxRangeHandler(10.0, x => new Tuple<double, double>(6.4, 22.0))
            }
        };
        private static readonly ChartScale _weightWHO = new ChartScale(0.0, 2.0, 24.0, 18.0, 64, 657, 463, 158){
            MinMaxYRanges = new MinMaxRangeCalculator
            {
                new MinMaxRangeHandler(0.0, x => new Tuple<double, double>(1.6, 22.6)), 
                new MinMaxRangeHandler(6.75, x => new Tuple<double, double>(5.4, 22.6))
            }
        };

        /// <summary>
        /// The 2-to-20 scales take X in years, not months, which is why GeneratePoints divides the
        /// age by 12 for patients aged 36 months or more.
        /// </summary>
        private static readonly ChartScale _lengthCDCto20 = new ChartScale(2.0, 75.0, 20.0, 195.0, 53, 528, 456, 23){
            MinMaxYRanges = new MinMaxRangeCalculator
            {
                new MinMaxRangeHandler(0.0, x => new Tuple<double, double>(45.0, 165.0)),
                new MinMaxRangeHandler(11.5, x => new Tuple<double, double>(45.0, 197.0))
            }
        };
        private static readonly ChartScale _weightCDCto20 = new ChartScale(2.0, 10.0, 20.0, 110.0, 53, 654, 456, 234){
            MinMaxYRanges = new MinMaxRangeCalculator
            {
                new MinMaxRangeHandler(0.0, x => new Tuple<double, double>(8.0, 130.0)), 
                new MinMaxRangeHandler(11.5, x => new Tuple<double, double>(8.0, 162.0))
            }
        };
        /// <summary>
        /// Set only for the 2-to-20 chart. It hides points from the first 24 months on the graph.
        /// </summary>
        private readonly bool _hideFirstTwoYears;
        private readonly ChartScale _lengthScale;
        private readonly ChartScale _weightScale;

        public LengthWeight(PatientInfo ptInfo)
        {
            Title = ptInfo.Sex == Sex.Male ? TITLE_BOYS : TITLE_GIRLS;
            // The choice depends on the patient's current age, not on each visit's age. A
            // 40-month-old's infant visits are therefore plotted on the 2-to-20 scale, and hidden
            // there.
            if (ptInfo.AgeInMonths < 24)
            {
                BackgroundImageFileName = ptInfo.Sex == Sex.Male ? "WHO - Length-Weight 0-24 boys.png" : "WHO - Length-Weight 0-24 girls.png";
                _lengthScale = _lengthWHO;
                _weightScale = _weightWHO;
                LegendRegion = new Rectangle(176, 615, 343, 60);
            }
            else if (ptInfo.AgeInMonths < 36)
            {
                BackgroundImageFileName = ptInfo.Sex == Sex.Male ? "CDC - Length-Weight 0-36 boys.png" : "CDC - Length-Weight 0-36 girls.png";
                _lengthScale = _lengthCDC;
                _weightScale = _weightCDC;
                LegendRegion = new Rectangle(166, 593, 343, 78);
            }
            else
            {
                BackgroundImageFileName = ptInfo.Sex == Sex.Male ? "CDC - Stature-Weight 2-20 boys.png" : "CDC - Stature-Weight 2-20 girls.png";
                _lengthScale = _lengthCDCto20;
                _weightScale = _weightCDCto20;
                _hideFirstTwoYears = true;
                LegendRegion = new Rectangle(1, 80, 264, 62);
            }

            // Length scale first and weight scale second, whichever pair was chosen above.
            SubCharts = new[] {_lengthScale, _weightScale};
        }

        protected override Rectangle LegendRegion { get; set; }
        protected override ChartScale[] SubCharts { get; set; }

        protected override void GeneratePoints(string[] visitsInfo, PatientInfo ptInfo)
        {
            Points = new List<ChartPoint>();

            try
            {
                foreach (var visitInfo in visitsInfo)
                {
                    var split = RpmsString.TildePeices(visitInfo);
                    if (split.Length < 6)
                    {
                        continue;
                    }

                    var ageInDays = ptInfo.AgeInDaysAsOfDate(split[0]);
                    var ageInMonths = float.Parse(split[1], CultureInfo.InvariantCulture);
                    // Uses the same 36-month test as the constructor, so the X units match the
                    // chosen scale. A 60-month visit becomes 5 on the 2-to-20 scale, while a
                    // 30-month visit stays 30 on either infant scale.
                    var ageForScale = ptInfo.AgeInMonths < 36 ? ageInMonths : ageInMonths / 12f;
                    var weightStr = split[2];
                    var heightStr = split[4];
                    var circStr = split.Length > 6 ? split[6] : "";
                    // On the 2-to-20 chart, a visit at 24 months or less is hidden: 24.0 is hidden
                    // and 24.5 is shown. On the infant charts every point is shown.
                    var displayOnGraph = _hideFirstTwoYears ? ageInMonths > 24 : true;
                    var label = MonthYearString(ageInMonths);

                    // Weight and height are handled separately, so a record with only one numeric
                    // value still gives that one point. Weight points are triangles.
                    if (double.TryParse(weightStr, NumberStyles.Float, CultureInfo.InvariantCulture, out var lbs))
                    {
                        var kgs = LbsToKgs(lbs);
                        Points.Add(new ChartPoint(_weightScale, ageForScale, kgs){
                            Age = label,
                            Label = "Weight",
                            LabelX = KgLabel(kgs) + ", " + LbsLabel(lbs),
                            LabelY = MonthYearString(ageInMonths) + " - Weight",
                            Percentile = PercentileService.GetWeightText(ptInfo.Sex, ageInDays, kgs),
                            DisplayOnGraph = displayOnGraph,
                            Shape = ChartPointShape.Triangle
                        });
                    }

                    // Height is converted from inches to cm for both plotting and the percentile
                    // lookup.
                    if (double.TryParse(heightStr, NumberStyles.Float, CultureInfo.InvariantCulture, out var height))
                    {
                        var cms = InchesToCms(height);
                        Points.Add(new ChartPoint(_lengthScale, ageForScale, cms){
                            Age = label,
                            Label = "Height",
                            LabelX = CmLabel(cms) + ", " + InchLabel(height),
                            LabelY = MonthYearString(ageInMonths) + " - Height",
                            Percentile = PercentileService.GetLengthText(ptInfo.Sex, ageInDays, cms),
                            DisplayOnGraph = displayOnGraph
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
                Failed(ex);
                // A new empty list replaces everything added before the failing record.
                Points = new List<ChartPoint>();
            }
        }

        protected override string LabelForShape(ChartPointShape shape)
        {
            switch (shape)
            {
                case ChartPointShape.Circle: return "Height";
                case ChartPointShape.Triangle: return "Weight";
            }

            return null;
        }
    }
}
