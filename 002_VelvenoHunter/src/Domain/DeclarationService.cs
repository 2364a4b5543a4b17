/*
 * Carries a declaration from species choice to storage and history. SelectSpecies follows
 * SpeciesGrouping rows to Grouping rows and unions their JSON lists of hunting-mode ids, keeping
 * the result in two public properties that stay set until ResetPublicProperties clears them. The
 * creation methods record a declaration with a snapshot of the grouping's totals, one detail row
 * per individual in the first IA state, and the saved sample pictures. Quota updates raise the
 * grouping totals and pin level and may ask for samples. Synchronize falls back to queueing an
 * upload task when the immediate sync reports failure, and GetHistoryAsync splits stored
 * declarations into those still waiting for a photo and recent ones.
 */
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Models;
using Velveno.Hunter.Repositories;
using Velveno.Hunter.Services.Business;
using Velveno.Hunter.Viewmodels;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using SQLite;

namespace Velveno.Hunter.Domain;

public class DeclarationService
{
    #region Private Fields

    private readonly ISynchronizationService backgroundSynchro;
    private readonly SQLiteAsyncConnection db;
    private readonly INavigationService navigationService;
    private readonly ITaskService taskService;
    private readonly DeclarationRepository declarationRepository;
    private readonly IFileManager fileManager;
    private readonly QuotaService quotaService;

    #endregion

    #region Public Properties

    /// <summary>
    /// Filled by SelectSpecies and cleared by ResetPublicProperties, so other callers see the last
    /// species selection until a reset.
    /// </summary>
    public List<Guid> HuntingModesId { get; set; }
    public HuntingMode SelectedHuntingMode { get; set; }

    #endregion

    #region Constructor

    public DeclarationService(
        ISynchronizationService backgroundSynchro,
        SQLiteAsyncConnection db,
        INavigationService navigationService,
        ITaskService taskService,
        QuotaService quotaService,
        DeclarationRepository declarationRepository,
        IFileManager fileManager)
    {    
        this.backgroundSynchro = backgroundSynchro;
        this.db = db;
        this.navigationService = navigationService;
        this.taskService = taskService;
        this.quotaService = quotaService;
        this.declarationRepository = declarationRepository;
        this.fileManager = fileManager;
    }

    #endregion

    #region Public Methods

    #region Navigation
    public void ResetPublicProperties()
    {
        HuntingModesId = null;
        SelectedHuntingMode = null;
    }

    /// <summary>
    /// Returns Multiple, Unique or Undefined from the number of distinct hunting-mode ids across
    /// all groupings of the species. Example: groupings holding [A,B] and [B] give ids {A,B}, so
    /// the result is Multiple and SelectedHuntingMode is left as it was. One id loads that
    /// HuntingMode and stores it, and no ids gives Undefined.
    /// </summary>
    public async Task<(HuntingModeCount, HuntingMode)> SelectSpecies(Species selectedSpecies)
    {
        var speciesGroupings = await db.Table<SpeciesGrouping>().Where(sg => sg.SpeciesId == selectedSpecies.Id).ToListAsync();
        var groupingsId = speciesGroupings.Select(sg => sg.GroupingId);
        var groupings = await db.Table<Grouping>().Where(g => groupingsId.Contains(g.Id)).ToListAsync();
        var huntingModesJson = groupings.Select(g => g.HuntingModes);
        var huntingModesJsonList = huntingModesJson.ToList();

        HuntingModesId = new();
        // Each grouping's HuntingModes column holds a JSON array of Guids, and Distinct after each
        // merge keeps ids that are shared between groupings from being counted twice.
        huntingModesJsonList.ForEach(ids => HuntingModesId = HuntingModesId.Concat(JsonConvert.DeserializeObject<List<Guid>>(ids)).Distinct().ToList());

        var numberHuntingModes = HuntingModesId.Count;
        if (numberHuntingModes > 1)
        {
            return (HuntingModeCount.Multiple, null);
        }
        else if (numberHuntingModes == 1)
        {
            var huntingModeId = HuntingModesId.FirstOrDefault();
            // If no HuntingMode row has that id, the result is still Unique, with a null mode.
            var huntingMode = await db.Table<HuntingMode>().FirstOrDefaultAsync(hm => hm.Id == huntingModeId);
            SelectedHuntingMode = huntingMode;

            return (HuntingModeCount.Unique, SelectedHuntingMode);
        }
        else
        {
            return (HuntingModeCount.Undefined, null);
        }
    }
    /// <summary>
    /// The selection is cleared before navigating so the next flow starting at the root does not
    /// see stale hunting modes.
    /// </summary>
    public async Task RollBackToHomePage()
    {
        ResetPublicProperties();
        await navigationService.NavigateRoot();
    }

    #endregion

