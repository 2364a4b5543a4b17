/*
 * Builds a user client for the identity service on a new HttpClient, taking its base address from
 * the AppConfig section and adding headers for device details, app version and, when stored, a
 * hunter id.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Microsoft.Maui.Storage;
using Velveno.Hunter.Domain;
using Velveno.Identity.Api.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace Velveno.Hunter;

public class UserClientFactory
{
    readonly IConfiguration configuration;

    public UserClientFactory(IConfiguration configuration)
    {
        this.configuration = configuration;
    }

    /// <summary>
    /// Returns object, so callers cast it; headers are read at creation, so a later stored hunter
    /// id reaches only clients created afterwards.
    /// </summary>
    public object Create()
    {
        // Throws if the AppConfig section is missing.
        var config = configuration.GetRequiredSection(nameof(AppConfig)).Get<AppConfig>();

        var httpClient = new HttpClient
        {
            BaseAddress = new Uri(config.IdentityUrl)
        };

        var deviceInfo = DeviceInfo.Current;
        httpClient.DefaultRequestHeaders.Add("DeviceMainInformations", $"{deviceInfo.Platform} ({deviceInfo.Manufacturer}), {deviceInfo.Model}, {deviceInfo.VersionString}");
        httpClient.DefaultRequestHeaders.Add("MobileApplicationVersion", VersionTracking.CurrentVersion);

        var hunterId = Preferences.Get("id_gu", string.Empty);

        // Skipped when the preference is empty, so such requests carry no HunterId header.
        if (!string.IsNullOrEmpty(hunterId))
        {
            httpClient.DefaultRequestHeaders.Add("HunterId", hunterId);
        }

        return new UserClient(httpClient);
    }
}
