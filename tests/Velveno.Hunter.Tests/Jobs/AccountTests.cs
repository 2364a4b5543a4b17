// J8: the account page from the menu: identity, phone number change, account deletion.
using Microsoft.Maui.Storage;
using PhoneHost;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Presenter.Controls;
using Xunit;
using Xunit.Abstractions;

namespace Velveno.Hunter.Tests.Jobs;

public class AccountTests : JobTestBase
{
    /// <summary>
    /// The seeded hunter's key in Store.Accounts, login then birthday as yyyy-MM-dd, the form
    /// NewUserName has in AccountCreationTests.
    /// </summary>
    const string UserName = "12345678901234-1980-03-15";

    public AccountTests(ITestOutputHelper output) : base(output) { }

    /// <summary>Signs in and opens the account page from the menu.</summary>
    string OpenAccount()
    {
        SignIn();
        return Run("tap #1", "tap GERER MON COMPTE");
    }

    [Fact]
    public void ChangingThePhoneNumberReachesTheServer()
    {
        // The account starts with a French number, +33612345678.
        Assert.Contains("Téléphone · +33612345678", OpenAccount());

        // Picking BE +32 changes only the prefix, so the nine digits 470123456 become
        // +32470123456, both on the page and on the server.
        var screen = Run("tap Téléphone", "tap FR +33", "pick Pays BE +32", "type phone 470123456", "tap Enregistrer");

        Assert.IsType<AccountPage>(Phone.CurrentPage);
        Assert.Contains("Téléphone · +32470123456", screen);
        Assert.Equal("+32470123456", Store.Accounts[UserName].Phone);
        // The tapped row's flash ends on the background its style gives.
        Assert.All(Phone.CurrentPage.GetVisualTreeDescendants().OfType<ClickableStackLayout>(), row => Assert.Equal(Colors.Transparent, row.BackgroundColor));
    }

    [Fact]
    public void APhoneNumberTheServerRefusesIsNotStored()
    {
        OpenAccount();
        // The session has expired on the server.
        lock (Store)
            Store.RevokeTokens(UserName);

        // With the hunter's tokens revoked just above, the server refuses the save: the generic
        // error shows, and the old number stays both on the server and in the "phone_number"
        // preference.
        Run("tap Téléphone", "type phone 687654321", "tap Enregistrer");

        Assert.Equal(Strings.error_generic, Dialogs.Top?.Message);
        Assert.Equal("+33612345678", Store.Accounts[UserName].Phone);
        Assert.Equal("+33612345678", Preferences.Get("phone_number", null));
    }

    [Fact]
    public void AnInvalidPhoneNumberIsRefused()
    {
        OpenAccount();

        // "123" fails the same phone check as on account creation, so nothing is sent and the
        // stored number stays.
        Run("tap Téléphone", "type phone 123", "tap Enregistrer");

        Assert.Equal(Strings.create_account_error_phone, Dialogs.Top?.Message);
        Assert.Equal("+33612345678", Store.Accounts[UserName].Phone);
    }

    /// <summary>Account page → delete → the warning popup → the password page.</summary>
    void OpenDeletion()
    {
        OpenAccount();
        // Supprimer mon compte opens the warning popup, and its Supprimer button leads to the
        // password page.
        Run("tap Supprimer mon compte", "tap Supprimer");
        Assert.IsType<CheckPasswordPage>(Phone.CurrentPage);
    }

    [Fact]
    public async Task DeletingWithTheRightPasswordRemovesTheAccountAndRestartsOnTheLoginPage()
    {
        OpenDeletion();

        // 481516 is the seeded hunter's password, so this confirmation deletes the account.
        Run("type passe 481516", "tap Confirmer");

        Assert.False(Store.Accounts.ContainsKey(UserName));
        // The deletion time kept in DeletedAt is what AccountCreationTests relies on to refuse a
        // new account in the same season.
        Assert.True(Store.DeletedAt.ContainsKey(UserName));
        Assert.IsType<LoginPage>(Phone.CurrentPage);
        // A fresh start, as logout gives: the login page is the root of its own navigation page.
        var root = Assert.IsType<NavigationPage>(Phone.Window.Page);
        Assert.Single(root.Navigation.NavigationStack);
        // The access token is removed from SecureStorage, so the next start does not find a
        // session.
        Assert.Null(await SecureStorage.GetAsync("access_token"));
    }

    [Fact]
    public void DeletingWithAWrongPasswordKeepsTheAccount()
    {
        OpenDeletion();

        Run("type passe 111111", "tap Confirmer");

        // A wrong password gives the sign-in's login/password message; after the answer the
        // password page stays open.
        Assert.Equal(Strings.login_error_login_password, Dialogs.Top?.Message);
        Assert.True(Store.Accounts.ContainsKey(UserName));
        Run("answer Ok");
        Assert.IsType<CheckPasswordPage>(Phone.CurrentPage);
    }

    [Fact]
    public void WithNoStoredBirthdayTheDateAskedIsTheOneSent()
    {
        OpenDeletion();
        // Without "birthday" in SecureStorage, the first Confirmer asks for a date instead of
        // deleting; the date picked then is sent along with the password.
        SecureStorage.Remove("birthday");

        var screen = Run("type passe 481516", "tap Confirmer");
        Assert.Contains("(date)", screen);
        Assert.True(Store.Accounts.ContainsKey(UserName));

        Run("answer Ok", $"date {Birthday}", "tap Confirmer");
        Assert.False(Store.Accounts.ContainsKey(UserName));
        Assert.IsType<LoginPage>(Phone.CurrentPage);
    }
}
