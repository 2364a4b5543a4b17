using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Core;
using DordeVan.Mobile.Maui;
using DordeVan.Mobile.Maui.Builders;
using DordeVan.Mobile.Maui.Services;
using DordeVan.Mobile.Maui.Services.Archivage;
using DordeVan.Mobile.Maui.Services.Bamboo;
using DordeVan.Mobile.Maui.Services.Cgu;
using DordeVan.Mobile.Maui.Services.Documents;
using DordeVan.Mobile.Maui.Services.Pdf;
using DordeVan.Mobile.Maui.Services.Profil;
using DordeVan.Mobile.Maui.Services.Push;
using DordeVan.Mobile.Maui.Services.Roles;
using DordeVan.Mobile.Maui.Services.Signatures;
using Velveno.Hunter;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Background;
using Velveno.Hunter.Services;
using Velveno.Hunter.Services.Archivage;
using Velveno.Hunter.Services.Cgu;
using Velveno.Hunter.Services.Documents;
using Velveno.Hunter.Services.Pdf;
using Velveno.Hunter.Services.Profil;
using Velveno.Hunter.Services.Signatures;
using Velveno.Identity.Api.Client;
using ZXing.Net.Maui.Controls;
using Velveno.Hunter.Localhost;
using Microsoft.Extensions.Configuration;
using Velveno.Hunter.Connectivity;
using Microsoft.Extensions.DependencyInjection;
using Velveno.Hunter.Services.LocalStorage;
using DordeVan.Mobile.Maui.Services.LocalStorage;
using DordeVan.Mobile.Maui.Services.Permissions;
using SkiaSharp.Extended.UI.Controls;
using SkiaSharp.Views.Maui.Controls.Hosting;
using System.Resources;
using CommunityToolkit.Maui.Camera;
using Android.Gms.Extensions;
using System.Net.Http.Headers;
using CommunityToolkit.Maui.Core.Primitives;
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
