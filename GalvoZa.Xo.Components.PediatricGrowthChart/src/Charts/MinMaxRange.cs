using System;
using System.Collections.Generic;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Charts
{
    /// <summary>
    ///     This class helps define a range of min/max values for a chart.
    /// </summary>
    public class MinMaxRangeCalculator : List<MinMaxRangeHandler>
    {
        /// <summary>
        ///     Returns the last min/max range in its list of where the first values element is less than or
        ///     equal to the argument.
        /// </summary>
        public Tuple<double, double> GetMinMaxFor(double x)
        {
            // With no handlers the range is (0, 0).
            if (Count == 0) return new Tuple<double, double>(0, 0);

            var cur = this[0];

            // Handlers must be in ascending MinimumX order. The last one whose MinimumX is
            // strictly below x wins, and the first handler covers anything at or below its own
            // threshold. On the BMI scale x = 168 gives (11, 33) and x = 169 gives (11, 36).
            foreach (var item in this)
            {
                if (item.MinimumX >= x) break;
                cur = item;
            }

            return cur.GetMinMaxFor(x);
        }
    }

    /// <summary>
    ///     This is a helper class for <see cref="MinMaxRangeCalculator" />.
    /// </summary>
    public class MinMaxRangeHandler
    {
        public MinMaxRangeHandler(double minX, Func<double, Tuple<double, double>> handler)
        {
            GetMinMaxFor = handler;
            MinimumX = minX;
        }

        public Func<double, Tuple<double, double>> GetMinMaxFor { get; }

        public double MinimumX { get; }
    }
}
