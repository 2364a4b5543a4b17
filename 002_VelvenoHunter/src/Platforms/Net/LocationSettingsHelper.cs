using Velveno.Hunter.Helpers;

namespace Velveno.Hunter.Services;

/// <summary>
/// The net10.0 counterpart of the Android LocationSettingsHelper: only the application's own
/// settings can be shown; there is no system location screen to open.
/// </summary>
public class LocationSettingsHelper : ILocationSettingsHelper
{
    public void OpenApplicationSettings()
    {
        AppInfo.Current.ShowSettingsUI();
    }

    public void OpenSystemSettings()
    {
    }

    public bool CanOpenSystemSettings()
    {
        return false;
    }
}
