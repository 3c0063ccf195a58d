namespace DordeVik.Models;

/// <summary>
/// Сведения о версии приложения на сервере
/// </summary>
public class VersionInfo
{
    public string Version { get; set; } = string.Empty;
    public string ReleaseNotes { get; set; } = string.Empty;
    public bool IsMandatory { get; set; }
    public string DownloadUrl { get; set; } = string.Empty;
}
