// J10, J11, J13, J16: a take's details: QR code and gift, sample photos, AI results, push notification.
using DordeVan.Mobile.Maui.Infrastructure;
using DordeVan.Mobile.Maui.Services;
using SQLite;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Viewmodels;
using Xunit;
using Xunit.Abstractions;

namespace Velveno.Hunter.Tests.Jobs;

/// <summary>
/// Checks a take's details page, reached from the history after a declaration. One test decodes the
/// QR code of each take and another gives a take away through the share sheet. The rest upload wing
/// photos, answer AI results pushed by the API example program, and open a take's details from a
/// push notification. Shown reads the declaration the details page is displaying and only works
/// while that page is current. The waits give the app's background syncs time to reach the server.
/// </summary>
public class TakeDetailsTests : JobTestBase
{
    public TakeDetailsTests(ITestOutputHelper output) : base(output) { }

    /// <summary>
    /// Throws unless the current page's binding context is a HistoryDetailsViewModel.
    /// </summary>
    HistoryDeclarationViewModel Shown => ((HistoryDetailsViewModel)Phone.CurrentPage.BindingContext).CurrentDeclaration;

    /// <summary>Signs in, declares and opens the declaration's details from the history.</summary>
    string OpenDetails(string category, string species, int quantity)
    {
        SignIn();
        HistoryTests.Declare(Run, category, species, quantity, "80 - Somme");
        return Run("tap Historique", "tap #3");
    }

    [Fact]
    public void TheQrCodeOfEachTakeReadsBackToItsDeclaration()
    {
        var screen = OpenDetails("Oiseaux de passage", "Bécasse des bois", 2);
        Assert.IsType<HistoryDetailsPage>(Phone.CurrentPage);
        // A quantity of 2 gives two takes; the details open on N° 2 and "Suivant" moves to N° 1.
        Assert.Contains("N° 2", screen);

        var first = Qr(screen);
        screen = Run("tap Suivant");
        Assert.Contains("N° 1", screen);
        var second = Qr(screen);

        var service = Resolver.Resolve<IQRCodeService>();
        // Decoding the second QR code gives back the hunter, the take number, the species, the
        // department and the declaration's date.
        var read = service.Read(second);
        Assert.Equal(Login, read.LoginHunter);
        Assert.Equal(1, read.Counter);
        Assert.Equal("Bécasse des bois", read.SpeciesName);
        Assert.Equal("80", read.DepartmentCode);
        Assert.Equal(Shown.DeclarationDate, read.DeclarationDate);
        Assert.Equal(2, service.Read(first).Counter);
    }

    static string Qr(string screen)
    {
        // Starts just after the marker; the code runs up to the next ')'.
        var start = screen.IndexOf("(QR code: ") + "(QR code: ".Length;
        return screen[start..screen.IndexOf(')', start)];
    }

    [Fact]
    public void AGiftSharesTheQrCodeAndReachesTheServer()
    {
        OpenDetails("Petit gibier sédentaire", "Perdrix grise", 1);
        var id = Shown.DeclarationId;

        Run("tap Donner");

        // The share goes through the device, noted with a PNG file.
        Assert.Contains(Phone.Essentials.Notes, n => n.Contains("share") && n.Contains(".png"));
        // After a gift, the button stays disabled.
        Assert.Contains("(button) Donner (disabled)", Run("show"));
        Run("wait 3");
        // After the wait, the server records the gift on this declaration.
        Assert.Equal(1, Store.Declarations[id].Gift);
    }

    [Fact]
    public async Task TwoCapturedPicturesAreSavedRecordedAndUploaded()
    {
        OpenDetails("Oiseaux de passage", "Bécasse des bois", 1);
        var id = Shown.DeclarationId;
        Run("tap Photo de l'aile");
        // Two shots, each taken and then validated.
        var screen = Run("tap Dessus", "tap take_photo_button.png", "tap validate_photo_button.png", "tap take_photo_button.png", "tap validate_photo_button.png");

        Assert.IsType<HistoryPage>(Phone.CurrentPage);
        Assert.Contains("Merci pour votre participation !", screen);
        // One sample of the one requested is now done.
        Assert.Contains("Bécasse des bois · 1/1 ·", screen);
        var picture = Assert.Single(await Resolver.Resolve<SQLiteAsyncConnection>().Table<DeclarationPicture>().ToListAsync());
        var samples = Path.Combine(Microsoft.Maui.Storage.FileSystem.Current.AppDataDirectory, "Samples");
        // Both picture files are in the app's Samples folder and are not empty.
        Assert.True(new FileInfo(Path.Combine(samples, picture.FirstFileName)).Length > 0);
        Assert.True(new FileInfo(Path.Combine(samples, picture.SecondFileName)).Length > 0);

        // The wait lets the background upload send both files.
        Run("wait 11");
        Assert.Equal(new[] { "firstFile", "secondFile" }, Store.Pictures.Where(p => p.DeclarationId == id).Select(p => p.Part).OrderBy(p => p));
        Assert.Equal("PicturesReceived", Store.Details.Values.Single(d => d.DeclarationId == id).State);
    }

