namespace Velveno.Hunter.Viewmodels.Pages;

/// <summary>
/// Déclaration d'échantillontage state
/// </summary>
public enum SamplingCameraState
{
    /// <summary>
    /// waiting for first capture
    /// </summary>
    WaitingFirstCapture,
    /// <summary>
    /// Waiting for second capture
    /// </summary>
    WaitingSecondCapture,
    /// <summary>
    /// First image has been taken and we are waiting for user validation
    /// </summary>
    FirstPreviewValidation,
    /// <summary>
    /// Second image has been taken and we are waiting for user validation
    /// </summary>
    SecondPreviewValidation,
    /// <summary>
    /// the 2 samples have been taken
    /// </summary>
    Done
}
