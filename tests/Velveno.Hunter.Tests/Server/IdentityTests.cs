// The identity side of the Velveno.Server stand-in, through 004's AuthenticateClient and UserClient.
using Velveno.Identity.Api.Client;
using Xunit;

namespace Velveno.Hunter.Tests.Server;

public class IdentityTests : ServerTestBase
{
    [Fact]
    public async Task SignIn_GivesTokensAndTheRegistryNames()
    {
        var token = await Identity.AuthenticateHunter(HunterA, BirthA, Password);

        Assert.False(string.IsNullOrEmpty(token.AccessToken));
        Assert.False(string.IsNullOrEmpty(token.RefreshToken));
        Assert.Equal("2592000", token.IntervalBetweenTwoConnections);
        Assert.Equal(("Jean", "Dupont", "+33612345678"), (token.FirstName, token.LastName, token.Phone));
        var refreshed = await Identity.RefreshHunterToken(token.RefreshToken);
        Assert.False(string.IsNullOrEmpty(refreshed.AccessToken));
        Assert.Equal("invalid_grant", (await Identity.RefreshHunterToken(token.RefreshToken)).Error);
    }

    [Theory]
    [InlineData("99999999999999", "1980-03-15", Password, "unknown_user")]
    [InlineData(HunterNew, "1990-07-21", Password, "unknown_user")]
    [InlineData(HunterExpired, "1975-11-02", Password, "expired_license")]
    [InlineData(HunterA, "1980-03-15", "Mauvais1", "invalid_grant")]
    public async Task SignIn_Refused(string login, string birthday, string password, string error)
    {
        var result = await Identity.AuthenticateHunter(login, DateTime.Parse(birthday), password);

        Assert.Equal(error, result.Error);
        Assert.Null(result.AccessToken);
    }

    [Fact]
    public async Task CreateAccount_TakesTheRegistryNames_ThenSaysAlreadyCreated()
    {
        var (created, code) = await Identity.Create(HunterNew, BirthNew, "Nouveau1", "+33700000000");

        Assert.Equal(CreateUserResultCode.Success, code);
        Assert.Equal(("Luc", "Bernard", false), (created.FirstName, created.LastName, created.IsAlreadyCreated));
        Assert.Equal("+33700000000", (await Identity.AuthenticateHunter(HunterNew, BirthNew, "Nouveau1")).Phone);
        Assert.True((await Identity.Create(HunterNew, BirthNew, "Autre123", "+33700000000")).Item1.IsAlreadyCreated);
    }

    [Fact]
    public async Task CreateAccount_RefusedWithoutHuntingTitle()
    {
        var (created, code) = await Identity.Create("99999999999999", BirthNew, "Nouveau1", "+33700000000");

        Assert.Null(created);
        Assert.Equal(CreateUserResultCode.NoHuntingTitleFound, code);
    }

    [Fact]
    public async Task CreateAccount_RefusedAfterADeletionThisSeason()
    {
        var users = new UserClient(new HttpClient { BaseAddress = BaseUrl });
        var token = await SignIn(HunterA, BirthA);
        Assert.Equal(DeleteUserResultCode.Unauthorized, await users.DeleteUser(token, HunterA, BirthA, "Mauvais1"));
        Assert.Equal(DeleteUserResultCode.Ok, await users.DeleteUser(token, HunterA, BirthA, Password));

        var (created, code) = await Identity.Create(HunterA, BirthA, Password, "+33612345678");

        Assert.Null(created);
        Assert.Equal(CreateUserResultCode.AlreadyDeletedInCurrentHuntingSeason, code);
        Assert.Equal("unknown_user", (await Identity.AuthenticateHunter(HunterA, BirthA, Password)).Error);
    }

    [Fact]
    public async Task SmsCode_IsAcceptedOnceAsThePassword()
    {
        var sent = await Identity.SendNewSmsCode(HunterA, BirthA);
        Assert.Equal(AuthenticationResultType.Success, sent.Result);
        Assert.Equal("+336******78", sent.MaskedPhone);
        var code = Store.SmsCodes[$"{HunterA}-1980-03-15"].Code;

        var token = await Identity.AuthenticateHunter(HunterA, BirthA, code);
        Assert.False(string.IsNullOrEmpty(token.AccessToken));
        Assert.Equal("invalid_grant", (await Identity.AuthenticateHunter(HunterA, BirthA, code)).Error);

        await Identity.SavePassword(token.AccessToken, "Nouveau1");
        Assert.False(string.IsNullOrEmpty((await Identity.AuthenticateHunter(HunterA, BirthA, "Nouveau1")).AccessToken));
    }
}
