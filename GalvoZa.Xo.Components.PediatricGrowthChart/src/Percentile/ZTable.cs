using System;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Percentile
{
    /// <summary>
    /// Standard normal distribution: a z-score to the percent of the population below it.
    /// </summary>
    public static class ZTable
    {
        /// <summary>
        /// Returns 0-100; NaN stays NaN and the infinities give 0 and 100.
        /// </summary>
        public static double ZScoreToPercentile(double z)
        {
            if (double.IsNaN(z)) return double.NaN;
            if (double.IsNegativeInfinity(z)) return 0;
            if (double.IsPositiveInfinity(z)) return 100;
            // Abramowitz and Stegun 7.1.26 for erf(|z| / sqrt 2), accurate to about 1.5e-7.
            var x = Math.Abs(z) / Math.Sqrt(2);
            var t = 1 / (1 + 0.3275911 * x);
            var erf = 1 - ((((1.061405429 * t - 1.453152027) * t + 1.421413741) * t - 0.284496736) * t + 0.254829592) * t * Math.Exp(-x * x);
            return 50 * (1 + (z < 0 ? -erf : erf));
        }
    }
}
