/*
 * Runs a two-step wing photo capture for one sample. The view model raises PlatformActionRequested
 * to ask the platform camera to open or capture. The platform hands the image back through
 * ProcessCapturedMedia, and ValidatePicture stores it in CurrentSample as Picture1 or Picture2
 * with a label from ShapePictureManager. SamplingCurrentState moves from waiting to preview
 * validation on TakePicture and back on CancelPicture; ValidatePicture sends it to the second
 * capture or to Done, which saves the sample and opens the history page. ApplyQueryAttributes must
 * set Data before InitAsync, which reads the species id and starting side from it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Presenter.Controls;
using Velveno.Hunter.Repositories;
using Velveno.Hunter.Viewmodels.Data;
using Newtonsoft.Json;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;

namespace Velveno.Hunter.Viewmodels.Pages;

public partial class CameraViewModel : HunterPageViewModelBase
{
    private readonly INavigationService navigationService;
    private readonly IFileManager fileManager;
    private readonly DeclarationService declarationService;
    private readonly ShapePictureManager shapePictureManager;

    //ui state
    [ObservableProperty]
    private SamplingCameraState samplingCurrentState;
    [ObservableProperty]
    private bool isWaiting = true;
    [ObservableProperty]
    private string instructions = "";

    [ObservableProperty]
    private string initialSide;
    [ObservableProperty]
    private bool isValidating;

    //Shape data
    [ObservableProperty]
    private SampleSide currentSide;
    [ObservableProperty]
    private TwoChoicesSelection selection;

    [ObservableProperty]
    private Sample currentSample;

    public event EventHandler<SamplingCameraActionEventArgs> PlatformActionRequested;

    [ObservableProperty]
    private bool canSelectWings;

    [ObservableProperty]
    private string shapeSource;

    /// <summary>
    /// Base64 text of the latest capture, written by ProcessCapturedMedia; ValidatePicture does
    /// nothing while it is null or empty, and it keeps its value until the next capture replaces
    /// it.
    /// </summary>
    private string currentPicture;
    /// <summary>
    /// The getter reads straight from the manager and the setter ignores its value, so assigning it
    /// changes nothing; ApplyCurrentShapePictureValues raises the change notification by hand
    /// instead.
    /// </summary>
    public string LeftChoiceText
    {
        get => shapePictureManager.LeftChoiceText;
        set
        { }
    }
    public string RightChoiceText
    {
        get => shapePictureManager.RightChoiceText;
        set
        { }
    }

    public CameraDataViewModel Data { get; set; }

    public IRelayCommand TakePictureCommand { get; set; }
    public IRelayCommand CancelPictureCommand { get; set; }
    public IAsyncRelayCommand ValidatePictureCommand { get; set; }

    public IRelayCommand ChangeShapeCommand { get; set; }

    /// <summary>
    /// The calque repository only feeds the ShapePictureManager, which starts on the default set,
    /// so Select would work even before InitAsync has loaded species data.
    /// </summary>
    public CameraViewModel(INavigationService navigationService, DeclarationService declarationService, IFileManager fileManager, CalqueRepository calqueRepository)
    {
        this.navigationService = navigationService;
        this.fileManager = fileManager;
        this.declarationService = declarationService;

        TakePictureCommand = new RelayCommand(TakePicture);
        CancelPictureCommand = new RelayCommand(CancelPicture);
        ValidatePictureCommand = new AsyncRelayCommand(ValidatePicture);
        ChangeShapeCommand = new RelayCommand<string>(ChangeShapeSide);

        // This assigns the backing field directly, so no CurrentSample change notification is
        // raised while the view model is being built.
        currentSample = new();
        ShapeSource = "tourterellesdesbois.png";
        shapePictureManager = new ShapePictureManager(calqueRepository);
    }

    /// <summary>
    /// Any argument other than "LEFT", null included, selects RIGHT; CurrentSide is notified again
    /// after Selection so bindings see the final pair.
    /// </summary>
    private void ChangeShapeSide(string arg)
    {
        var choice = arg == "LEFT" ? TwoChoicesSelection.LEFT : TwoChoicesSelection.RIGHT;
        shapePictureManager.Select(choice);

        ApplyCurrentShapePictureValues();
        Selection = choice;
        OnPropertyChanged(nameof(CurrentSide));
    }

    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // A missing key leaves Data unchanged, while a value of another type sets Data to null
        // through the as cast.
        if (query.TryGetValue("CameraDataViewModel", out var param))
        {
            Data = param as CameraDataViewModel;
        }
    }

    /// <summary>
    /// Reads the manager's Current, so the manager's Select must have run first or Current is null.
    /// </summary>
    private void ApplyCurrentShapePictureValues()
    {
        ShapeSource = shapePictureManager.Current.ShapeSource;
        LeftChoiceText = shapePictureManager.LeftChoiceText;
        RightChoiceText = shapePictureManager.RightChoiceText;
        CurrentSide = shapePictureManager.Current.Side;
        OnPropertyChanged(nameof(LeftChoiceText));
        OnPropertyChanged(nameof(RightChoiceText));
    }

    /// <summary>
    /// Init replaces the manager's dictionary, so Select has to follow it; otherwise Current would
    /// still point into the default entries.
    /// </summary>
    public override async Task InitAsync()
    {
        CanSelectWings = true;
        IsWaiting = true;
        IsValidating = false;
        Instructions = Strings.sampling_camera_first_picture;

        await shapePictureManager.Init(Data.Declaration.SpeciesId);

        // Any Data.Side value other than "LEFT" starts on the RIGHT choice.
        var choice = Data.Side == "LEFT" ? TwoChoicesSelection.LEFT : TwoChoicesSelection.RIGHT;
        shapePictureManager.Select(choice);

        ApplyCurrentShapePictureValues();

        Selection = choice;
        OnPropertyChanged(nameof(Selection));

        await base.InitAsync();
    }

    /// <summary>
    /// For example, a duck calque has a capture count of 1, so the first validation goes straight
    /// to Done and saves the sample. The default set has a count of 2, so the first validation
    /// switches to the other wing, reopens the camera and waits for the second capture with wing
    /// selection locked.
    /// </summary>
    public async Task ValidatePicture()
    {
        if (string.IsNullOrEmpty(currentPicture)) return;
        EnableValidationUI(false);

        if (SamplingCurrentState == SamplingCameraState.FirstPreviewValidation)
        {
            CurrentSample.Picture1Label = shapePictureManager.GetPictureLabel();
            CurrentSample.Picture1 = currentPicture;
        }
        else if (SamplingCurrentState == SamplingCameraState.SecondPreviewValidation)
        {
            CurrentSample.Picture2Label = shapePictureManager.GetPictureLabel();
            CurrentSample.Picture2 = currentPicture;
        }
        else
        {
            // Validation is turned off just above, so in any other state the UI is left waiting
            // and nothing is stored.
            return; //We can't be there
        }

        // Both states and the capture count are read before SamplingCurrentState changes below.
        if (SamplingCurrentState == SamplingCameraState.SecondPreviewValidation || (SamplingCurrentState == SamplingCameraState.FirstPreviewValidation && shapePictureManager.RequestedCaptureCount == 1))
        {
            //End of the picture process let's save sample and navigate to the history page
            SamplingCurrentState = SamplingCameraState.Done;
            IsWaiting = IsValidating = false;
            await CompleteSample(CurrentSample);
        }
        else //To the second picture
        {
            // The manager switches first so the overlay, texts and side copied next belong to the
            // other choice; Selection is then toggled to match it.
            shapePictureManager.SwitchSelection();

            ApplyCurrentShapePictureValues();
            Selection = Selection == TwoChoicesSelection.LEFT ? TwoChoicesSelection.RIGHT : TwoChoicesSelection.LEFT;
            OnPropertyChanged(nameof(Selection));

            PlatformActionRequested?.Invoke(this, new SamplingCameraActionEventArgs(SamplingCameraAction.OpenCamera));
            SamplingCurrentState = SamplingCameraState.WaitingSecondCapture;
            Instructions = Strings.sampling_camera_second_picture;
            CanSelectWings = false;
        }
    }

    /// <summary>
    /// The validation UI is turned on in every state, but a capture is requested and the state
    /// moves only while it is waiting for the first or second capture.
    /// </summary>
    public void TakePicture()
    {
        EnableValidationUI();
        if (SamplingCurrentState == SamplingCameraState.WaitingFirstCapture)
        {
            PlatformActionRequested?.Invoke(this, new SamplingCameraActionEventArgs(SamplingCameraAction.CaptureCamera1));
            SamplingCurrentState = SamplingCameraState.FirstPreviewValidation;
        }
        else if (SamplingCurrentState == SamplingCameraState.WaitingSecondCapture)
        {
            PlatformActionRequested?.Invoke(this, new SamplingCameraActionEventArgs(SamplingCameraAction.CaptureCamera2));
            SamplingCurrentState = SamplingCameraState.SecondPreviewValidation;
        }
    }

    /// <summary>
    /// Returns to the matching waiting state and reopens the camera; currentPicture keeps the
    /// rejected image until a new capture arrives.
    /// </summary>
    public void CancelPicture()
    {
        EnableValidationUI(false);
        if (SamplingCurrentState == SamplingCameraState.FirstPreviewValidation)
        {
            PlatformActionRequested?.Invoke(this, new SamplingCameraActionEventArgs(SamplingCameraAction.OpenCamera));
            SamplingCurrentState = SamplingCameraState.WaitingFirstCapture;
        }
        else if (SamplingCurrentState == SamplingCameraState.SecondPreviewValidation)
        {
            PlatformActionRequested?.Invoke(this, new SamplingCameraActionEventArgs(SamplingCameraAction.OpenCamera));
            SamplingCurrentState = SamplingCameraState.WaitingSecondCapture;
            Instructions = Strings.sampling_camera_second_picture;
        }
    }

    /// <summary>
    /// IsWaiting and IsValidating are always set to opposite values.
    /// </summary>
    private void EnableValidationUI(bool enable = true)
    {
        IsWaiting = !enable;
        IsValidating = enable;
    }

    /// <summary>
    /// The declaration is updated before navigation, so an exception from the update stops the page
    /// change.
    /// </summary>
    private async Task CompleteSample(Sample sample)
    {
        //Final process to complete and save sample
        await declarationService.UpdateDeclarationWithSample(Data.Declaration.DeclarationId, sample);
        //Navigate to the declaration sample list page
        await navigationService.NavigateToSpecificPath<HistoryPage, HistoryParameter>("HomePage/HistoryPage", new HistoryParameter { ShouldDisplayBar = true });
    }

    /// <summary>
    /// Rewinding to position 0 copies the whole stream even if it was already read, which requires
    /// a seekable stream. Every 3 bytes become 4 base64 characters, so a 3,000-byte image gives
    /// 4,000 characters.
    /// </summary>
    public void ProcessCapturedMedia(Stream media)
    {
        media.Position = 0;
        var memoryStream = new MemoryStream();
        media.CopyTo(memoryStream);
        byte[] imageBytes = memoryStream.ToArray();
        currentPicture = Convert.ToBase64String(imageBytes);
    }
}
