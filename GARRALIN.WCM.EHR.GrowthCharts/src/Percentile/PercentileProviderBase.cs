/*
 * Base for percentile providers that turn L, M and S table values into a percentile with the LMS
 * transformation. Subclasses look up L, M and S by sex and age and call GetPercentile.
 */
using GalvoZa.Xo.Components.PediatricGrowthChart.Model;
using System;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Percentile
{
    internal abstract class PercentileProviderBase : IPercentileProvider
    {
        #region Public Methods and Operators

        public abstract double GetPercentileBmi(Sex sex, int ageInDays, double bmi);

        public abstract double GetPercentileHeadCirc(Sex sex, int ageInDays, double circumferenceCm);

        public abstract double GetPercentileLength(Sex sex, int ageInDays, double lengthCm);

        public abstract double GetPercentileWeight(Sex sex, int ageInDays, double weightKg);

        public abstract double GetPercentileWeightForLength(Sex sex, double lengthCm, double weightKg);

        #endregion

        #region Protected Methods and Operators

        /// <summary>
        /// Passes the z-score to ZTable.ZScoreToPercentile to get the percentile.
        /// </summary>
        protected double GetPercentile(double lambda, double mu, double sigma, double measurement)
        {
            double z = GetZScore(lambda, mu, sigma, measurement);
            return ZTable.ZScoreToPercentile(z);
        }

        /// <summary>
        /// Example: L 1, M 10, S 0.1 and a measurement of 11 give (1.1 - 1) / 0.1 = 1.0. An L of
        /// zero makes this 0 / 0, which is NaN.
        /// </summary>
        protected double GetZScore(double lambda, double mu, double sigma, double measurement)
        {
            return (Math.Pow(measurement / mu, lambda) - 1) / (lambda * sigma);
        }

        #endregion
    }
}
