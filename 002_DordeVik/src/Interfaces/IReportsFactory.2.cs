using DordeVik.ViewModels;
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace DordeVik.Interfaces
{
    /// <summary>
    /// Contract for storing reports locally, keeping the bound report views current and supplying
    /// per-report hashes.
    /// </summary>
    public interface IReportsFactory
    {
        /// <summary>
        /// Bound collection of report views; UpdateReportViews refreshes it.
        /// </summary>
        public ObservableCollection<ReportsView> ReportsViews { get; }
        public Task<List<ReportModel>> GetReports();
        public Task UpdateReportViews();
        public Task<ReportModel> GetReportById(string uid);
        public Task DropAll();
        public Task SaveReportFieldAsync(ReportModel report, FieldModel field);
        public Task SaveReportAsync(ReportModel report);
        Task DeleteReport(string uniqueId);
        /// <summary>
        /// Returns report hashes keyed by string, per the dictionary type.
        /// </summary>
        Task<Dictionary<string, string>> GetAllReportHashesAsync();
    }
}
