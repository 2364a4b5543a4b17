/*
 * Backs the side menu. It shows the stored first name, last name and app version, and offers
 * commands to close the menu, disconnect, open the account and tutorial pages, and open the FAQ
 * and terms links in the browser. The account and tutorial commands close the menu before
 * navigating. Any string message on the default WeakReferenceMessenger refreshes the displayed
 * name and version.
 */
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Presenter.PageParameters;
using Velveno.Hunter.Services;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using Velveno.Hunter.Services.Business;
using Velveno.Hunter.Infrastructure;
using Microsoft.Maui.ApplicationModel;
using System;

namespace Velveno.Hunter.Viewmodels
{
    public class MenuViewModel : HunterPageViewModelBase
    {
        private readonly ILogService logService;
        private readonly AuthenticationService authenticationService;
        private readonly INavigationService navigationService;
        private readonly ISynchronizationService backgroundSynchro;
        private readonly IPopupService popupService;

        /// <summary>
        /// These are read from Preferences on every get, with "Name" and "FirstName" as fallbacks;
        /// the UI re-reads them only when PropertyChanged is raised, which HandlesUpdateMessage
        /// does.
        /// </summary>
        public string LastName => Microsoft.Maui.Storage.Preferences.Get("last_name", "Name");
        public string FirstName => Microsoft.Maui.Storage.Preferences.Get("first_name", "FirstName");
        public string Version => VersionTracking.CurrentVersion;

        /// <summary>
        /// Each get builds a new command; Account and Tutorial go through the base class's
        /// GetSafeCommand, and the others are plain commands.
        /// </summary>
        public IRelayCommand CloseMenuCommand => new RelayCommand(CloseMenu);
        public IAsyncRelayCommand DisconnectCommand => new AsyncRelayCommand(DisconnectAsync);
        public IAsyncRelayCommand AccountCommand => GetSafeCommand(AccountAsync);
        public IAsyncRelayCommand TutorialCommand => GetSafeCommand(TutorialAsync);
        public IAsyncRelayCommand FaqCommand => new AsyncRelayCommand(FaqAsync);
        public IAsyncRelayCommand CguCommand => new AsyncRelayCommand(CguAsync);

        public HomeViewModel HomeViewModel { get; set; }

        public MenuViewModel(ILogService logService,
            INavigationService navigationService,
            AuthenticationService authenticationService,
            ISynchronizationService backgroundSynchro,
            IPopupService popupService)
        {
            this.logService = logService;
            this.navigationService = navigationService;
            // This registers for every string message on the default messenger, which keeps only a
            // weak reference to this view model.
            WeakReferenceMessenger.Default.Register<string>(this, HandlesUpdateMessage);
            this.authenticationService = authenticationService;
            this.backgroundSynchro = backgroundSynchro;
            this.popupService = popupService;
        }

        void CloseMenu()
        {
            navigationService.ShowMenu(false);
        }

        async Task DisconnectAsync()
        {
            // Network access is required. No synchronization runs before the disconnect here; if
            // the disconnect or the navigation throws, the error is only logged.
            if (!DordeVan.Mobile.Maui.Helpers.ConnectivityServiceExtension.HasInternetAccess(Connectivity.Current))
            {
                await popupService.InfoPopup($"{Strings.internet_access_error} {Strings.disconnect_popup_internet_recquired} {Strings.internet_access_retry}");
                return;
            }

            try
            {
                await authenticationService.DisconnectAsync();
                await navigationService.Start<LoginPage>();
            }
            catch (System.Exception ex)
            {
                logService.TrackError(ex);
            }
        }

        async Task AccountAsync()
        {
            navigationService.ShowMenu(false);
            await navigationService.NavigateToAsync<AccountPage>(true);
        }

        async Task TutorialAsync()
        {
            navigationService.ShowMenu(false);
            // The tutorial is opened with IsCreation set to false.
            await navigationService.NavigateToAsync<TutorialPage, Presenter.PageParameters.TutorialPageParameter>(new Presenter.PageParameters.TutorialPageParameter() { IsCreation = false }, true);
        }

        Task FaqAsync()
        {
            return Browser.OpenAsync(Strings.faq_link);
        }

        Task CguAsync()
        {
            return Browser.OpenAsync(Strings.cgu_link);
        }

        /// <summary>
        /// The message content is ignored; every message raises change notifications for all three
        /// displayed values.
        /// </summary>
        void HandlesUpdateMessage(object recipient, string message)
        {
            OnPropertyChanged(nameof(FirstName));
            OnPropertyChanged(nameof(LastName));
            OnPropertyChanged(nameof(Version));
        }
    }
}
