/*
 * Opens an Android chooser for images and returns a task backed by a TaskCompletionSource on
 * MainActivity.Instance. The handler for the PickImageId result must complete that source.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Provider;

namespace DordeVik
{
    public class PhotoPickerService
    {
        public Task<List<Stream>> GetImageStreamAsync()
        {

            Intent intent = new Intent(MediaStore.IntentActionStillImageCamera);
            intent.SetType("image/*");
            intent.PutExtra(Intent.ExtraAllowMultiple, true);
            intent.SetAction(Intent.ActionGetContent);
            MainActivity.Instance.StartActivityForResult(Intent.CreateChooser(intent, "Выбрать фото"), MainActivity.PickImageId);
            MainActivity.Instance.PickImageTaskCompletionSource = new TaskCompletionSource<List<Stream>>();
            return MainActivity.Instance.PickImageTaskCompletionSource.Task;
        }
    }
}
