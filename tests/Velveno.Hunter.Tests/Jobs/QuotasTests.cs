// J14: quotas and their help.
using Velveno.Hunter.Presenter;
using Xunit;
using Xunit.Abstractions;

namespace Velveno.Hunter.Tests.Jobs;

/// <summary>
/// Checks the quotas page after a declaration and a sync, at national level and for the Somme, and
/// the help page opened from it. Setting every sample rate to zero keeps a photo popup from
/// breaking the scripted taps.
/// </summary>
public class QuotasTests : JobTestBase
{
    public QuotasTests(ITestOutputHelper output) : base(output) { }

    [Fact]
    public void AfterADeclarationAndASyncTheQuotasListShowsTheGroupingsTotalsPerDepartment()
    {
        lock (Store)
            foreach (var quota in Store.Quotas.Values)
                quota.Quota.SampleRate = 0;
        SignIn();
        // Declares three Canard colvert in the Somme.
        Run("tap DÉCLARER", "tap J'ai compris", "tap Gibier d'eau", "tap Canard colvert", "tap Chasse de nuit",
            "pick Département 80 - Somme", "type Quantité 3", "gps 50.1 1.8", "tap Déclarer", "wait 2", "answer Retour à l'accueil");

        var national = Run("tap INFORMATIONS QUOTAS");
        Assert.IsType<QuotasPage>(Phone.CurrentPage);
        // The national grouping counts the three birds against its daily and seasonal limits.
        Assert.Contains("Canard colvert · 3 /25 par jour · 3 /250 par saison", national);
        Assert.Contains("Bécasse des bois · 0 /30 PMA par saison · 0 /3 par jour", national);

        // Opens the department picker and shows the Somme's groupings.
        var somme = Run("tap ( )", "pick Choisissez 80 - Somme");
        Assert.Contains("Canard colvert · 3 /20 par jour · 3 /60 par semaine · 3 /150 par mois", somme);
        Assert.Contains("Perdrix grise · 0 /4 par jour · 0 /12 par saison", somme);
        // The woodcock is only listed nationally.
        Assert.DoesNotContain("Bécasse", somme);
        // The last department viewed is kept in preferences.
        Assert.Equal("80", Microsoft.Maui.Storage.Preferences.Get("last_departmental_quota_overlooked", null));
    }

    [Fact]
    public void TheHelpPageOpensFromTheQuotasPageAndBackShowsTheNationalQuotas()
    {
        SignIn();
        Run("tap INFORMATIONS QUOTAS", "tap ( )", "pick Choisissez 80 - Somme");

        var help = Run("tap Comprendre les quotas");
        Assert.IsType<QuotasHelpPage>(Phone.CurrentPage);
        Assert.Contains("(icon X)\n  Quota atteint", help);

        // Back returns to the national list: the woodcock is shown and the Somme's partridge is
        // not.
        var quotas = Run("back");
        Assert.IsType<QuotasPage>(Phone.CurrentPage);
        Assert.Contains("Bécasse des bois", quotas);
        Assert.DoesNotContain("Perdrix grise", quotas);
    }
}
