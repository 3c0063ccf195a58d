/*
 * Builds a Dkp document from a template path and a report into a MemoryStream, and exposes
 * ErrorMessage alongside it.
 */
using CaltaLix.Interfaces;
using CaltaLix.Models.Report;

namespace CaltaLix.Pdf.DkpSaver;

public interface IPdfDkpSaver
{
    public MemoryStream CreateDkp(string templatePath, ReportModel report, IPdf pdf);
    string ErrorMessage { get; }
}
