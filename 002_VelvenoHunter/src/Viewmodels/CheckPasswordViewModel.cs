using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Presenter;
using Microsoft.Maui.Storage;
using Velveno.Hunter.Helpers;
using Velveno.Hunter.Services;

namespace Velveno.Hunter.Viewmodels;

public partial class CheckPasswordViewModel : HunterPageViewModelBase
{
    private readonly ILogService logService;
    private readonly AuthenticationService authenticationService;
    private readonly IPopupService popupService;
    private readonly INavigationService navigationService;
    /// <summary>
    /// The login is the stored "id_gu" value, the same one AccountViewModel displays.
    /// </summary>
    public string Login => Preferences.Get("id_gu", "00000000000000");
    [ObservableProperty]
    private string password;
    [ObservableProperty]
    private bool isBirthDayVisible;
    [ObservableProperty]
    private DateTime birthDayDate;


    public IAsyncRelayCommand CancelCommand => new AsyncRelayCommand(CancelAsync);
    public IAsyncRelayCommand ValidateCommand => new AsyncRelayCommand(ValidateAsync);
    public CheckPasswordViewModel(ILogService logService, AuthenticationService authenticationService, IPopupService popupService, INavigationService navigationService)
    {
        this.logService = logService;
        this.authenticationService = authenticationService;
        this.popupService = popupService;
        this.navigationService = navigationService;
    }

    private async Task CancelAsync()
    {
        await navigationService.NavigateBack();
    }
    /// <summary>
    /// The birthday is read from secure storage. If none is stored (parsing null throws), the
    /// error is logged and the birthday field is shown; the date picked there is then sent.
    /// </summary>
    private async Task ValidateAsync()
    {
        IsLoading = true;
        // Defaults used when the stored birthday cannot be read.
        var (birthday, bdIsValid) = (DateTime.MinValue, false);
        try
        {
            var storedBirthday = await SecureStorageHelper.GetSecuredString("birthday");
            (birthday, bdIsValid) = (DateTime.ParseExact(storedBirthday, "dd/MM/yyyy", null), false);
        }
        catch (ArgumentNullException e)
        {
            var extraProperties = LogServiceHelper.CreateLogInfo();
            extraProperties.Add("DeleteAccount", "Birthday is null in secureStorage");
            logService.TrackError( e, extraProperties);
            IsBirthDayVisible =  true;
        }      
        // Once the date picker is shown, the birthday it asks for is the one sent.
        if (IsBirthDayVisible)
            birthday = BirthDayDate;
        // Only Ok disconnects and goes to login. Any other result keeps the user here with an
        // error popup.
        switch (await authenticationService.DeleteAccountAsync(Login, birthday, Password))
        {
            case DeleteAccountResultCode.Ok:
                // Disconnects before navigating, so the login page opens with no active session;
                // the navigation restarts on it, as logout does.
                await authenticationService.DisconnectAsync();
                await navigationService.Start<LoginPage>();
                break;
            case DeleteAccountResultCode.Unauthorized:
                await popupService.ErrorPopup(Strings.login_error_login_password);
                break;
            case DeleteAccountResultCode.Error:
            default:
                await popupService.ErrorPopup(Strings.account_error_deletion);
                break;
        }
        IsLoading = false;
    }

}
