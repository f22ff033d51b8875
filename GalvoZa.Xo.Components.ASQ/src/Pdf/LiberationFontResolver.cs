using System.IO;
using PdfSharp.Fonts;

namespace GalvoZa.Xo.Components.ASQ.Pdf
{
    /// <summary>
    /// PDFsharp finds no system fonts on Linux: this resolver serves the fonts-liberation files,
    /// Serif for the Times-like families, Mono for the Courier-like ones and Sans for all others.
    /// </summary>
    public class LiberationFontResolver : IFontResolver
    {
        public static string FontDirectory = "/usr/share/fonts/truetype/liberation";

        /// <summary>
        /// Installs the resolver once per process; later calls leave the installed one in place.
        /// </summary>
        public static void Register()
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new LiberationFontResolver();
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            var name = (familyName ?? "").ToLowerInvariant();
            var family = name.Contains("times") || name.Contains("serif") && !name.Contains("sans") ? "LiberationSerif"
                : name.Contains("courier") || name.Contains("mono") ? "LiberationMono"
                : "LiberationSans";
            var style = isBold && isItalic ? "BoldItalic" : isBold ? "Bold" : isItalic ? "Italic" : "Regular";
            return new FontResolverInfo(family + "-" + style);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(Path.Combine(FontDirectory, faceName + ".ttf"));
        }
    }
}
