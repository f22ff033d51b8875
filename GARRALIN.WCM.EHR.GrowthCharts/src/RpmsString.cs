/*
 * String extensions that trim surrounding whitespace and then split on one delimiter. Null or
 * empty input returns an empty array. Input of only whitespace trims to "" and yields one empty
 * element. Empty pieces are kept, so "a^b^" gives "a", "b" and "" from CarrotPeices.
 */
using GalvoZa.Xo.Components.PediatricGrowthChart.Logging;
using System;

namespace GalvoZa.Xo.Components.PediatricGrowthChart
{
    internal static class RpmsString
    {
        public static string[] BackslashPeices(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return Array.Empty<string>();

            return str.Trim().Split('\\');
        }

        public static string[] CarrotPeices(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return Array.Empty<string>();

            return str.Trim().Split('^');
        }


        public static string[] PercentPeices(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return Array.Empty<string>();

            return str.Trim().Split('%');
        }


        public static string[] PipePieces(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return Array.Empty<string>();

            return str.Trim().Split('|');
        }


        public static string[] SemiColonPeices(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return Array.Empty<string>();

            return str.Trim().Split(';');
        }


        public static string[] TildePeices(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return Array.Empty<string>();

            return str.Trim().Split('~');
        }
    }
}
