/*
 * Four report states; Draft is 0 and so the default.
 */
namespace CaltaLix.Models.Report;

public enum ReportState
{
    Draft,
    Complite,
    Removed,
    Archive
}
