/*
 * Registration page code-behind that turns the view model's tap into a RegisterAsync call through
 * LoginStorage, then shows an error or goes to AboutPage.
 */
using CaltaLix.Models.User;
using DordeVik.ViewModels.Login;

namespace DordeVik.Views.Login;

public partial class RegistrationPage : ContentPage
{
    private readonly LoginStorage _loginStorage;
    private readonly RegistrationViewModel _vm = new();

    public RegistrationPage(LoginStorage loginStorage)
    {
        _loginStorage = loginStorage;
        InitializeComponent();
        BindingContext = _vm;
        _vm.RegTapped += Vm_RegTapped;
    }

    /// <summary>
    /// The view model hands on null when the input is not valid.
    /// </summary>
    private async void Vm_RegTapped(object? sender, UserModel? user)
    {
        if (user == null)
        {
            // Mismatched passwords get their own message; any other invalid input gets the general
            // one.
            LabelError.Text = _vm.PasswordsNotEquals
                ? "Пароли не совпадают"
                : "Заполните все поля и укажите правильный e-mail";
            return;
        }

        LabelError.Text = "";
        _vm.IsBusy = true;
        // PasswordHash is passed as the password argument, and the busy flag is cleared only after
        // the call returns.
        var (success, error) = await _loginStorage.RegisterAsync(user.FirstName, user.LastName, user.Email,
            user.PasswordHash, user.Phone);
        _vm.IsBusy = false;
        if (!success)
        {
            LabelError.Text = error;
            return;
        }

        await Shell.Current.GoToAsync("//AboutPage");
    }
}
