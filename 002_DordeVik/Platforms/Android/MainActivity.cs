/*
 * Android entry activity that exposes itself through a static Instance and finishes gallery image
 * picks. A caller sets PickImageTaskCompletionSource and starts a pick with request code
 * PickImageId. OnActivityResult then opens a stream per returned image and completes that source.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace DordeVik;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true)]
public class MainActivity : Microsoft.Maui.MauiAppCompatActivity
{
    public static readonly int PickImageId = 1000;

    public static MainActivity Instance { get; private set; }

    public TaskCompletionSource<List<Stream>> PickImageTaskCompletionSource { get; set; }

    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // Instance stays null until Android has created the activity.
        Instance = this;
    }

    /// <summary>
    /// Completes the gallery pick with a stream per chosen image, or with null when it was
    /// cancelled.
    /// </summary>
    protected override void OnActivityResult(int requestCode, Result resultCode, Intent? data)
    {
        base.OnActivityResult(requestCode, resultCode, data);
        if (requestCode != PickImageId)
        {
            return;
        }

        if (resultCode != Result.Ok || data == null)
        {
            PickImageTaskCompletionSource?.TrySetResult(null);
            return;
        }

        var streams = new List<Stream>();
        // Several images arrive in ClipData and a single one in Data. When both are null, the
        // source still completes, with an empty list rather than null.
        if (data.ClipData != null)
        {
            for (var i = 0; i < data.ClipData.ItemCount; i++)
            {
                streams.Add(ContentResolver.OpenInputStream(data.ClipData.GetItemAt(i).Uri));
            }
        }
        else if (data.Data != null)
        {
            streams.Add(ContentResolver.OpenInputStream(data.Data));
        }
        PickImageTaskCompletionSource?.TrySetResult(streams);
    }
}
