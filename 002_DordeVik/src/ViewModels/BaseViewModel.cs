/*
 * Shared base that gives every view model observable IsBusy and Title properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DordeVik.ViewModels;

public partial class BaseViewModel : ObservableObject
{
    [ObservableProperty] bool isBusy;
    [ObservableProperty] string title = string.Empty;

}
