// Stand-in for the MAUI Essentials services of the Android build that plain net10.0 lacks (AppInfo,
// DeviceInfo, DeviceDisplay, SecureStorage, Launcher, Share, Browser), installed through MAUI's own
// SetCurrent/SetDefault hooks, which are internal and so reached by reflection.
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace Android;

static class Essentials
{
    public static void Install(string appName)
    {
        Set(typeof(AppInfo), "SetCurrent", new DeviceAppInfo(appName));
        Set(typeof(DeviceInfo), "SetCurrent", new DeviceDeviceInfo());
        Set(typeof(DeviceDisplay), "SetCurrent", new DeviceDisplayInfo());
        Set(typeof(SecureStorage), "SetDefault", new DeviceSecureStorage());
        Set(typeof(Launcher), "SetDefault", new DeviceLauncher());
        Set(typeof(Share), "SetDefault", new DeviceShare());
        Set(typeof(Browser), "SetDefault", new DeviceLauncher());
    }

    static void Set(Type type, string method, object implementation) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!
            .Invoke(null, [implementation]);
}

class DeviceAppInfo(string name) : IAppInfo
{
    public string PackageName => Device.PackageName;
    public string Name => name;
    public string VersionString => Device.VersionName;
    public Version Version => Version.TryParse(Device.VersionName, out var version) ? version : new Version(1, 0);
    public string BuildString => Device.VersionCode;
    /// <summary>
    /// Does nothing here; MAUI on Android opens the app's page in the system settings.
    /// </summary>
    public void ShowSettingsUI() { }
    /// <summary>
    /// Always Light, whereas MAUI on Android reports the theme the system is set to.
    /// </summary>
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

class DeviceDeviceInfo : IDeviceInfo
{
    public string Model => "Stand-in";
    public string Manufacturer => "DordeVik";
    public string Name => System.Environment.MachineName;
    public string VersionString => "13";
    public Version Version => new(13, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;
}

class DeviceDisplayInfo : IDeviceDisplay
{
    public bool KeepScreenOn { get; set; }
    public DisplayInfo MainDisplayInfo { get; } = new(1080, 2400, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);
    /// <summary>
    /// Handlers are dropped and the event is never raised, so this fixed portrait display never
    /// reports a rotation as MAUI does.
    /// </summary>
    public event EventHandler<DisplayInfoChangedEventArgs>? MainDisplayInfoChanged { add { } remove { } }
}

/// <summary>
/// Keeps its values in a file of the device's private storage.
/// </summary>
class DeviceSecureStorage : ISecureStorage
{
    static readonly object Lock = new();
    static string FilePath => Path.Combine(Device.Folder("data"), "secure_storage.json");

    public Task<string?> GetAsync(string key)
    {
        lock (Lock)
        {
            return Task.FromResult(Read().GetValueOrDefault(key));
        }
    }

    public Task SetAsync(string key, string value)
    {
        lock (Lock)
        {
            var values = Read();
            values[key] = value;
            Write(values);
        }
        return Task.CompletedTask;
    }

    public bool Remove(string key)
    {
        lock (Lock)
        {
            var values = Read();
            var removed = values.Remove(key);
            Write(values);
            return removed;
        }
    }

    public void RemoveAll()
    {
        lock (Lock)
        {
            Write(new Dictionary<string, string>());
        }
    }

    static Dictionary<string, string> Read() => File.Exists(FilePath)
        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new()
        : new();

    /// <summary>
    /// Values are written as plain JSON text; MAUI's Android SecureStorage encrypts them with a key
    /// held in the Android Keystore.
    /// </summary>
    static void Write(Dictionary<string, string> values) => File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
}

/// <summary>
/// Opening a file or an address is recorded in Device; a file that does not exist cannot be opened.
/// </summary>
class DeviceLauncher : ILauncher, IBrowser
{
    /// <summary>
    /// Every address counts as openable, while MAUI on Android asks whether an installed app can
    /// handle it.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

    public Task<bool> OpenAsync(Uri uri)
    {
        lock (Device.OpenedUris) Device.OpenedUris.Add(uri);
        return Task.FromResult(true);
    }

    public Task<bool> OpenAsync(OpenFileRequest request)
    {
        var path = request.File?.FullPath ?? throw new ArgumentNullException(nameof(request));
        if (!File.Exists(path)) throw new FileNotFoundException(path);
        lock (Device.OpenedFiles) Device.OpenedFiles.Add(path);
        return Task.FromResult(true);
    }

    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);

    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => OpenAsync(uri);
}

class DeviceShare : IShare
{
    public Task RequestAsync(ShareTextRequest request) => Task.CompletedTask;

    public Task RequestAsync(ShareFileRequest request) => Add(request.File!.FullPath);

    public async Task RequestAsync(ShareMultipleFilesRequest request)
    {
        foreach (var file in request.Files!) await Add(file.FullPath);
    }

    static Task Add(string path)
    {
        if (!File.Exists(path)) throw new FileNotFoundException(path);
        lock (Device.SharedFiles) Device.SharedFiles.Add(path);
        return Task.CompletedTask;
    }
}
