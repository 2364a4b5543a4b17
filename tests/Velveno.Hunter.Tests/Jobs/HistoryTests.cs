// J12: the history of declarations, its groups and its filter.
using DordeVan.Mobile.Maui.Infrastructure;
using System.Text.RegularExpressions;
using SQLite;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Presenter;
using Xunit;
using Xunit.Abstractions;

namespace Velveno.Hunter.Tests.Jobs;

/// <summary>
/// Checks the history page: its pending-photo and recent groups, its filter by species, department
/// and date range, and the filter's date checks. Declare is static and takes a run delegate so
/// other test classes can declare through their own Run. It answers the season popup, the sampling
/// popup and the success dialog only when they appear. Items and Cells turn the screen text into
/// the rows the assertions compare. One test moves a declaration's date on both the phone and the
/// server before filtering.
/// </summary>
public class HistoryTests : JobTestBase
{
    public HistoryTests(ITestOutputHelper output) : base(output) { }

    /// <summary>Declares through the app's pages; Bécasse des bois (sample rate 100) asks for photos, answered "Plus tard".</summary>
    internal static void Declare(Func<string[], string> run, string category, string species, int quantity, string department)
    {
        run(new[] { "tap Déclarer" });
        // The season popup only comes on some openings of the declaration flow, so it is checked
        // before tapping through.
        if (PhoneHost.Phone.Current.Popups.Count > 0)
            run(new[] { "tap J'ai compris" });
        run(new[] { "tap Toutes les espèces", $"tap {category}", $"tap {species}", $"type Quantité {quantity}", $"pick Département {department}", "gps 49.9 2.3", "tap Déclarer" });
        // Only a sampled species raises the photo popup; it is put off with "Plus tard".
        if (PhoneHost.Phone.Current.Popups.Count > 0)
            run(new[] { "tap Plus tard" });
        // Polls every half second, at most 20 times, until a dialog shows or the home page is
        // back.
        for (var i = 0; i < 20 && PhoneHost.Dialogs.Top == null && PhoneHost.Phone.Current.CurrentPage is not HomePage; i++)
            run(new[] { "wait 0.5" });
        if (PhoneHost.Dialogs.Top != null)
            run(new[] { "answer Retour à l'accueil" });
    }

    /// <summary>
    /// Keeps trimmed lines that start with '[' and contain "] • ", and returns what follows the
    /// first "• ": "[x] • Perdrix grise · 1/1" gives "Perdrix grise · 1/1".
    /// </summary>
    string[] Items(string screen) => screen.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith('[') && l.Contains("] • ")).Select(l => l[(l.IndexOf("• ") + 2)..]).ToArray();

    void DeclareThree()
    {
        // Two woodcock declarations, which are sampled, and one partridge, which is not.
        SignIn();
        Declare(Run, "Oiseaux de passage", "Bécasse des bois", 2, "40 - Landes");
        Declare(Run, "Petit gibier sédentaire", "Perdrix grise", 1, "80 - Somme");
        Declare(Run, "Oiseaux de passage", "Bécasse des bois", 1, "80 - Somme");
    }

    [Fact]
    public void TheHistoryListsTheStoredDeclarationsInTheirGroups()
    {
        DeclareThree();

        var screen = Run("tap Historique");

        Assert.IsType<HistoryPage>(Phone.CurrentPage);
        // The pending group runs from its heading up to the "## Récents" heading; the recent group
        // is the rest of the screen.
        var pending = screen[screen.IndexOf("## Photo en attente")..screen.IndexOf("## Récents")];
        var recent = screen[screen.IndexOf("## Récents")..];
        Assert.Equal(2, Items(pending).Length);
        // Both woodcock takes show no photo taken yet.
        Assert.All(Items(pending), i => Assert.StartsWith("Bécasse des bois · 0/", i));
        Assert.Single(Items(recent));
        Assert.Contains("Perdrix grise · 14/", Items(recent)[0]);
    }

    /// <summary>Species, date, department and quantity of each cell (the pin, sampling counts and time left out).</summary>
    string[] Cells(string screen) => Items(screen)
        .Select(i => string.Join(" · ", i.Split(" · ").Where(p => p != "Quota" && !Regex.IsMatch(p, @"^\d+/\d+$|^\d\d:\d\d$")).Take(4)))
        .ToArray();

    [Fact]
    public async Task EachFilterKeepsExactlyTheMatchingDeclarationsAndResetShowsAllAgain()
    {
        DeclareThree();
        // The first declaration is moved to the first of the month, on the phone and on the server
        // (a sync would bring the server's back), so that the dates tell them apart.
        var db = Resolver.Resolve<SQLiteAsyncConnection>();
        // The Landes declaration is the only one in department 40, which picks out the first of
        // the three.
        var first = (await db.Table<Declaration>().ToListAsync()).Single(d => d.DepartmentCode == "40");
        // The '?' placeholders take the date and the id in that order.
        await db.ExecuteAsync("update Declaration set DeclarationDate = ? where Id = ?", new DateTime(2026, 12, 1, 8, 0, 0), first.Id);
        Store.Declarations[first.Id].DeclarationDate = new DateTime(2026, 12, 1, 8, 0, 0);

        Run("tap Historique", "tap Filtrer", "tap Espèce", "tap Toutes les espèces", "tap Petit gibier sédentaire", "tap Perdrix grise");
        var screen = Run("tap Filtrer");
        Assert.Equal(new[] { "Perdrix grise · 14/12/26 · 80 · 1" }, Cells(screen));
        Assert.Contains("1 résultat", screen);

        // The reset brings back all three declarations.
        screen = Run("tap #3");
        Assert.Equal(3, Items(screen).Length);

        Run("tap Filtrer", "pick Département 40 - Landes");
        screen = Run("tap Filtrer");
        Assert.Equal(new[] { "Bécasse des bois · 01/12/26 · 40 · 2" }, Cells(screen));
        Assert.Contains("2 résultats", screen);

        // #6 is the start date and #7 the end date; the range from the 10th to the 14th leaves out
        // the declaration moved to the 1st.
        Run("tap #3", "tap Filtrer", "date #6 10/12/2026", "date #7 14/12/2026");
        screen = Run("tap Filtrer");
        // The two rows have no fixed order, so they are sorted before the comparison.
        Assert.Equal(new[] { "Bécasse des bois · 14/12/26 · 80 · 1", "Perdrix grise · 14/12/26 · 80 · 1" }, Cells(screen).OrderBy(c => c));
        screen = Run("tap #3");
        Assert.Equal(3, Items(screen).Length);
    }

    [Fact]
    public void TheDateFilterRefusesASingleDateAndDatesInTheWrongOrder()
    {
        SignIn();
        // Only the start date is set.
        Run("tap Historique", "tap Filtrer", "date #6 10/12/2026");

        var screen = Run("tap Filtrer");
        // The refused filter keeps the filter page open.
        Assert.IsType<HistoryFilterPage>(Phone.CurrentPage);
        Assert.Contains("Veuillez renseigner les deux dates, ou aucune.", screen);

        // The end date now comes before the start date.
        Run("dismiss", "date #7 01/12/2026");
        screen = Run("tap Filtrer");
        Assert.IsType<HistoryFilterPage>(Phone.CurrentPage);
        Assert.Contains("La date de début doit être antérieure à la date de fin.", screen);
    }
}
