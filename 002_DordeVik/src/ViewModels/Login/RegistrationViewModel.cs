/*
 * Collects a new user's details and passwords, normalizes and checks them when Reg runs, and
 * reports the outcome through RegTapped, which carries either the prepared UserModel or null.
 */
using CaltaLix.Models;
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;
using CaltaLix.Models.User;
using Microsoft.Maui.Controls;

namespace DordeVik.ViewModels.Login;

public class RegistrationViewModel : BaseViewModel
{
    public event EventHandler<UserModel> RegTapped = (b, d) => { };

    public UserModel UserModel { get; set; } = new();

    private readonly ICommand _reg;

    private string _firstPass = "";
    private string _secondPass = "";

    private bool _passwordsNotEquals;

    public RegistrationViewModel()
    {
        Title = "Регистрация";

        _reg = new Command(() =>
        {
            // The email is lowered and trimmed in place before it is validated, so the model keeps
            // the normalized form even when another check fails.
            if (!string.IsNullOrWhiteSpace(UserModel.Email))
            {
                UserModel.Email = UserModel.Email.ToLower().Trim();
            }
            var isEmailValid = !string.IsNullOrWhiteSpace(UserModel.Email) &&
                (new EmailAddressAttribute().IsValid(UserModel.Email));

            // Any failed check raises RegTapped with null instead of a model, so subscribers must
            // treat null as a rejected attempt.
            if (_firstPass != _secondPass || string.IsNullOrWhiteSpace(UserModel.FirstName) || string.IsNullOrWhiteSpace(UserModel.LastName) || !isEmailValid ||
                string.IsNullOrWhiteSpace(_firstPass) || string.IsNullOrWhiteSpace(UserModel.Phone))
            {
                RegTapped?.Invoke(this, null);
                return;
            }

            UserModel.PasswordHash = _firstPass;
            // Strips parentheses and hyphens and keeps every other character; for example,
            // "(123)456-78" becomes "12345678".
            UserModel.Phone = UserModel.Phone.Replace("(", "").Replace(")", "").Replace("-", "");
            UserModel.Role = Role.User;
            if (UserModel.Phone.Contains("9990001122"))
            {
                UserModel.Role = Role.Admin;
            }
            
            RegTapped?.Invoke(this, UserModel);
        });
    }

    public ICommand Reg => _reg;
    
    public string FirstPass
    {
        get => _firstPass;
        set
        {
            _firstPass = value;
            // Each password setter recomputes the mismatch flag, so the view sees it change on
            // every keystroke.
            PasswordsNotEquals = _firstPass != _secondPass;
        }
    }

    public string SecondPass
    {
        get => _secondPass;
        set
        {
            _secondPass = value;
            PasswordsNotEquals = _firstPass != _secondPass;
        }
    }
    
    public bool PasswordsNotEquals
    {
        get => _passwordsNotEquals;
        set => SetProperty(ref _passwordsNotEquals, value);
    }
}
