/*
 * Signs a hunter in online or offline, decides at launch whether the session is still valid, and
 * wipes or deletes the account. An online login stores the profile in Preferences. It also stores
 * the tokens, the login timestamp and a salted SHA-512 hash of the password in SecureStorage, and
 * that hash is what a later offline login is checked against. SilentAuthentication reads those
 * same keys, the local DeviceInformation sync dates and AppConfig.MinutesToLogout to judge the
 * session. DisconnectAsync and ClearForCreation empty the local SQLite tables, and
 * DeleteAccountAsync runs a sync before asking the server to remove the user.
 */
using CommunityToolkit.Mvvm.Messaging;
using DordeVan.Mobile.Maui.Helpers;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Helpers;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Services;
using Velveno.Hunter.Services.Business;
using Velveno.Identity.Api.Client;
using Microsoft.Extensions.Configuration;
using SQLite;
using System.Globalization;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;

namespace Velveno.Hunter.Domain;

public class AuthenticationService
{
    private readonly ILogService logService;
    private readonly IAuthenticateClient authenticateClient;
    private readonly IUserClient userClient;
    private readonly SQLiteAsyncConnection dbConnection;
    private readonly QuotaService quotaService;
    private readonly ISynchronizationService synchronizationService;
    private readonly TokenDomain tokenDomain;
    private readonly AppConfig appConfig;

    public AuthenticationService(ILogService logService, IAuthenticateClient authenticateClient, IUserClient userClient, SQLiteAsyncConnection dbConnection, QuotaService quotaService, ISynchronizationService synchronizationService, TokenDomain tokenDomain, IConfiguration configuration)
    {
        this.logService = logService;
        this.authenticateClient = authenticateClient;
        this.userClient = userClient;
        this.dbConnection = dbConnection;
        this.quotaService = quotaService;
        this.synchronizationService = synchronizationService;
        this.tokenDomain = tokenDomain;
        appConfig = configuration.GetRequiredSection(nameof(AppConfig)).Get<AppConfig>();
    }

    /// <summary>
    /// With internet access the server decides. Without it, or when the HTTP call throws
    /// HttpRequestException, the password is checked against the hash kept from the last online
    /// login. Other exception types propagate to the caller.
    /// </summary>
    public async Task<AuthentificationResult> AuthenticateAsync(string login, DateTime birthday, string password)
    {
        try
        {
            var authresult = Connectivity.Current.HasInternetAccess()  ? await HtppAuthentication(login, birthday, password): await OffLineAuthenticateAsync(birthday, password);

            return authresult;
        }
        catch (HttpRequestException)
        {
            return await OffLineAuthenticateAsync(birthday, password);
        }
    }

