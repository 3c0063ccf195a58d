/*
 * Checks the two ways the app starts on one device: with nobody logged in it passes the loading
 * page and the shell before the login page, and with a saved session it opens the home page
 * showing the user's name and a validated server link. Both restart the phone through the shared
 * fixture after AccountTests sets up the account state.
 */
using DordeVik.Interfaces;
using DordeVik.ViewModels;
using DordeVik.Views;
using DordeVik.Views.Login;
using Xunit;

namespace DordeVik.Tests;

[Collection("Phone")]
public class StartTests(PhoneFixture fixture)
{
    [Fact]
    public void StartShowsLoadingThenLoginWhenNobodyIsLoggedIn()
    {
        new AccountTests(fixture).OnLoginPage();
        fixture.Restart();
        fixture.Phone.WaitFor<LoginPage>();

        var pages = fixture.Phone.AppearedPages.Select(z => z.GetType()).ToList();
        Assert.Equal(typeof(LoadingPage), pages[0]);
        // The shell must appear before the login page in the recorded order of pages.
        Assert.True(pages.IndexOf(typeof(AppShell)) < pages.IndexOf(typeof(LoginPage)));
        fixture.WaitForPage<LoginPage>();
    }

    [Fact]
    public void SavedSessionStartsOnHomeWithGreetingAndServer()
    {
        var accounts = new AccountTests(fixture);
        accounts.Register("Анна", "Смирнова", "anna.start@example.com", "pass-1", "pass-1");
        fixture.WaitForPage<AboutPage>();

        fixture.Restart();

        var home = fixture.WaitForPage<AboutPage>();
        // The name and the server link are polled because they are filled after the home page
        // appears.
        PhoneFixture.Eventually(() => fixture.OnMain(() => ((AboutViewModel)home.BindingContext).Login) == "Анна Смирнова");
        PhoneFixture.Eventually(() => fixture.Service<IServerExchange>().IsValidate);
        Assert.DoesNotContain(fixture.Phone.AppearedPages, z => z is LoginPage);
    }
}
