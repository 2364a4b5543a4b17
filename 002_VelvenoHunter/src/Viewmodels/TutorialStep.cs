namespace Velveno.Hunter.Viewmodels;

/// <summary>
/// Class for tutorial step.
/// </summary>
public class TutorialStep
{
    /// <summary>
    /// Gets or sets the step number.
    /// </summary>
    public string StepNumber
    {
        // Label shown to the user as written, such as "1/6"; it is not parsed.
        get; set;
    }

    /// <summary>
    /// Gets or sets the step details.
    /// </summary>
    public string StepDetails
    {
        get; set;
    }

    /// <summary>
    /// Gets or sets the step screenshot image source.
    /// </summary>
    public string StepScreenshotImageSource
    {
        // Image file name that includes the platform prefix set when the steps are built.
        get; set;
    }

    /// <summary>
    /// Gets or sets the step state.
    /// </summary>
    public StepState StepState
    {
        get; set;
    }
}
