/*
 * Holds a single module name constant for code in this assembly.
 */
namespace GalvoZa.Xo.Components.PediatricGrowthChart
{
    class Constants
    {
        #region Public Constants

        public const string MODULE_NAME = "Well Child Growth Charts";

        #endregion
    }
}
