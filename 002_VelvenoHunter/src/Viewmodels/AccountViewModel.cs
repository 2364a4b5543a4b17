/*
 * Shows account details read from preferences, a season label and the saved phone number, and
 * offers navigation to the phone page and to account deletion. Missing preferences fall back to
 * the defaults given in each Get call. The phone number is re-read on InitAsync and on Resume, so
 * a number saved by AccountPhoneNumberViewModel appears on return to this page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Presenter.Controls;

namespace Velveno.Hunter.Viewmodels;


public partial class AccountViewModel : HunterPageViewModelBase
{
    private readonly IPopupService popupService;
    private readonly INavigationService navigationService;
    private readonly IDateTimeService datetimeService;

    public string LastName => Preferences.Get("last_name", "Name");
    public string FirstName => Preferences.Get("first_name", "FirstName");
    public string IdGU => Preferences.Get("id_gu", "00000000000000");

    /// <summary>
    /// Computed on each read rather than stored, so it follows the clock from IDateTimeService.
    /// </summary>
    public string Season => GetCurrentSeason();

    [ObservableProperty]
    private string phoneNumber;
    public IAsyncRelayCommand PhoneCommand => GetSafeCommand(PhoneAsync);
    public IAsyncRelayCommand DeleteAccountCommand => GetSafeCommand(DeleteAccountAsync);

    public AccountViewModel(INavigationService navigationService, IPopupService popupService, IDateTimeService datetimeService)
    {
        this.navigationService = navigationService;
        this.popupService = popupService;
        this.datetimeService = datetimeService;
    }

    public override Task InitAsync()
    {
        return SetPhoneNumber();
    }

    public override Task Resume()
    {
        return SetPhoneNumber();
    }

    private string GetCurrentSeason()
    {
        var now = datetimeService.GetDateTime();
        // Seasons switch in July: in month 9 of year Y this gives "Y/Y+1", while in month 3 of
        // year Y it gives "Y-1/Y".
        if(now.Month>=7)
        {
            return $"{now.Year}/{now.Year+1}";
        }
        else
        {
            return $"{now.Year-1}/{now.Year}";
        }
    }

    private Task SetPhoneNumber()
    {
        return Task.Run(() =>
        {
            // Falls back to the literal text "PhoneNumber" when no number has been saved yet.
            PhoneNumber = Preferences.Get("phone_number", "PhoneNumber");
            return;
        });
    }

    private async Task PhoneAsync()
    {
        await navigationService.NavigateToAsync<AccountPhoneNumberPage>(true);
    }

    private async Task DeleteAccountAsync()
    {
        // Only the right button gets a command; it opens CheckPasswordPage, where the password is
        // confirmed before deletion. The popup is shown without being awaited.
        var popup = new CustomPopupPage(new CustomPopupViewModel()
        {
            Title = Strings.account_delete_popup_title,
            Message = Strings.account_delete_popup_question,
            Logo = "warning.png",
            LeftyButtonText = Strings.account_delete_popup_cancel,
            RightyButtonText = Strings.account_delete_popup_delete,
            RightyButtonCommand = new AsyncRelayCommand(async () =>
            {
                await navigationService.NavigateToAsync<CheckPasswordPage>(true);
            })
        });
        navigationService.ShowPopup(popup);
    }
}
