// J1, J2, J7: start, sign in, home page and menu, logout.
using System.Globalization;
using Microsoft.Maui.Storage;
using PhoneHost;
using Velveno.Hunter.Presenter;
using Xunit;
using Xunit.Abstractions;

namespace Velveno.Hunter.Tests.Jobs;

public class SignInTests : JobTestBase
{
    public SignInTests(ITestOutputHelper output) : base(output) { }

    /// <summary>Types the three fields, taps sign in and returns the dialog it raised (left open).</summary>
    Dialog TrySignIn(string login, string birthday, string password)
    {
        Run("wait 1");
        if (Phone.Popups.Count > 0)
            Run("dismiss");
        Run($"type Identifiant {login}", $"date {birthday}", $"type passe {password}", "tap Se connecter");
        return Dialogs.Top;
    }

    /// <summary>Moves the last sign-in back by DAYS, as if the hunter had not opened the app since.</summary>
    static void AgeTheSession(int days) =>
        SecureStorage.SetAsync("last_login", DateTime.Now.AddDays(-days).ToString("s", CultureInfo.InvariantCulture)).Wait();

    [Fact]
    public async Task SigningInReachesTheHomePageWithTheSessionStored()
    {
        SignIn();

        Assert.IsType<HomePage>(Phone.CurrentPage);
        Assert.False(string.IsNullOrEmpty(await Microsoft.Maui.Storage.SecureStorage.GetAsync("access_token")));
        Assert.Equal("Dupont", Microsoft.Maui.Storage.Preferences.Get("last_name", null));
        // The first sync succeeded: the next one is no longer a first login's.
        Run("wait 2");
        Assert.False(Microsoft.Maui.Storage.Preferences.Get("firstLogin", true));
    }

    [Theory]
    [InlineData("", "481516", "login_error_empty_fields")]
    [InlineData("12345", "481516", "login_error_login")]
    [InlineData(Login, "12", "login_error_password")]
    public void AnEmptyOrMalformedFieldIsRefusedOnTheLoginPage(string login, string password, string message)
    {
        var dialog = TrySignIn(login == "" ? "\"\"" : login, Birthday, password);

        Assert.Equal(typeof(Strings).GetProperty(message).GetValue(null), dialog?.Message);
        Run("answer Ok");
        Assert.IsType<LoginPage>(Phone.CurrentPage);
    }

    [Fact]
    public void TheServersRefusalsAreShownOnTheLoginPage()
    {
        // An unknown hunter is offered the account creation; "no" stays here.
        Assert.Equal(Strings.login_question_popup_question, TrySignIn("99999999999999", Birthday, Password)?.Message);
        Run("answer Non");
        Assert.IsType<LoginPage>(Phone.CurrentPage);

        Assert.Equal(Strings.authentication_expired_license_error_popup_message, TrySignIn("23456789012345", "02/11/1975", Password)?.Message);
        Run("answer Ok");
        Assert.IsType<LoginPage>(Phone.CurrentPage);

        Assert.Equal(Strings.login_error_login_password, TrySignIn(Login, Birthday, "000000")?.Message);
        Run("answer Ok");
        Assert.IsType<LoginPage>(Phone.CurrentPage);
        Assert.Null(SecureStorage.GetAsync("access_token").Result);
    }

    [Fact]
    public void ASecondStartOpensTheHomePageWhileTheSessionLivesAndTheLoginPageOnceItIsStale()
    {
        SignIn();
        Phone.Dispose();

        StartPhone();
        Assert.IsType<HomePage>(Phone.CurrentPage);

        AgeTheSession(40);
        Phone.Dispose();
        StartPhone();
        Assert.IsType<LoginPage>(Phone.CurrentPage);
    }

    [Fact]
    public void OfflineTheStoredPasswordSignsTheHunterInAgain()
    {
        SignIn();
        AgeTheSession(40);
        Phone.Dispose();
        StartPhone();
        Run("offline");
        try
        {
            Assert.Equal(Strings.login_error_light_authentication_password, TrySignIn(Login, Birthday, "000000")?.Message);
            Run("answer Ok", $"type passe {Password}", "tap Se connecter", "answer Ok");

            Assert.IsType<HomePage>(Phone.CurrentPage);
        }
        finally
        {
            // The host's network switch outlives the phone: the next test's server needs it on.
            Run("online");
        }
    }

    [Fact]
    public void ResumingOnceTheSessionIsStaleReturnsToTheLoginPage()
    {
        SignIn();
        Run("sleep");
        AgeTheSession(40);

        Run("resume");

        Assert.IsType<LoginPage>(Phone.CurrentPage);
    }

    [Fact]
    public async Task LoggingOutFromTheMenuReturnsToTheLoginPageWithTheSessionCleared()
    {
        SignIn();

        Run("tap #1", "tap SE DÉCONNECTER");

        Assert.IsType<LoginPage>(Phone.CurrentPage);
        Assert.Null(await SecureStorage.GetAsync("access_token"));
        Assert.Null(await SecureStorage.GetAsync("login"));

        // The shell is made again for the next hunter.
        base.SignIn();
        Assert.IsType<HomePage>(Phone.CurrentPage);
    }
}
