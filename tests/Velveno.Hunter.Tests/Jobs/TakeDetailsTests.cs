// J10, J11, J13, J16: a take's details: QR code and gift, sample photos, AI results, push notification.
using DordeVan.Mobile.Maui.Infrastructure;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Viewmodels;
using Xunit;
using Xunit.Abstractions;

namespace Velveno.Hunter.Tests.Jobs;

public class TakeDetailsTests : JobTestBase
{
    public TakeDetailsTests(ITestOutputHelper output) : base(output) { }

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
        Assert.Contains("N° 2", screen);

        var first = Qr(screen);
        screen = Run("tap Suivant");
        Assert.Contains("N° 1", screen);
        var second = Qr(screen);

        var service = Resolver.Resolve<IQRCodeService>();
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
        var start = screen.IndexOf("(QR code: ") + "(QR code: ".Length;
        return screen[start..screen.IndexOf(')', start)];
    }

    [Fact]
    public void AGiftSharesTheQrCodeAndReachesTheServer()
    {
        OpenDetails("Petit gibier sédentaire", "Perdrix grise", 1);
        var id = Shown.DeclarationId;

        Run("tap Donner");

        Assert.Contains(Phone.Essentials.Notes, n => n.Contains("share") && n.Contains(".png"));
        Assert.Contains("(button) Donner (disabled)", Run("show"));
        Run("wait 3");
        Assert.Equal(1, Store.Declarations[id].Gift);
    }
}
