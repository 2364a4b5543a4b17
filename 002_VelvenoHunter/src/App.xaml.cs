/*
 * At startup it starts crash logging with a key from the AppConfig section, tags the log with a
 * stored hunter id, sets the default thread culture from the UI culture, then blocks on silent
 * authentication to pick the first page. It also subscribes to PushNotification messages; for a
 * user still connected, it opens the history details of the declaration whose id is kept in
 * preferences. Sleep stops background synchronization. Resume either restarts it or, when the user
 * is no longer connected, runs one blocking sync before showing the login page.
 */
using CommunityToolkit.Mvvm.Messaging;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Models;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Services;
using Velveno.Hunter.Services.Business;
using Velveno.Hunter.Services.Mobile;
using Velveno.Hunter.Viewmodels;
using Microsoft.Extensions.Configuration;
using System.Globalization;

namespace Velveno.Hunter
{
    public partial class App : Application
    {
        const string GU_KEY = "id_gu";

        private readonly ILogService logService;
        private readonly AppVersionDomain appVersionDomain;
        private readonly ISynchronizationService backgroundSynchro;
        private readonly INavigationService navigationService;
        private readonly AuthenticationService authenticationService;
        private readonly QuotaService quotaService;
        private readonly AppStartService appStartService;
        private readonly DeclarationService declarationService;

        public App(
            ILogService logService,
            ISynchronizationService backgroundSynchro,
            INavigationService navigationService,
            IConfiguration configuration,
            AppVersionDomain appVersionDomain,
            AuthenticationService authenticationService,
            QuotaService quotaService,
            AppStartService appStartService,
            DeclarationService declarationService)
        {
            InitializeComponent();
            this.logService = logService;
            this.backgroundSynchro = backgroundSynchro;
            this.navigationService = navigationService;
            this.appVersionDomain = appVersionDomain;
            this.authenticationService = authenticationService;
            this.quotaService = quotaService;
            this.appStartService = appStartService;
            this.declarationService = declarationService;

            // GetRequiredSection throws when the AppConfig section is missing, so startup fails
            // before logging starts.
            var appConfig = configuration.GetRequiredSection(nameof(AppConfig)).Get<AppConfig>();
            logService.Start(appConfig.CrashReportKey);
            // An empty default means a missing preference leaves the log without a user id.
            var hunterId = Preferences.Get(GU_KEY, string.Empty);
			if(!string.IsNullOrEmpty(hunterId))
			    logService.SetUserId(hunterId);

            // Establecer el CurrentCulture
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(CultureInfo.CurrentUICulture.ToString());
            // Resource strings then resolve in the same culture as new threads.
            Strings.Culture = CultureInfo.DefaultThreadCurrentCulture;

            // The first page depends on this status, so the constructor blocks until silent
            // authentication returns.
            var authTask = Task.Run(authenticationService.SilentAuthentication);
            authTask.Wait();
            var authStatus = authTask.Result;

            switch (authStatus)
            {
                // Only a connected user reaches HomePage; any status other than NotConnected goes
                // to LoginPage through the start service instead of plain navigation.
                case AuthStatus.Connected:
                    appStartService.EnterIntoTheApp<HomePage>(true);
                    break;
                case AuthStatus.NotConnected:
                    navigationService.Start<LoginPage>();
                    break;
                default:
                    appStartService.EnterIntoTheApp<LoginPage>(false);
                    break;
            }

            // The handler awaits the connection check itself, so a notification received after
            // logout opens nothing.
            WeakReferenceMessenger.Default.Register<PushNotification>(this, async (r, m) =>
            {
                var authStatus = await authenticationService.UserStillConnected();

                if (authStatus == AuthStatus.Connected)
                {
                    // A value such as "42" gives take id 42; "abc" or an empty value gives null
                    // instead of throwing.
                    int? takeId = int.TryParse(m.Value, out int parsedValue) ? parsedValue : null;

                    await HistoryDetailsAsync(takeId);
                }
            });
        }

        /// <summary>
        /// Synchronization runs in the background without being awaited, so the page starts at once
        /// and does not wait for it.
        /// </summary>
        void LaunchFirstPage<TPage>() where TPage : Page
        {
            // Synchronization at first
            _ = Task.Run(async () =>
            {
                var needToFreshAll = await backgroundSynchro.SynchroAsync(false);
                // A sync that reports a full refresh is needed skips the firstLogin reset and both
                // quota calls.
                if (needToFreshAll)
                    return;

                // Disable the 'first login' preference

                Preferences.Set("firstLogin", false);

                // The limit is updated before the quota is cleared; both wait for the sync above
                // to finish.
                await quotaService.UpdateLimit();
                await quotaService.ClearQuota();
            });

            // and then launch starting page.
            navigationService.Start<TPage>();
        }

        /// <summary>
        /// Blocks the calling thread until the sync task completes, so it runs before any
        /// navigation that follows.
        /// </summary>
        void RunLastChanceSync()

        {
            // Launch a last synchro before being potentially kicked to the login page
            // We wait until finished by sync method blocking.
            Task.Run(() => backgroundSynchro.SynchroAsync(false)).Wait();
        }

        private async Task HistoryDetailsAsync(int? idTake)
        {
            // A missing or non-Guid declaration id ends the method without navigating.
            var declarationId = Preferences.Get("declarationId", null);

            if (declarationId == null)
            {
                return;
            }

            if (!Guid.TryParse(declarationId, out var declarationGuid))
            {
                return;
            }

            var declaration = await declarationService.GetDeclarationDetailAsync(declarationGuid);

            // Counts are filled only when the declaration has samples. For states Ready, Evaluated
            // and Pending, finished is 2 and evaluated is 1, since evaluated ones count in both.
            if (declaration != null && declaration.SampleCount > 0)
            {
                var details = await declarationService.GetDetails(declarationGuid);

                declaration.IdTakeTarget = idTake;
                declaration.HasIaDetails = details.Any();
                declaration.CurrentIaFinishedCount = details.Count(dd => dd.State == "IaResultsReady" || dd.State == "IaResultsEvaluated");
                declaration.CurrentIaEvaluatedCount = details.Count(dd => dd.State == "IaResultsEvaluated");
            }

            // A declaration with no samples still opens, but without a take target or counts.
            if (declaration != null)
            {
                await navigationService.NavigateToSpecificPath<HistoryDetailsPage, HistoryDeclarationViewModel>("HomePage/HistoryPage/HistoryDetailsPage", declaration, true);
            }
        }

        protected override void OnSleep()
        {
            // Resume restarts this service only for a connected user.
            backgroundSynchro.StopService();
        }

        protected override async void OnResume()
        {
            base.OnResume();

            // Don't use AppShell if we are still using NavigationPage.
            if (!navigationService.IsShell)
                return;

            // A disconnected user gets one last blocking sync before the login page, and the
            // service is not restarted.
            if (await authenticationService.UserStillConnected() != AuthStatus.Connected)
            {
                RunLastChanceSync();
                await navigationService.Start<LoginPage>();
            }
            else
            {
                backgroundSynchro.StartService();
            }
        }
    }
}
