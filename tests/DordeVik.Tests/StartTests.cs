using DordeVik.Views;
using DordeVik.Views.Login;
using Microsoft.Maui.Controls;
using Xunit;

namespace DordeVik.Tests;

[Collection("Phone")]
public class StartTests(PhoneFixture fixture)
{
    [Fact]
    public void StartShowsLoadingThenLoginWhenNobodyIsLoggedIn()
    {
        fixture.Phone.WaitFor<LoginPage>();

        var pages = fixture.Phone.AppearedPages.Select(z => z.GetType()).ToList();
        Assert.Equal(typeof(LoadingPage), pages[0]);
        Assert.True(pages.IndexOf(typeof(AppShell)) < pages.IndexOf(typeof(LoginPage)));
        Assert.IsType<LoginPage>(fixture.OnMain(() => Shell.Current.CurrentPage));
    }
}
