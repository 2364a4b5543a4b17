using DordeVan.Mobile.Maui.Infrastructure;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Viewmodels;

namespace Velveno.Hunter;

/// <summary>
/// The app's Shell once signed in: HomePage as its root item (route "HomePage"), the menu as its
/// flyout, and a route for every page reached from it. Pages come from the service provider, as
/// they do in NavigationPage mode.
/// </summary>
public class AppShell : Shell
{
    public AppShell()
    {
        FlyoutBehavior = FlyoutBehavior.Disabled;
        Items.Add(new ShellContent
        {
            Route = nameof(HomePage),
            ContentTemplate = new DataTemplate(() => Resolver.Resolve<HomePage>())
        });

        var menu = new MenuPage { BindingContext = Resolver.Resolve<MenuViewModel>() };
        var flyout = menu.Content;
        flyout.BindingContext = menu.BindingContext;
        FlyoutContent = flyout;

        RegisterRoute<SpeciesPage>();
        RegisterRoute<HuntingModesPage>();
        RegisterRoute<DeclarationPage>();
        RegisterRoute<HistoryPage>();
        RegisterRoute<HistoryFilterPage>();
        RegisterRoute<HistoryDetailsPage>();
        RegisterRoute<QuotasPage>();
        RegisterRoute<QuotasHelpPage>();
        RegisterRoute<AccountPage>();
        RegisterRoute<AccountPhoneNumberPage>();
        RegisterRoute<CheckPasswordPage>();
        RegisterRoute<TutorialPage>();
        RegisterRoute<SamplingInstructionPage>();
        RegisterRoute<CameraPage>();
        RegisterRoute<ResultFeedBackPredictionPage>();
        RegisterRoute<LoginPage>();
    }

    static void RegisterRoute<TPage>() where TPage : Page =>
        Routing.RegisterRoute(typeof(TPage).Name, new ServiceRouteFactory<TPage>());

    class ServiceRouteFactory<TPage> : RouteFactory where TPage : Page
    {
        public override Element GetOrCreate() => Resolver.Resolve<TPage>();

        public override Element GetOrCreate(IServiceProvider services) => Resolver.Resolve<TPage>();

        // A later AppShell (after a logout) registers the routes again: equal factories are allowed.
        public override bool Equals(object obj) => obj is ServiceRouteFactory<TPage>;

        public override int GetHashCode() => typeof(TPage).GetHashCode();
    }
}
