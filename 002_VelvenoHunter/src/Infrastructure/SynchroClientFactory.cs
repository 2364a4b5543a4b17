/*
 * Builds the sync API client from three parts. It keeps a device id in Preferences, and it creates
 * an HttpClient aimed at AppConfig.HunterUrl with device, app version and optional HunterId
 * headers. It then wraps that HttpClient, the local SQLite database, the file manager and the
 * build number in a SynchroClient. Create returns object, so callers must cast the result.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Devices;
using SQLite;
using System;
using System.Net.Http.Headers;
using Velveno.Hunter.Api.Client;

namespace Velveno.Hunter.Infrastructure;
public class SynchroClientFactory
{
    private readonly IConfiguration configuration;
    private readonly SQLiteAsyncConnection db;
    private readonly IFileManager fileManager;

    public SynchroClientFactory(IConfiguration configuration, SQLiteAsyncConnection db, IFileManager fileManager)
    {
        this.configuration = configuration;
        this.db = db;
        this.fileManager = fileManager;
    }

    public object Create()
    {
        // On the first run no id is stored, so a new GUID is made and saved. Later runs read the
        // same value and write it back, which keeps the device id stable across launches.
        var deviceIdStr = Preferences.Get("deviceid", Guid.NewGuid().ToString());
        Preferences.Set("deviceid", deviceIdStr);

        var appConfig = configuration.GetRequiredSection(nameof(AppConfig)).Get<AppConfig>();
        var httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(appConfig.HunterUrl);
        var deviceInfo = DeviceInfo.Current;
        httpClient.DefaultRequestHeaders.Add("DeviceMainInformations", $"{deviceInfo.Platform} ({deviceInfo.Manufacturer}), {deviceInfo.Model}, {deviceInfo.VersionString}");

        httpClient.DefaultRequestHeaders.Add("MobileApplicationVersion", VersionTracking.CurrentVersion);

        string id_gu = Preferences.Get("id_gu", string.Empty);
        if (!string.IsNullOrEmpty(id_gu))
            httpClient.DefaultRequestHeaders.Add("HunterId", id_gu);

        // A build string that is not numeric, or is negative, leaves the value at 0. For example,
        // build "57" gives 57 and "abc" gives 0, so the value is never null.
        int? currentBuildIntReleaseNumber = 0;
        if (Int32.TryParse(VersionTracking.CurrentBuild, out var result) && result >= 0)
            currentBuildIntReleaseNumber = result;

        // The stored deviceid must parse as a GUID, because the Guid constructor throws otherwise.
        return new SynchroClient(new HttpClientProxy(httpClient), new LocalDb(db), fileManager, currentBuildIntReleaseNumber)
        {
            DeviceId = new Guid(deviceIdStr),

            // FCMToken seems broken after the first login. It run the BackgroundSynchro.StartService()
            // and the service set the value. But the first synchro has already run so it not taking the new value.
            FCMToken = Preferences.Get("fcmToken", null)
        };
    }
}
