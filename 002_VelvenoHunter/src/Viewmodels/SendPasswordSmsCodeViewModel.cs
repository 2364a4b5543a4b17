/*
 * Asks the identity service to send a new SMS code for a login and birth date. SendAsync first
 * checks that both fields are filled, then that the login is valid, then that there is internet
 * access. Only then does it call SendNewSmsCode and turn the result into an error popup, or into a
 * success popup followed by navigation to VerifySmsCodePage. IsLoading is set at the start and
 * cleared on every exit path, including exceptions. IsLoginValid drives the login field's error
 * state and is reset at each attempt.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Helpers;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Services;
using Velveno.Identity.Api.Client;

namespace Velveno.Hunter.Viewmodels
{
    public partial class SendPasswordSmsCodeViewModel : HunterPageViewModelBase
    {
        private readonly ILogService logService;
        private readonly IPopupService popupService;
        private readonly IAuthenticateClient authenticateClient;
        private readonly INavigationService navigationService;

        [ObservableProperty]
        private string login;
        /// <summary>
        /// Starts true so the login field shows no error before the first attempt.
        /// </summary>
        [ObservableProperty]
        private bool isLoginValid = true;
        /// <summary>
        /// DateTime.MinValue, the default, is treated as "no date entered".
        /// </summary>
        [ObservableProperty]
        private DateTime birthDayDate;

        public SendPasswordSmsCodeViewModel(ILogService logService, IPopupService popupService, IAuthenticateClient authenticateClient, INavigationService navigationService)
        {
            this.logService = logService;
            this.popupService = popupService;
            this.authenticateClient = authenticateClient;
            this.navigationService = navigationService;
        }

        public IAsyncRelayCommand SendCommand => new AsyncRelayCommand(SendAsync);

        public IAsyncRelayCommand CancelCommand => new AsyncRelayCommand(CancelAsync);

        private Task CancelAsync()
        {
            return navigationService.NavigateBack();
        }

        private async Task SendAsync()
        {
            IsLoading = true;
            // Clears any error mark left by an earlier attempt before the checks run again.
            IsLoginValid = true;
            if (await AreFieldsEmptyAsync())
            {
                IsLoading = false;
                return;
            }

            if (await IsLoginNotValidAsync())
            {
                IsLoading = false;
                return;
            }

            // Checked after the field validation, so input errors are reported even when the
            // device is offline. The prompt joins three resource strings with spaces.
            if (!Microsoft.Maui.Networking.Connectivity.Current.HasInternetAccess())
            {
                IsLoading = false;
                var prompt = $"{Strings.internet_access_error} {Strings.sendsms_popup_internet_recquired} {Strings.internet_access_retry}";
                await popupService.InfoPopup(prompt);
                return;
            }

            try
            {
                var result = await authenticateClient.SendNewSmsCode(Login, BirthDayDate);
                // A null result is treated the same as an InvalidGrant result.
                if (result == null || result.Result == AuthenticationResultType.InvalidGrant)
                {
                    IsLoading = false;
                    await popupService.ErrorPopup(Strings.sendsms_error_popup_error_happened);
                    return;
                }

                // UnknownUser and ExpiredLicense each get their own message. Any other non-success
                // result reaches the generic error in the else branch.
                if (result.Result == AuthenticationResultType.UnknownUser)
                {
                    IsLoading = false;
                    await popupService.ErrorPopup(Strings.sendsms_error_popup_unknown_user);
                    return;
                }

                if (result.Result == AuthenticationResultType.ExpiredLicense)
                {
                    IsLoading = false;
                    await popupService.ErrorPopup(Strings.sendsms_error_popup_expired_license);
                    return;
                }

                // Success alone is not enough: an empty MaskedPhone also leads to the generic
                // error. The masked phone is inserted into the success message through
                // string.Format.
                if (result.Result == AuthenticationResultType.Success && !string.IsNullOrEmpty(result.MaskedPhone))
                {
                    IsLoading = false;
                    await popupService.Popup(Strings.sendsms_popup_subject_success, string.Format(Strings.sendsms_popup_message_success, result.MaskedPhone), Strings.sendsms_popup_button_success);
                    // Passes the same login and birth date on, so the verification page can refer
                    // to the same account.
                    await this.navigationService.NavigateToAsync<VerifySmsCodePage, SmsCodeParameter>(new SmsCodeParameter{ Login = Login, Birthday = BirthDayDate }, false);
                }
                else
                {
                    IsLoading = false;
                    await popupService.ErrorPopup(Strings.sendsms_error_popup_error_happened);
                }
            }
            catch (Exception e)
            {
                // Catches failures from the client call as well as from the popups and navigation
                // inside the try. It shows a generic error and logs the exception with context
                // from LogServiceHelper.
                IsLoading = false;
                await popupService.ErrorPopup(Strings.error_generic);
                var logs = LogServiceHelper.CreateLogInfo();
                logService.TrackError(e, logs);
            }
        }

        /// <summary>
        /// Flags the login field only when the login is empty. A missing date with a filled login
        /// shows the popup but leaves IsLoginValid true; for example, Login "abc" with no date
        /// gives IsLoginValid true and returns true.
        /// </summary>
        private async Task<bool> AreFieldsEmptyAsync()
        {
            if (string.IsNullOrEmpty(Login) || BirthDayDate == DateTime.MinValue)
            {
                IsLoginValid = !string.IsNullOrEmpty(Login);
                await popupService.ErrorPopup(Strings.login_error_empty_fields);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The format rule lives in ValidationHelper.LoginIsNotValid. On failure, this method marks
        /// the field invalid and shows the login error popup.
        /// </summary>
        private async Task<bool> IsLoginNotValidAsync()
        {
            if (Velveno.Hunter.Domain.ValidationHelper.LoginIsNotValid(Login))
            {
                IsLoginValid = false;
                await popupService.ErrorPopup(Strings.login_error_login);
                return true;
            }

            return false;
        }
    }
}
