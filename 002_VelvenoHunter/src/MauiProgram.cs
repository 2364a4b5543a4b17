using CommunityToolkit.Maui;
using DordeVan.Mobile.Maui.Helpers;
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Helpers;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Presenter.Controls;
using Velveno.Hunter.Presenter.Infrastructure;
using Velveno.Hunter.Repositories;
using Velveno.Hunter.Services;
using Velveno.Hunter.Services.Business;
using Velveno.Hunter.Services.Mobile;
using Velveno.Hunter.Viewmodels;
using Velveno.Hunter.Viewmodels.Pages;
using Velveno.Identity.Api.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp.Views.Maui.Controls.Hosting;
using System.Net.Mime;
using SQLite;
using Microsoft.Maui.LifecycleEvents;
using ZXing.Net.Maui.Controls;

#if ANDROID
using Velveno.Hunter.Handlers;
using Firebase;
using Android.OS;
using Android.App;
using Android.Content;
using Microsoft.Maui.Controls.Handlers.Compatibility;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
#endif

#if IOS
using Firebase.Core;
using Foundation;
using Microsoft.Maui.LifecycleEvents;
#endif
#if IOS
using Microsoft.Maui.Handlers;
#endif

namespace Velveno.Hunter;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        MauiAppBuilder builder = MauiApp.CreateBuilder(true)
           .UseDordeVan<App, AppShell>()
           .RegisterFirebase()
           .UseBarcodeReader()
           .UseQrCode()
           .UseAppConfig<AppConfig>()
           .RegisterFactory()
           .RegisterRepositories()
           .RegisterAppServices()
           .RegisterViews()
           .RegisterViewModels()
           .UseSkiaSharp();

#if ANDROID
        builder.ConfigureMauiHandlers(handlers =>
        {
            handlers.AddHandler<Entry, CustomEntryHandler>();
        });

        RegisterHandlers();
