/*
 * Declares a server exchange contract that exposes API and site URIs and a validation flag, raises
 * a status-change event, and offers async connection validation and forced report upload.
 */
using CaltaLix.Models.Report;
using System;
using System.Threading.Tasks;

namespace DordeVik.Interfaces
{
    public interface IServerExchange
    {
        public string UriApi { get; }
        public bool IsValidate { get; }
        public string UriSite { get; }
        event EventHandler<bool> ConnectionStatusChanged;
        Task<bool> ValidateConnection();
        Task<bool> ForceUploadReports();
    }
}
