using System.Reflection;
using Microsoft.Maui.Controls;
using PhoneHost;
using Xunit;

namespace DordeVik.Tests;

/// <summary>
/// One phone for the whole run, started as the host starts it, on a device folder of its own.
/// </summary>
public sealed class PhoneFixture
{
    public PhoneFixture()
    {
        DeviceRoot = Directory.CreateTempSubdirectory("dordevik-test-").FullName;
        Environment.SetEnvironmentVariable("DORDEVIK_DEVICE_ROOT", DeviceRoot);
        Phone = Phone.Start();
    }

    public string DeviceRoot { get; }
    public Phone Phone { get; }

    public T OnMain<T>(Func<Task<T>> function) => Phone.Loop.Invoke(function);
    public T OnMain<T>(Func<T> function) => Phone.Loop.Invoke(() => Task.FromResult(function()));
    public void OnMain(Func<Task> function) => Phone.Loop.Invoke(async () => { await function(); return true; });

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
}

[CollectionDefinition("Phone")]
public class PhoneCollection : ICollectionFixture<PhoneFixture>
{
}
