/*
 * Turns LMS parameters and a measurement into a z-score and then a percentile, for subclasses that
 * supply the L, M and S values for each sex and age. GetPercentile passes the result of GetZScore
 * to ZTable.ZScoreToPercentile.
 */
using System;
using GalvoZa.Xo.Components.PediatricGrowthChart.Model;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Percentile
{
    public abstract class PercentileProviderBase : IPercentileProvider
    {
        public abstract double GetPercentileBmi(Sex sex, int ageInDays, double bmi);
        public abstract double GetPercentileHeadCirc(Sex sex, int ageInDays, double circumferenceCm);
        public abstract double GetPercentileLength(Sex sex, int ageInDays, double lengthCm);
        public abstract double GetPercentileWeight(Sex sex, int ageInDays, double weightKg);
        public abstract double GetPercentileWeightForLength(Sex sex, double lengthCm, double weightKg);

        protected double GetPercentile(double lambda, double mu, double sigma, double measurement)
        {
            var zScore = GetZScore(lambda, mu, sigma, measurement);
            return ZTable.ZScoreToPercentile(zScore);
        }

        protected double GetZScore(double lambda, double mu, double sigma, double measurement)
        {
            // z = ((X / M)^L - 1) / (L × S). For example, L 1, M 10, S 0.1 and X 11 give (1.1 - 1)
            // / 0.1 = 1.
            return (Math.Pow(measurement / mu, lambda) - 1) / (lambda * sigma);
        }
    }
}
