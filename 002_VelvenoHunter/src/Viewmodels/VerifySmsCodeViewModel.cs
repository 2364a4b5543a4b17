/*
 * Checks an SMS code and exchanges it for an access token. VerifyAsync checks the field locally,
 * checks internet access, and calls AuthenticateHunter with the login and birthday received
 * through ApplyQueryAttributes. On success it opens the password change page, passing the token
 * along. Every failure clears IsLoading and shows a popup.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui;
using DordeVan.Mobile.Maui.Helpers;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Helpers;
using Velveno.Hunter.Presenter;
using Velveno.Identity.Api.Client;
using System.Threading.Tasks;
using Microsoft.Maui.Networking;
using System.Collections.Generic;

namespace Velveno.Hunter.Viewmodels;

public partial class VerifySmsCodeViewModel : HunterPageViewModelBase
{
    private readonly IPopupService popupService;
    private readonly IAuthenticateClient authenticateClient;
    private readonly INavigationService navigationService;

    [ObservableProperty]
    private string smsCode;

    private SmsCodeParameter smsCodeParameter;

	[ObservableProperty]
	private bool isSmsCodeValid = true;

	public VerifySmsCodeViewModel(IPopupService popupService,
        IAuthenticateClient authenticateClient, INavigationService navigationService)
    {
        this.popupService = popupService;
        this.authenticateClient = authenticateClient;
        this.navigationService = navigationService;
    }

    /// <summary>
    /// The property creates a new command on every read, so no command state is shared between
    /// reads.
    /// </summary>
    public IAsyncRelayCommand VerifyCommand => new AsyncRelayCommand(VerifyAsync);

    public IAsyncRelayCommand CancelCommand => new AsyncRelayCommand(CancelAsync);

    private Task CancelAsync()
    {
        return navigationService.NavigateBack();
    }

    private async Task VerifyAsync()
    {
        IsLoading = true;
		IsSmsCodeValid = true;

		// The checks run from cheapest to most costly: empty field, code format, connectivity, and
		// only then the network call.
		if (await AreFieldsEmptyAsync())
        {
            IsLoading = false;
			return;
        }

        if (await IsSmsNotValidAsync())
        {
            IsLoading = false;
            return;
        }

        if (!Microsoft.Maui.Networking.Connectivity.Current.HasInternetAccess())
        {
            IsLoading = false;
            var text = $"{Strings.internet_access_error} {Strings.sendsms_popup_internet_recquired} {Strings.internet_access_retry}";

            await popupService.InfoPopup(text);

            return;
        }

        // smsCodeParameter must already be set by ApplyQueryAttributes; if it is null, reading
        // Login throws.
        var result = await authenticateClient.AuthenticateHunter(smsCodeParameter.Login, smsCodeParameter.Birthday, SmsCode);

        // A null result and a result without a token are both handled as a wrong code.
        if (result?.AccessToken != null)
        {
            IsLoading = false;
            await navigationService.NavigateToAsync<ChangePasswordBySmsCodePage, SmsCodeParameter>(new SmsCodeParameter
            {
                Login = smsCodeParameter.Login,
                Birthday = smsCodeParameter.Birthday,
                Token = result.AccessToken
            }, false);
        }
        else
        {
            IsLoading = false;
            await popupService.ErrorPopup(Strings.verifysms_error_message);
        }

        IsLoading = false;
    }

    private async Task<bool> AreFieldsEmptyAsync()
    {
	    if (string.IsNullOrEmpty(SmsCode))
	    {
		    // This only runs when the code is empty, so it always sets the flag to false.
		    IsSmsCodeValid = !string.IsNullOrEmpty(SmsCode);

		    await popupService.ErrorPopup(Strings.login_error_empty_fields);
		    
		    return true;
	    }

        return false;
    }

    private async Task<bool> IsSmsNotValidAsync()
    {
	    // What counts as a valid code is decided by ValidationHelper.SmsNotValid; a rejected code
	    // marks the field invalid.
	    if (ValidationHelper.SmsNotValid(SmsCode))
	    {
		    IsSmsCodeValid = false;

            await popupService.ErrorPopup(Strings.verifysms_error_message);

		    return true;
	    }

	    return false;
    }

    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.ContainsKey("SmsCodeParameter"))
        {
            // A value of another type sets smsCodeParameter to null through the as cast.
            smsCodeParameter = query["SmsCodeParameter"] as SmsCodeParameter;
        }
    }
}
