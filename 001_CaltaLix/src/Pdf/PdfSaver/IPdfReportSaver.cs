/*
 * Renders a report through an IPdf into a MemoryStream asynchronously, raises OnProgressChanged
 * with an int and exposes ReportError.
 */
using CaltaLix.Interfaces;
using CaltaLix.Models.Report;

namespace CaltaLix.Pdf.PdfSaver;
public interface IPdfReportSaver
{
    Task<MemoryStream> CreateReport(ReportModel report, IPdf pdf, string? expertName);
    string ReportError { get; }
    event EventHandler<int>? OnProgressChanged;
}
