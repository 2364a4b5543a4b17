namespace Velveno.Hunter.Helpers;

/// <summary>
/// Interface for status bar helper.
/// </summary>
public interface IStatusBarHelper
{
    /// <summary>
    /// Sets the fixed status bar.
    /// </summary>
    void SetFixedStatusBar();

    /// <summary>
    /// Sets the translucent status bar.
    /// </summary>
    void SetTranslucentStatusBar();
}
