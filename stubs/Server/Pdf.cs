// Stand-in for the app's back-end: the IPdf that the report library draws through, built on PDFsharp,
// with the "DejaVu Sans" font from Debian's fonts-dejavu-core, and the report PDFs it prepares.
using System.Collections.Concurrent;
using CaltaLix.Pdf;
using CaltaLix.Pdf.PdfSaver;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Server;

/// <summary>
/// Draws on A4 pages; positions and sizes are in millimetres from the top left, text at its baseline.
/// Image paths that the library names from its root ("/reports/...") are read from the data folder.
/// </summary>
public class ServerPdf(ServerData data) : IPdf
{
    const double PointsPerMm = 72 / 25.4;
    const double BottomMarginMm = 10;

    PdfDocument? _document;
    PdfPage? _page;
    XGraphics? _graphics;

    static ServerPdf() => GlobalFontSettings.FontResolver ??= new DejaVuFontResolver();

    public string Result { get; private set; } = "";

    XGraphics Graphics => _graphics ?? throw new InvalidOperationException("No document is open");

    public void OpenDocument(string path)
    {
        _document = PdfReader.Open(path, PdfDocumentOpenMode.Modify);
        SetPage(_document.Pages[0]);
    }

    public void CreateDocument()
    {
        _document = new PdfDocument();
    }

    public void AddEmptyPage()
    {
        var page = _document!.AddPage();
        page.Size = PdfSharp.PageSize.A4;
        SetPage(page);
    }

    void SetPage(PdfPage page)
    {
        _graphics?.Dispose();
        _page = page;
        _graphics = XGraphics.FromPdfPage(page);
    }

    public void Save(MemoryStream stream)
    {
        _graphics?.Dispose();
        _graphics = null;
        _document!.Save(stream, false);
    }

    public void Close()
    {
        _graphics?.Dispose();
        _graphics = null;
        _document?.Close();
    }

    /// <summary>
    /// Returns the height drawn, null when the image cannot be read, and a negative height when it
    /// does not fit on the page (then nothing is drawn).
    /// </summary>
    public double? DrawImage(string filepath, double x, double y, double widthMm, string report)
    {
        if (string.IsNullOrEmpty(filepath)) return null;
        var path = File.Exists(filepath) ? filepath : data.MapPath(filepath);
        if (!File.Exists(path)) return null;
        XImage image;
        try
        {
            image = XImage.FromFile(path);
        }
        catch (Exception ex)
        {
            Result += $"{report}: {Path.GetFileName(path)}: {ex.Message}\n";
            return null;
        }
        using (image)
        {
            var heightMm = widthMm * image.PixelHeight / image.PixelWidth;
            if (y + heightMm > _page!.Height.Millimeter - BottomMarginMm) return -heightMm;
            Graphics.DrawImage(image, x * PointsPerMm, y * PointsPerMm, widthMm * PointsPerMm, heightMm * PointsPerMm);
            return heightMm;
        }
    }

    /// <summary>
    /// Returns the width of the text in millimetres.
    /// </summary>
    public double DrawString(PdfFont font, double x, double y, string str, bool alignCenter = false, int rotate = 0)
    {
        if (string.IsNullOrEmpty(str)) return 0;
        var xFont = ToXFont(font);
        var width = Graphics.MeasureString(str, xFont).Width;
        var point = new XPoint(x * PointsPerMm - (alignCenter ? width / 2 : 0), y * PointsPerMm);
        var state = Graphics.Save();
        if (rotate != 0) Graphics.RotateAtTransform(rotate, point);
        Graphics.DrawString(str, xFont, XBrushes.Black, point, XStringFormats.BaseLineLeft);
        Graphics.Restore(state);
        return width / PointsPerMm;
    }

