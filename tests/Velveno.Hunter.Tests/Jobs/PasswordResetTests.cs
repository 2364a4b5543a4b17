// J4: reset a forgotten password by SMS from the login page.
using PhoneHost;
using Velveno.Hunter.Presenter;
using Xunit;
using Xunit.Abstractions;

namespace Velveno.Hunter.Tests.Jobs;

/// <summary>
/// Walks the forgotten-password flow from the login page: requesting an SMS code, verifying it,
/// then setting and checking a new password. The code is read from the server's store instead of an
/// SMS. Each test checks both the dialog shown and the account or SMS codes the server keeps.
/// </summary>
public class PasswordResetTests : JobTestBase
{
    /// <summary>
    /// The login then the birthday as year-month-day, the key of the seed hunter's account and SMS
    /// code in the server store.
    /// </summary>
    const string UserName = "12345678901234-1980-03-15";

    public PasswordResetTests(ITestOutputHelper output) : base(output) { }

    /// <summary>Asks for a code from the login page (the new-season popup comes half a second
    /// after it).</summary>
    string RequestCode(string login = Login, string birthday = Birthday) => Run(
        "wait 1", "dismiss", "tap Mot de passe oublié", $"type Identifiant {login}", $"date {birthday}", "tap Recevoir le code");

    /// <summary>The code the server "sent" by SMS.</summary>
    string SentCode => Store.SmsCodes[UserName].Code;

    [Fact]
    public void TheWholeResetSignsInWithTheNewPasswordOnly()
    {
        RequestCode();
        // The phone number shows up masked in the success message.
        Assert.Equal(string.Format(Strings.sendsms_popup_message_success, "+336******78"), Dialogs.Top?.Message);

        Run($"answer {Strings.sendsms_popup_button_success}", $"type code {SentCode}", "tap Vérifier");
        Assert.IsType<ChangePasswordBySmsCodePage>(Phone.CurrentPage);
        Run("type Nouveau 654321", "type Confirmez 654321", "tap Valider", "answer Ok");

        Assert.IsType<HomePage>(Phone.CurrentPage);
        // The server's account now holds the new password.
        Assert.Equal("654321", Store.Accounts[UserName].Password);

        // Signs out through the menu, then the old password is refused.
        Run("tap #1", "tap SE DÉCONNECTER", $"type Identifiant {Login}", $"date {Birthday}", $"type passe {Password}", "tap Se connecter");
        Assert.Equal(Strings.login_error_login_password, Dialogs.Top?.Message);
    }

    [Fact]
    public void AWrongCodeIsRefused()
    {
        RequestCode();
        // Picks a code that is sure to differ from the one sent.
        var wrong = SentCode == "1234" ? "4321" : "1234";

        Run($"answer {Strings.sendsms_popup_button_success}", $"type code {wrong}", "tap Vérifier");

        Assert.Equal(Strings.verifysms_error_message, Dialogs.Top?.Message);
        Run("answer Ok");
        // After a wrong code, the app stays on the verification page.
        Assert.IsType<VerifySmsCodePage>(Phone.CurrentPage);
    }

    [Theory]
    [InlineData("99999999999999", Birthday, nameof(Strings.sendsms_error_popup_unknown_user))]
    [InlineData("23456789012345", "02/11/1975", nameof(Strings.sendsms_error_popup_expired_license))]
    public void NoCodeIsSentToAnUnknownHunterOrAnExpiredLicence(string login, string birthday, string message)
    {
        RequestCode(login, birthday);

        // The message's name is turned into the text of the matching Strings property by
        // reflection.
        Assert.Equal(typeof(Strings).GetProperty(message).GetValue(null), Dialogs.Top?.Message);
        // The refusal comes before any code is stored.
        Assert.Empty(Store.SmsCodes);
    }

    [Fact]
    public void TheNewPasswordIsChecked()
    {
        RequestCode();
        Run($"answer {Strings.sendsms_popup_button_success}", $"type code {SentCode}", "tap Vérifier",
            "type Nouveau 12345", "type Confirmez 12345", "tap Valider");
        // A five-digit password is refused by the app before anything reaches the server.
        Assert.Equal(Strings.login_error_password, Dialogs.Top?.Message);

        Run("answer Ok", "type Nouveau 654321", "type Confirmez 654320", "tap Valider");
        Assert.Equal(Strings.create_account_error_password_mismatch, Dialogs.Top?.Message);
        // Neither refusal changed the server's password.
        Assert.Equal(Password, Store.Accounts[UserName].Password);

        // The SMS step's token has expired meanwhile: the server refuses the new password.
        lock (Store)
            Store.RevokeTokens(UserName);
        // Only the confirmation is retyped, so both fields read 654321 again and the request
        // reaches the server, which refuses it.
        Run("answer Ok", "type Confirmez 654321", "tap Valider");
        Assert.Equal(Strings.error_generic, Dialogs.Top?.Message);
        Assert.Equal(Password, Store.Accounts[UserName].Password);
    }
}
