// Starts the app the way the phone host does (its Essentials stand-ins, UI thread and window), in
// this process, with a fresh data folder. Nothing here reaches beyond loopback.
using Velveno.Hunter.Presenter;
using Xunit;
using Xunit.Abstractions;

namespace Velveno.Hunter.Tests.Host;

public sealed class PhoneHostTests : IDisposable
{
    private readonly ITestOutputHelper output;
    private readonly string dataDir = Path.Combine(Path.GetTempPath(), $"velveno-phone-test-{Guid.NewGuid():N}");

    public PhoneHostTests(ITestOutputHelper output) => this.output = output;

    public void Dispose()
    {
        if (Directory.Exists(dataDir))
            Directory.Delete(dataDir, true);
    }

    [Fact]
    public void TheAppStartsOnTheLoginPageWhenNobodyIsSignedIn()
    {
        using var phone = PhoneHost.Phone.Start(MauiProgram.CreateMauiApp, dataDir);
        var screen = phone.ScreenText();
        output.WriteLine(screen);
        foreach (var error in phone.Errors)
            output.WriteLine("app exception: " + error);

        Assert.IsType<LoginPage>(phone.CurrentPage);
        Assert.StartsWith("=== LoginPage", screen);
        Assert.Contains("(button) Se connecter", screen);
        // The app's data stays in the phone's data folder.
        Assert.StartsWith(dataDir, Microsoft.Maui.Storage.FileSystem.Current.AppDataDirectory);
    }
}
