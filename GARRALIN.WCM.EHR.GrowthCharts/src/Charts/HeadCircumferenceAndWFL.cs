/*
 * Builds the infant chart that pairs head circumference for age with weight for length, on one
 * background chosen by sex. GeneratePoints reads each tilde-delimited visit record of at least six
 * pieces and may add two points. One is a head circumference point on _foc (age in months against
 * cm); the other is a weight-for-length point on _wfl (length in cm against kg). Each point
 * carries percentile text. Any exception discards all points and is passed to Failed.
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
        protected override Rectangle LegendRegion { get; set; } = new Rectangle(168, 637, 340, 34);
        protected override ChartScale[] SubCharts { get; set; } = { _foc, _wfl };

        /// <summary>
        /// X is 0 to 24 months and Y is 30 to 53 cm. The lower Y bound rises with age, e.g. at 12
        /// months it is 29.2 + 12 * 0.5583333 = 35.9, while the upper bound stays 53.
        /// </summary>
        private static readonly ChartScale _foc = new ChartScale(0.0, 30.0, 24.0, 53.0, 54, 376, 453, 28){
            MinMaxYRanges = new MinMaxRangeCalculator
            {
                new MinMaxRangeHandler(0.0, x => new Tuple<double, double>(29.2 + x * 0.5583333, 53.0))
            }
        };
        /// <summary>
        /// X here is length in cm (45 to 110), not age, and Y is weight in kg (0 to 24). The upper
        /// bound grows with length: at 110 cm it is 13.2 + 65 * 0.170992 ≈ 24.31. The lower bound
        /// is 0 up to and including 63.5 cm and 3.8 beyond that.
        /// </summary>
        private static readonly ChartScale _wfl = new ChartScale(45.0, 0.0, 110.0, 24.0, 54, 638, 450, 202){
            MinMaxYRanges = new MinMaxRangeCalculator
            {
                new MinMaxRangeHandler(0.0, x => new Tuple<double, double>(0.0, 13.2 + (x - 45.0) * 0.170992)), 
                new MinMaxRangeHandler(63.5, x => new Tuple<double, double>(3.8, 13.2 + (x - 45.0) * 0.170992))
            }
        };

        public HeadCircumferenceAndWFL(PatientInfo ptInfo)
        {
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

        protected override void GeneratePoints(string[] visitsInfo, PatientInfo ptInfo)
        {
            Points = new List<ChartPoint>();

            try
            {
                foreach (var visitInfo in visitsInfo)
                {
                    var split = RpmsString.TildePeices(visitInfo);
                    // Shorter records are skipped. Six pieces guarantee that index 4 exists.
                    if (split.Length < 6)
                    {
                        continue;
                    }
                    
                    // The pieces are: 0 visit date, 1 age in months, 2 weight in lb, 4 height in
                    // inches, 6 head circumference in inches (blank when a six-piece record ends
                    // before it).
                    var ageInDays = ptInfo.AgeInDaysAsOfDate(split[0]);
                    var ageInMonths = float.Parse(split[1], CultureInfo.InvariantCulture);
                    var weight = split[2];
                    var heightStr = split[4];
                    var circStr = (split.Length > 6 ? split[6] : "").Trim();
                    var label = MonthYearString(ageInMonths);

                    // Circumference is optional: a blank or non-numeric piece 6 adds no FOC point,
                    // but the weight-for-length point can still be made. The value is converted to
                    // cm before plotting and before the percentile lookup.
                    if (double.TryParse(circStr, NumberStyles.Float, CultureInfo.InvariantCulture, out var circ))
                    {
                        var circCM = InchesToCms(circ);
                        Points.Add(new ChartPoint(_foc, ageInMonths, circCM){
                            Age = label,
                            Label = "FOC",
                            LabelX = CmLabel(circCM) + ", " + InchLabel(circ),
                            LabelY = label + " - FOC",
                            Percentile = PercentileService.GetHeadCircText(ptInfo.Sex, ageInDays, circCM)
                        });
                    }

                    // Both weight and height must parse. A visit with only one of them gives no
                    // weight-for-length point.
                    if (double.TryParse(weight, NumberStyles.Float, CultureInfo.InvariantCulture, out var lbs) && double.TryParse(heightStr, NumberStyles.Float, CultureInfo.InvariantCulture, out var height))
                    {
                        var cms = InchesToCms(height);
                        var kgs = LbsToKgs(lbs);

                        var wflPt = new ChartPoint(_wfl, cms, kgs){
                            Age = label,
                            Label = "Weight-for-Length",
                            LabelX = CmLabel(cms) + ", " + InchLabel(height),
                            LabelY = KgLabel(kgs) + ", " + LbsLabel(lbs),
                            Percentile = PercentileService.GetWeightForLengthText(ptInfo.Sex, cms, kgs),
                            Shape = ChartPointShape.Triangle
                        };

                        // Built before LabelY gets its suffix, so the grid text reads length @
                        // weight without " - WFL". A percentile such as "Percentile: X" shows as "
                        // (X)", and a null or empty one adds nothing.
                        wflPt.GridText = wflPt.LabelX + " @ " + wflPt.LabelY + (string.IsNullOrEmpty(wflPt.Percentile) ? "" : " (" + wflPt.Percentile.Replace("Percentile: ", "") + ")");
                        wflPt.LabelY += " - WFL";

                        Points.Add(wflPt);
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
                Failed(ex);
                // Replaces the list, so no points from records before the failing one survive.
                Points = new List<ChartPoint>();
            }
        }

        protected override string LabelForShape(ChartPointShape shape)
        {
            switch (shape)
            {
                case ChartPointShape.Circle: return "FOC";
                case ChartPointShape.Triangle: return "Weight/Length";
            }

            return null;
        }
    }
}
