using System.Net;
using System.Net.Sockets;
using System.Reflection;
using DordeVik.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Maui.Controls;
using PhoneHost;
using Server;
using Xunit;

namespace DordeVik.Tests;

/// <summary>
/// The server stand-in on a free loopback port, and the phone started as the host starts it, each on
/// a folder of its own.
/// </summary>
public sealed class PhoneFixture : IDisposable
{
    public PhoneFixture()
    {
        var root = Directory.CreateTempSubdirectory("dordevik-test-").FullName;
        DeviceRoot = Path.Combine(root, "device");
        Environment.SetEnvironmentVariable("DORDEVIK_DEVICE_ROOT", DeviceRoot);

        ServerData = new ServerData(Path.Combine(root, "server"));
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        ServerUrl = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
        listener.Stop();
        Server = ServerApp.Build(["--urls", ServerUrl.TrimEnd('/')], ServerData);
        Server.StartAsync().GetAwaiter().GetResult();
        Environment.SetEnvironmentVariable("DORDEVIK_SERVER_URL", ServerUrl);

        Phone = Phone.Start();
        // Nobody is logged in on a new device: the start ends on the login page.
        WaitForStart();
        Phone.WaitFor<Views.Login.LoginPage>();
    }

    /// <summary>
    /// A saved session starts on the home page; without one the start ends once the loading page has
    /// sent the user to the login page, where the home page sent them first.
    /// </summary>
    void WaitForStart()
    {
        Phone.WaitFor<AppShell>();
        Eventually(() =>
        {
            lock (Phone.Navigations)
                return Service<LoginStorage>().State.IsLogined || Phone.Navigations.Count(z => z == "//LoginPage") >= 2;
        });
    }

    public string DeviceRoot { get; }
    public string ServerUrl { get; }
    public ServerData ServerData { get; }
    public WebApplication Server { get; }
    public Phone Phone { get; private set; }

    /// <summary>
    /// Starts the app again on the same device, as when the phone restarts it.
    /// </summary>
    public void Restart()
    {
        Phone = Phone.Start();
        WaitForStart();
    }

    public T OnMain<T>(Func<Task<T>> function) => Phone.Loop.Invoke(function);
    public T OnMain<T>(Func<T> function) => Phone.Loop.Invoke(() => Task.FromResult(function()));
    public void OnMain(Func<Task> function) => Phone.Loop.Invoke(async () => { await function(); return true; });

    public T Service<T>() where T : notnull => (T)Phone.MauiApp.Services.GetService(typeof(T))!;

    public Page CurrentPage => OnMain(() => Shell.Current?.CurrentPage ?? Phone.Window.Page!);

    /// <summary>
    /// Waits until the shell shows a page of the type, and returns it.
    /// </summary>
    public T WaitForPage<T>() where T : Page
    {
        T? page = null;
        Eventually(() => (page = CurrentPage as T) != null);
        return page!;
    }

    public static TView Find<TView>(Element root, Func<TView, bool>? match = null) where TView : Element =>
        root.GetVisualTreeDescendants().OfType<TView>().First(z => match?.Invoke(z) ?? true);

    /// <summary>
    /// What the platform does on a tap: the view's tap gesture is sent.
    /// </summary>
    public static void Tap(View view)
    {
        var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().First();
        typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!
            .Invoke(tap, [view, null]);
    }

    /// <summary>
    /// Waits for a condition that the app meets in its own time.
    /// </summary>
    public static void Eventually(Func<bool> condition, int seconds = 20)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.UtcNow > end) throw new TimeoutException("The condition was not met in time");
            Thread.Sleep(50);
        }
    }

    public void Dispose() => Server.StopAsync().GetAwaiter().GetResult();
}

[CollectionDefinition("Phone")]
public class PhoneCollection : ICollectionFixture<PhoneFixture>
{
}
