/*
 * Gathers the phone number for password recovery, enables Next once the entry has the expected
 * length, and passes the cleaned number to NextTapped.
 */
using System;
using System.Windows.Input;
using DordeVik.Helpers;
using Microsoft.Maui.Controls;

namespace DordeVik.ViewModels.Login.Forgot;

public class ForgotViewModel : BaseViewModel
{
    public event EventHandler<string> NextTapped = (b, d) => { };

    private bool _isNextEnable;
    private string _phone;

    private readonly ICommand _next;

    public ForgotViewModel()
    {
        Title = "Восстановление";

        _next = new Command(() =>
        {
            NextTapped(this, PhoneHelpers.PhoneCleanup(Phone));
        });
    }

    public ICommand Next => _next;
    
    public string Phone
    {
        get => _phone;
        set
        {
            // Next is enabled only for an entry of exactly 16 characters, counted before cleanup.
            // This setter raises no change notice for Phone itself.
            IsNextEnable = value.Length == 16;
            _phone = value;
        }
    }
    
    public bool IsNextEnable
    {
        get => _isNextEnable;
        set => SetProperty(ref _isNextEnable, value);
    }
    
}
