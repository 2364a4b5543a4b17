/*
 * Pages through the individual catches of one declaration and shows, for each, a QR code, whether
 * IA results exist and whether it can still be given. ApplyQueryAttributes receives the
 * declaration. InitAsync then builds one details item per catch from the local database. The next
 * and previous commands move CurrentIndex and recompute the QR code, CanGive and HasIaResults.
 * Giving shares a QR image, adds the catch's take number to a comma-separated gift list and saves
 * it through DeclarationService. While events are registered, each completed synchronization
 * reloads IA details and refreshes the catches whose state changed.
 */
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Infrastructure;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Helpers;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Presenter;
using SQLite;
using ZXing;
using ZXing.Common;

namespace Velveno.Hunter.Viewmodels;

public partial class HistoryDetailsViewModel : HunterPageViewModelBase
{
    private readonly ILocalDb localDb;

    private readonly INavigationService navigationService;

    private readonly IShareService shareService;

    private readonly DeclarationService declarationService;

    private readonly IQRCodeService qrCodeService;

    private readonly ISynchronizationService synchronizationService;

    /// <summary>
    /// Set only after the first build, so ApplyQueryAttributes leaves the initial build to
    /// InitAsync.
    /// </summary>
    private bool hasInit = false;

    [ObservableProperty]
    private HistoryDeclarationViewModel? currentDeclaration;

    [ObservableProperty]
    private List<HistoryDeclarationDetailsViewModel> detailsItems;

    [ObservableProperty]
    private HistoryDeclarationDetailsViewModel currentDetailsItem;

    /// <summary>
    /// Index into DetailsItems. Items are built from the highest take number down, so index 0 is
    /// the latest catch.
    /// </summary>
    [ObservableProperty]
    private int currentIndex;

    /// <summary>
    /// Text encoded for the current catch. ShareQrCodeAsync turns it into the shared image.
    /// </summary>
    [ObservableProperty]
    private string qrCode;

    [ObservableProperty]
    public bool canGive = false;

    public IAsyncRelayCommand NextItemCommand => new AsyncRelayCommand(NextItemAsync);

    public IAsyncRelayCommand PreviousItemCommand => new AsyncRelayCommand(PreviousItemAsync);

    /// <summary>
    /// Take numbers already given, parsed from CurrentDeclaration.GiftItems and written back to it.
    /// </summary>
    private List<int> giftItemsList = [];

    /// <summary>
    /// The command's CanExecute reads CanGive.
    /// </summary>
    public IAsyncRelayCommand GiveCommand => giveCommand = new AsyncRelayCommand(GiveAsync, () => CanGive);

    private IAsyncRelayCommand giveCommand;

    public ICommand SelectWingCommand => selectWingCommand = GetSafeCommand(SelectWingAsync, null, nameof(SelectWingCommand));

    private ICommand selectWingCommand;

    public ICommand SeeIaResultsCommand => seeIaResultsCommand = GetSafeCommand(SeeIaResults, null, nameof(SeeIaResultsCommand));

    private ICommand seeIaResultsCommand;

    /// <summary>
    /// Starts true until FillDetailsItems computes it for the first item shown.
    /// </summary>
    [ObservableProperty]
    public bool hasIaResults = true;

    public HistoryDetailsViewModel(SQLiteAsyncConnection db, INavigationService navigationService, IShareService shareService, DeclarationService declarationService, IQRCodeService qrCodeService, ISynchronizationService synchronizationService)
    {
        localDb = new LocalDb(db);
        this.navigationService = navigationService;
        this.shareService = shareService;
        this.declarationService = declarationService;
        this.qrCodeService = qrCodeService;
        this.synchronizationService = synchronizationService;
    }