#endif
        var mauiApp = builder.BuildVelvenoApp();

        mauiApp.Services.GetService<ILogService>();

        return mauiApp;
    }

    public static void RegisterHandlers()
    {
        #region Entry

        Microsoft.Maui.Handlers.EntryHandler.Mapper.PrependToMapping("BorderlessEntry", BorderlessEntry);

        #endregion Entry
    }

    #region Services

    public static MauiAppBuilder RegisterAppServices(this MauiAppBuilder mauiAppBuilder)
    {
        mauiAppBuilder.Services.AddSingleton<ILogService, LogService>();
        mauiAppBuilder.Services.AddSingleton<ISynchroClient>(i => (ISynchroClient)i.GetService<SynchroClientFactory>().Create());
        mauiAppBuilder.Services.AddSingleton<IAuthenticateClient>(i => (IAuthenticateClient)i.GetService<AuthenticateClientFactory>().Create());
        mauiAppBuilder.Services.AddSingleton<IUserClient>(i => (IUserClient)i.GetService<UserClientFactory>().Create());
        mauiAppBuilder.Services.AddSingleton<SQLiteAsyncConnection>(i => (SQLiteAsyncConnection)i.GetService<SQLiteFactory>().Create());

        mauiAppBuilder.Services.AddSingleton<AuthenticationService>();

        mauiAppBuilder.Services.AddSingleton<ISynchronizationService, BackgroundSynchro>();

        mauiAppBuilder.Services.AddSingleton<IDateTimeService, DateTimeService>();

        mauiAppBuilder.Services.AddSingleton<IFileManager, FileManager>();

        mauiAppBuilder.Services.AddSingleton<AuthenticateClientFactory>();
        mauiAppBuilder.Services.AddSingleton<UserClientFactory>();
        mauiAppBuilder.Services.AddSingleton<SynchroClientFactory>();

        mauiAppBuilder.Services.AddSingleton<AppStartService>();

        mauiAppBuilder.Services.AddSingleton<TokenDomain>();
        mauiAppBuilder.Services.AddSingleton<AppVersionDomain>();
        mauiAppBuilder.Services.AddSingleton<QuotaDomain>();
        mauiAppBuilder.Services.AddSingleton<PhoneDomain>();
        mauiAppBuilder.Services.AddSingleton<DeclarationService>();
        mauiAppBuilder.Services.AddSingleton<QuotaService>();
        mauiAppBuilder.Services.AddSingleton<CalqueRepository>();
        mauiAppBuilder.Services.AddSingleton<ITaskService, TaskService>();
        mauiAppBuilder.Services.AddSingleton<IShareService, ShareService>();

        // Mobile services
        mauiAppBuilder.Services.AddSingleton<ILocationSettingsHelper, LocationSettingsHelper>();

        // Infrastructure Services
        mauiAppBuilder.Services.AddSingleton<IPopupPageService, PopupPageService>();

        return mauiAppBuilder;
    }

    #endregion Services

    #region Views

    public static MauiAppBuilder RegisterFactory(this MauiAppBuilder mauiAppBuilder)
    {
        mauiAppBuilder.Services.AddSingleton<SynchroClientFactory>();
        mauiAppBuilder.Services.AddSingleton<AuthenticateClientFactory>();
        mauiAppBuilder.Services.AddSingleton<UserClientFactory>();

        mauiAppBuilder.Services.AddSingleton<SQLiteFactory>();

        return mauiAppBuilder;
    }

    public static MauiAppBuilder RegisterViews(this MauiAppBuilder mauiAppBuilder)
    {
        mauiAppBuilder.Services.AddTransient<LoginPage>();
        mauiAppBuilder.Services.AddTransient<NewSeasonPage>();
        mauiAppBuilder.Services.AddTransient<SendPasswordSmsCodePage>();
        mauiAppBuilder.Services.AddTransient<CreateAccountPage>();
        mauiAppBuilder.Services.AddSingleton<TutorialPage>();
        mauiAppBuilder.Services.AddSingleton<HomePage>();
        mauiAppBuilder.Services.AddTransient<CustomPopupPage>();
        mauiAppBuilder.Services.AddTransient<HistoryPage>();
        mauiAppBuilder.Services.AddTransient<HistoryFilterPage>();
        mauiAppBuilder.Services.AddTransient<QuotasPage>();
        mauiAppBuilder.Services.AddTransient<QuotasHelpPage>();
        mauiAppBuilder.Services.AddTransient<SpeciesPage>();
        mauiAppBuilder.Services.AddTransient<HuntingModesPage>();
        mauiAppBuilder.Services.AddTransient<HistoryDetailsPage>();
        mauiAppBuilder.Services.AddTransient<CreateAccountHelpPage>();
        mauiAppBuilder.Services.AddTransient<AccountPage>();
        mauiAppBuilder.Services.AddTransient<AccountPhoneNumberPage>();
        mauiAppBuilder.Services.AddTransient<SamplingInstructionPage>();
        mauiAppBuilder.Services.AddTransient<CameraPage>();
        mauiAppBuilder.Services.AddTransient<DeclarationPage>();
        mauiAppBuilder.Services.AddTransient<ChangePasswordBySmsCodePage>();
        mauiAppBuilder.Services.AddTransient<VerifySmsCodePage>();
        mauiAppBuilder.Services.AddTransient<CheckPasswordPage>();
        mauiAppBuilder.Services.AddTransient<ResultFeedBackPredictionPage>();
        return mauiAppBuilder;
    }

    public static MauiAppBuilder RegisterViewModels(this MauiAppBuilder mauiAppBuilder)
    {
        mauiAppBuilder.Services.AddTransient<LoginViewModel>();
        mauiAppBuilder.Services.AddTransient<NewSeasonViewModel>();
        mauiAppBuilder.Services.AddTransient<SendPasswordSmsCodeViewModel>();
        mauiAppBuilder.Services.AddTransient<CreateAccountViewModel>();
        mauiAppBuilder.Services.AddTransient<TutorialViewModel>();
        mauiAppBuilder.Services.AddSingleton<HomeViewModel>();
        mauiAppBuilder.Services.AddTransient<CustomPopupViewModel>();
        mauiAppBuilder.Services.AddTransient<HistoryViewModel>();
        mauiAppBuilder.Services.AddTransient<HistoryFilterViewModel>();
        mauiAppBuilder.Services.AddTransient<QuotasViewModel>();
        mauiAppBuilder.Services.AddTransient<QuotasHelpViewModel>();
        mauiAppBuilder.Services.AddTransient<SpeciesViewModel>();
        mauiAppBuilder.Services.AddTransient<HuntingModesViewModel>();
        mauiAppBuilder.Services.AddTransient<HistoryDetailsViewModel>();
        mauiAppBuilder.Services.AddTransient<CreateAccountHelpViewModel>();
        mauiAppBuilder.Services.AddTransient<AccountViewModel>();
        mauiAppBuilder.Services.AddTransient<AccountPhoneNumberViewModel>();
        mauiAppBuilder.Services.AddTransient<SamplingInstructionViewModel>();
        mauiAppBuilder.Services.AddTransient<CameraViewModel>();
        mauiAppBuilder.Services.AddTransient<DeclarationViewModel>();
        mauiAppBuilder.Services.AddSingleton<ChangePasswordBySmsCodeViewModel>();
        mauiAppBuilder.Services.AddTransient<VerifySmsCodeViewModel>();
        mauiAppBuilder.Services.AddSingleton<MenuViewModel>();
        mauiAppBuilder.Services.AddTransient<CheckPasswordViewModel>();
        mauiAppBuilder.Services.AddTransient<ResultFeedBackPredictionViewModel>();
        return mauiAppBuilder;
    }

    public static MauiAppBuilder RegisterRepositories(this MauiAppBuilder mauiAppBuilder)
    {
        mauiAppBuilder.Services.AddSingleton<SpeciesRepository>();
        mauiAppBuilder.Services.AddSingleton<QuotaRepository>();
        mauiAppBuilder.Services.AddSingleton<DeclarationRepository>();
        mauiAppBuilder.Services.AddSingleton<DeviceRepository>();
        mauiAppBuilder.Services.AddSingleton<ReferencialRepository>();

        return mauiAppBuilder;
    }

    #endregion Views

    #region External

    private static MauiAppBuilder RegisterFirebase(this MauiAppBuilder builder)
    {
        builder.ConfigureLifecycleEvents(events =>
        {
#if ANDROID
            events.AddAndroid(android => android
                .OnCreate((activity, bundle) =>
                {
                    FirebaseApp.InitializeApp(activity);
                }));
#elif IOS
            events.AddiOS(iOS => iOS.FinishedLaunching((app, data) =>
            {
                FirebaseApp.Configure();
                return true;
            }));
#endif
        });

        return builder;
    }

    #endregion External

    #region Handlers

    public static void BorderlessEntry(Microsoft.Maui.Handlers.IEntryHandler handler, Microsoft.Maui.IEntry view)
    {
#if __ANDROID__
        handler.PlatformView.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Microsoft.Maui.Graphics.Colors.Transparent.ToAndroid());
#elif __IOS__
        handler.PlatformView.BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent.ToPlatform();
        handler.PlatformView.BorderStyle = UIKit.UITextBorderStyle.None;
#endif
    }

    #endregion Handlers
}