    /// <summary>
    /// A false result from SynchroAsync leaves the declaration to a queued upload task instead of
    /// dropping it.
    /// </summary>
    public async Task Synchronize(Declaration declaration)
    {
        if (!await backgroundSynchro.SynchroAsync(false))
        {
            taskService.CreateUploadTask(declaration);
        }
    }

    public Task<Declaration> GetDeclaration(Guid declarationId) => declarationRepository.Get(declarationId);

    /// <summary>
    /// Copies the grouping's current totals and collective pin into the declaration and reads one
    /// timestamp for both DeclarationDate and LastUpdate. Missing coordinates leave Longitude and
    /// Latitude null, and PhoneNumber comes from Preferences, null if it was never stored.
    /// </summary>
    public async Task<Declaration> CreateDeclarationAsync(Grouping grouping, Guid speciesId, int quantity, string departmentCode, Guid huntingModeId, bool isDPM, Coordinates coordinates, GeolocationResult geolocationResult, string territory)
    {
        var now = DateTime.Now;

        var declaration = new Declaration
        {
            Id = Guid.NewGuid(),
            Quantity = quantity,
            DepartmentCode = departmentCode,
            SpeciesId = speciesId,
            HuntingModeId = huntingModeId,
            CollectivePin = grouping.CollectivePin,
            DeclarationDate = now,
            LastUpdate = now,
            DPM = isDPM,
            TotalDailyIndividual = grouping.TotalDailyIndividual,
            TotalMonthlyIndividual = grouping.TotalMonthlyIndividual,
            TotalWeeklyIndividual = grouping.TotalWeeklyIndividual,
            TotalSeasonalIndividual = grouping.TotalSeasonalIndividual,
            TotalCollective = grouping.TotalCollective,
            Longitude = coordinates?.Longitude,
            Latitude = coordinates?.Latitude,
            GeolocationResult = geolocationResult,
            PhoneNumber = Preferences.Get("phone_number", null),
            Territory = territory,
            IsIaSamplingAnalysisActive = grouping.IsIaSamplingAnalysisActive,
        };

        await declarationRepository.Create(declaration);

        return declaration;
    }

    /// <summary>
    /// Builds one detail per individual, numbered after the seasonal total copied into the
    /// declaration. Example: Quantity 3 and TotalSeasonalIndividual 10 give IdTake 13, 12, 11, in
    /// that order. Every detail starts in WaitingPicturesCapturation, the first state the
    /// converters know. A Quantity of zero or less creates nothing.
    /// </summary>
    public async Task CreateDeclarationDetailsAsync(Declaration declaration)
    {
        var details = new List<DeclarationDetails>();
        for (int i = declaration.Quantity; i >= 1; i--)
        {
            details.Add(new DeclarationDetails
            {
                Id = Guid.NewGuid(),
                DeclarationId = declaration.Id,
                IdTake = declaration.TotalSeasonalIndividual + i,
                CreatedDate = declaration.DeclarationDate,
                UpdatedDate = declaration.LastUpdate,
                State = "WaitingPicturesCapturation",
            });

        }
        // Each insert is awaited before the next, so rows are written in the descending IdTake
        // order built above.
        foreach (var detail in details)
        {
            await declarationRepository.Create(detail);
        }
    }

    /// <summary>
    /// Saves one sample's pictures under names that include SynchronizedSampleCount before it is
    /// incremented, so each sample gets its own index. Example: count 0 with labels "L" and null
    /// gives "{Id}-0-L-1.png" and no second file, and the count becomes 1. An unknown declaration
    /// id saves nothing.
    /// </summary>
    public async Task UpdateDeclarationWithSample(Guid declarationId, Sample sample)
    {
        var declaration = await declarationRepository.Get(declarationId);

        if (declaration != null)
        {
            //Save the images and save it to the database
            DeclarationPicture declarationPicture = new DeclarationPicture
            {
                Id = Guid.NewGuid(),
                DeclarationId = declaration.Id,
                FirstFileName = $"{declaration.Id}-{declaration.SynchronizedSampleCount}-{sample.Picture1Label}-1.png",
                SecondFileName = (sample.Picture2Label == null) ? null : $"{declaration.Id}-{declaration.SynchronizedSampleCount}-{sample.Picture2Label}-2.png",
                HasBeenSynchronized = false,
            };

            // Files are written before the picture and declaration rows, and the second picture
            // only when a second label produced a file name.
            fileManager.SaveFile(sample.Picture1,declarationPicture.FirstFileName);
            if (declarationPicture.SecondFileName != null)
            {
                fileManager.SaveFile(sample.Picture2,declarationPicture.SecondFileName);
            }
            declaration.SynchronizedSampleCount++;
            declaration.LastUpdate = DateTime.Now;

            await db.InsertOrReplaceAsync(declarationPicture);
            await declarationRepository.InsertOrReplace(declaration);
        }
    }

