/*
 * Collects a new password twice and keeps a live mismatch flag for the view. NewPassword is raised
 * with the text only when both entries match and are not blank.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace DordeVik.ViewModels.Login.Forgot;

public class EnterNewPasswordViewModel : BaseViewModel
{
    public event EventHandler<string> NewPassword = (b, d) => { };

    private readonly ICommand _reg;

    private string _firstPass = "";
    private string _secondPass = "";

    private bool _passwordsNotEquals;

    public EnterNewPasswordViewModel()
    {
        Title = "Введите пароль";

        _reg = new Command(() =>
        {
            // A mismatch or a blank password makes the command a silent no-op: no event is raised,
            // so the view has to rely on PasswordsNotEquals for feedback.
            if (_firstPass != _secondPass || string.IsNullOrWhiteSpace(_firstPass))
            {
                return;
            }

            NewPassword(this, _firstPass);
        });
    }

    public ICommand Reg => _reg;
    
    public string FirstPass
    {
        get => _firstPass;
        set
        {
            _firstPass = value;
            // Both setters recompute the flag, so it follows every keystroke in either field.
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
