/*
 * Two report kinds; Tiny is 0 and so the default.
 */
namespace CaltaLix.Models.Report;

public enum ReportType
{
    Tiny,
    Full
}
