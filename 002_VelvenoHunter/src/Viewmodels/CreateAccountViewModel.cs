/*
 * Drives the sign-up form for a new hunter account. ApplyQueryAttributes may pre-fill login,
 * password and birthday from the login page, and InitAsync then sets a default birth date and
 * loads the phone countries. SignUpAsync runs the field checks in a fixed order, each stopping at
 * its first failure with a flagged field and a popup, then requires internet access and sends the
 * account to the identity client. On success it signs the hunter in and moves to the tutorial or
 * back to the login page. IsLoading is set on entry and cleared on every exit path.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Services;
using Velveno.Hunter.Services.Mobile;
using Velveno.Identity.Api.Client;
using PhoneNumbers;
using System.Collections.ObjectModel;
using ILogService = Velveno.Hunter.Services.ILogService;

namespace Velveno.Hunter.Viewmodels;

public partial class CreateAccountViewModel : HunterPageViewModelBase
{
    private readonly ILogService logService;
    private readonly IAuthenticateClient authenticateClient;
    private readonly IPopupService popupService;
    private readonly Domain.AuthenticationService authenticationService;
    private readonly INavigationService navigationService;
    private readonly Infrastructure.ISynchronizationService synchronizationService;
    private readonly AppStartService appStartService;
    private readonly PhoneDomain phoneDomain;
    /// <summary>
    /// The three validity flags drive field highlighting; SignUpAsync resets all of them to true
    /// before each attempt, so only the current attempt's failures show.
    /// </summary>
    [ObservableProperty]
    private bool isLoginValid = true;
    [ObservableProperty]
    private bool isPasswordValid = true;
    [ObservableProperty]
    private bool isPhoneValid = true;
    [ObservableProperty]
    private string login;
    [ObservableProperty]
    private DateTime birthDayDate;
    [ObservableProperty]
    private string password;
    [ObservableProperty]
    private string verifyPassword;
    [ObservableProperty]
    private string phone;
    [ObservableProperty]
    private ObservableCollection<CountryPhone> phoneCountries;
    [ObservableProperty]
    private string? displayedPhoneCountry = "Pays";

    public CreateAccountViewModel(
        ILogService logService,
        IAuthenticateClient authenticateClient,
        IPopupService popupService,
        INavigationService navigationService,
        PhoneDomain phoneDomain,
        Domain.AuthenticationService authenticationService,
        Infrastructure.ISynchronizationService synchronizationService,
        AppStartService appStartService)
    {
        this.logService = logService;
        this.authenticateClient = authenticateClient;
        this.popupService = popupService;
        this.navigationService = navigationService;
        this.phoneDomain = phoneDomain;
        this.authenticationService = authenticationService;
        this.synchronizationService = synchronizationService;
        this.appStartService = appStartService;
    }

    /// <summary>
    /// Hand-written so that setting a country also copies its Text into DisplayedPhoneCountry;
    /// setting null keeps the previous label.
    /// </summary>
    private CountryPhone selectedPhoneCountry;
    public CountryPhone SelectedPhoneCountry
    {
        get => selectedPhoneCountry;
        set 
        {
            SetProperty(ref selectedPhoneCountry, value);
            if (value != null)
            {
                this.DisplayedPhoneCountry = value.Text;
            }
                
        }
    }
            
    /// <summary>
    /// Each read of these properties builds a new AsyncRelayCommand, so no running state is shared
    /// between bindings that read them separately.
    /// </summary>
    public IAsyncRelayCommand SignUpCommand => new AsyncRelayCommand(SignUpAsync);
    public IAsyncRelayCommand CancelCommand => new AsyncRelayCommand(CancelAsync);  
    public IAsyncRelayCommand CreateAccountHelpPageCommand => new AsyncRelayCommand(CreateAccountHelpPageAsync);
    public IAsyncRelayCommand CguCommand => new AsyncRelayCommand(CguAsync);

    private Task CreateAccountHelpPageAsync()
    {
        return navigationService.NavigateToAsync<CreateAccountHelpPage>(false);   
    }

    private Task CancelAsync()
    {
        return navigationService.NavigateBack();
    }

    private Task CguAsync()
    {
        return Browser.OpenAsync(Strings.cgu_link);
    }

    /// <summary>
    /// The login page passes what was typed when the hunter turned out to be unknown, so the
    /// form starts pre-filled; the birthday comes as "dd/MM/yyyy".
    /// </summary>
    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Nothing is applied unless the key is present and holds a CreateAccountParameter; a
        // birthday that does not parse as "dd/MM/yyyy" leaves BirthDayDate unchanged, for
        // InitAsync to default.
        if (query.TryGetValue(nameof(CreateAccountParameter), out var value) && value is CreateAccountParameter parameter)
        {
            Login = parameter.Login;
            Password = parameter.Password;
            if (DateTime.TryParseExact(parameter.Birthday, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var birthday))
                BirthDayDate = birthday;
        }
    }

    public override async Task InitAsync()
    {
        IsLoading = true;
        // The date picker starts at this fixed birth date rather than an empty value, unless the
        // login page passed one (given no date, the picker writes back its minimum, 01/01/1900).
        if (BirthDayDate <= new DateTime(1900, 1, 1))
            BirthDayDate = new DateTime(1985, 1, 1);

        // The country list is replaced on every InitAsync call.
        PhoneCountries = await phoneDomain.GetPhoneCountries();
        // First throws when no country's Text contains "FR"; the exception leaves InitAsync with
        // IsLoading still true.
        SelectedPhoneCountry = PhoneCountries.First(pc => pc.Text.Contains("FR"));

        IsLoading = false;
    }
    /// <summary>
    /// Its result depends on the validation helpers below, the identity client's Create call, and
    /// AuthenticateAsync, run in that order.
    /// </summary>
    private async Task SignUpAsync()
    {
        IsLoading = true;

        IsLoginValid = true;
        IsPasswordValid = true;
        IsPhoneValid = true;

        // Checks run as empty fields, login format, phone, password rules and then password match,
        // so the user sees only the earliest failure.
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

        if (await IsPhoneNotValidAsync())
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

        // Only Internet and ConstrainedInternet let the request go out; every other NetworkAccess
        // value shows the retry popup instead.
        if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet
        &&
        Connectivity.Current.NetworkAccess != NetworkAccess.ConstrainedInternet)
        {
            IsLoading = false;
            await popupService.InfoPopup(
                $"{Strings.internet_access_error} {Strings.create_account_popup_internet_recquired} {Strings.internet_access_retry}");
            return;
        }

        (Identity.Api.Client.CreatedUser? createdUser, CreateUserResultCode code) = (null, CreateUserResultCode.CreatedUserIsNull);
        try
        {
            (createdUser, code) = await authenticateClient.Create(Login, BirthDayDate, Password, this.SelectedPhoneCountry.Value + Phone);
        }
        catch (Exception ex)
        {
            Dictionary<string, string> info = LogServiceHelper.CreateLogInfo();
            info.Add("page", "CreateAccount");
            logService.TrackError(ex, info);
            IsLoading = false;
            await popupService.ErrorPopup(Strings.error_generic);
            return;
        }

        // This code is checked before createdUser, so it takes precedence whatever user object
        // came back.
        if (code == Identity.Api.Client.CreateUserResultCode.AlreadyDeletedInCurrentHuntingSeason)
        {
            IsLoading = false;
            await popupService.ErrorPopup(Strings.create_account_error_account_already_deleted_in_current_hunting_season);
            return;
        }

        // An existing account is reported as information rather than an error, and the user is
        // sent to the navigation root.
        if (createdUser is not null && createdUser.IsAlreadyCreated)
        {
            IsLoading = false;
            await popupService.InfoPopup(Strings.create_account_popup_account_already_exists);
            await navigationService.NavigateRoot();
            return;
        }

        // Reached for any remaining result where no user came back, whatever the code.
        if (createdUser is null)
        {
            IsLoading = false;
            await popupService.ErrorPopup(Strings.create_account_error_account_not_found);

            return;
        }

        IsLoading = false;

        await popupService.Popup(
            Strings.create_account_popup_succes_title,
            Strings.create_account_popup_succes_message,
            Strings.create_account_popup_succes_button);

        // ClearForCreation runs before AuthenticateAsync, which then signs in with the same login,
        // birthday and password that were just used to create the account.
        authenticationService.ClearForCreation();

        AuthentificationResult result = await authenticationService.AuthenticateAsync(Login, BirthDayDate, Password);

        // Authenticate and NewUser both enter the app on the tutorial page; the listed failures
        // enter it on the login page, and any other result leaves navigation unchanged.
        switch (result)
        {
            case Domain.AuthentificationResult.Authenticate:
                await appStartService.EnterIntoTheApp<TutorialPage>(true);
                break;
            case Domain.AuthentificationResult.NewUser:
                await appStartService.EnterIntoTheApp<TutorialPage>(true);
                break;
            case Domain.AuthentificationResult.ExpiredLicence or
                Domain.AuthentificationResult.UserNotExist or
                Domain.AuthentificationResult.UnknownError or
                Domain.AuthentificationResult.OfflineError or
                Domain.AuthentificationResult.Error:

                await appStartService.EnterIntoTheApp<LoginPage>(false);
                break;
        }
    }

    /// <summary>
    /// Validates the same country-prefix-plus-number string that SignUpAsync sends to Create.
    /// </summary>
    private async Task<bool> IsPhoneNotValidAsync()
    {
        if (this.phoneDomain.PhoneNumberIsNotValid(this.SelectedPhoneCountry.Value + Phone))
        {
            IsPhoneValid = false;
            await popupService.ErrorPopup(Strings.create_account_error_phone);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs last, after both passwords are known to be non-empty and Password has passed its rules.
    /// </summary>
    private async Task<bool> IsPasswordAreNotEqualAsync()
    {
        if (Password != VerifyPassword)
        {
            IsPasswordValid = false;
            await popupService.ErrorPopup(Strings.create_account_error_password_mismatch);

            return true;
        }
        return false;
    }

    private async Task<bool> AreFieldsEmptyAsync()
    {
        if (string.IsNullOrEmpty(Login) || string.IsNullOrEmpty(Password) || 
            string.IsNullOrEmpty(VerifyPassword) || string.IsNullOrEmpty(Phone))
        {
            // Every empty field is flagged at once, not just the first; the password flag turns
            // false when either password box is empty.
            IsLoginValid = string.IsNullOrEmpty(Login) ? false : true;
            IsPasswordValid = string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(VerifyPassword) ? false : true;
            IsPhoneValid = string.IsNullOrEmpty(Phone) ? false : true;
            await popupService.ErrorPopup(Strings.login_error_empty_fields);

            return true;
        }
        return false;
    }

    private async Task<bool> IsPasswordNotValidAsync()
    {
        // Only the first password is checked here; VerifyPassword is compared to it afterwards.
        if (ValidationHelper.PasswordIsNotValid(Password))
        {
            IsPasswordValid = false;
            await popupService.ErrorPopup(Strings.login_error_password);

            return true;
        }
        return false;
    }

    /// <summary>
    /// A login that fails the helper's check marks only the login field invalid.
    /// </summary>
    private async Task<bool> IsLoginNotValidAsync()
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
