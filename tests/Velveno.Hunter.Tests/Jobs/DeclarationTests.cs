// J9: declare a take (species, hunting mode, declaration, quota checks, sampling draw).
using DordeVan.Mobile.Maui.Infrastructure;
using PhoneHost;
using SQLite;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Services.Business;
using Xunit;
using Xunit.Abstractions;

namespace Velveno.Hunter.Tests.Jobs;

/// <summary>
/// Drives the declaration of a take through the app's pages and checks what the phone database and
/// the server store afterwards. SetQuotas edits the server's quotas before SignIn, so the first
/// sync brings them to the phone. OpenDeclaration walks from the home page to the declaration form
/// for Canard colvert, and LocalGroupings reads the groupings the app keeps locally. The tests
/// cover a stored declaration, refusals by per-declaration maximum and by reached collective
/// maximum, and the sampling draw at rates 100 and 0.
/// </summary>
public class DeclarationTests : JobTestBase
{
    public DeclarationTests(ITestOutputHelper output) : base(output) { }

    /// <summary>Sets the server's quotas of grouping REFERENCE (national when no department) before the app pulls them.</summary>
    void SetQuotas(int reference, string department, Action<Quota> change)
    {
        // Locks the Store that the running server also uses, so the quota edits are not seen half
        // made.
        lock (Store)
        {
            // Single throws unless exactly one grouping matches; a null department picks the
            // national grouping, so SetQuotas(20, null, ...) edits grouping 20's national quotas.
            var grouping = Store.Groupings.Values.Single(g => g.ReferenceId == reference && g.DepartmentCode == department);
            foreach (var quota in Store.Quotas.Values.Where(q => q.Quota.GroupingId == grouping.Id))
                change(quota.Quota);
        }
    }

    /// <summary>
    /// Matches the exact name, so "Gibier d'eau" and "Gibier d'eau - Somme" are separate groupings;
    /// blocks on the query's result.
    /// </summary>
    static List<Grouping> LocalGroupings(string name) =>
        Resolver.Resolve<SQLiteAsyncConnection>().Table<Grouping>().Where(g => g.Name == name).ToListAsync().Result;

    /// <summary>Home → declare (season popup) → water birds → Canard colvert → hunting mode → declaration page.</summary>
    string OpenDeclaration(string mode, string department)
    {
        Run("tap DÉCLARER");
        // The season popup does not always show, so it is answered only when it is up.
        if (Phone.Popups.Count > 0)
            Run("tap J'ai compris");
        return Run("tap Toutes les espèces", "tap Gibier d'eau", "tap Canard colvert", $"tap {mode}", $"pick Département {department}");
    }

    [Fact]
    public void ADeclarationWithinTheLimitsIsStoredWithItsGroupingsTotalsAndReachesTheServer()
    {
        // A zero sample rate makes the draw ask for no samples, so the success dialog comes
        // straight after the declaration.
        SetQuotas(20, null, q => q.SampleRate = 0);
        SignIn();

        OpenDeclaration("Chasse de nuit", "80 - Somme");
        // The wait gives the declaration time to reach the server before the server's store is
        // checked.
        Run("type Quantité 3", "gps 50.1 1.8", "tap Déclarer", "wait 2");
        Assert.Equal("Déclaration enregistrée", Dialogs.Top?.Title);
        Run("answer Retour à l'accueil");

        Assert.IsType<HomePage>(Phone.CurrentPage);
        // Both groupings of the species for this mode and department: the Somme's and the national one.
        Assert.All(LocalGroupings("Gibier d'eau").Concat(LocalGroupings("Gibier d'eau - Somme")),
            g => Assert.Equal((3, 3, 3), (g.TotalDailyIndividual, g.TotalSeasonalIndividual, g.TotalCollective)));
        lock (Store)
        {
            var declaration = Assert.Single(Store.Declarations.Values);
            // Latitude 50.1 comes from the gps command typed above.
            Assert.Equal((3, "80", GeolocationResult.Valid, 50.1), (declaration.Quantity, declaration.DepartmentCode, declaration.GeolocationResult, declaration.Latitude));
        }
    }

    [Fact]
    public void AQuantityAboveTheSpeciesMaximumPerDeclarationIsRefused()
    {
        SignIn();
        OpenDeclaration("Chasse à tir", "40 - Landes");

        // Eleven is one above the maximum of 10 named in the expected message.
        Run("type Quantité 11", "tap Déclarer");

        Assert.Equal("Vous ne pouvez pas déclarer plus de 10 individus en une seule déclaration pour cette espèce.", Dialogs.Top?.Message);
        Assert.Empty(Resolver.Resolve<SQLiteAsyncConnection>().Table<Declaration>().ToListAsync().Result);
    }

    [Fact]
    public void AGroupingWhoseCollectiveMaximumIsReachedIsRefused()
    {
        // With a collective maximum of 3, the 3-bird declaration below reaches it, and the app
        // then pins the national grouping as Blocked.
        SetQuotas(20, null, q => { q.MaxCollective = 3; q.SampleRate = 0; });
        SignIn();
        OpenDeclaration("Chasse de nuit", "80 - Somme");
        Run("type Quantité 3", "gps 50.1 1.8", "tap Déclarer", "wait 2", "answer Retour à l'accueil");
        Assert.Equal(CollectivePin.Blocked, LocalGroupings("Gibier d'eau").Single().CollectivePin);

        // In the Landes only the national grouping applies, and its collective maximum is reached.
        OpenDeclaration("Chasse à tir", "40 - Landes");
        Run("tap Déclarer");

        Assert.Equal("La chasse de cette espèce n'est pas autorisée avec ce mode de chasse dans ce département.", Dialogs.Top?.Message);
        // The refused declaration adds no row, so the first declaration stays the only one.
        Assert.Single(Resolver.Resolve<SQLiteAsyncConnection>().Table<Declaration>().ToListAsync().Result);
    }

    [Fact]
    public void TheSamplingDrawRequestsEveryAnimalAtRate100AndNoneAt0()
    {
        SignIn();
        // The app's own QuotaService, called directly without going through any page.
        var quotas = Resolver.Resolve<QuotaService>();

        var woodcock = LocalGroupings("Bécasse des bois").Single();          // SampleRate 100
        var partridge = LocalGroupings("Perdrix grise - Somme").Single();    // SampleRate 0

        // Rate 100 requests all 5 animals; rate 0 requests none.
        Assert.Equal(5, quotas.GetSamplingRequest(woodcock, 5).Result.SampleCount);
        Assert.Equal(0, quotas.GetSamplingRequest(partridge, 5).Result.SampleCount);
    }
}
