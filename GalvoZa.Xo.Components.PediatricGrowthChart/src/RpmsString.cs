/*
 * Extension methods that each split a string on one delimiter: backslash, caret, percent, pipe,
 * semicolon or tilde. Each returns an empty array for null or empty input. Otherwise it trims
 * outer whitespace before splitting.
 */
namespace GalvoZa.Xo.Components.PediatricGrowthChart
{
    public static class RpmsString
    {
        public static string[] BackslashPeices(this string str)
        {
            if (string.IsNullOrEmpty(str)) return new string[0];
            // Empty pieces are kept, so two delimiters in a row leave an empty string between
            // them. Whitespace-only input passes the check, trims to "" and returns one empty
            // piece rather than an empty array.
            return str.Trim().Split('\\');
        }

        public static string[] CarrotPeices(this string str)
        {
            if (string.IsNullOrEmpty(str)) return new string[0];
            return str.Trim().Split('^');
        }

        public static string[] PercentPeices(this string str)
        {
            if (string.IsNullOrEmpty(str)) return new string[0];
            return str.Trim().Split('%');
        }

        public static string[] PipePieces(this string str)
        {
            if (string.IsNullOrEmpty(str)) return new string[0];
            return str.Trim().Split('|');
        }

        public static string[] SemiColonPeices(this string str)
        {
            if (string.IsNullOrEmpty(str)) return new string[0];
            return str.Trim().Split(';');
        }

        public static string[] TildePeices(this string str)
        {
            if (string.IsNullOrEmpty(str)) return new string[0];
            return str.Trim().Split('~');
        }
    }
}
