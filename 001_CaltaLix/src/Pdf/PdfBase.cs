/*
 * Provides one set of font presets, all in a single family, plus a small class holding a font's
 * name, point size and style.
 */
namespace CaltaLix.Pdf
{
    public abstract class PdfBase
    {
        public const string FontName = "DejaVu Sans";

        /// <summary>
        /// These fields hold single shared instances whose properties are settable, so changing one
        /// alters it for every user of that preset.
        /// </summary>
        public static readonly PdfFont FontB = new(FontName, 10, PdfFontStyle.Bold);
        public static readonly PdfFont Font14 = new(FontName, 14);
        public static readonly PdfFont Font14B = new(FontName, 14, PdfFontStyle.Bold);
        public static readonly PdfFont Font11 = new(FontName, 11);
        public static readonly PdfFont Font11B = new(FontName, 11, PdfFontStyle.Bold);
        public static readonly PdfFont Font12 = new(FontName, 12);
        public static readonly PdfFont Font12B = new(FontName, 12, PdfFontStyle.Bold);
        public static readonly PdfFont FontHeader = new(FontName, 18, PdfFontStyle.Bold);
        public static readonly PdfFont Font = new(FontName, 10);
    }

    public class PdfFont
    {
        /// <summary>
        /// Omitting style gives Normal, so Font14 is regular 14-point.
        /// </summary>
        public PdfFont(string name, double size, PdfFontStyle style = PdfFontStyle.Normal)
        {
            Name = name;
            Size = size;
            Style = style;
        }

        public string Name { get; set; }
        public double Size { get; set; }
        public PdfFontStyle Style { get; set; }
    }
}