    public override async Task InitAsync()
    {
        // Items are built before hasInit is set, so a query arriving during the build does not
        // start a second build.
        await FillDetailsItems();
        hasInit = true;
    }

    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.ContainsKey("HistoryDeclarationViewModel")) {
            CurrentDeclaration = query["HistoryDeclarationViewModel"] as HistoryDeclarationViewModel;

            // Rebuilds only after init, and only when a target take differs from the one shown.
            // For example, target 12 while showing 14 rebuilds the list and lands on 12.
            if (hasInit && CurrentDeclaration.IdTakeTarget != null && CurrentDetailsItem.IaDetails?.IdTake != CurrentDeclaration.IdTakeTarget)
            {
                FillDetailsItems();
            }
        }
    }

    public override void RegisterEvent()
    {
        synchronizationService.SynchronizationCompleted += OnSynchronizationCompleted;
    }

    public override void UnRegisterEvent()
    {
        synchronizationService.SynchronizationCompleted -= OnSynchronizationCompleted;
    }

    /// <summary>
    /// Matches server details to items by take number (Counter equals IdTake). IA fields are copied
    /// only when the state differs. If the updated catch is the one on screen, it is re-exposed to
    /// the view.
    /// </summary>
    private async void OnSynchronizationCompleted(object sender, EventArgs e)
    {
        var details = await declarationService.GetDetails(CurrentDeclaration.DeclarationId);

        foreach (var declarationDetails in details)
        {
            var detailsViewModel = DetailsItems.FirstOrDefault(di => di.Counter == declarationDetails.IdTake);
            // A catch shown without a local details row gets its results when the page is built
            // again.
            if (detailsViewModel?.IaDetails == null)
            {
                continue;
            }

            if (declarationDetails.State == detailsViewModel.IaDetails.State)
            {
                continue;
            }

            // Updates the existing IA details object in place rather than replacing it.
            detailsViewModel.IaDetails.State = declarationDetails.State;
            detailsViewModel.IaDetails.AgeIa = declarationDetails.AgeIa;
            detailsViewModel.IaDetails.AgeHunterEvaluation = declarationDetails.AgeHunterEvaluation;
            detailsViewModel.IaDetails.AgeConfidenceScore = declarationDetails.AgeConfidenceScore;
            detailsViewModel.IaDetails.GenderIa = declarationDetails.GenderIa;
            detailsViewModel.IaDetails.GenderHunterEvaluation = declarationDetails.GenderHunterEvaluation;
            detailsViewModel.IaDetails.GenderConfidenceScore = declarationDetails.GenderConfidenceScore;

            // Other catches are updated without notification. Only the shown catch needs a visible
            // refresh.
            if (CurrentDetailsItem.Counter != declarationDetails.IdTake)
            {
                continue;
            }

            // Reassigning the same reference raises no change, so the explicit OnPropertyChanged
            // below makes bindings reread the updated IA fields.
            CurrentDetailsItem = DetailsItems[CurrentIndex];
            // Results count as available only in the IaResultsReady or IaResultsEvaluated states.
            // A catch without IA details has none.
            HasIaResults = ((CurrentDetailsItem.IaDetails == null) || (CurrentDetailsItem.IaDetails.State != "IaResultsReady" && CurrentDetailsItem.IaDetails.State != "IaResultsEvaluated")) ? false : true;

            OnPropertyChanged(nameof(CurrentDetailsItem));

            OnPropertyChanged(nameof(HasIaResults));
        }
    }

    /// <summary>
    /// Rebuilds every catch item, restores the given-take list, selects the starting catch, then
    /// derives CanGive, the QR code and HasIaResults for it. Does nothing before a declaration is
    /// received.
    /// </summary>
    private async Task FillDetailsItems()
    {
        if(CurrentDeclaration == null)
        {
            return;
        }

        DetailsItems = new List<HistoryDeclarationDetailsViewModel>();
        // Must run before UpdateCanGive below, which checks this list.
        InitGiftItemsList();

        // Counts down from Quantity. With 10 earlier individuals and quantity 3, the Counters are
        // 13, 12 and 11 at indexes 0, 1 and 2.
        for (var i = CurrentDeclaration.Quantity; i >= 1; i--)
        {
            // Reads all local details rows on each pass, then filters them by declaration and take
            // number.
            var detailsDb = await localDb.GetDeclarationDetails();
            var declarationDetailsDb = detailsDb.FirstOrDefault(d => d.DeclarationId == CurrentDeclaration.DeclarationId && d.IdTake == (CurrentDeclaration.TotalSeasonalIndividual + i));

            DeclarationIaDetailsViewModel detailsIaDeclaration;
            if (declarationDetailsDb != null)
            {
                detailsIaDeclaration = new DeclarationIaDetailsViewModel
                {
                    DeclarationId = declarationDetailsDb.DeclarationId,
                    IdTake = declarationDetailsDb.IdTake,
                    AgeConfidenceScore = declarationDetailsDb.AgeConfidenceScore,
                    AgeHunterEvaluation = declarationDetailsDb.AgeHunterEvaluation,
                    AgeIa = declarationDetailsDb.AgeIa,
                    GenderConfidenceScore = declarationDetailsDb.GenderConfidenceScore,
                    GenderHunterEvaluation = declarationDetailsDb.GenderHunterEvaluation,
                    GenderIa = declarationDetailsDb.GenderIa,
                    Specie = CurrentDeclaration.SpeciesName,
                    State = declarationDetailsDb.State
                };
            }
            else
            {
                // A catch with no local row keeps null IA details, which makes HasIaResults false
                // for it.
                detailsIaDeclaration = null;
            }

            var detailsViewModel = new HistoryDeclarationDetailsViewModel(detailsIaDeclaration, CurrentDeclaration.DPM)
            {
                Counter = CurrentDeclaration.TotalSeasonalIndividual + i,
            };
            // The first item built (highest take) has no previous item, and the take ending at 1
            // has no next item.
            if (i != CurrentDeclaration.Quantity)
            {
                detailsViewModel.HasPrevious = true;
            }
            if (i != 1)
            {
                detailsViewModel.HasNext = true;
            }
            DetailsItems.Add(detailsViewModel);
        }

        // Jumps to the target take if it is in the list. Otherwise CurrentIndex keeps its earlier
        // value.
        if (CurrentDeclaration.IdTakeTarget.HasValue)
        {
            var index = DetailsItems.FindIndex(di => di.Counter == CurrentDeclaration.IdTakeTarget.Value);
            if (index >= 0)
            {
                CurrentIndex = index;
            }
        }
        CurrentDetailsItem = DetailsItems[CurrentIndex];

        CanGive = UpdateCanGive();

        // The QR code reads CurrentDetailsItem, so it must follow that assignment.
        await GenerateQrCodeCurrentItem();

        HasIaResults = ((CurrentDetailsItem.IaDetails == null) || (CurrentDetailsItem.IaDetails.State != "IaResultsReady" && CurrentDetailsItem.IaDetails.State != "IaResultsEvaluated")) ? false : true;
        OnPropertyChanged(nameof(HasIaResults));
    }

    private async Task GenerateQrCodeCurrentItem()
    {
        // Encodes the login from secure storage with the declaration date, species, hunting mode
        // and department and the current take number. This gives each catch its own code.
        QrCode = qrCodeService.Write(new DordeVan.Mobile.Maui.Models.QrCodeDeclaration(
            await SecureStorageHelper.GetSecuredString("login"),
            CurrentDeclaration.DeclarationDate,
            CurrentDetailsItem.Counter,
            CurrentDeclaration.SpeciesName,
            CurrentDeclaration.HuntingModeName,
            CurrentDeclaration.ShouldHideHuntingMode,
            CurrentDeclaration.DepartmentCode));
    }

    /// <summary>
    /// Moves toward lower take numbers. The current item's HasNext tells whether a further item
    /// exists.
    /// </summary>
    private async Task NextItemAsync()
    {
        CurrentIndex++;
        CurrentDetailsItem = DetailsItems[CurrentIndex];

        CanGive = UpdateCanGive();

        await GenerateQrCodeCurrentItem();

        HasIaResults = ((CurrentDetailsItem.IaDetails == null) || (CurrentDetailsItem.IaDetails.State != "IaResultsReady" && CurrentDetailsItem.IaDetails.State != "IaResultsEvaluated")) ? false : true;

        OnPropertyChanged(nameof(HasIaResults));
    }

    private Task SelectWingAsync()
    {
        // Opens the sampling page only while some samples remain unsynchronized.
        if (CurrentDeclaration.ShouldDisplaySampling)
        {
            return navigationService.NavigateToAsync<SamplingInstructionPage, HistoryDeclarationViewModel>(CurrentDeclaration, true);
        }

        return Task.CompletedTask;
    }

    private Task SeeIaResults()
    {
        // Opens the feedback page with the current catch's IA details only when results are ready
        // or evaluated.
        if (HasIaResults)
        {
            navigationService.NavigateToAsync<ResultFeedBackPredictionPage, DeclarationIaDetailsViewModel>(CurrentDetailsItem.IaDetails, true);
        }

        return Task.CompletedTask;
    }


    /// <summary>
    /// Moves toward higher take numbers, mirroring NextItemAsync. HasPrevious marks whether such an
    /// item exists.
    /// </summary>
    private async Task PreviousItemAsync()
    {
        CurrentIndex--;
        CurrentDetailsItem = DetailsItems[CurrentIndex];

        CanGive = UpdateCanGive();

        await GenerateQrCodeCurrentItem();

        HasIaResults = ((CurrentDetailsItem.IaDetails == null) || (CurrentDetailsItem.IaDetails.State != "IaResultsReady" && CurrentDetailsItem.IaDetails.State != "IaResultsEvaluated")) ? false : true;

        OnPropertyChanged(nameof(HasIaResults));
    }

    /// <summary>
    /// Shares the image, records the gift locally, persists the new count and list, then recomputes
    /// CanGive. That last step disables giving the same catch twice.
    /// </summary>
    private async Task GiveAsync()
    {
        await ShareQrCodeAsync();
        UpdateCurrentDeclarationGift();
        await UpdateDeclarationAsync();

        CanGive = UpdateCanGive();
    }

    /// <summary>
    /// Returns false while samples are pending or no item is shown. Otherwise it is true only if
    /// this take number has not been given yet.
    /// </summary>
    private bool UpdateCanGive()
    {
        if (CurrentDetailsItem == null || CurrentDeclaration.ShouldDisplaySampling)
        {
            return false;
        }

        return !giftItemsList.Contains(CurrentDetailsItem.Counter);
    }

    /// <summary>
    /// For example, GiftItems "11" and giving take 13 gives Gift plus one and GiftItems "11,13".
    /// </summary>
    private void UpdateCurrentDeclarationGift()
    {
        CurrentDeclaration.Gift++;

        giftItemsList.Add(CurrentDetailsItem.Counter);

        CurrentDeclaration.GiftItems = string.Join(",", giftItemsList.ToArray());
    }

    private async Task UpdateDeclarationAsync()
    {
        await declarationService.UpdateDeclarationAsync(CurrentDeclaration.DeclarationId, CurrentDeclaration.Gift, CurrentDeclaration.GiftItems, true);
    }

    /// <summary>
    /// A null or empty GiftItems gives an empty list. Entries that do not parse as integers are
    /// dropped.
    /// </summary>
    private void InitGiftItemsList()
    {
        giftItemsList = new List<int>();
        if (!string.IsNullOrEmpty(CurrentDeclaration?.GiftItems))
        {
            giftItemsList = CurrentDeclaration.GiftItems.Split(',').Where(m => int.TryParse(m, out _)).Select(m => int.Parse(m)).ToList();
        }
    }

    private async Task ShareQrCodeAsync()
    {
        // Renders the stored QR text as a 1000 by 1000 QR code and shares it with the
        // declaration's title.
        var qrCode = new ZXing.BarcodeWriterGeneric
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new EncodingOptions
            {
                Width = 1000,
                Height = 1000
            }
        }.Encode(QrCode);

        await shareService.Share(Strings.share_title, CurrentDeclaration.Title, qrCode);
    }
}
