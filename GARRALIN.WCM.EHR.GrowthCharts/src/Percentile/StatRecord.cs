/*
 * One row of an LMS table: half-month ID, L, M, S and sex.
 */
using GalvoZa.Xo.Components.PediatricGrowthChart.Model;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Percentile
{
    class StatRecord
    {
        #region Public Fields

        public int ID;
        public double Lambda;
        public double Mu;
        public double Sigma;
        public Sex Sex;

        #endregion
    }
}
