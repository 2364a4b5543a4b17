// J3, J5: create an account from the login page (form, server checks), then the tutorial.
using PhoneHost;
using Velveno.Hunter.Presenter;
using Xunit;
using Xunit.Abstractions;

namespace Velveno.Hunter.Tests.Jobs;

public class AccountCreationTests : JobTestBase
{
    // In the seed's hunting-title registry, with no account yet.
    const string NewLogin = "34567890123456", NewBirthday = "21/07/1990", NewUserName = "34567890123456-1990-07-21";

    public AccountCreationTests(ITestOutputHelper output) : base(output) { }

    /// <summary>Fills the create-account form from the login page and sends it (the new-season
    /// popup comes half a second after the login page).</summary>
    string CreateAccount(string login, string birthday, string phone = "611223344", string confirm = "112233") => Run(
        "wait 1", "dismiss", "tap Créer un compte", $"type Identifiant {login}", $"date {birthday}",
        $"type phone {phone}", "type passe 112233", $"type Confirm {confirm}", "tap Créer mon compte");

    /// <summary>
    /// The defaults of CreateAccount make a valid form: a nine-digit phone and a confirmation equal
    /// to the password "112233" typed in it, so a test changes one argument to hit one form check.
    /// </summary>
    [Fact]
    public void CreatingAnAccountSignsInOnTheTutorialWhichEndsOnTheHomePage()
    {
        // NewUserName joins the login and the birthday as yyyy-MM-dd: 34567890123456 with
        // 21/07/1990 gives 34567890123456-1990-07-21, the key under which Store.Accounts holds the
        // new account.
        CreateAccount(NewLogin, NewBirthday);
        Assert.Equal(Strings.create_account_popup_succes_message, Dialogs.Top?.Message);
        Run($"answer {Strings.create_account_popup_succes_button}");

        Assert.IsType<TutorialPage>(Phone.CurrentPage);
        var account = Store.Accounts[NewUserName];
        // The nine digits typed without their leading zero are stored with the French prefix:
        // 611223344 becomes +33611223344.
        Assert.Equal(("112233", "+33611223344"), (account.Password, account.Phone));
        Assert.Equal(NewLogin, Microsoft.Maui.Storage.Preferences.Get("id_gu", null));

        // Two taps on Suivant and one on Précédent land on page 2 of 6; four more from there reach
        // 6/6, the last page, where Fermer leads home.
        Assert.Contains("2/6", Run("tap Suivant", "tap Suivant", "tap Précédent"));
        Assert.Contains("6/6", Run("tap Suivant", "tap Suivant", "tap Suivant", "tap Suivant"));
        Run("tap Fermer");
        Assert.IsType<HomePage>(Phone.CurrentPage);
    }

    /// <summary>
    /// The three refusals: a login absent from the registry, a registry login whose account was
    /// deleted this season, and the seeded account's own login, which already exists.
    /// </summary>
    [Theory]
    [InlineData("99999999999999", NewBirthday, false, nameof(Strings.create_account_error_account_not_found))]
    [InlineData(NewLogin, NewBirthday, true, nameof(Strings.create_account_error_account_already_deleted_in_current_hunting_season))]
    [InlineData(Login, Birthday, false, nameof(Strings.create_account_popup_account_already_exists))]
    public void TheServerRefusalsGiveTheirMessage(string login, string birthday, bool deletedThisSeason, string message)
    {
        // Marking NewUserName in DeletedAt with today's time is what makes the server treat the
        // login as deleted in the current season.
        if (deletedThisSeason)
            Store.DeletedAt[NewUserName] = DateTime.Now;

        CreateAccount(login, birthday);

        // The expected message is read by reflection from the static Strings property named in
        // InlineData, so the test follows the resource text.
        Assert.Equal(typeof(Strings).GetProperty(message).GetValue(null), Dialogs.Top?.Message);
        Run("answer Ok");
        // Only an account that already exists sends the hunter back to sign in.
        Assert.IsType(login == Login ? typeof(LoginPage) : typeof(CreateAccountPage), Phone.CurrentPage);
        // The key is rebuilt from the login and birthday as on account creation; only the seeded
        // account exists afterwards, so no refusal creates one.
        Assert.Equal(login == Login, Store.Accounts.ContainsKey($"{login}-{DateTime.ParseExact(birthday, "dd/MM/yyyy", null):yyyy-MM-dd}"));
    }

    [Fact]
    public void TheFormIsCheckedBeforeAnythingIsSent()
    {
        CreateAccount(NewLogin, NewBirthday, phone: "612");
        Assert.Equal(Strings.create_account_error_phone, Dialogs.Top?.Message);

        // The form checks the phone first and then the password confirmation: 112234 differs from
        // the password 112233.
        Run("answer Ok", "type phone 611223344", "type Confirm 112234", "tap Créer mon compte");
        Assert.Equal(Strings.create_account_error_password_mismatch, Dialogs.Top?.Message);

        // With the form now valid, "offline" makes the send itself fail, and the store shows that
        // no account was created.
        Run("answer Ok", "type Confirm 112233", "offline", "tap Créer mon compte");
        Assert.StartsWith(Strings.internet_access_error, Dialogs.Top?.Message);
        Assert.False(Store.Accounts.ContainsKey(NewUserName));
    }

    [Fact]
    public void AnUnknownHunterSignInOpensTheFormFilledWithWhatWasTyped()
    {
        // An unknown login with a birthday and password is used to sign in; answering Oui to the
        // dialog that follows opens the creation form.
        Run("wait 1", "dismiss", $"type Identifiant {NewLogin}", $"date {NewBirthday}", "type passe 112233", "tap Se connecter", "answer Oui");

        var form = Assert.IsType<CreateAccountPage>(Phone.CurrentPage).ViewModel;
        Assert.Equal((NewLogin, new DateTime(1990, 7, 21), "112233"), (form.Login, form.BirthDayDate, form.Password));
        // The birthday passed survives a visit to the help page.
        Run("tap Besoin d'aide", "back");
        Assert.Equal(new DateTime(1990, 7, 21), form.BirthDayDate);
    }
}
