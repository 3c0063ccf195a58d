// Stand-in for the Android device: where its storage lies on this machine and what it has recorded.
using System.Reflection;

namespace Android;

/// <summary>
/// The device's files live under one root folder: DORDEVIK_DEVICE_ROOT, or dordevik-device in the
/// temp folder. The gallery is its "gallery" folder, external storage its "sdcard" folder.
/// </summary>
public static class Device
{
    public static string Root =>
        System.Environment.GetEnvironmentVariable("DORDEVIK_DEVICE_ROOT") is { Length: > 0 } root
            ? root
            : Path.Combine(Path.GetTempPath(), "dordevik-device");

    public static string ExternalStorage => Folder("sdcard");
    public static string Gallery => Folder("gallery");

    public static string PackageName { get; private set; } = "com.companyname.dordevik";
    public static string VersionName { get; private set; } = "1.0";
    public static string VersionCode { get; private set; } = "1";

    /// <summary>
    /// Intents handed to StartActivity: an install intent is recorded here, not performed.
    /// </summary>
    public static List<Content.Intent> StartedActivities { get; } = new();

    /// <summary>
    /// Files opened through the Launcher and shared through Share.
    /// </summary>
    public static List<string> OpenedFiles { get; } = new();
    public static List<string> SharedFiles { get; } = new();
    public static List<Uri> OpenedUris { get; } = new();
    public static int SoundsPlayed;

    /// <summary>
    /// Installs the app whose assembly is given: its name and version become the package's.
    /// </summary>
    public static void Install(Assembly app)
    {
        var version = app.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
                      ?? app.GetName().Version?.ToString(3) ?? VersionName;
        VersionName = version.Split('+')[0];
        VersionCode = (app.GetName().Version?.Revision ?? 0).ToString();
        Essentials.Install(app.GetName().Name ?? "app");
    }

    public static string Folder(string name)
    {
        var path = Path.Combine(Root, name);
        Directory.CreateDirectory(path);
        return path;
    }
}
