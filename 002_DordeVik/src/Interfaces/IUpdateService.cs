/*
 * Declares an app update contract: get the current version, check for updates, download an APK,
 * then install or delete it, plus version comparison.
 */
using System;
using System.Threading.Tasks;
using DordeVik.Models;

namespace DordeVik.Interfaces
{
    public interface IUpdateService
    {
        string GetCurrentVersion();
        Task<VersionInfo> CheckForUpdatesAsync();
        /// <summary>
        /// The progress callback defaults to null, so callers may omit it.
        /// </summary>
        Task<string> DownloadApkAsync(VersionInfo versionInfo, Action<int> progress = null);
        Task<string> GetDownloadedUpdateAsync();
        void InstallApk(string apkPath);
        void DeleteDownloadedApk();
        int CompareVersions(string version1, string version2);
    }
}
