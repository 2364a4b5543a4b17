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

    [Fact]
    public async Task PreferencesAndSecureStorageAreKeptInTheDataFolder()
    {
        var first = PhoneHost.Essentials.Install(dataDir);
        var when = new DateTime(2026, 12, 14, 8, 30, 0, DateTimeKind.Local);
        Microsoft.Maui.Storage.Preferences.Set("firstLogin", false);
        Microsoft.Maui.Storage.Preferences.Set("lastSync", when);
        Microsoft.Maui.Storage.Preferences.Set("user", "12345678901234", "shared");
        await Microsoft.Maui.Storage.SecureStorage.SetAsync("token", "abc");
        first.RestoreEnvironment();

        // A second start of the phone reads them back from the files.
        var second = PhoneHost.Essentials.Install(dataDir);
        Assert.False(Microsoft.Maui.Storage.Preferences.Get("firstLogin", true));
        Assert.Equal(when, Microsoft.Maui.Storage.Preferences.Get("lastSync", DateTime.MinValue));
        Assert.Equal("12345678901234", Microsoft.Maui.Storage.Preferences.Get("user", null, "shared"));
        Assert.Null(Microsoft.Maui.Storage.Preferences.Get("user", (string)null));
        Assert.Equal("abc", await Microsoft.Maui.Storage.SecureStorage.GetAsync("token"));
        Assert.Equal(Path.Combine(dataDir, "local"), Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
        second.RestoreEnvironment();
    }
}
