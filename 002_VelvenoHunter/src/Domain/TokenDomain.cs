/*
 * Obtains hunter access tokens from the identity API and keeps them in MAUI SecureStorage, along
 * with their expiry time, refresh token and connection interval. GenerateAccessToken logs in with
 * credentials, while GetAccessToken returns the stored token and first refreshes it when the
 * stored expiry has passed. Both paths save through SaveTokensInformations, which writes the keys
 * that GetAccessToken reads back.
 */
using Velveno.Hunter.Helpers;
using Velveno.Hunter.Infrastructure;
using Velveno.Identity.Api.Client;
using System;
using System.Threading.Tasks;

namespace Velveno.Hunter.Domain;

public class TokenDomain
{
    private readonly IAuthenticateClient authenticateClient;
    private readonly IDateTimeService dateTimeService;

    public TokenDomain(IAuthenticateClient authenticateClient, IDateTimeService dateTimeService)
    {
        this.authenticateClient = authenticateClient;
        this.dateTimeService = dateTimeService;
    }

    public async Task<string?> GetAccessToken()
    {
        var accessToken = await SecureStorageHelper.GetSecuredString("access_token").ConfigureAwait(false);

        // If the expiry cannot be parsed, the stored token is returned without a refresh. After
        // expiry, a failed refresh goes to the fallback passed to CatchErrorHttpHandler, which
        // yields null, so the caller gets null rather than the expired token.
        if (DateTime.TryParse(await SecureStorageHelper.GetSecuredString("access_token_expiration_date").ConfigureAwait(false), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var expirationDate) && dateTimeService.GetDateTime() >=  expirationDate)
        {
            var refreshToken = await SecureStorageHelper.GetSecuredString("refresh_token").ConfigureAwait(false);
            var token = await RefreshAccessToken(refreshToken).CatchErrorHttpHandler(() => Task.FromResult<AccessTokenResult?>(null)).ConfigureAwait(false);
            accessToken = token?.AccessToken;
        }

        return accessToken;
    }

    /// <summary>
    /// Générer un token d'accès.
    /// </summary>
    public async Task<AccessTokenResult> GenerateAccessToken(string login, DateTime birthDay, string password)
    {
        // The clock is read before the network call, so the saved expiry counts from the start of
        // the request. Errors from AuthenticateHunter are not caught here.
        var currentDateTime = dateTimeService.GetDateTime();
        var token = await authenticateClient.AuthenticateHunter(login, birthDay, password);

        await SaveTokensInformations(currentDateTime, token.AccessToken, token.AccessTokenExpiresIn, token.RefreshToken, token.IntervalBetweenTwoConnections);

        return token;
    }

    /// <summary>
    /// Generé un token d'accès via le refresh token.
    /// </summary>
    private async Task<AccessTokenResult> RefreshAccessToken(string refreshToken)
    {
        var currentDateTime = dateTimeService.GetDateTime();
        var token = await authenticateClient.RefreshHunterToken(refreshToken);

        await SaveTokensInformations(currentDateTime, token.AccessToken, token.AccessTokenExpiresIn, token.RefreshToken, token.IntervalBetweenTwoConnections);

        return token;
    }

    /// <summary>
    /// Enregistrer toutes les informations relatives du token d'accès sur le stockage sécurisé.
    /// </summary>
    private async Task SaveTokensInformations(DateTime currentDateTime, string accessToken, long accessTokenExpiresIn, string refreshToken, string intervalBetweenTwoConnections)
    { 
        // An empty access token leaves every previously stored value in place.
        if (string.IsNullOrEmpty(accessToken))
        { 
            return; 
        }

        await Microsoft.Maui.Storage.SecureStorage.SetAsync("access_token", accessToken);
        // The expiry is the request time plus the lifetime in seconds; for example, 10:00:00 plus
        // 3600 gives 11:00:00. It is written in the invariant culture that GetAccessToken parses
        // with.
        await Microsoft.Maui.Storage.SecureStorage.SetAsync("access_token_expiration_date", currentDateTime.AddSeconds(accessTokenExpiresIn).ToString(System.Globalization.CultureInfo.InvariantCulture));
        await Microsoft.Maui.Storage.SecureStorage.SetAsync("refresh_token", refreshToken);
        await Microsoft.Maui.Storage.SecureStorage.SetAsync("interval_between_two_connections", intervalBetweenTwoConnections);
    }
}
