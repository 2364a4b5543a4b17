// The back office's library calls that the app does not make, through 003's and 004's clients
// as their example programs call them.
using DordeVan.Mobile.Maui.Infrastructure;
using SQLite;
using Velveno.Hunter.Api.Client;
using Velveno.Identity.Api.Client;
using Xunit;
using Xunit.Abstractions;

namespace Velveno.Hunter.Tests.Jobs;

/// <summary>
/// Runs back-office calls of the hunter API and identity clients against the server that
/// JobTestBase starts for each test. The first test inserts and deletes a hunter grouping
/// authorization, then declares a take through the app's pages and reads the reporting export
/// filtered by season and department. The second creates, signs in, refreshes and deletes a
/// controller account, then looks a hunter up by login and birthday.
/// </summary>
public class BackOfficeTests : JobTestBase
{
    public BackOfficeTests(ITestOutputHelper output) : base(output) { }

    /// <summary>
    /// A new HttpClient on each read, bound to ServerUrl, which InitializeAsync sets, so it is only
    /// usable once the test is initialized.
    /// </summary>
    HttpClient Http => new() { BaseAddress = new Uri(ServerUrl) };

    /// <summary>
    /// Year six months back, then the year after: in March of year Y this gives "(Y-1)-Y", and in
    /// September of Y it gives "Y-(Y+1)".
    /// </summary>
    static string Season => $"{DateTime.Today.AddMonths(-6).Year}-{DateTime.Today.AddMonths(-6).Year + 1}";

    [Fact]
    public async Task AHunterIsAuthorizedThenRevokedAndTheExportListsASynchronisedDeclaration()
    {
        IHttpClient client = new HttpClientProxy(Http);
        var groupings = new HunterGroupingClient(client);
        Assert.Equal(1, (await groupings.InsertOrUpdate(1, 20, "80", 3, DateTime.Now)).NumbersOfLine);
        Assert.Equal(1, (await groupings.Delete(1, 20, "80", 3)).NumbersOfLine);
        // The same delete again finds nothing left to remove, so it reports zero lines instead of
        // failing.
        Assert.Equal(0, (await groupings.Delete(1, 20, "80", 3)).NumbersOfLine);

        SignIn();
        HistoryTests.Declare(Run, "Oiseaux de passage", "Bécasse des bois", 1, "80 - Somme");
        // Read from the phone's SQLite database, where this declaration is the only row.
        var id = (await Resolver.Resolve<SQLiteAsyncConnection>().Table<Declaration>().FirstAsync()).Id;

        var export = new DataExportClient(client);
        Assert.Contains(id.ToString(), await (await export.GetReporting(Season)).Content.ReadAsStringAsync());
        Assert.Contains(id.ToString(), await (await export.GetReporting(Season, "80")).Content.ReadAsStringAsync());
        // The declaration was made in 80 - Somme, so it appears in the whole season and in
        // department 80, but not in 40.
        Assert.DoesNotContain(id.ToString(), await (await export.GetReporting(Season, "40")).Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task AControllerAccountSignsInUntilDeletedAndAHunterIsLookedUpByBirthday()
    {
        // This client takes the HttpClient directly, while the hunter clients above go through
        // HttpClientProxy.
        var accounts = new AuthenticateClient(Http);
        Assert.False((await accounts.CreateController("garde.somme", "Garde2026", "+33322000000")).IsAlreadyCreated);
        var token = await accounts.AuthenticateController("garde.somme", "Garde2026");
        Assert.False(string.IsNullOrEmpty(token.AccessToken));
        Assert.False(string.IsNullOrEmpty((await accounts.RefreshControllerToken(token.RefreshToken)).AccessToken));

        await accounts.DeleteController("garde.somme");

        // A deleted account's sign-in returns a token with no access token instead of throwing,
        // while deleting it again throws.
        Assert.Null((await accounts.AuthenticateController("garde.somme", "Garde2026")).AccessToken);
        await Assert.ThrowsAsync<HttpRequestException>(() => accounts.DeleteController("garde.somme"));
        var hunter = await accounts.GetHunter(Login, new DateTime(1980, 3, 15));
        Assert.Equal(("Jean", "Dupont"), (hunter.FirstName, hunter.LastName));
        // A birthday one day off the seed's finds no hunter.
        Assert.Null(await accounts.GetHunter(Login, new DateTime(1980, 3, 16)));
    }
}
