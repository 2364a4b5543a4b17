/*
 * Works out whether a newer app build is on record and builds the popup that announces it.
 * CheckAppVersion compares the installed build number with rows in the local AppVersion table, and
 * a mandatory update takes precedence over an optional one. GetCustomPopupViewModel turns that
 * verdict into popup settings whose update button runs UpdateCommand, which opens the platform's
 * store page in an external browser.
 */
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Presenter.Infrastructure;
using SQLite;
using System.Diagnostics.CodeAnalysis;

namespace Velveno.Hunter.Domain;

public class AppVersionDomain
{
    private readonly SQLiteAsyncConnection db;
    private readonly IPopupPageService popupPageService;
    public IAsyncRelayCommand UpdateCommand => new AsyncRelayCommand(UpdateAsync);

    public AppVersionDomain(SQLiteAsyncConnection db, IPopupPageService popupPageService)
    {
        this.db = db;
        this.popupPageService = popupPageService;
    }

    /// <summary>
    /// Newer rows are read with the most recent PublishingDate first, so each FirstOrDefault picks
    /// the latest matching row. Example: installed build 40 with rows 41 optional and 42 mandatory
    /// gives Available and IsMandatory true and Infos set to build 42, whatever the publishing
    /// order. With no newer rows the result keeps its defaults: not available, not mandatory, Infos
    /// null.
    /// </summary>
    public async Task<UpdateVersionInfo> CheckAppVersion()
    {
        var versionInfo = new UpdateVersionInfo();
        // When the build is unreadable or not positive, no version counts as newer.
        if (!int.TryParse(VersionTracking.CurrentBuild, out int currentBuild) || currentBuild <= 0)
        {
            versionInfo.Available = false;
            return versionInfo;
        }
               
        var appVersionsParBuildSuperieurAuBuildInstalle = await db.Table<AppVersion>().Where(av => av.Build > currentBuild).OrderByDescending(av => av.PublishingDate).ToListAsync();
        if (appVersionsParBuildSuperieurAuBuildInstalle.Any(uv => uv.IsMandatory))
        {
            versionInfo.Available = true;
            versionInfo.IsMandatory = true;
            versionInfo.Infos = appVersionsParBuildSuperieurAuBuildInstalle.FirstOrDefault(uv => uv.IsMandatory); 
        }
        else if (appVersionsParBuildSuperieurAuBuildInstalle.Any(uv => !uv.IsMandatory))
        {
            versionInfo.Available = true;
            versionInfo.IsMandatory = false;
            versionInfo.Infos = appVersionsParBuildSuperieurAuBuildInstalle.FirstOrDefault(uv => !uv.IsMandatory);
        }
        return versionInfo;
    }

    /// <summary>
    /// The continue button is left out for a mandatory update, and the popup cannot be dismissed,
    /// so the user's only way forward is the store. An optional update closes on a button.
    /// </summary>
    public CustomPopupViewModel GetCustomPopupViewModel(string? customMessage, bool isMandatory) => new()
    {
        Logo = "update.png",
        Title = Strings.update_popup_label_title,
        Message = customMessage ?? (isMandatory ? Strings.update_popup_label_message_mandatory_update : Strings.update_popup_label_message_optional_update),
        LeftyButtonText = isMandatory ? null : Strings.update_popup_button_continue,
        RightyButtonText = Strings.update_popup_button_update,
        RightyButtonCommand = UpdateCommand,
        CanBeDismiss = false,
        DismissAfterClick = !isMandatory
    };
    /// <summary>
    /// The store address is chosen by platform. On any platform other than iOS and Android the
    /// address stays empty, and the method returns without opening anything.
    /// </summary>
    private async Task UpdateAsync()
    {
        var packageSite = string.Empty;
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            packageSite = "itms-apps://itunes.apple.com/app/id1434665762";
        }
        else if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            packageSite = "https://play.google.com/store/apps/details?id=com.velveno.hunter";
        }
        if (string.IsNullOrEmpty(packageSite))
        {
            return;
        }
        await Browser.OpenAsync(packageSite, BrowserLaunchMode.External);
    }

    /// <summary>
    /// Result of CheckAppVersion. Infos holds the chosen AppVersion row.
    /// </summary>
    public class UpdateVersionInfo
    {
        public bool Available { get; set; }
        public bool IsMandatory { get; set; }
        public AppVersion? Infos { get; set; }
    }
}
