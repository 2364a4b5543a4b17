// J1, J2, J7: start, sign in, home page and menu, logout.
using Velveno.Hunter.Presenter;
using Xunit;
using Xunit.Abstractions;

namespace Velveno.Hunter.Tests.Jobs;

public class SignInTests : JobTestBase
{
    public SignInTests(ITestOutputHelper output) : base(output) { }

    [Fact]
    public async Task SigningInReachesTheHomePageWithTheSessionStored()
    {
        SignIn();

        Assert.IsType<HomePage>(Phone.CurrentPage);
        Assert.False(string.IsNullOrEmpty(await Microsoft.Maui.Storage.SecureStorage.GetAsync("access_token")));
        Assert.Equal("Dupont", Microsoft.Maui.Storage.Preferences.Get("last_name", null));
    }
}