    /// <summary>
    /// Checks run in order and the first failure wins. No access token gives NotConnected. An
    /// access token without a refresh token or without a stored id_gu also gives NotConnected and
    /// forgets the password hash used for offline login. An elapsed sync interval gives Expired.
    /// Otherwise UserStillConnected decides.
    /// </summary>
    public async Task<AuthStatus> SilentAuthentication()
    {
 
        // variables
        string currentAccessToken = await SecureStorageHelper.GetSecuredString("access_token");
        string currentRefreshToken = await SecureStorageHelper.GetSecuredString("refresh_token");
        string currentIdGu = Preferences.Get("id_gu", string.Empty);

        if (string.IsNullOrEmpty(currentAccessToken))
        {
            return AuthStatus.NotConnected;
        }

        if ((!string.IsNullOrEmpty(currentAccessToken) && string.IsNullOrEmpty(currentRefreshToken))
            || (!string.IsNullOrEmpty(currentAccessToken) && string.IsNullOrEmpty(currentIdGu)))
        {
            SecureStorage.Remove("password");
            return AuthStatus.NotConnected;
        }

        List<DeviceInformation> deviceInformations = await dbConnection.Table<DeviceInformation>().ToListAsync();
        // si l'intervalle de temps entre deux connexions est dépassé depuis la dernière synchro alors l'authent est expirée

        string intervalBetweenTwoConnections = await SecureStorageHelper.GetSecuredString("interval_between_two_connections");
        var valueParsed = int.TryParse(intervalBetweenTwoConnections, out var intervalBetweenTwoConnectionsInt);

        // The check is skipped when there is no device row, or when the stored interval is missing
        // or not an integer, and these cases fall through to UserStillConnected. The interval is
        // in seconds: with the last sync at 08:00 and an interval of 86400, the session expires
        // after 08:00 the next day.
        if (deviceInformations.Any() && !string.IsNullOrEmpty(intervalBetweenTwoConnections) && valueParsed)
        {
            var currentDatetime = DateTime.Now;
            var lastSynchroDate = deviceInformations.Max(d => d.LastSynchro);
            if (lastSynchroDate.AddSeconds(intervalBetweenTwoConnectionsInt) < currentDatetime)
            {
                SecureStorage.Remove("password");
                return AuthStatus.Expired;
            }
        }

        // Writes today's date as last_reset only when no value exists yet; an existing value is
        // never overwritten here.
        if (Preferences.ContainsKey("last_reset") == false)
        {
            Preferences.Set("last_reset", DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        } 
        return await UserStillConnected();
    }

    /// <summary>
    /// Reads the last_login timestamp written at each successful login, and a missing or unreadable
    /// value gives NotConnected. A season change since that login takes precedence over the
    /// timeout. Otherwise the session lasts MinutesToLogout minutes: after a login at 10:00 with
    /// 120 minutes, a check at 12:01 returns Expired and one at 11:59 returns Connected.
    /// </summary>
    public async Task<AuthStatus> UserStillConnected()
    {
        var currentDatetime = DateTime.Now;
        var lastConnexionDate = await SecureStorageHelper.GetSecuredString("last_login");
        var isValidFormat = DateTime.TryParse(lastConnexionDate, CultureInfo.InvariantCulture, out var lastConnexionDateObj);
        if (!isValidFormat)
        {
            return AuthStatus.NotConnected;
        }
        var isNewSeason = QuotaService.IsSeasonDifferent(currentDatetime, lastConnexionDateObj);
        if (isNewSeason)
        {
            return AuthStatus.NewSeason;
        }
        if (currentDatetime > lastConnexionDateObj.AddMinutes(appConfig.MinutesToLogout))
        {
            return AuthStatus.Expired;
        }
        return AuthStatus.Connected;
    }

    /// <summary>
    /// Succeeds only if the password and birthday hash to the value stored at the last online
    /// login. Success refreshes last_login, so UserStillConnected counts the timeout from now.
    /// </summary>
    private async Task<AuthentificationResult> OffLineAuthenticateAsync(DateTime birthDay, string password)
    {
        var refPasswordStored = await SecureStorageHelper.GetSecuredString("password");
        // The salt is the birthday formatted as yyyy-MM-dd, the same format
        // SaveUserInformationsFromToken uses. The hashes match only while both formats stay
        // identical.
        var hashedPassword = HashPassword(password, birthDay.ToString("yyyy-MM-dd"));
        if (refPasswordStored == hashedPassword)
        {
            await SecureStorage.Default.SetAsync("last_login", DateTime.Now.ToString("s", CultureInfo.InvariantCulture));
            return AuthentificationResult.Authenticate;
        }
        return AuthentificationResult.OfflineError;
    }

    /// <summary>
    /// Clears the local tables and every SecureStorage entry except lastSeasonExecuted, which is
    /// read first and written back so it survives the logout.
    /// </summary>
    public async Task DisconnectAsync()
    {
        ClearDbTables();
        string lastSeasonExecuted = await SecureStorageHelper.GetSecuredString("lastSeasonExecuted");
        SecureStorage.RemoveAll();
        await SecureStorage.Default.SetAsync("lastSeasonExecuted", lastSeasonExecuted);
        Preferences.Set("firstLogin", true);
        Preferences.Set("season_of_last_declaration", (string?)null);
    }
    /// <summary>
    /// Same local reset as DisconnectAsync, but SecureStorage is left intact, so the tokens and the
    /// stored password hash remain.
    /// </summary>
    public void ClearForCreation()
    {
        ClearDbTables();
        Preferences.Set("firstLogin", true);
        Preferences.Set("season_of_last_declaration", (string?)null);
    }
    private void ClearDbTables()
    {
        // The deletes run synchronously on the connection underlying the async one.
        var lockConnection = dbConnection.GetConnection();
        lockConnection.DeleteAll<AppVersion>();
        lockConnection.DeleteAll<Declaration>();
        lockConnection.DeleteAll<Department>();
        lockConnection.DeleteAll<DeviceInformation>();
        lockConnection.DeleteAll<HuntingMode>();
        lockConnection.DeleteAll<HuntingModeGrouping>();
        lockConnection.DeleteAll<Quota>();
        lockConnection.DeleteAll<Species>();
        lockConnection.DeleteAll<SpeciesCategory>();
        lockConnection.DeleteAll<Grouping>();
        lockConnection.DeleteAll<SpeciesGrouping>();
    }

    /// <summary>
    /// Maps the server's error codes to results. A null reply and a reply with neither a known
    /// error nor an access token both give UnknownError. Only a non-blank access token causes the
    /// profile, password hash and tokens to be stored.
    /// </summary>
    private async Task<AuthentificationResult> HtppAuthentication(string login, DateTime birthday, string password)
    {
        var accessTokenResult = await authenticateClient.AuthenticateHunter(login, birthday, password).CatchErrorHttpHandler(() => Task.FromResult<AccessTokenResult?>(null));

        if (accessTokenResult == null)
        {
            return AuthentificationResult.UnknownError;

        }

        if (accessTokenResult.Error == "unknown_user")
        {
            return AuthentificationResult.UserNotExist;
        }

        if (accessTokenResult.Error == "expired_license")
        {
            return AuthentificationResult.ExpiredLicence;
        }
        
        if (accessTokenResult.Error == "invalid_grant")
        {
            return AuthentificationResult.Error;
        }


        if (!string.IsNullOrWhiteSpace(accessTokenResult.AccessToken))
        {
            

            SaveUserInformationsFromToken(accessTokenResult, login, birthday, password);
            logService.SetUserId(login);
            await SaveTokensInformations(DateTime.Now, accessTokenResult.AccessToken, accessTokenResult.AccessTokenExpiresIn, accessTokenResult.RefreshToken, accessTokenResult.IntervalBetweenTwoConnections);
            return AuthentificationResult.Authenticate;
        }
        
        
            return AuthentificationResult.UnknownError;
    }

    /// <summary>
    /// An empty access token leaves every stored token untouched. The expiry is stored as an
    /// absolute time in the invariant culture: a login at 10:00:00 with expires-in 3600 stores
    /// 11:00:00.
    /// </summary>
    private async Task SaveTokensInformations(DateTime currentDateTime, string accessToken, long accessTokenExpiresIn, string refreshToken, string intervalBetweenTwoConnections)
    {
        if (string.IsNullOrEmpty(accessToken))
        {
            return;
        }

        await SecureStorage.Default.SetAsync("access_token", accessToken);
        await SecureStorage.Default.SetAsync("access_token_expiration_date", currentDateTime.AddSeconds(accessTokenExpiresIn).ToString(CultureInfo.InvariantCulture));
        await SecureStorage.Default.SetAsync("refresh_token", refreshToken);
        await SecureStorage.Default.SetAsync("interval_between_two_connections", intervalBetweenTwoConnections);
    }

    /// <summary>
    /// Profile fields go to Preferences, and the PeferenceUpdated message is sent after they are
    /// set. Login, birthday and the password hash go to SecureStorage. The hash uses the yyyy-MM-dd
    /// birthday, so OffLineAuthenticateAsync can rebuild it.
    /// </summary>
    private async Task<bool> SaveUserInformationsFromToken(AccessTokenResult? token, string login, DateTime birthday, string password)
    {
        if (token == null)
        {
            return false;
        }

        Preferences.Set("last_name", token.LastName);
        Preferences.Set("first_name", token.FirstName);
        Preferences.Set("phone_number", token.Phone);
        Preferences.Set("id_gu", login);

        WeakReferenceMessenger.Default.Send<string>("PeferenceUpdated");

        await SecureStorage.Default.SetAsync("last_login", DateTime.Now.ToString("s", CultureInfo.InvariantCulture));
        await SecureStorage.Default.SetAsync("login", login);
        await SecureStorage.Default.SetAsync("birthday", birthday.ToString("dd/MM/yyyy"));
        await SecureStorage.Default.SetAsync("password", HashPassword(password, birthday.ToString("yyyy-MM-dd")));
        logService.SetUserId(login);

        return true;
    }

    /// <summary>
    /// True when either the stored login or the id_gu preference differs from the given login.
    /// </summary>
    private async Task<bool> IsNewUser(string login)
    {
        string currentIdGu = Preferences.Get("id_gu", string.Empty);
        string storedLogin = await SecureStorageHelper.GetSecuredString("login");
        if (storedLogin != login || currentIdGu != login)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Joins the password and salt with a hyphen, hashes the UTF-8 bytes with SHA-512 and returns
    /// Base64. The same inputs always give the same 88-character string.
    /// </summary>
    private string HashPassword(string password, string salt)
    {
        var saltedPassword = password + "-" + salt;
        var dataBytes = Encoding.UTF8.GetBytes(saltedPassword);

        using (var alg = new SHA512Managed())
        {
            var hash = alg.ComputeHash(dataBytes);
            return Convert.ToBase64String(hash);
        }
    }

    /// <summary>
    /// Runs a sync first and returns Error without contacting the server if the sync fails. The
    /// server's result codes map one to one, and any unlisted code becomes Error.
    /// </summary>
    public async Task<DeleteAccountResultCode> DeleteAccountAsync(string login, DateTime birthday, string password)
    {
        // synchroniser avant de the delete
        var synchroSucceeded = await synchronizationService.SynchroAsync(false);
        if (!synchroSucceeded)
        {
            return DeleteAccountResultCode.Error;
        }
        
        //supprimer l'utilisateur à distance
        var token = await tokenDomain.GetAccessToken().ConfigureAwait(false);
        var result = await userClient.DeleteUser(token, login, birthday, password);
        switch (result)
        {
            case Velveno.Identity.Api.Client.DeleteUserResultCode.Ok:
                return DeleteAccountResultCode.Ok;
            case Velveno.Identity.Api.Client.DeleteUserResultCode.Unauthorized:
                return DeleteAccountResultCode.Unauthorized;
            case Velveno.Identity.Api.Client.DeleteUserResultCode.Error:
            default:
                return DeleteAccountResultCode.Error;
        }
    }
}
