using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Core;
using DordeVan.Mobile.Maui;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Services;
using Velveno.Identity.Api.Client;
using ZXing.Net.Maui.Controls;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp.Extended.UI.Controls;
using SkiaSharp.Views.Maui.Controls.Hosting;
using System.Resources;
using CommunityToolkit.Maui.Camera;
using System.Net.Http.Headers;
using Microsoft.Extensions.Logging;

namespace Maui;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("SegoeUI-Semibold.ttf", "SegoeSemibold");
                fonts.AddFont("SegoeUI.ttf", "Segoe");

                // Material
                fonts.AddFont("MaterialIcons-Regular.ttf", "MaterialIcons");
                fonts.AddFont("Lato-Regular.ttf", "LatoRegular");
                fonts.AddFont("Lato-Bold.ttf", "LatoBold");
                fonts.AddFont("Lato-Italic.ttf", "LatoItalic");
            })
            .UseMauiCommunityToolkit()
            .UseMauiCommunityToolkitCamera()
            .UseMauiCommunityToolkitCore()
            .UseBarcodeReader()
            .UseSkiaSharp()
            .ConfigureEssentials(essentials =>
            {
                essentials.UseVersionTracking();
            })
            .ConfigureMauiHandlers(handlers =>
            {
                handlers.AddMauiControlsHandlers();
            });
#if DEBUG
        builder.Logging.AddDebug();
#endif
        return builder.Build();
    }
}
