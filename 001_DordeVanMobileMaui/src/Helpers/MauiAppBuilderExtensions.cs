using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Camera;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Reflection;
using System.Threading.Tasks;
#if ANDROID
using DordeVan.Mobile.Maui.Handler;
#endif
using DordeVan.Mobile.Maui.Infrastructure;
using DordeVan.Mobile.Maui.Models.Config;
using DordeVan.Mobile.Maui.Services;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Storage;

namespace DordeVan.Mobile.Maui.Helpers;

public static partial class MauiAppBuilderExtensions
{
    /// <summary>
    /// Set by UseAppConfig and read by RegisterConfig. Being static, it is shared by every builder
    /// in the process.
    /// </summary>
    private static Type appConfigType;

    /// <summary>
    /// Uses a plain Shell as the navigation shell. Use the two-type overload for a custom shell.
    /// </summary>
    public static MauiAppBuilder UseDordeVan<TApp>(this MauiAppBuilder builder)
        where TApp : class, IApplication
    {
        builder.InternalUseDordeVan<TApp>()
            .Services
            .AddSingleton<IAppShellFactory, DefaultAppShellFactory<Shell>>();

        return builder;
    }

    public static MauiAppBuilder UseDordeVan<TApp, TAppShell>(this MauiAppBuilder builder)
        where TApp : class, IApplication
        where TAppShell : Shell, new()
    {
        builder.InternalUseDordeVan<TApp>()
            .Services
            .AddSingleton<IAppShellFactory, DefaultAppShellFactory<TAppShell>>();

        return builder;
    }

    /// <summary>
    /// Call before BuildVelvenoApp to bind the AppConfig section to TAppConfig. Otherwise
    /// DefaultAppConfig is bound.
    /// </summary>
    public static MauiAppBuilder UseAppConfig<TAppConfig>(this MauiAppBuilder builder) 
        where TAppConfig : DefaultAppConfig
    {
        appConfigType = typeof(TAppConfig);
        return builder.RegisterConfig();
    }

    public static MauiAppBuilder UseQrCode(this MauiAppBuilder builder) 
    {
        builder.Services.AddSingleton<IQRCodeService, QRCodeService>();
        return builder;
    }

    public static MauiApp BuildVelvenoApp(this MauiAppBuilder builder)
    {
        // Null only when UseAppConfig was never called, so configuration is always loaded once
        // before Build.
        if (appConfigType is null)
        {
            builder.UseAppConfig<DefaultAppConfig>();
        }
        
        var app = builder.Build();
        // Runs after Build because the resolver needs the finished service provider.
        app.UseResolver();
        return app;
    }

    private static MauiApp UseResolver(this MauiApp mauiApp)
    {
        Resolver.RegisterServiceProvider(mauiApp.Services);
        return mauiApp;
    }

    /// <summary>
    /// Prepended, so it runs before the default Entry mappings, and it applies to every Entry
    /// created afterwards.
    /// </summary>
    public static void UseBorderlessEntry()
    {
#if ANDROID
        // Entry Focus
        EntryHandler.Mapper.PrependToMapping("BorderlessEntry", VelvenoCustomHandlers.HandlesBorderlessEntry);
#endif
    }

    /// <summary>
    /// The first argument must match the embedded resource name. The second is the alias that
    /// styles refer to as FontFamily.
    /// </summary>
    private static void RegisterFonts(IFontCollection fonts)
    {
        // Get the assembly containing the font files
        var assembly = typeof(MauiAppBuilderExtensions).Assembly;

        fonts.AddEmbeddedResourceFont(assembly, "VelvenoFont.ttf", "VelvenoFont");
        fonts.AddEmbeddedResourceFont(assembly, "Montserrat-Bold.ttf", "MontserratBoldFont");
        fonts.AddEmbeddedResourceFont(assembly, "Montserrat-BoldItalic.ttf", "MontserratBoldItalicFont");
        fonts.AddEmbeddedResourceFont(assembly, "Montserrat-Italic.ttf", "MontserratItalicFont");
        fonts.AddEmbeddedResourceFont(assembly, "Montserrat-Medium.ttf", "MontserratMediumFont");
        fonts.AddEmbeddedResourceFont(assembly, "Montserrat-MediumItalic.ttf", "MontserratMediumItalicFont");
        fonts.AddEmbeddedResourceFont(assembly, "Montserrat-Regular.ttf", "MontserratFont");
        fonts.AddEmbeddedResourceFont(assembly, "Montserrat-SemiBold.ttf", "MontserratSemiBoldFont");
        fonts.AddEmbeddedResourceFont(assembly, "Montserrat-SemiBoldItalic.ttf", "MontserratSemiBoldItalicFont");
        fonts.AddEmbeddedResourceFont(assembly, "RobotoCondensed-Regular.ttf", "RobotoFont");
    }

    private static MauiAppBuilder RegisterConfig(this MauiAppBuilder mauiAppBuilder)
    {
        try
        {
            // Runs the async package-file open on a thread-pool thread and blocks until the stream
            // is available.
            var fileStreamTask = Task.Run(OpenAppSettingsAsync);
            fileStreamTask.Wait();
            // The stream is disposed when the method ends. AddJsonStream has already read it
            // during Build.
            using var fileStream = fileStreamTask.Result;
            var config = new ConfigurationBuilder().AddJsonStream(fileStream).Build();

            mauiAppBuilder.Configuration
                .AddConfiguration(config);

            // GetRequiredSection throws if "AppConfig" is absent. That failure, like a missing
            // file, lands in the catch and stops the startup.
            var appConfig = config
                .GetRequiredSection(DefaultAppConfig.AppConfigSection)
                .Get(appConfigType);

            // Register Configuration Model in DI
            mauiAppBuilder.Services.AddSingleton(appConfigType, appConfig);
                    
        }
        catch (Exception e)
        {
            // Errors are logged, then passed on: without its config the app cannot start.
            Console.WriteLine(e);
            throw;
        }

        return mauiAppBuilder;
    }

    private static Task<System.IO.Stream> OpenAppSettingsAsync() => FileSystem.Current.OpenAppPackageFileAsync("appsettings.json");
}
