/*
 * UI tests of registration, login and log-off that drive the app's real pages through the shared
 * Phone fixture. OnLoginPage brings each test to the same start, logged off on the login page.
 * Register and Login then fill the page's entries by position and press its button inside
 * fixture.OnMain. Results are read from the LabelError label, from LoginStorage state, from the
 * server's accounts.json and from the device's secure storage file.
 */
using DordeVik.ViewModels;
using DordeVik.Views;
using DordeVik.Views.Login;
using Microsoft.Maui.Controls;
using Xunit;

namespace DordeVik.Tests;

[Collection("Phone")]
public class AccountTests(PhoneFixture fixture)
{
    /// <summary>
    /// Leaves the app on the login page, logged off.
    /// </summary>
    public LoginPage OnLoginPage()
    {
        // Waits for the shell first, so the services below exist before they are read.
        fixture.Phone.WaitFor<AppShell>();
        var wasLoggedIn = fixture.Service<LoginStorage>().State.User != null;
        // A login starts the sync service in the background and logging off stops it; a log-off or a
        // login in the middle of either would race it.
        var sync = fixture.Service<DordeVik.Interfaces.IServerExchange>();
        // Reads a private instance field of the sync service by reflection. If the field names
        // _syncTask or _hubConnection change, the lookup returns null and the ! dereference
        // throws.
        object? Field(string name) => sync.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(sync);
        // Only after a login: waits until sync has validated and its task exists, so that log-off
        // does not land while sync is still starting.
        if (wasLoggedIn) PhoneFixture.Eventually(() => sync.IsValidate && Field("_syncTask") != null);
        fixture.OnMain(() => fixture.Service<LoginStorage>().LogoffAsync());
        // Waits until the hub connection is gone, so the next login does not overlap the stop.
        if (wasLoggedIn) PhoneFixture.Eventually(() => Field("_hubConnection") == null);
        return fixture.WaitForPage<LoginPage>();
    }

    public string Register(string firstName, string lastName, string email, string password, string repeat)
    {
        OnLoginPage();
        fixture.OnMain(() => Shell.Current.GoToAsync("//RegistrationPage"));
        var page = fixture.WaitForPage<RegistrationPage>();
        return fixture.OnMain(() =>
        {
            // The order must match the order of the Entry controls on RegistrationPage: first
            // name, last name, e-mail, phone, password, repeat. The phone number is fixed.
            string[] values = [firstName, lastName, email, "+7 (900) 123-45-67", password, repeat];
            var entries = page.GetVisualTreeDescendants().OfType<Entry>().ToList();
            for (var i = 0; i < values.Length; i++) entries[i].Text = values[i];
            PhoneFixture.Find<Button>(page).SendClicked();
            // The error text is read in the same main-thread call as the click, so only an error
            // set before that call returns is seen. Errors that arrive later are polled with
            // LabelError and Eventually, as the tests below do.
            return PhoneFixture.Find<Label>(page, z => z.StyleId == "LabelError").Text;
        });
    }

    string LabelError(Page page) => fixture.OnMain(() => PhoneFixture.Find<Label>(page, z => z.StyleId == "LabelError").Text);

    string Login(string email, string password)
    {
        var page = OnLoginPage();
        fixture.OnMain(() =>
        {
            var entries = page.GetVisualTreeDescendants().OfType<Entry>().ToList();
            entries[0].Text = email;
            entries[1].Text = password;
            PhoneFixture.Find<Button>(page, z => z.Text == "Войти").SendClicked();
        return true;
        });
        return email;
    }

    [Fact]
    public void RegisterCreatesTheAccountAndLogsIn()
    {
        // The e-mail has capitals and a trailing space, and the assertion below expects it stored
        // trimmed and in lower case.
        Register("Иван", "Петров", "Ivan.Reg@Example.com ", "secret-1", "secret-1");

        var home = fixture.WaitForPage<AboutPage>();
        // The home view model shows the first and last name joined by a space. The value is polled
        // because it is filled after login.
        PhoneFixture.Eventually(() => fixture.OnMain(() => ((AboutViewModel)home.BindingContext).Login) == "Иван Петров");
        Assert.Equal("ivan.reg@example.com", fixture.Service<LoginStorage>().State.User!.Email);
    }

    [Fact]
    public void RegisterTellsBadInputAndSendsNothing()
    {
        Assert.NotEmpty(Register("Иван", "Петров", "not-an-email", "secret-1", "secret-1"));
        Assert.Equal("Пароли не совпадают", Register("Иван", "Петров", "ivan.bad@example.com", "secret-1", "secret-2"));
        // Bad input must never reach the server: either accounts.json does not exist, or it does
        // not contain the rejected e-mail.
        Assert.False(File.Exists(Path.Combine(fixture.ServerData.Root, "accounts.json")) &&
                     File.ReadAllText(Path.Combine(fixture.ServerData.Root, "accounts.json")).Contains("ivan.bad@example.com"));

        Register("Иван", "Петров", "ivan.taken@example.com", "secret-1", "secret-1");
        fixture.WaitForPage<AboutPage>();
        // A second registration with the same e-mail must stay on RegistrationPage and show the
        // "already registered" message. That message is polled rather than taken from Register's
        // return value.
        Register("Иван", "Петров", "ivan.taken@example.com", "secret-1", "secret-1");
        var page = fixture.WaitForPage<RegistrationPage>();
        PhoneFixture.Eventually(() => LabelError(page) == "Пользователь с таким e-mail уже зарегистрирован");
    }

    [Fact]
    public void LoginWithTheRightPasswordOnlyShowsHome()
    {
        Register("Олег", "Иванов", "oleg@example.com", "right-pass", "right-pass");
        fixture.WaitForPage<AboutPage>();

        Login("oleg@example.com", "wrong-pass");
        var page = fixture.WaitForPage<LoginPage>();
        PhoneFixture.Eventually(() => LabelError(page) == "Неверный e-mail или пароль");
        // A wrong password must leave no user in LoginStorage, not just show the error.
        Assert.Null(fixture.Service<LoginStorage>().State.User);

        Login("oleg@example.com", "right-pass");
        fixture.WaitForPage<AboutPage>();
        PhoneFixture.Eventually(() => fixture.Service<LoginStorage>().State.User?.FirstName == "Олег");
    }

    [Fact]
    public void LogoffForgetsTheSessionForTheNextStart()
    {
        Register("Пётр", "Сидоров", "petr@example.com", "secret-1", "secret-1");
        var home = fixture.WaitForPage<AboutPage>();

        fixture.OnMain(() => { PhoneFixture.Find<Button>(home, z => z.Text == "Logoff").SendClicked(); return true; });

        fixture.WaitForPage<LoginPage>();
        var storage = Path.Combine(fixture.DeviceRoot, "data", "secure_storage.json");
        // After log-off, the auth_session entry must be gone from the device's secure storage
        // file. Then, after a restart, the app must open on the login page instead of the home
        // page.
        PhoneFixture.Eventually(() => !File.ReadAllText(storage).Contains("auth_session"));
        fixture.Restart();
        fixture.WaitForPage<LoginPage>();
    }
}
