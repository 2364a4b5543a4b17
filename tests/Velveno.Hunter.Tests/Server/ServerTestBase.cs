// Starts the Velveno.Server stand-in (identity + hunter API) in-process on a free loopback port
// for each test, with a small seed, and gives the tests the real 003/004 clients against it.
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using SQLite;
using Velveno.Hunter.Api.Client;
using Velveno.Identity.Api.Client;
using Velveno.Server;
using Xunit;

namespace Velveno.Hunter.Tests.Server;

public abstract class ServerTestBase : IAsyncLifetime
{
    protected static readonly DateTime BirthA = new(1980, 3, 15), BirthB = new(1985, 1, 1), BirthNew = new(1990, 7, 21), BirthExpired = new(1975, 11, 2);
    protected const string HunterA = "12345678901234", HunterB = "45678901234567", HunterNew = "34567890123456", HunterExpired = "23456789012345";
    protected const string Password = "481516";

    private const string Seed = """
        { "HuntingTitles": [
          { "Login": "12345678901234", "BirthDay": "1980-03-15", "FirstName": "Jean", "LastName": "Dupont", "Phone": "+33612345678", "LicenceEndDate": "2099-06-30", "Password": "481516" },
          { "Login": "45678901234567", "BirthDay": "1985-01-01", "FirstName": "Paul", "LastName": "Petit", "Phone": "+33622334455", "LicenceEndDate": "2099-06-30", "Password": "481516" },
          { "Login": "23456789012345", "BirthDay": "1975-11-02", "FirstName": "Marie", "LastName": "Martin", "Phone": "+33698765432", "LicenceEndDate": "2020-06-30", "Password": "481516" },
          { "Login": "34567890123456", "BirthDay": "1990-07-21", "FirstName": "Luc", "LastName": "Bernard", "Phone": "+33611223344", "LicenceEndDate": "2099-06-30" } ],
          "Calques": [ { "SpeciesId": "00000002-0000-0000-0000-000000000001", "CalqueName": "Canard" } ] }
        """;

    private readonly List<string> files = new();
    private readonly List<SQLiteAsyncConnection> databases = new();
    private WebApplication app;

    protected Uri BaseUrl { get; private set; }
    protected Store Store => app.Services.GetRequiredService<Store>();
    protected AuthenticateClient Identity => new(new HttpClient { BaseAddress = BaseUrl });
    protected HttpClientProxy Admin => new(new HttpClient { BaseAddress = BaseUrl });

    public async Task InitializeAsync()
    {
        var seed = TempFile(".json");
        await File.WriteAllTextAsync(seed, Seed);
        app = ServerApp.Build(new[] { "--urls", "http://127.0.0.1:0", "--seed", seed });
        await app.StartAsync();
        BaseUrl = new Uri(app.Urls.First());
    }

    public async Task DisposeAsync()
    {
        foreach (var db in databases) await db.CloseAsync();
        await app.StopAsync();
        await app.DisposeAsync();
        foreach (var file in files) File.Delete(file);
    }

    protected async Task<string> SignIn(string login, DateTime birthday, string password = Password) =>
        (await Identity.AuthenticateHunter(login, birthday, password)).AccessToken;

    /// <summary>A phone: 003's SynchroClient over a LocalDb on a temporary SQLite file.</summary>
    protected async Task<(SynchroClient Client, SQLiteAsyncConnection Db)> Phone(IFileManager files = null)
    {
        var db = new SQLiteAsyncConnection(TempFile(".db3"));
        databases.Add(db);
        foreach (var table in new[] { typeof(AppVersion), typeof(Declaration), typeof(Department), typeof(DeviceInformation), typeof(Grouping),
            typeof(HuntingMode), typeof(HuntingModeGrouping), typeof(Quota), typeof(Species), typeof(SpeciesCategory), typeof(SpeciesGrouping),
            typeof(DeclarationPicture), typeof(DeclarationDetails), typeof(Calque) })
        {
            await db.CreateTableAsync(table);
        }

        var client = new SynchroClient(Admin, new LocalDb(db), files, null) { DeviceId = Guid.NewGuid(), FCMToken = "fcm-test", Platform = "Android" };
        return (client, db);
    }

    private string TempFile(string extension)
    {
        var path = Path.Combine(Path.GetTempPath(), $"velveno-server-test-{Guid.NewGuid():N}{extension}");
        files.Add(path);
        return path;
    }
}
