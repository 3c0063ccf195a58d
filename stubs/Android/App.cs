// Stand-in for the Android.App, Android.Content, Android.Provider, Android.Net and AndroidX.Core.Content
// members of Mono.Android that the app calls: the app's context, activities and intents.
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string? Theme { get; set; }
        public bool MainLauncher { get; set; }
    }

    public static class Application
    {
        public static Context Context { get; } = new();
    }

    public class Activity : Context
    {
        /// <summary>
        /// Android calls OnCreate when it starts the activity: here the host calls Create.
        /// </summary>
        public void Create(Bundle? savedInstanceState = null)
        {
            Microsoft.Maui.ApplicationModel.PlatformActivity.Current = this;
            OnCreate(savedInstanceState);
        }

        protected virtual void OnCreate(Bundle? savedInstanceState)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent? data)
        {
        }

        public bool IsFinishing { get; private set; }

        /// <summary>
        /// Only sets IsFinishing; real Android also closes the activity and later runs its
        /// lifecycle callbacks.
        /// </summary>
        public void Finish() => IsFinishing = true;

        /// <summary>
        /// A chooser for images is answered, after the caller has returned, with the image files of the
        /// gallery folder; it is cancelled when there are none.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            var target = intent.Action == Intent.ActionChooser ? intent.Target : intent;
            var files = target?.Action == Intent.ActionGetContent && target.Type?.StartsWith("image/") == true
                ? Directory.GetFiles(Device.Gallery).Where(IsImage).Order().ToList()
                : new List<string>();
            if (target?.AllowMultiple != true)
            {
                files = files.Take(1).ToList();
            }

            // Android delivers the result on the main thread once the caller's message has ended.
            var main = SynchronizationContext.Current;
            void Answer()
            {
                if (files.Count == 0)
                {
                    OnActivityResult(requestCode, Result.Canceled, null);
                    return;
                }

                var data = new Intent();
                data.SetData(Net.Uri.FromFile(new Java.IO.File(files[0])));
                if (files.Count > 1)
                {
                    data.ClipData = new ClipData(files.Select(z => Net.Uri.FromFile(new Java.IO.File(z))));
                }
                OnActivityResult(requestCode, Result.Ok, data);
            }

            if (main != null)
            {
                main.Post(_ => Answer(), null);
            }
            else
            {
                Task.Run(Answer);
            }
        }

        static bool IsImage(string path) =>
            Path.GetExtension(path).ToLowerInvariant() is ".jpg" or ".jpeg" or ".png" or ".webp" or ".bmp";
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        NewTask = 0x10000000
    }

    public class Context
    {
        public string PackageName => Device.PackageName;
        public PackageManager PackageManager { get; } = new();
        public ContentResolver ContentResolver { get; } = new();

        /// <summary>
        /// The app's own folder in external storage; type names a subfolder.
        /// </summary>
        public Java.IO.File? GetExternalFilesDir(string? type)
        {
            var path = Path.Combine(Device.ExternalStorage, "Android", "data", PackageName, "files", type ?? "");
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        /// <summary>
        /// Only records the intent in Device.StartedActivities, while real Android launches the
        /// activity.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            lock (Device.StartedActivities)
            {
                Device.StartedActivities.Add(intent);
            }
        }
    }

    public class ContentResolver
    {
        /// <summary>
        /// Opens uri.Path as a file whatever the scheme; a real ContentResolver resolves content
        /// URIs through their provider.
        /// </summary>
        public Stream? OpenInputStream(Net.Uri uri) => File.OpenRead(uri.Path);
    }

    public class ClipData
    {
        readonly List<Item> _items;

        public ClipData(IEnumerable<Net.Uri> uris)
        {
            _items = uris.Select(z => new Item(z)).ToList();
        }

        public int ItemCount => _items.Count;
        public Item GetItemAt(int index) => _items[index];

        public class Item
        {
            public Item(Net.Uri uri) => Uri = uri;
            public Net.Uri Uri { get; }
        }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";

        readonly Dictionary<string, object> _extras = new();

        public Intent()
        {
        }

        public Intent(string action) => Action = action;

        public string? Action { get; private set; }
        public string? Type { get; private set; }
        public Net.Uri? Data { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public ClipData? ClipData { get; set; }
        public Intent? Target { get; private set; }
        public bool AllowMultiple => _extras.TryGetValue(ExtraAllowMultiple, out var value) && value is true;

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetData(Net.Uri uri)
        {
            Data = uri;
            return this;
        }

        public Intent SetDataAndType(Net.Uri uri, string type)
        {
            Data = uri;
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        /// <summary>
        /// The title is ignored here; real Android stores it in the chooser intent's title extra.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser) { Target = target };
    }
}

namespace Android.Content.PM
{
    public class PackageInfo
    {
        public string? VersionName { get; init; }
    }

    public class PackageManager
    {
        /// <summary>
        /// The flags are ignored, and an unknown package throws InvalidOperationException, where
        /// real Android throws PackageManager.NameNotFoundException.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            if (packageName != Device.PackageName)
            {
                throw new InvalidOperationException($"Package {packageName} is not installed");
            }
            return new PackageInfo { VersionName = Device.VersionName };
        }
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string IntentActionStillImageCamera = "android.media.action.STILL_IMAGE_CAMERA";
    }
}

namespace Android.Net
{
    public class Uri
    {
        Uri(string scheme, string path)
        {
            Scheme = scheme;
            Path = path;
        }

        public string Scheme { get; }
        public string Path { get; }

        public static Uri FromFile(Java.IO.File file) => new("file", file.AbsolutePath);

        internal static Uri FromContent(string authority, Java.IO.File file) => new("content://" + authority, file.AbsolutePath);

        public override string ToString() => Scheme == "file" ? "file://" + Path : Scheme + Path;
    }
}

namespace AndroidX.Core.Content
{
    public static class FileProvider
    {
        /// <summary>
        /// Only the authority that the app's manifest declares, and files inside the device, are served.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            if (authority != $"{context.PackageName}.fileprovider")
            {
                throw new ArgumentException($"Couldn't find meta-data for provider with authority {authority}");
            }
            if (!file.AbsolutePath.StartsWith(Path.GetFullPath(Android.Device.Root)))
            {
                throw new ArgumentException($"Failed to find configured root that contains {file.AbsolutePath}");
            }
            return Android.Net.Uri.FromContent(authority, file);
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        Tiramisu = 33
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always reports API level 33; real Android reports the device's level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
        public const string DirectoryDocuments = "Documents";

        /// <summary>
        /// Always true here; on Android it depends on the device's storage.
        /// </summary>
        public static bool IsExternalStorageEmulated => true;
        public static Java.IO.File ExternalStorageDirectory => new(Device.ExternalStorage);

        /// <summary>
        /// Creates the folder, while real Android returns the path without creating it.
        /// </summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var path = Path.Combine(Device.ExternalStorage, type);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }
}
