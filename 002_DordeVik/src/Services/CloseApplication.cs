/*
 * Closes the app by finishing the current Android activity from Platform.CurrentActivity.
 */
using DordeVik.Interfaces;
using Microsoft.Maui.ApplicationModel;

namespace DordeVik.Services
{
    public class CloseApplication : ICloseApplication
    {
        public void Close()
        {
            Platform.CurrentActivity.Finish();
        }
    }
}
