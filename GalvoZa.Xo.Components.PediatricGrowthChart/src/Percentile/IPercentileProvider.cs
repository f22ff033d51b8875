/*
 * Maps a measurement to a percentile by sex and age in days for BMI, head circumference, length
 * and weight; weight-for-length uses length in centimetres instead of age.
 */
using GalvoZa.Xo.Components.PediatricGrowthChart.Model;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Percentile
{
    /// <summary>
    /// A source of percentiles (0-100) for each growth measure.
    /// </summary>
    public interface IPercentileProvider
    {
        double GetPercentileBmi(Sex sex, int ageInDays, double bmi);
        double GetPercentileHeadCirc(Sex sex, int ageInDays, double circumferenceCm);
        double GetPercentileLength(Sex sex, int ageInDays, double lengthCm);
        double GetPercentileWeight(Sex sex, int ageInDays, double weightKg);
        double GetPercentileWeightForLength(Sex sex, double lengthCm, double weightKg);
    }
}
