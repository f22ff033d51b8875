/*
 * Holds one LMS row for one sex, with ID as the age in half-months.
 */
using GalvoZa.Xo.Components.PediatricGrowthChart.Model;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Percentile
{
    public class StatRecord
    {
        public int ID;
        public double Lambda;
        public double Mu;
        public Sex Sex;
        public double Sigma;
    }
}
