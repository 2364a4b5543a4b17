/*
 * Builds the identity API client. It reads AppConfig from configuration, points a new HttpClient
 * at its IdentityUrl, and adds headers to every request with the device description and the app
 * version. A HunterId header is added only when an id_gu preference is stored. Create returns
 * object, so callers must cast the result to AuthenticateClient.
 */
using Velveno.Identity.Api.Client;
using Microsoft.Extensions.Configuration;
using System.Net.Http.Headers;
using System;
using Microsoft.Maui.Devices;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace Velveno.Hunter.Infrastructure;
public class AuthenticateClientFactory
{
    private readonly IConfiguration configuration;
    
    public AuthenticateClientFactory(IConfiguration configuration)
    {
        this.configuration = configuration;
    }

    public object Create()
    {
        var appConfig = configuration.GetRequiredSection(nameof(AppConfig)).Get<AppConfig>();
        var httpClient = new HttpClient
        {
            BaseAddress = new Uri(appConfig.IdentityUrl)
        };

        var deviceInfo = DeviceInfo.Current;
        httpClient.DefaultRequestHeaders.Add("DeviceMainInformations", $"{deviceInfo.Platform} ({deviceInfo.Manufacturer}), {deviceInfo.Model}, {deviceInfo.VersionString}");
        httpClient.DefaultRequestHeaders.Add("MobileApplicationVersion", VersionTracking.CurrentVersion);
        // A missing or empty preference leaves the HunterId header out instead of sending an empty
        // value.
        string id_gu = Preferences.Get("id_gu", string.Empty);
        if (!string.IsNullOrEmpty(id_gu))
            httpClient.DefaultRequestHeaders.Add("HunterId", id_gu);

        return new AuthenticateClient(httpClient);
    }
}
