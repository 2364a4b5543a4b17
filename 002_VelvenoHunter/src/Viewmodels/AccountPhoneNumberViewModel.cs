/*
 * Lets the user pick a country prefix and type a phone number, checks it, and sends the combined
 * number to the identity service with the stored access token. InitAsync loads the country list
 * and preselects an entry before the page is used. SubmitAsync then runs empty, format,
 * connectivity and token checks in that order, stopping at the first failure. On success the
 * number is written to the "phone_number" preference, which AccountViewModel reads back when it
 * initialises or resumes, and the page navigates back. IsLoading is lowered on every exit path.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Helpers;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Presenter;
using Velveno.Identity.Api.Client;
using Microsoft.Maui.Networking;

namespace Velveno.Hunter.Viewmodels;

public partial class AccountPhoneNumberViewModel : HunterPageViewModelBase
{
    [ObservableProperty]
    private string phone;

    [ObservableProperty]
    private ObservableCollection<CountryPhone> phoneCountries;

    private CountryPhone selectedPhoneCountry;

    private readonly IPopupService popupService;
    private readonly INavigationService navigationService;
    private readonly IAuthenticateClient authenticateClient;
    private readonly PhoneDomain phoneDomain;
    private readonly TokenDomain tokenDomain;

    public CountryPhone SelectedPhoneCountry
    {
        get => selectedPhoneCountry;
        // Setting null leaves DisplayedPhoneCountry as it was, so the label keeps its last country
        // text or its "Pays" default.
        set
        {
            SetProperty(ref selectedPhoneCountry, value);
            if (value != null)
                DisplayedPhoneCountry = value.Text;
        }
    }

    public IAsyncRelayCommand SubmitCommand => GetSafeCommand(SubmitAsync);
    public IAsyncRelayCommand CancelCommand => new AsyncRelayCommand(CancelAsync);

    [ObservableProperty]
    private bool isPhoneValid = true;

    [ObservableProperty]
    private string displayedPhoneCountry = "Pays";

    public AccountPhoneNumberViewModel(
        IPopupService popupService,
        INavigationService navigationService,
        IAuthenticateClient authenticateClient,
        PhoneDomain phoneDomain,
        TokenDomain tokenDomain)
    {
        this.popupService = popupService;
        this.navigationService = navigationService;
        this.authenticateClient = authenticateClient;
        this.phoneDomain = phoneDomain;
        this.tokenDomain = tokenDomain;
    }

    public override async Task InitAsync()
    {
        IsLoading = true;

        this.PhoneCountries = await this.phoneDomain.GetPhoneCountries();
        // Picks the first country whose Text contains "FR"; First throws InvalidOperationException
        // if the loaded list has no such entry.
        this.SelectedPhoneCountry = this.PhoneCountries.First(pc => pc.Text.Contains("FR"));

        IsLoading = false;
    }

    private Task CancelAsync()
    {
        return this.navigationService.NavigateBack();
    }

    private async Task SubmitAsync()
    {
        IsLoading = true;
        // Cleared at every submit so an earlier error highlight does not linger; the checks below
        // set it to false again when they fail.
        IsPhoneValid = true;

        if (await AreFieldsEmptyAsync())
        {
            IsLoading = false;
            return;
        }

        if (await IsPhoneNotValidAsync())
        {
            IsLoading = false;
            return;
        }

        // Runs after the local checks, so an offline user still sees field errors first.
        if (! Connectivity.Current.HasInternetAccess())
        {
            IsLoading = false;
            await this.popupService.InfoPopup($"{Strings.internet_access_error} {Strings.account_phone_popup_internet_recquired} {Strings.internet_access_retry}");
            return;
        }

        var accessToken = await this.tokenDomain.GetAccessToken();
        // An empty token ends the submit silently, with no popup.
        if (string.IsNullOrEmpty(accessToken))
        {
            IsLoading = false;
            return;
        }

        // This is the same prefix-plus-number concatenation that IsPhoneNotValidAsync validated,
        // so the value sent and saved is the one that was checked.
        var phoneNumber = SelectedPhoneCountry.Value + this.Phone;
        try
        {
            await this.authenticateClient.SavePhone(accessToken, phoneNumber);
        }
        catch (HttpRequestException)
        {
            // Refused or not sent: the number stays as it was.
            IsLoading = false;
            await this.popupService.ErrorPopup(Strings.error_generic);
            return;
        }

        Preferences.Set("phone_number", phoneNumber);

        IsLoading = false;

        await this.navigationService.NavigateBack();
    }

    private async Task<bool> AreFieldsEmptyAsync()
    {
        if (string.IsNullOrEmpty(this.Phone))
        {
            // Reached only when Phone is empty, so this always sets false.
            IsPhoneValid = !string.IsNullOrEmpty(Phone);
            await this.popupService.ErrorPopup(Strings.account_phone_empty_fields);
            return true;
        }

        return false;
    }

    private async Task<bool> IsPhoneNotValidAsync()
    {
        if (this.phoneDomain.PhoneNumberIsNotValid(SelectedPhoneCountry.Value + this.Phone))
        {
            IsPhoneValid = false;
            await this.popupService.ErrorPopup(Strings.create_account_error_phone);
            return true;
        }

        return false;
    }
}
