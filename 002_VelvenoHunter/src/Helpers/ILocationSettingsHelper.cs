namespace Velveno.Hunter.Helpers;

/// <summary>
/// Interface for location settings helper.
/// </summary>
public interface ILocationSettingsHelper
{
    /// <summary>
    /// Opens the application settings.
    /// </summary>
    void OpenApplicationSettings();

    /// <summary>
    /// Opens the system settings.
    /// </summary>
    void OpenSystemSettings();

    /// <summary>
    /// Determines whether it can open system settings.
    /// </summary>
    /// <returns>True if the system settings can be opened; otherwise, false.</returns>
    bool CanOpenSystemSettings();
}
