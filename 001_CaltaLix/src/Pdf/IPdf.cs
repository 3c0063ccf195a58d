using System.Drawing;

namespace CaltaLix.Pdf;

/// <summary>
/// Drawing calls take page coordinates. DrawString returns the width of the drawn text, and
/// DrawImage the height of the drawn image.
/// </summary>
public interface IPdf
{
    void OpenDocument(string path);
    void CreateDocument();
    void Save(MemoryStream stream);
    void Close();
    /// <summary>
    /// Returns null when the image can't be drawn. The width is in millimetres.
    /// </summary>
    double? DrawImage(string filepath, double x, double y, double widthMm, string report);
    double DrawString(PdfFont font, double x, double y, string str, bool alignCenter = false, int rotate = 0);
    /// <summary>
    /// The x and y values are passed read-only by reference.
    /// </summary>
    double DrawTextFrame(PdfFont font, in double x, in double y, double width, double height, string text);
    void AddEmptyPage();
    string Result { get; }
    void DrawRectangle(double x, double y, double width, double height);
    void DrawLine(double x, double y, double x1, double y1, Color color, double width);
    void AddWebLink(double x, double y, double width, double height, string url, PdfFont font);
}

public enum PdfFontStyle
{
    Normal,
    Bold,
}
