/*
 * Backs the photos page: it exposes a photo count label that is set from outside and raises
 * AddPhotoTapped when the add command runs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DordeVik.ViewModels;

public partial class PhotosViewModel : BaseViewModel
{
    public event EventHandler AddPhotoTapped = (b, d) => { };
    
    [ObservableProperty]
    private string photosCount;

    public PhotosViewModel()
    {
        Title = "Фото";
    }

    [RelayCommand]
    private void TapAdd() => AddPhotoTapped(this, null);
}
