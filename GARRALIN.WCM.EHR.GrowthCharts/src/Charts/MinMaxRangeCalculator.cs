/*
 * Picks the Y range for an X value from handlers that must be listed in ascending MinimumX order.
 */
using System;
using System.Collections.Generic;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Charts
{
    internal class MinMaxRangeCalculator : List<MinMaxRangeHandler>
    {
        public Tuple<double, double> GetMinMaxFor(double x)
        {
            if (Count == 0) return new Tuple<double, double>(0.0D, 0.0D);

            var current = this[0];

            foreach (var minMaxRange in this)
            {
                // Takes the last handler whose MinimumX is below x. With handlers at 0 and 168, x
                // = 168 gets the first and 170 the second; any x at or below the first MinimumX
                // gets the first.
                if (minMaxRange.MinimumX >= x) break;
                current = minMaxRange;
            }

            return current.GetMinMaxFor(x);
        }
    }

    internal class MinMaxRangeHandler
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
