/*
 * Drives phone confirmation: it compares the typed input with the expected code given through
 * SetRightCode and raises CodeValid on a match. A one-second timer counts down 30 seconds before
 * the request-new-code button is enabled. Tapping that button restarts the countdown and raises
 * NewCodeTapped for an outside handler.
 */
using System;
using System.Timers;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace DordeVik.ViewModels.Login;

public class Registration2ViewModel : BaseViewModel
{
    public event EventHandler CodeValid = (b, d) => { };
    public event EventHandler NewCodeTapped = (b, d) => { };

    private bool _newCodeButtonEnable;
    private string _newCodeButtonText = "Запросить новый код (30)";
    private string _rightCode;
    private string _code;
    private int _timeToNewCode = 30;
    private bool _isShowFailCode;
    /// <summary>
    /// Ticks every 1000 ms. The constructor starts it, so the countdown runs from the moment the
    /// view model is created.
    /// </summary>
    private readonly System.Timers.Timer _timer = new(1000);

    public Registration2ViewModel()
    {
        Title = "Подтверждение телефона";

        NewCodeButtonTap = new Command(() =>
        {
            NewCodeButtonEnable = false;
            _timeToNewCode = 30;
            NewCodeButtonText = $"Запросить новый код ({_timeToNewCode})";
            _timer.Enabled = true;
            NewCodeTapped(this, null);
        });

        _timer.Enabled = true;

        _timer.Elapsed += (sender, args) =>
        {
            _timeToNewCode -= 1;
            // Starting from 30, the 30th tick reaches zero. That tick shows the plain label,
            // enables the button and stops the timer; every earlier tick shows the remaining
            // seconds.
            if (_timeToNewCode == 0)
            {
                NewCodeButtonEnable = true;
                NewCodeButtonText = "Запросить новый код";
                _timer.Enabled = false;
            }
            else
            {
                NewCodeButtonEnable = false;
                NewCodeButtonText =  $"Запросить новый код ({_timeToNewCode})";
            }
        };
    }

    public string NewCodeButtonText
    {
        get => _newCodeButtonText;
        set => SetProperty(ref _newCodeButtonText, value);
    }

    public ICommand NewCodeButtonTap { get; }

    public string Code
    {
        get => _code;
        set
        {
            SetProperty(ref _code, value);
            if (_rightCode == value)
                CodeValid(this, EventArgs.Empty);
            else
            {
                // A wrong entry counts as a failure only at four characters, so shorter partial
                // input keeps the error hidden.
                if (value.Length == 4)
                    IsShowFailCode = true;
                else
                    IsShowFailCode = false;
            }
        }
    }
    
    public bool NewCodeButtonEnable
    {
        get => _newCodeButtonEnable;
        set => SetProperty(ref _newCodeButtonEnable, value);
    }
    
    public bool IsShowFailCode
    {
        get => _isShowFailCode;
        set => SetProperty(ref _isShowFailCode, value);
    }
    
    public void ResetNewCodeTimer()
    {
        // Stops the countdown without touching the button, so its enabled state and label stay as
        // the last tick left them.
        _timeToNewCode = 0;
        _timer.Enabled = false;
    }
    
    public void SetRightCode(string code)
    {
        _rightCode = code;
        // A null code stops the countdown; any other code restarts it from 30.
        if (_rightCode == null)
        {
            _timeToNewCode = 0;
            _timer.Enabled = false;
        }
        else
        {
            _timeToNewCode = 30;
            _timer.Enabled = true;
        }
    }
}
