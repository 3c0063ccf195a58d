/*
 * Describes a report holding categories of type T, with creator, unique id, ReportType and
 * creation time. With no access modifier, the interface is internal.
 */
using CaltaLix.Models.Report;

namespace CaltaLix.Interfaces;
interface IReport<T>
{
    int Id { get; set; }
    List<T> Cateroies { get; set; }
    string Creator { get; set; }
    string UniqueId { get; set; }
    ReportType ReportType { get; set; }
    DateTimeOffset CreatedDateTime { get; set; }
}
