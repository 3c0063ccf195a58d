// Stand-in for the Android-only members of MAUI that the app calls: Platform.CurrentActivity,
// MauiAppCompatActivity, and the Android resource designer base class.
namespace Microsoft.Maui.ApplicationModel
{
    public static class PlatformActivity
    {
        internal static Android.App.Activity? Current { get; set; }

        extension(Platform)
        {
            public static Android.App.Activity? CurrentActivity => Current;
        }
    }
}

namespace Microsoft.Maui
{
    public class MauiAppCompatActivity : Android.App.Activity
    {
    }
}

namespace _Microsoft.Android.Resource.Designer
{
    public class ResourceConstant
    {
    }
}
