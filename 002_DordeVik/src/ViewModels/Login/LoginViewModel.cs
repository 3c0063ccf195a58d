/*
 * Binds phone and password for sign-in and turns each button into an event. The login event
 * carries the cleaned phone and the password as typed, and an outside handler does the actual
 * work.
 */
using DordeVik.Helpers;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DordeVik.ViewModels.Login;

public partial class LoginViewModel : BaseViewModel
{
    public event EventHandler GotoRegTapped = (b, d) => { };
    public event EventHandler GotoForgotTapped = (b, d) => { };
    public event EventHandler<(string phone, string pass)> LoginTapped = (b, d) => { };

    [ObservableProperty]
    private string phone;
    
    [ObservableProperty]
    private string password;

    public LoginViewModel()
    {
        Title = "Вход";
    }

    [RelayCommand]
    private void GotoReg() => GotoRegTapped(this, null);

    [RelayCommand]
    private void DoLogin() => LoginTapped(this, (PhoneHelpers.PhoneCleanup(Phone), Password));

    [RelayCommand]
    private void GotoForgot() => GotoForgotTapped(this, null);
}
