/*
 * Lets a user who arrives through an SMS code set a new password and then signs them straight in.
 * ApplyQueryAttributes must first receive the SmsCodeParameter from navigation, because
 * ChangeAsync takes its token, login and birthday from it. ChangeAsync checks for empty fields,
 * password rules, matching entries, connectivity and a token in that order, stopping at the first
 * failure, then saves the password through the identity client. After a confirmation popup it
 * authenticates with the new password and enters the app on HomePage.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Helpers;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Services.Mobile;
using Velveno.Identity.Api.Client;
using Microsoft.Maui.Networking;

namespace Velveno.Hunter.Viewmodels;

public partial class ChangePasswordBySmsCodeViewModel : HunterPageViewModelBase
{
    private readonly IAuthenticateClient authenticateClient;
    private readonly IPopupService popupService;
    private readonly INavigationService navigationService;
    private readonly AuthenticationService authenticationService;
    private readonly ISynchronizationService synchronizationService;
    private readonly AppStartService appStartService;
    [ObservableProperty]
    private string password;
    [ObservableProperty]
    private bool isPasswordValid = true;
    [ObservableProperty]
    private string verifyPassword;
    /// <summary>
    /// Null until ApplyQueryAttributes supplies it. The "as" cast also yields null if the query
    /// value has another type, and ChangeAsync dereferences it, so it must be set before the change
    /// command runs.
    /// </summary>
    private SmsCodeParameter smsCodeParameter;
    public ChangePasswordBySmsCodeViewModel(
        IAuthenticateClient authenticateClient,
        IPopupService popupService,
        INavigationService navigationService,
        AuthenticationService authenticationService,
        ISynchronizationService synchronizationService,
        AppStartService appStartService)
    {
        this.authenticateClient = authenticateClient;
        this.popupService = popupService;
        this.navigationService = navigationService;
        this.authenticationService = authenticationService;
        this.synchronizationService = synchronizationService;
        this.appStartService = appStartService;
    }
    public IAsyncRelayCommand ChangeCommand => new AsyncRelayCommand(ChangeAsync);
    public IAsyncRelayCommand CancelCommand => new AsyncRelayCommand(CancelAsync);
    private Task CancelAsync()
    {
        return this.navigationService.NavigateBack();
    }

    private async Task ChangeAsync()
    {
        IsLoading = true;
        // Reset at each attempt; whichever check fails sets it back to false.
        IsPasswordValid = true;

        if (await AreFieldsEmptyAsync())
        {
            IsLoading = false;
            return;
        }

        if (await IsPasswordNotValidAsync())
        {
            IsLoading = false;
            return;
        }

        if (await IsPasswordAreNotEqualAsync())
        {
            IsLoading = false;
            return;
        }

        if (!Connectivity.Current.HasInternetAccess())
        {
            IsLoading = false;
            var errorMessage = $"{ Strings.internet_access_error} { Strings.lost_password_popup_internet_recquired} { Strings.internet_access_retry}";
            await this.popupService.InfoPopup(errorMessage);
            return;
        }

        // The token is taken from the navigation parameter, not from TokenDomain as on the phone
        // page.
        var accessToken = this.smsCodeParameter.Token;

        // An empty token ends the attempt with no message.
        if (string.IsNullOrEmpty(accessToken))
        {
            IsLoading = false;
            return;
        }

        try
        {
            await this.authenticateClient.SavePassword(accessToken, this.Password);
        }
        catch (HttpRequestException)
        {
            // Refused or not sent: the password stays as it was.
            IsLoading = false;
            await this.popupService.ErrorPopup(Strings.error_generic);
            return;
        }

        // Loading ends before the popup, so the spinner is gone while the confirmation waits for
        // the user.
        IsLoading = false;
        await this.popupService.InfoPopup("Votre mot de passe à bien été changé.");
        // Signs in with the login and birthday from the SMS step plus the new password, so the
        // user does not retype them.
        await this.authenticationService.AuthenticateAsync(this.smsCodeParameter.Login, this.smsCodeParameter.Birthday, this.Password);
        await this.appStartService.EnterIntoTheApp<HomePage>(true);
    }

    private async Task<bool> IsPasswordAreNotEqualAsync()
    {
        if (Password != VerifyPassword)
        {
            IsPasswordValid = false;
            await this.popupService.ErrorPopup(Strings.create_account_error_password_mismatch);
            return true;
        }

        return false;
    }

    private async Task<bool> AreFieldsEmptyAsync()
    {
        if (string.IsNullOrEmpty(this.Password) || string.IsNullOrEmpty(this.VerifyPassword))
        {
            // Reached only when at least one field is empty, so this always sets false.
            IsPasswordValid = ! string.IsNullOrEmpty(this.Password) && !string.IsNullOrEmpty(this.VerifyPassword);
            await this.popupService.ErrorPopup(Strings.login_error_empty_fields);
            return true;
        }

        return false;
    }

    private async Task<bool> IsPasswordNotValidAsync()
    {
        if (ValidationHelper.PasswordIsNotValid(this.Password))
        {
            IsPasswordValid = false;
            await this.popupService.ErrorPopup(Strings.login_error_password);
            return true;
        }

        return false;
    }

    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Only the SmsCodeParameter key is read and other query entries are ignored; a missing key
        // keeps the previous value.
        if (query.ContainsKey(nameof(SmsCodeParameter)))
        {
            this.smsCodeParameter = query[nameof(SmsCodeParameter)] as SmsCodeParameter;
        }
    }

}
