/*
 * Contract for report storage used by the views: reading and listing reports, saving whole reports
 * or single fields, deleting, locating a report's folder, and comparing stored hashes to detect
 * changes. ReportsViews holds the summaries that UpdateReportViews fills.
 */
#region

using System.Collections.ObjectModel;
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using DordeVik.ViewModels;

#endregion

namespace DordeVik.Interfaces;

public interface IReportsFactory
{
    ObservableCollection<ReportsView> ReportsViews { get; }
    Task<List<ReportModel>> GetReports();
    Task UpdateReportViews();
    Task<ReportModel> GetReportById(string uid);
    Task DropAll();

    Task SaveReportFieldAsync(ReportModel report,FieldModel field);
    
    Task SaveReportAsync(ReportModel report);

    string GetReportFolder(ReportModel report);

    Task DeleteReport(string uniqueId);
    
    Task<string?> GetReportHashAsync(string uniqueId);
    
    Task<bool> HasReportChangedAsync(ReportModel report);
    
    Task<Dictionary<string, string>> GetAllReportHashesAsync();
}