    /// <summary>
    /// Wraps the text inside the frame; returns the frame's height.
    /// </summary>
    public double DrawTextFrame(PdfFont font, in double x, in double y, double width, double height, string text)
    {
        new XTextFormatter(Graphics).DrawString(text ?? "", ToXFont(font), XBrushes.Black,
            new XRect(x * PointsPerMm, y * PointsPerMm, width * PointsPerMm, height * PointsPerMm), XStringFormats.TopLeft);
        return height;
    }

    public void DrawRectangle(double x, double y, double width, double height) =>
        Graphics.DrawRectangle(XPens.Black, x * PointsPerMm, y * PointsPerMm, width * PointsPerMm, height * PointsPerMm);

    public void DrawLine(double x, double y, double x1, double y1, System.Drawing.Color color, double width) =>
        Graphics.DrawLine(new XPen(XColor.FromArgb(color.A, color.R, color.G, color.B), width),
            x * PointsPerMm, y * PointsPerMm, x1 * PointsPerMm, y1 * PointsPerMm);

    public void AddWebLink(double x, double y, double width, double height, string url, PdfFont font)
    {
        DrawString(font, x, y + height, url);
        var rect = Graphics.Transformer.WorldToDefaultPage(new XRect(x * PointsPerMm, y * PointsPerMm, width * PointsPerMm, height * PointsPerMm));
        _page!.AddWebLink(new PdfRectangle(rect), url);
    }

    static XFont ToXFont(PdfFont font) =>
        new(font.Name, font.Size, font.Style == PdfFontStyle.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular);
}

/// <summary>
/// "DejaVu Sans", regular and bold, from the fonts folder (DORDEVIK_FONTS, or Debian's).
/// </summary>
public class DejaVuFontResolver : IFontResolver
{
    static string Folder => Environment.GetEnvironmentVariable("DORDEVIK_FONTS") ?? "/usr/share/fonts/truetype/dejavu";

    public FontResolverInfo? ResolveTypeface(string familyName, bool bold, bool italic) =>
        familyName.Equals(PdfBase.FontName, StringComparison.OrdinalIgnoreCase)
            ? new FontResolverInfo(bold ? "DejaVuSans-Bold" : "DejaVuSans")
            : null;

    public byte[]? GetFont(string faceName) => File.ReadAllBytes(Path.Combine(Folder, faceName + ".ttf"));
}

/// <summary>
/// Report PDFs in preparation and prepared, by report id; each is made once per prepare call and
/// kept in the data folder.
/// </summary>
public class ReportPdfs(ServerData data, ReportStore reports, Accounts accounts, ILogger<ReportPdfs> logger)
{
    readonly ConcurrentDictionary<string, int> _progress = new();

    public string PdfPath(string uniqueId) =>
        Path.Combine(Directory.CreateDirectory(Path.Combine(data.Root, "pdf")).FullName, Path.GetFileName(uniqueId) + ".pdf");

    public int Progress(string uniqueId) => _progress.TryGetValue(uniqueId, out var progress) ? progress : 0;

    /// <summary>
    /// Starts making the report's PDF; false when no such report is stored.
    /// </summary>
    public bool Prepare(string uniqueId)
    {
        if (reports.Find(uniqueId) is not { } found) return false;
        _progress[uniqueId] = 0;
        _ = Task.Run(async () =>
        {
            try
            {
                var account = accounts.Find(found.userId);
                var saver = new PdfReportSaver();
                // 100 is told only once the file is written.
                saver.OnProgressChanged += (_, progress) => _progress[uniqueId] = Math.Clamp(progress, 0, 99);
                var stream = await saver.CreateReport(found.report, new ServerPdf(data), $"{account?.FirstName} {account?.LastName}".Trim())
                             ?? throw new InvalidOperationException(saver.ReportError);
                await File.WriteAllBytesAsync(PdfPath(uniqueId), stream.ToArray());
                _progress[uniqueId] = 100;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Report {UniqueId} PDF failed", uniqueId);
                _progress.TryRemove(uniqueId, out _);
            }
        });
        return true;
    }
}