    /// <summary>
    /// Adds the quantity to all five grouping totals, then sets the pin from the thresholds that
    /// are not null, checked from lowest to highest so the highest one reached wins. Example:
    /// Level1 5, Level2 8, Max 10 and a new total of 9 give Warn. Reaching Max also sets CanHunting
    /// to false. When no threshold is reached, the pin keeps its current value.
    /// </summary>
    public async Task<Declaration> UpdateQuotaOnSpeciesAsync(Grouping grouping, Declaration declaration, int quantity)
    {
        grouping.TotalCollective += quantity;
        grouping.TotalDailyIndividual += quantity;
        grouping.TotalMonthlyIndividual += quantity;
        grouping.TotalSeasonalIndividual += quantity;
        grouping.TotalWeeklyIndividual += quantity;

        // Set the pin color
        if(grouping.Level1Collective != null && grouping.TotalCollective >= grouping.Level1Collective)
        {
            grouping.CollectivePin = CollectivePin.WarnCheck;
        }

        if(grouping.Level2Collective != null && grouping.TotalCollective >= grouping.Level2Collective)
        {
            grouping.CollectivePin = CollectivePin.Warn;
        }

        if(grouping.MaxCollective != null && grouping.TotalCollective >= grouping.MaxCollective)
        {
            grouping.CollectivePin = CollectivePin.Blocked;
            grouping.CanHunting = false;
        }

        // The sampling request is sized by declaration.Quantity, not by the quantity argument, and
        // SampleCount adds to any count already stored.
        QuotaSampleRequest? sample = await quotaService.GetSamplingRequest(grouping, declaration.Quantity);
        if (sample.SamplingRequested)
        {
            declaration.QuotaId = sample.QuotaId;
            declaration.SampleCount += sample.SampleCount;
            await declarationRepository.Update(declaration);
        }

        // The grouping is saved in every case, but the declaration is saved only when sampling was
        // requested.
        await db.UpdateAsync(grouping);
        return declaration;
    }


    #region History

    /// <summary>
    /// Updates the gift fields and LastUpdate. Unless runSynchronisation is false, it then starts
    /// Synchronize without awaiting it, so this method can return before the sync or task queueing
    /// finishes. An unknown id changes nothing.
    /// </summary>
    public async Task UpdateDeclarationAsync(Guid declarationId, int gift, string giftItems, bool runSynchronisation = true)
    {
        var declaration = await GetDeclaration(declarationId);

        if (declaration != null)
        {
            declaration.Gift = gift;
            declaration.GiftItems = giftItems;
            declaration.LastUpdate = DateTime.Now;
            await declarationRepository.Update(declaration);

            if (runSynchronisation)
            {
                Synchronize(declaration);
            }
        }
    }

    public async Task<HistoryGroupedData> GetHistoryAsync(string optionalQuery, object[] optionalParams)
    {
        HistoryGroupedData result = new HistoryGroupedData();
        // The appended ORDER BY means optionalQuery must be empty or a where fragment whose ?
        // placeholders match optionalParams, like " where D.Id = ?" below.
        optionalQuery += " order by DeclarationDate desc";

        var history = await declarationRepository.GetDeclarationsDetail(optionalQuery, optionalParams);

        // Filtered quantity sum for display on top bar
        result.FilterResultsCount = history.Sum(d => d.Quantity);

        foreach (HistoryDeclarationViewModel? historyItem in history)
        {
            // Detail rows are loaded only for declarations with samples. The finished count
            // includes both IaResultsReady and IaResultsEvaluated, so the evaluated count can
            // never exceed it.
            if(historyItem.SampleCount > 0)
            {
                var details = await declarationRepository.GetDetails(historyItem.DeclarationId);
                historyItem.HasIaDetails = details.Any();
                historyItem.CurrentIaFinishedCount = details.Count(dd => dd.State == "IaResultsReady" || dd.State == "IaResultsEvaluated");
                historyItem.CurrentIaEvaluatedCount = details.Count(dd => dd.State == "IaResultsEvaluated");
            }
        }

        // Where is lazy, so sampleRequired must be added to the result before RemoveAll strips the
        // same items from history, or it would come out empty.
        var sampleRequired = history.Where(d => d.ShouldDisplaySampling);


        result.SampleRequired.LongName = "Photo en attente";

        result.SampleRequired.AddRange(sampleRequired);

        history.RemoveAll(d => d.ShouldDisplaySampling);
        result.Declarations.LongName = "Récents";
        result.Declarations.AddRange(history);

        return result;
    }

    public async Task<HistoryDeclarationViewModel> GetDeclarationDetailAsync(Guid declarationId)
    {
        // Reuses the history query filtered to one id and returns null when none matches; unlike
        // GetHistoryAsync, it does not fill in the IA counts.
        return (await declarationRepository.GetDeclarationsDetail(" where D.Id = ?", new object[] { declarationId })).FirstOrDefault();
    }

    public async Task<List<DeclarationDetails>> GetDetails(Guid declarationId)
    {
        return await declarationRepository.GetDetails(declarationId);
    }
    #endregion

    #endregion
}
