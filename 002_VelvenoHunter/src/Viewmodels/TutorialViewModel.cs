/*
 * Runs a six-step tutorial whose steps are built in InitAsync with screenshot names prefixed by
 * platform. The Previous and Next commands move CurrentStepPosition, which the view can follow
 * through the generated change notification. Cancel either restarts navigation at HomePage or goes
 * back, depending on the isCreation flag taken from query parameters.
 */
namespace Velveno.Hunter.Viewmodels;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Presenter.PageParameters;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using System.Collections.ObjectModel;

/// <summary>
/// viewModel for tutorial steps
/// </summary>
public partial class TutorialViewModel : HunterPageViewModelBase
{
    /// <summary>
    /// Kept here because the base constructor is called without a navigation service.
    /// </summary>
    private readonly INavigationService navigationService;
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="navigationService">Service in charge of navigation</param>
    public TutorialViewModel(INavigationService navigationService)
        : base()
    {
        this.navigationService = navigationService;
    }

    /// <summary>
    /// Gets the cancel command.
    /// </summary>
    public IAsyncRelayCommand CancelCommand => new AsyncRelayCommand(CancelAsync);

    /// <summary>
    /// Gets the previous step command.
    /// </summary>
    public IRelayCommand PreviousCommand => new RelayCommand(PreviousStep);

    /// <summary>
    /// Gets the next step command.
    /// </summary>
    public IRelayCommand NextCommand => new RelayCommand(NextStep);

    /// <summary>
    /// Gets or sets the tutorial steps.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<TutorialStep> tutorialSteps;

    /// <summary>
    /// Gets or sets the current step position.
    /// </summary>
    [ObservableProperty]
    private int currentStepPosition;

    /// <summary>
    /// Defaults to true, so without a page parameter Cancel restarts at HomePage.
    /// </summary>
    private bool isCreation = true;


    /// <inheritdoc />
    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // The flag is overwritten only when the key is present and holds a TutorialPageParameter,
        // and otherwise keeps its current value.
        if (query.TryGetValue(nameof(TutorialPageParameter), out var tutorialPageParameterVal) && tutorialPageParameterVal is TutorialPageParameter tutorialPageParameter)
        {
            this.isCreation = tutorialPageParameter.IsCreation;
        }
    }

    /// <inheritdoc />
    public override Task InitAsync()
    {
        // The step collection is replaced on every InitAsync call, before base initialisation
        // runs.
        this.InitTutorialSteps();

        return base.InitAsync();
    }

    private void InitTutorialSteps()
    {
        // Android gets "android_", and every other platform gets "ios_". For example, the home
        // step on Android resolves to "android_tutorial_home.jpg".
        var os_prefix = DeviceInfo.Current.Platform == DevicePlatform.Android ? "android_" : "ios_";
        this.TutorialSteps = new ObservableCollection<TutorialStep>();
        // The "n/6" labels are fixed strings, and only the first and last steps carry the First
        // and Last states, so adding a step means updating the labels and the Last marker.
        this.TutorialSteps.Add(
            new TutorialStep
            {
                StepNumber = "1/6", StepDetails = Strings.tutorial_header_home, StepScreenshotImageSource = $"{os_prefix}tutorial_home.jpg",
                StepState = StepState.First
            });
        this.TutorialSteps.Add(
            new TutorialStep
            {
                StepNumber = "2/6", StepDetails = Strings.tutorial_header_geolocation,
                StepScreenshotImageSource = $"{os_prefix}tutorial_geolocation.jpg", StepState = StepState.Default
            });
        this.TutorialSteps.Add(
            new TutorialStep
            {
                StepNumber = "3/6", StepDetails = Strings.tutorial_header_quotas,
                StepScreenshotImageSource = $"{os_prefix}tutorial_quotas.jpg", StepState = StepState.Default
            });
        this.TutorialSteps.Add(
            new TutorialStep
            {
                StepNumber = "4/6", StepDetails = Strings.tutorial_header_history,
                StepScreenshotImageSource = $"{os_prefix}tutorial_history.jpg", StepState = StepState.Default
            });
        this.TutorialSteps.Add(
            new TutorialStep
            {
                StepNumber = "5/6", StepDetails = Strings.tutorial_header_history_details,
                StepScreenshotImageSource = $"{os_prefix}tutorial_history_details.jpg", StepState = StepState.Default
            });
        this.TutorialSteps.Add(
            new TutorialStep
            {
                StepNumber = "6/6", StepDetails = Strings.tutorial_header_menu,
                StepScreenshotImageSource = $"{os_prefix}tutorial_menu.jpg", StepState = StepState.Last
            });
    }

    /// <summary>
    /// A creation flow resets navigation to HomePage, and any other flow pops back to the page that
    /// opened the tutorial.
    /// </summary>
    private async Task CancelAsync()
    {
        if (this.isCreation)
        {
            await this.navigationService.Start<HomePage>();
        }
        else
        {
            await this.navigationService.NavigateBack();
        }
    }

    /// <summary>
    /// Moves one step back by decrementing the bound position while it is zero or more.
    /// </summary>
    private void PreviousStep()
    {
        if (this.CurrentStepPosition >= 0)
        {
            this.CurrentStepPosition--;
        }
    }

    /// <summary>
    /// Moves one step forward by incrementing the bound position while it is below the number of
    /// steps.
    /// </summary>
    private void NextStep()
    {
        if (this.CurrentStepPosition < this.TutorialSteps.Count)
        {
            this.CurrentStepPosition++;
        }
    }
}
