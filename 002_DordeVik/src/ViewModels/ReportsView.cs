/*
 * Plain row data for one report in the inspections list.
 */
using CaltaLix.Models.Report;

namespace DordeVik.ViewModels;

public class ReportsView
{
    public string Model { get; set; }
    public string Date { get; set; }
    public string UniqueId { get; set; }
    public ReportState State { get; set; }
}