    [Fact]
    public async Task AValidatedAiFeedbackReachesTheServerAsEvaluated()
    {
        SignIn();
        HistoryTests.Declare(Run, "Oiseaux de passage", "Bécasse des bois", 1, "80 - Somme");
        var id = (await Resolver.Resolve<SQLiteAsyncConnection>().Table<Declaration>().FirstAsync()).Id;
        // The API example program posts an AI result for take 1 of this declaration.
        await Velveno.Hunter.Api.Client.Example.Program.Main(new[] { ServerUrl, "ia-result", id.ToString(), "1", "Bécasse des bois", "Jeune", "Femelle" });

        // The wait lets a sync bring the result to the phone.
        var screen = Run("wait 11", "tap Historique", "tap #3");
        Assert.Matches(@"IaResultsReady\s+Jeune\s+Femelle", screen);
        screen = Run("tap Voir les résultats");
        Assert.IsType<ResultFeedBackPredictionPage>(Phone.CurrentPage);
        Assert.Contains("Jeune", screen);
        Assert.Contains("Femelle", screen);

        // The first choice alone leaves Valider disabled.
        Assert.Contains("(button) Valider (disabled)", Run("tap #2"));
        screen = Run("tap #5", "tap Valider");
        Assert.Contains("Merci pour votre participation", screen);
        Run("dismiss", "wait 11");
        var take = Store.Details.Values.Single(d => d.DeclarationId == id);
        // The server records the take as evaluated, with the hunter agreeing on age and gender.
        Assert.Equal(("IaResultsEvaluated", "Oui", "Oui"), (take.State, take.AgeHunterEvaluation, take.GenderHunterEvaluation));
    }

    [Fact]
    public async Task APushWhileATakeWithoutSamplesIsShownOpensTheSampledTake()
    {
        SignIn();
        HistoryTests.Declare(Run, "Oiseaux de passage", "Bécasse des bois", 2, "80 - Somme");
        var id = (await Resolver.Resolve<SQLiteAsyncConnection>().Table<Declaration>().FirstAsync()).Id;
        HistoryTests.Declare(Run, "Petit gibier sédentaire", "Perdrix grise", 1, "80 - Somme");
        // Shows the partridge's details, a take without samples, before the push comes.
        Run("tap Historique", "tap Perdrix grise");

        // The push names the woodcock declaration and its take 1.
        var screen = Run($"notify {id} 1");

        Assert.Empty(Phone.Errors);
        // The push replaces the partridge with the woodcock's take without raising an app
        // exception.
        Assert.Equal(id, Shown.DeclarationId);
        Assert.Contains("N° 1", screen);
    }

    [Fact]
    public async Task ThePushMessageOpensTheTakesDetails()
    {
        SignIn();
        HistoryTests.Declare(Run, "Oiseaux de passage", "Bécasse des bois", 2, "80 - Somme");
        var id = (await Resolver.Resolve<SQLiteAsyncConnection>().Table<Declaration>().FirstAsync()).Id;

        var screen = Run($"notify {id} 1");

        Assert.IsType<HistoryDetailsPage>(Phone.CurrentPage);
        Assert.Equal(id, Shown.DeclarationId);
        Assert.Contains("N° 1", screen);
        // The shell route shows the details page stacked on the history and home pages.
        Assert.Contains("[shell //HomePage/HistoryPage/HistoryDetailsPage]", screen);

        // Once signed out, the same tap leaves the login page as it is.
        Run("tap #1", "tap #1", "tap #1", "tap Se déconnecter");
        Assert.IsType<LoginPage>(Phone.CurrentPage);
        Run($"notify {id} 1");
        // Once signed out, the push leaves the login page as it is.
        Assert.IsType<LoginPage>(Phone.CurrentPage);
    }
}
