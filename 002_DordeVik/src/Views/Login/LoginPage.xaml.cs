/*
 * Login page code-behind. It checks the two values the view model hands over, signs in through
 * LoginStorage with the busy flag raised, then shows the error or goes to AboutPage.
 */
using DordeVik.ViewModels.Login;

namespace DordeVik.Views.Login;

public partial class LoginPage : ContentPage
{
    private readonly LoginStorage _loginStorage;
    private readonly LoginViewModel _vm = new();

    public LoginPage(LoginStorage loginStorage)
    {
        _loginStorage = loginStorage;
        InitializeComponent();
        BindingContext = _vm;
        _vm.LoginTapped += Vm_LoginTapped;
        _vm.GotoRegTapped += async (s, e) => await Shell.Current.GoToAsync("//RegistrationPage");
    }

    private async void Vm_LoginTapped(object? sender, (string phone, string pass) e)
    {
        LabelError.Text = "";
        // Both values must be non-blank. The first is trimmed before sending; the password is sent
        // exactly as typed.
        if (string.IsNullOrWhiteSpace(e.phone) || string.IsNullOrWhiteSpace(e.pass))
        {
            LabelError.Text = "Введите e-mail и пароль";
            return;
        }

        _vm.IsBusy = true;
        var (success, error) = await _loginStorage.LoginAsync(e.phone.Trim(), e.pass);
        _vm.IsBusy = false;
        if (!success)
        {
            LabelError.Text = error;
            return;
        }

        await Shell.Current.GoToAsync("//AboutPage");
    }
}
