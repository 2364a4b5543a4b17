/*
 * Drives the login screen. InitAsync restores the saved login and birthday from secure storage,
 * clears them when the hunting season (which starts in July) has changed since the last login, and
 * shows the new-season popup once per season. ConnectAsync checks connectivity and the fields,
 * then calls AuthenticationService and, depending on the result, enters the app, shows an error or
 * offers account creation. Entering the app starts background synchronization in a task that is
 * not awaited and navigates at once. RegisterEvent and UnRegisterEvent attach the handler that
 * checks for a new app version after each synchronization.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Helpers;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Helpers;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Presenter.Controls;
using Velveno.Hunter.Presenter.PageParameters;
using Velveno.Hunter.Services;
using Velveno.Hunter.Services.Business;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using System;
using System.Globalization;
using System.Threading.Tasks;
using ZXing;

namespace Velveno.Hunter.Viewmodels
{
    public partial class LoginViewModel : HunterPageViewModelBase
    {
        [ObservableProperty]
        string login;
        [ObservableProperty]
        DateTime birthDayDate;
        [ObservableProperty]
        string password;
        [ObservableProperty]
        bool isCreateAccountVisible;
        [ObservableProperty]
        bool isDisconnectButton;
        public ILogService LogService => logService;
        /// <summary>
        /// Both start as true so no field is marked invalid before the first attempt; ConnectAsync
        /// sets them back to true before each validation.
        /// </summary>
        [ObservableProperty]
        bool isLoginValid = true;
        [ObservableProperty]
        bool isPasswordValid = true;
        private readonly ILogService logService;
        private readonly IPopupService popupService;
        private readonly AuthenticationService authenticationService;
        private readonly INavigationService navigationService;
        private readonly IDateTimeService dateTimeService;
        private readonly ISynchronizationService backgroundSynchro;
        private readonly QuotaService quotaService;
        private readonly AppVersionDomain appVersionDomain;

        public LoginViewModel(ILogService logService,
            IPopupService popupService,
            INavigationService navigationService,
            IDateTimeService dateTimeService,
            ISynchronizationService backgroundSynchro,
            AuthenticationService authenticationService,
            QuotaService quotaService,
            AppVersionDomain appVersionDomain)
        {
            this.logService = logService;
            this.popupService = popupService;
            this.navigationService = navigationService;
            this.dateTimeService = dateTimeService;
            this.backgroundSynchro = backgroundSynchro;
            this.authenticationService = authenticationService;
            this.quotaService = quotaService;
            this.appVersionDomain = appVersionDomain;
        }

        /// <summary>
        /// Each read of these properties builds a new command, so a binding keeps whichever
        /// instance it got when it read the property; ConnectCommand can always execute.
        /// </summary>
        public IAsyncRelayCommand ConnectCommand => new AsyncRelayCommand(ConnectAsync, () => true);
        public IAsyncRelayCommand LostPasswordCommand => new AsyncRelayCommand(LostPasswordAsync);
        public IAsyncRelayCommand CreateAccountCommand => new AsyncRelayCommand(CreateAccountAsync);
        public IAsyncRelayCommand DisconnectCommand => new AsyncRelayCommand(DisconnectAsync);
        public IAsyncRelayCommand CguCommand => new AsyncRelayCommand(CguAsync);
        public IAsyncRelayCommand FaqCommand => new AsyncRelayCommand(FaqAsync);

        private Task CguAsync()
        {
            return Browser.OpenAsync(Strings.cgu_link);
        }

        private Task FaqAsync()
        {
            return Browser.OpenAsync(Strings.faq_link);
        }

        private async Task DisconnectAsync()
        {
            // Network access is required because both the final synchronization and the server
            // disconnect run here.
            if (!DordeVan.Mobile.Maui.Helpers.ConnectivityServiceExtension.HasInternetAccess(Connectivity.Current))
            {
                await popupService.InfoPopup($"{Strings.internet_access_error} {Strings.disconnect_popup_internet_recquired} {Strings.internet_access_retry}");
                return;
            }

            try
            {
                // Pending data is synchronized, with the first-login flag false, before the
                // session is closed; if either call throws, the catch only logs, and the buttons
                // and fields keep their signed-in state.
                await backgroundSynchro.SynchroAsync(false);
                await authenticationService.DisconnectAsync();

                IsDisconnectButton = false;
                IsCreateAccountVisible = true;

                Login = null;
                // This is the same default birthday that InitAsync uses when none is stored.
                BirthDayDate = new DateTime(1985, 1, 1);
                Password = null;
            }
            catch (Exception ex)
            {
                logService.TrackError(ex);
            }
        }

        private async Task CreateAccountAsync()
        {
            if (!DordeVan.Mobile.Maui.Helpers.ConnectivityServiceExtension.HasInternetAccess(Connectivity.Current))
            {
                await popupService.InfoPopup($"{Strings.internet_access_error} {Strings.create_account_popup_internet_recquired} {Strings.internet_access_retry}");
                return;
            }

            await navigationService.NavigateToAsync<CreateAccountPage>(false);
        }

        private async Task LostPasswordAsync()
        {
            if (!DordeVan.Mobile.Maui.Helpers.ConnectivityServiceExtension.HasInternetAccess(Connectivity.Current))
            {
                await popupService.InfoPopup($"{Strings.internet_access_error} {Strings.lost_password_popup_internet_recquired} {Strings.internet_access_retry}");
                return;
            }

            await navigationService.NavigateToAsync<SendPasswordSmsCodePage>(false);
        }

        public override async Task InitAsync()
        {
            // The birthday is stored as "dd/MM/yyyy" text; ParseExact with a null provider uses
            // the current culture and throws if the stored text has another shape. The password is
            // never restored and must be typed each time.
            Login = await Velveno.Hunter.Helpers.SecureStorageHelper.GetSecuredString("login");
            var birthDate = await Velveno.Hunter.Helpers.SecureStorageHelper.GetSecuredString("birthday");
            BirthDayDate = birthDate == null ? new DateTime(1985, 1, 1) : DateTime.ParseExact(birthDate, "dd/MM/yyyy", null);
            Password = null;
            if (!string.IsNullOrEmpty(Login))
                IsDisconnectButton = true;
            else
                IsCreateAccountVisible = true;

            var curentDatetime = dateTimeService.GetDateTime();
            // A date in July or later belongs to that year's season, earlier dates to the previous
            // year's. Example: now March 2025 gives 2024; a last_login in August 2024 also gives
            // 2024, so nothing changes; a last_login in May 2024 gives 2023, so the login and
            // birthday are cleared from the form. Secure storage itself is not written here.
            var lastLogin = await Microsoft.Maui.Storage.SecureStorage.GetAsync("last_login");
            if (!string.IsNullOrEmpty(lastLogin))
            {
                var oldDate = DateTime.Parse(lastLogin, CultureInfo.InvariantCulture);
                if ((curentDatetime.Month >= 7 ? curentDatetime.Year : curentDatetime.Year - 1) >
                    (oldDate.Month >= 7 ? oldDate.Year : oldDate.Year - 1))
                {
                    Login = null;
                    BirthDayDate = new DateTime(1985, 1, 1);
                    IsDisconnectButton = false;
                    IsCreateAccountVisible = true;
                }
            }

            // A missing or different stored label counts as a new season; the new label is saved
            // before the popup is shown, so the popup appears once per season, after a 500 ms
            // delay.
            if(await Velveno.Hunter.Helpers.SecureStorageHelper.GetSecuredString("lastSeasonExecuted") != GetReference())
            {
                await SecureStorage.SetAsync("lastSeasonExecuted", GetReference());
                await Task.Delay(500);
                navigationService.ShowPopup<NewSeasonPage>();
            }
        }

        /// <summary>
        /// Builds a "start-end" season label with the same July split. It reads DateTime.Now
        /// directly rather than dateTimeService. Example: October 2024 and February 2025 both give
        /// "2024-2025".
        /// </summary>
        private string GetReference()
        {
            var now = DateTime.Now;
            var range = now.Month > 6 ? $"{now.Year}-{now.Year + 1}" : $"{now.Year - 1}-{now.Year}";
            return range;
        }

        async Task ConnectAsync()
        {
            IsLoading = true;
            var storedPassword = await Velveno.Hunter.Helpers.SecureStorageHelper.GetSecuredString("password");
            // Login without network is allowed when a password is already stored; the popup
            // appears only when there is no network and nothing is stored, prefixed with the
            // current NetworkAccess value.
            if (!DordeVan.Mobile.Maui.Helpers.ConnectivityServiceExtension.HasInternetAccess(Connectivity.Current) && string.IsNullOrEmpty(storedPassword))
            {
                await popupService.InfoPopup($"{Connectivity.Current.NetworkAccess.ToString()} {Strings.internet_access_error} {Strings.login_popup_internet_recquired} {Strings.internet_access_retry}");
                IsLoading = false;
                return;
            }

            // The checks run in order (empty fields, login format, password format); the first
            // failure shows its one popup, clears IsLoading and stops.
            IsLoginValid = true;
            IsPasswordValid = true;
            if (await AreFieldsEmptyAsync()) { IsLoading = false; return; }
            if (await IsLoginNotValidAsync()) { IsLoading = false; return; }
            if (await IsPasswordNotValidAsync()) { IsLoading = false; return; }

            // IsLoading is cleared before any popup or navigation below. Results not listed in the
            // switch do nothing.
            var connectionResult = await authenticationService.AuthenticateAsync(login, BirthDayDate, password);
            IsLoading = false;
            switch (connectionResult)
            {
                case AuthentificationResult.Authenticate:
                    await popupService.Popup("Information", Strings.login_popup_login_message, "Ok");
                    await EnterIntoTheApp<HomePage>();
                    break;

                // A new user goes straight to TutorialPage without the information popup.
                case AuthentificationResult.NewUser:
                    await EnterIntoTheApp<TutorialPage>();
                    break;

                case AuthentificationResult.ExpiredLicence:
                    await popupService.ErrorPopup(Strings.authentication_expired_license_error_popup_message);
                    break;

                case AuthentificationResult.UserNotExist:
                    await AskUserForAccountCreation();
                    break;

                case AuthentificationResult.Error:
                    await popupService.ErrorPopup(Strings.login_error_login_password);
                    break;

                case AuthentificationResult.OfflineError:
                    await popupService.ErrorPopup(Strings.login_error_light_authentication_password);
                    break;

                case AuthentificationResult.UnknownError:
                    await popupService.ErrorPopup(Strings.popup_error_title);
                    break;
            }
        }

        async Task EnterIntoTheApp<TPage>() where TPage : Page
        {
            // "firstLogin" stays true until a synchronization succeeds, so the first full sync is
            // repeated after a failure.
            bool firstlogin = Preferences.Get("firstLogin", true);

            backgroundSynchro?.StartService();

            // The synchronization runs without being awaited so navigation is not held up; the
            // quota limit update and quota clearing happen only after a sync succeeds.
            Task.Run(async () =>
            {
                // firstlogin was read before Task.Run, so this synchronization uses the flag's
                // value from the moment the user entered the app.
                var synchroSucceeded = await backgroundSynchro.SynchroAsync(firstlogin);
                if (!synchroSucceeded)
                    return;

                Preferences.Set("firstLogin", false);
                await quotaService.UpdateLimit();
                await quotaService.ClearQuota();
                return;
            });

            // Navigation happens immediately, while the synchronization may still be running.
            await navigationService.NavigateToAsync<TPage>(true);
        }

        /// <summary>
        /// Registration and unregistration must be paired; registering twice without unregistering
        /// makes the handler run twice per synchronization.
        /// </summary>
        public override void RegisterEvent()
        {
            backgroundSynchro.SynchronizationCompleted += OnSynchronizationCompleted;
        }

        public override void UnRegisterEvent()
        {
            backgroundSynchro.SynchronizationCompleted -= OnSynchronizationCompleted;
        }

        /// <summary>
        /// After each synchronization, this asks appVersionDomain whether a newer version is
        /// available and shows CustomPopupPage with its message and mandatory flag unless another
        /// popup is displayed; when Infos is null, a null message is passed.
        /// </summary>
        private async void OnSynchronizationCompleted(object sender, EventArgs e)
        {
            var response = await appVersionDomain.CheckAppVersion();
            if (response.Available)
            {
                if (!navigationService.IsPopupDisplayed())
                {
                    // The page is created and shown on the UI thread, whatever thread raised the
                    // event.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        navigationService.ShowPopup<CustomPopupPage>(new CustomPopupPage(appVersionDomain.GetCustomPopupViewModel(response.Infos?.Message, response.IsMandatory)));
                    });
                }
            }
        }

        async Task AskUserForAccountCreation()
        {
            // On "yes", the typed login, the birthday (in the same "dd/MM/yyyy" form used in
            // storage) and the password are passed on to prefill CreateAccountPage.
            if (await popupService.QuestionPopup(Strings.login_question_popup_subject, Strings.login_question_popup_question, Strings.common_yes, Strings.common_no))
                await navigationService.NavigateToAsync<CreateAccountPage, CreateAccountParameter>(new CreateAccountParameter() { Login = Login, Birthday = BirthDayDate.ToString("dd/MM/yyyy"), Password = Password }, false);
        }

        async Task<bool> AreFieldsEmptyAsync()
        {
            // Each empty field is flagged on its own, so both can be marked at once, and a single
            // popup is shown either way.
            if (string.IsNullOrEmpty(Login) || string.IsNullOrEmpty(Password))
            {
                IsLoginValid = !string.IsNullOrEmpty(Login);
                IsPasswordValid = !string.IsNullOrEmpty(Password);
                await popupService.ErrorPopup(Strings.login_error_empty_fields);
                return true;
            }
            return false;
        }

        async Task<bool> IsPasswordNotValidAsync()
        {
            // The format rules live in ValidationHelper; this method only flags the field and
            // shows the popup.
            if (ValidationHelper.PasswordIsNotValid(Password))
            {
                IsPasswordValid = false;
                await popupService.ErrorPopup(Strings.login_error_password);
                return true;
            }
            return false;
        }

        async Task<bool> IsLoginNotValidAsync()
        {
            if (ValidationHelper.LoginIsNotValid(Login))
            {
                IsLoginValid = false;
                await popupService.ErrorPopup(Strings.login_error_login);
                return true;
            }
            return false;
        }
    }
}
