// A job as a hunter does it: the server stand-in in-process on a loopback port, seeded with its
// own seed file and the 003 example's reference data, and the app built by MauiProgram in the
// phone host's stand-ins, its appsettings pointed at that server.
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using PhoneHost;
using Velveno.Server;
using Xunit;
using Xunit.Abstractions;

namespace Velveno.Hunter.Tests.Jobs;

public abstract class JobTestBase : IAsyncLifetime
{
    protected const string Login = "12345678901234", Birthday = "15/03/1980", Password = "481516";
    protected static readonly string Root = FindRoot();
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), $"velveno-job-{Guid.NewGuid():N}");
    private readonly ITestOutputHelper output;
    private WebApplication server;

    protected JobTestBase(ITestOutputHelper output) => this.output = output;

    protected Phone Phone { get; private set; }
    protected string ServerUrl { get; private set; }
    protected Store Store => server.Services.GetRequiredService<Store>();

    public async Task InitializeAsync()
    {
        server = ServerApp.Build(new[] { "--urls", "http://127.0.0.1:0", "--seed", Path.Combine(Root, "stubs/Velveno.Server/seed.json") });
        await server.StartAsync();
        ServerUrl = server.Urls.First();
        await Velveno.Hunter.Api.Client.Example.Program.Main(new[] { ServerUrl, "seed", Path.Combine(Root, "003_VelvenoHunterApiClient/example/refdata.json") });

        var package = Path.Combine(DataDir, "package");
        Directory.CreateDirectory(package);
        var settings = JObject.Parse(File.ReadAllText(Path.Combine(Root, "002_VelvenoHunter/src/Resources/Raw/appsettings.json")));
        settings["AppConfig"]["IdentityUrl"] = ServerUrl;
        settings["AppConfig"]["HunterUrl"] = ServerUrl;
        File.WriteAllText(Path.Combine(package, "appsettings.json"), settings.ToString());
        Options.PackageDirs.Add(package);
        Phone = StartPhone();
    }

    protected PhoneOptions Options { get; } = new();

    /// <summary>The server goes down while the phone stays online.</summary>
    protected Task StopServerAsync() => server.StopAsync();

    protected Phone StartPhone() => Phone = PhoneHost.Phone.Start(MauiProgram.CreateMauiApp, DataDir, Options);

    /// <summary>Runs the commands one by one and returns the screen after the last.</summary>
    protected string Run(params string[] commands)
    {
        foreach (var command in commands)
            output.WriteLine($"> {command}\n{Phone.Run(command)}");
        var screen = Phone.ScreenText();
        output.WriteLine(screen);
        return screen;
    }

    /// <summary>Signs the seed's hunter in from the login page and waits for the home page. The
    /// login page's new-season popup comes half a second after its first screen: it is let come up
    /// first.</summary>
    protected string SignIn()
    {
        Run("wait 1");
        if (Phone.Popups.Count > 0)
            Run("dismiss");
        return Run($"type Identifiant {Login}", $"date {Birthday}", $"type passe {Password}", "tap Se connecter", "answer Ok");
    }

    public async Task DisposeAsync()
    {
        foreach (var error in Phone?.Errors ?? Array.Empty<string>())
            output.WriteLine("app exception: " + error);
        Phone?.Dispose();
        await server.StopAsync();
        await server.DisposeAsync();
        if (Directory.Exists(DataDir))
            Directory.Delete(DataDir, true);
    }

    static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "Velveno.Hunter.sln")))
            dir = dir.Parent;
        return dir.FullName;
    }
}
