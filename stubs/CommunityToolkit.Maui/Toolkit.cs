// Stand-in for the CommunityToolkit.Maui package: the popup, its show and close calls, the builder
// calls and the toolkit's XAML namespace.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Core")]

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;

        public static MauiAppBuilder UseMauiCommunityToolkitCamera(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Views
{
    /// <summary>
    /// A view shown over a page. With no renderer it is shown by becoming the page's child.
    /// </summary>
    public class Popup : ContentView
    {
        public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;

        public Page? ShownOn { get; internal set; }

        public event EventHandler? Closed;

        public Task CloseAsync(CancellationToken token = default)
        {
            if (ShownOn != null)
            {
                ShownOn.RemoveLogicalChild(this);
                ShownOn = null;
                Closed?.Invoke(this, EventArgs.Empty);
            }
            return Task.CompletedTask;
        }
    }

    public static class PopupExtensions
    {
        public static void ShowPopup(this Page page, Popup popup)
        {
            if (popup.ShownOn != null)
            {
                throw new InvalidOperationException("The popup is already shown");
            }
            page.AddLogicalChild(popup);
            popup.ShownOn = page;
        }
    }
}
