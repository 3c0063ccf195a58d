/*
 * Holds the inspection list and the add button's screen geometry, and turns add and delete taps
 * into events that an outside handler answers.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DordeVik.ViewModels;

public partial class InspectionsViewModel : BaseViewModel
{
    /// <summary>
    /// Both events start with an empty handler, so raising them never needs a null check, even with
    /// no subscribers.
    /// </summary>
    public event EventHandler AddTapped = (b, d) => { };
    public event EventHandler<string> DeleteReportTapped = (b, d) => { };
	
    [ObservableProperty]
    private ObservableCollection<ReportsView> _reports = new();

    public InspectionsViewModel()
    {
        Title = "Осмотры";
        try
        {
            var display = DeviceDisplay.MainDisplayInfo;
            // Converts raw pixels to device-independent units. For example, 1080 px at density
            // 2.75 gives about 392.7, which puts the add button's X at about 342.7.
            var width = display.Width / display.Density;
            var height = display.Height / display.Density;

            //  Добавляю смещение для основной кнопки "Добавить"
            AddPosition = new Rect((width - 50), (height - 150), 50, 50);

            if (Application.Current?.MainPage != null)
            {
                ScreenWidth = (int)Application.Current.MainPage.Width;
                ScreenHeight = (int)Application.Current.MainPage.Height;
            }
        }
        catch
        {
            // Any failure above places the button in the top-left corner and sets the sizes to
            // zero.
            AddPosition = new Rect(0, 0, 50, 50);
            ScreenWidth = 0;
            ScreenHeight = 0;
        }
    }

    public int ScreenWidth { get; private set; }
    public int ScreenHeight { get; private set; }
    public Rect AddPosition { get; private set; }

    [RelayCommand]
    private void TapAdd() => AddTapped(this, null);

    [RelayCommand]
    private void DeleteReport(string reportId)
    {
        DeleteReportTapped(this, reportId);
    }
}
