/*
 * Holds the module name as a compile-time string constant.
 */
namespace GalvoZa.Xo.Components.PediatricGrowthChart
{
    public class Constants
    {
        public const string MODULE_NAME = "Well Child Growth Charts";
    }
}
