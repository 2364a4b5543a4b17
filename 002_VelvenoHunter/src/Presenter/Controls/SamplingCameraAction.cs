namespace Velveno.Hunter.Presenter.Controls;

/// <summary>
/// User action on the sampling camera
/// </summary>
public enum SamplingCameraAction
{
    /// <summary>
    /// Capture the first image
    /// </summary>
    CaptureCamera1,
    /// <summary>
    /// Capture the second image
    /// </summary>
    CaptureCamera2,
    /// <summary>
    /// Open the sampling camera
    /// </summary>
    OpenCamera
}
