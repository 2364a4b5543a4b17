/*
 * Drives the home screen: it shows the last synchronization time, opens the declaration, history
 * and quotas pages, and raises once-per-season popups. Seasons run from July to June and are
 * written as "start-end" year strings. InitAsync compares the current season with a value in
 * secure storage to show the new-season popup. DeclarationAsync compares it with a value in
 * Preferences to require an acknowledgement before the first declaration of the season. Once
 * RegisterEvent has attached the handler, each completed synchronization refreshes the time label
 * and may show an app update popup.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Helpers;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Presenter.Controls;
using Velveno.Hunter.Presenter.PageParameters;
using Velveno.Hunter.Repositories;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using System;
using System.Threading.Tasks;
using static Velveno.Hunter.Domain.AppVersionDomain;

namespace Velveno.Hunter.Viewmodels
{
    public partial class HomeViewModel : HunterPageViewModelBase
    {
        private readonly DeclarationService declarationService;
        private readonly INavigationService navigationService;
        private readonly ISynchroClient synchroClient;
        private readonly AppVersionDomain appVersionDomain;
        private readonly DeviceRepository deviceRepository;

        [ObservableProperty]
        private DateTime updateDate;

        [ObservableProperty]
        private bool isUpdateDateVisible;

        [ObservableProperty]
        private bool isOpen;

        public ISynchronizationService Synchro { get; }
        public MenuViewModel MenuViewModel { get; }
        public IAsyncRelayCommand AcknowledgeCommand => new AsyncRelayCommand(AcknowledgeAsync);
        public IRelayCommand MenuCommand => new RelayCommand(ShowMenu);
        public IAsyncRelayCommand DeclarationCommand => GetSafeCommand(DeclarationAsync);
        public IAsyncRelayCommand HistoryCommand => GetSafeCommand(HistoryAsync);
        public IAsyncRelayCommand QuotasCommand => GetSafeCommand(QuotasAsync);

        public HomeViewModel(
            ISynchronizationService backgroundSynchro,
            DeclarationService declarationService,
            MenuViewModel menuViewModel,
            INavigationService navigationService,
            ISynchroClient synchroClient,
            AppVersionDomain appVersionDomain,
            DeviceRepository deviceRepository)
        {
            this.declarationService = declarationService;
            this.navigationService = navigationService;
            this.synchroClient = synchroClient;
            this.MenuViewModel = menuViewModel;
            MenuViewModel.HomeViewModel = this;
            Synchro = backgroundSynchro;
            this.appVersionDomain = appVersionDomain;
            this.deviceRepository = deviceRepository;
        }

        public override async Task InitAsync()
        {
            this.IsLoading = true;

            await GetLastSyncDateAsync();

            string lastSeasonExecuted = await SecureStorageHelper.GetSecuredString("lastSeasonExecuted");

            string currentSeason = GetReference();

            // A missing or older stored season means this is the first launch of a new season. The
            // new value is stored before the popup, so later launches in the same season skip it.
            // Loading is switched off first so the popup is not shown under the busy state.
            // ShowPopup is not awaited, so initialization continues to the permission check.
            if (lastSeasonExecuted != currentSeason)
            {

                await SecureStorage.SetAsync("lastSeasonExecuted", GetReference());

                this.IsLoading = false;
                navigationService.ShowPopup<NewSeasonPage>(null);

            }

            this.IsLoading = false;

            await CheckOrRequestNotificationPermission();
        }

        /// <summary>
        /// Returns whether notifications are allowed and whether the user must be sent to the
        /// system settings. The iOS Denied case must stay above the general Denied case, because a
        /// switch takes the first case that matches. On other platforms a denial triggers a new
        /// system request.
        /// </summary>
        private async Task<(bool granted, bool shouldOpenSettings)> CheckOrRequestNotificationPermission()
        {
            PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.PostNotifications>();

            switch (status)
            {
                case PermissionStatus.Granted:
                    // Permission déjà accordée
                    return (true, false);

                case PermissionStatus.Denied when Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS:
                    // L'utilisateur l'a refusée — on doit renvoyer vers Réglages
                    return (false, true);

                case PermissionStatus.Denied:
                    // Android 13+ : on redemande la permission
                    Permissions.ShouldShowRationale<Permissions.PostNotifications>();
                    status = await Permissions.RequestAsync<Permissions.PostNotifications>();
                    return (status == PermissionStatus.Granted, false);

                case PermissionStatus.Unknown:
                case PermissionStatus.Restricted:
                case PermissionStatus.Limited:
                    // État inconnu, restreint ou limité → on lance la demande système
                    status = await Permissions.RequestAsync<Permissions.PostNotifications>();
                    return (status == PermissionStatus.Granted, false);

                // Any status not listed, such as Disabled, counts as not granted and no prompt is
                // shown.
                default:
                    return (false, false);
            }
        }

        /// <summary>
        /// RegisterEvent and UnRegisterEvent must be paired. Each extra registration adds another
        /// subscription, and the handler then runs once per subscription.
        /// </summary>
        public override void RegisterEvent()
        {
            Synchro.SynchronizationCompleted += OnSynchronizationCompleted;
        }

        public override void UnRegisterEvent()
        {
            Synchro.SynchronizationCompleted -= OnSynchronizationCompleted;
        }


        /// <summary>
        /// The label takes the current local time rather than the value stored in the device
        /// repository. An available update is not shown while another popup is displayed, so popups
        /// never stack. Otherwise the update popup is created and shown on the main thread. When
        /// Infos is null, a null message is passed on.
        /// </summary>
        private async void OnSynchronizationCompleted(object sender, EventArgs e)
        {
            UpdateLastSynchroLabel(DateTime.Now);

            UpdateVersionInfo updateInfo = await appVersionDomain.CheckAppVersion();
            if (updateInfo.Available)
            {
                if (navigationService.IsPopupDisplayed())
                {
                    return;
                }

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    this.navigationService.ShowPopup<CustomPopupPage>(new CustomPopupPage(this.appVersionDomain.GetCustomPopupViewModel(updateInfo.Infos?.Message, updateInfo.IsMandatory)));
                });
            }
        }

        /// <summary>
        /// Records the current season so DeclarationAsync skips the popup until the season changes.
        /// From January to June the season is last year and this year; from July it is this year
        /// and next. The method then continues to species selection like a normal declaration.
        /// </summary>
        private async Task AcknowledgeAsync()
        {
            var now = DateTime.Now;
            int year = now.Year;
            string season = now.Month < 7 ? $"{year - 1}-{year}" : $"{year}-{year + 1}";

            Preferences.Set("season_of_last_declaration", season);

            await HandleSpeciesNavigation();
        }

        /// <summary>
        /// Clears the shared declaration state on DeclarationService, then opens the species page
        /// in New mode.
        /// </summary>
        private Task HandleSpeciesNavigation()
        {
            declarationService.ResetPublicProperties();
            return navigationService.NavigateToAsync<SpeciesPage, SpeciesPageParameters>(new SpeciesPageParameters { Mode = MasterDetailMode.New }, true);
        }

        private void ShowMenu()
        {
            navigationService.ShowMenu(true);
        }

        private Task DeclarationAsync()
        {
            var now = DateTime.Now;
            int year = now.Year;
            string currentSeason = now.Month < 7 ? $"{year - 1}-{year}" : $"{year}-{year + 1}";
            string lastDeclarationSeason = Preferences.Get("season_of_last_declaration", null);

            // A missing value and a value from an earlier season both count as the first
            // declaration. The popup cannot be dismissed, so the only way forward is its button,
            // which runs AcknowledgeCommand. This method returns at once without navigating.
            bool isFirstDeclarationOfSeason = string.IsNullOrEmpty(lastDeclarationSeason) || lastDeclarationSeason != currentSeason;
            if (isFirstDeclarationOfSeason)
            {
                navigationService.ShowPopup(new CustomPopupPage(new CustomPopupViewModel()
                {
                    Logo = "paper.png",
                    Title = Strings.common_label_declare_a_sample,
                    SubTitle = Strings.declaration_popup_page_label_subtitle,
                    Message = Strings.declaration_popup_page_label_message,
                    RightyButtonText = Strings.declaration_popup_page_button_acknowledge,
                    RightyButtonCommand = AcknowledgeCommand,
                    CanBeDismiss = false
                }));
                return Task.CompletedTask;
            }
            // Sinon, continuer normalement
            return HandleSpeciesNavigation();
        }

        private Task HistoryAsync()
        {
            return navigationService.NavigateToAsync<HistoryPage>(true);
        }

        private Task QuotasAsync()
        {
            return navigationService.NavigateToAsync<QuotasPage>(true);
        }

        public override async Task Resume()
        {
            // On resume, the last sync time is read again from the device repository.
            await GetLastSyncDateAsync();
        }

        private async Task GetLastSyncDateAsync()
        {
            // When no device record exists for the client's DeviceId, the label stays hidden.
            var deviceInformation = await deviceRepository.GetDeviceInformation(synchroClient.DeviceId);

            if (deviceInformation != null)
            {
                this.UpdateLastSynchroLabel(deviceInformation.LastSynchro);
            }
        }

        /// <summary>
        /// The label only ever goes from hidden to visible here, never back.
        /// </summary>
        public void UpdateLastSynchroLabel(DateTime lastSynchro)
        {
            UpdateDate = lastSynchro;
            if (!IsUpdateDateVisible)
            {
                this.IsUpdateDateVisible = true;
            }
        }

        /// <summary>
        /// Same season rule as AcknowledgeAsync and DeclarationAsync, written as month greater than
        /// 6. Months 7 to 12 start a season in the current year; months 1 to 6 belong to the season
        /// that began the previous year.
        /// </summary>
        private string GetReference()
        {
            var now = DateTime.Now;
            if (now.Month > 6)
            {
                return $"{now.Year}-{now.Year + 1}";
            }

            return $"{now.Year - 1}-{now.Year}";
        }
    }
}
