using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Camera;
using DordeVan.Mobile.Maui.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace DordeVan.Mobile.Maui.Helpers;

public static partial class MauiAppBuilderExtensions
{
    /// <summary>
    /// What both UseDordeVan overloads share: the app, the toolkit, fonts, version tracking and
    /// the navigation and popup services. NavigationService keeps the Shell/NavigationPage mode,
    /// so it is a singleton.
    /// </summary>
    private static MauiAppBuilder InternalUseDordeVan<TApp>(this MauiAppBuilder builder)
        where TApp : class, IApplication
    {
        builder
            .UseMauiApp<TApp>()
            .UseMauiCommunityToolkit()
            .UseMauiCommunityToolkitCamera()
            .ConfigureFonts(RegisterFonts)
            .ConfigureEssentials(essentials => essentials.UseVersionTracking());

        builder.Services.AddSingleton<INavigationService, NavigationService>();
        builder.Services.AddSingleton<IPopupService, PopupService>();

        return builder;
    }
}
