/*
 * Drives a page on which the user records a catch declaration made of species, hunting mode,
 * department and quantity. ApplyQueryAttributes takes the species, mode and navigation flags from
 * the incoming parameters, and InitAsync needs them. InitAsync then loads the departments and
 * builds a per-department map of territory availability from the season's quotas. SubmitAsync runs
 * its checks in a fixed order: fields and quantity, then the reloaded species, then grouping
 * limits, then optional geolocation. Each failed check stops the submission. It then creates the
 * declaration, updates every grouping's quota and hands off to SubmitAsyncFinalization, which
 * synchronizes the declaration, stores preferences and navigates.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Infrastructure;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Helpers;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Models;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Presenter.Base;
using Velveno.Hunter.Presenter.Controls;
using Velveno.Hunter.Presenter.Infrastructure;
using Velveno.Hunter.Presenter.PageParameters;
using Velveno.Hunter.Repositories;
using Velveno.Hunter.Services;
using Velveno.Hunter.Services.Business;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Velveno.Hunter.Viewmodels;

public partial class DeclarationViewModel : HunterBackViewModelBase
{
    private readonly ILogService logService;
    private readonly IPopupService popupService;
    private readonly IPopupPageService popupPageService;
    private readonly IDateTimeService datetimeService;
    private readonly DeclarationService declarationService;
    private readonly ILocationSettingsHelper locationSettingsHelper;
    private readonly QuotaService quotaService;
    private readonly SpeciesRepository speciesRepository;
    private readonly ReferencialRepository departementRepository;

    [ObservableProperty]
    private bool isHuntingModesPickerEnable = true;
    [ObservableProperty]
    private bool isHuntingModesPickerVisible = true;
    /// <summary>
    /// Guards SubmitAsync against a second run while one is in progress; every early exit in
    /// SubmitAsync sets it back to false.
    /// </summary>
    [ObservableProperty]
    private bool isDeclarationCreationInProces;
    [ObservableProperty]
    private bool isGeolocationAuthorized = true;
    [ObservableProperty]
    private bool isDeclarationGeolocalized = true;
    [ObservableProperty]
    private bool isTerritoryAvailable = true;

    [ObservableProperty]
    private DateTime declarationDate;
    [ObservableProperty]
    private Species selectedSpecies;
    [ObservableProperty]
    private HuntingMode selectedHuntingMode;
    [ObservableProperty]
    private ObservableCollection<DepartmentData> departments;
    /// <summary>
    /// Hand-written instead of generated so that setting it also recomputes IsTerritoryAvailable
    /// and copies the code into DisplayedDepartment.
    /// </summary>
    private DepartmentData? selectedDepartment;
    public DepartmentData SelectedDepartement
    {
        get => selectedDepartment;
        set
        {
            // Reads isTerritoryAvailablePerDepartment, so the map must already exist; InitAsync
            // builds it before SetDefaultDepartment assigns this property.
            SetIsTerritoryAvailable(value?.Code);

            SetProperty(ref selectedDepartment, value);
            // A null value leaves DisplayedDepartment at its last text, for example the "--"
            // placeholder.
            if (value != null)
            {
                DisplayedDepartment = value.Code;
            }
        }
    }
    [ObservableProperty]
    private string displayedDepartment;
    [ObservableProperty]
    private bool isDepartmentPickerVisible;
    /// <summary>
    /// Bound text of the quantity entry; the integer form below is filled only once
    /// SubmitAsyncInitialVerification has validated this text.
    /// </summary>
    [ObservableProperty]
    private string quantityDisplayed;
    /// <summary>
    /// Parsed quantity used by the species, grouping and quota steps; it is stale until a
    /// submission has passed the initial verification.
    /// </summary>
    private int quantity;
    [ObservableProperty]
    private bool isDPM;

    [ObservableProperty]
    private Coordinates coordinates;
    [ObservableProperty]
    private GeolocationResult geolocationResult;
    [ObservableProperty]
    private string territory;

    /// <summary>
    /// Passed back to the species and hunting-mode pages so they can return here in the same mode.
    /// </summary>
    private MasterDetailMode currentMode;
    private bool huntingModeAvailable;
    /// <summary>
    /// Maps a department code to whether any huntable quota of the selected species in that
    /// department has a territory available; quotas without a department fall under the key "NULL".
    /// </summary>
    private Dictionary<string, bool> isTerritoryAvailablePerDepartment;

    public DeclarationViewModel(ILogService logService, IPopupService popupService,
        IPopupPageService popupPageService, INavigationService navigationService, IDateTimeService datetimeService,
        QuotaService quotaService, DeclarationService declarationService, ILocationSettingsHelper locationSettingsHelper,
        SpeciesRepository speciesRepository, ReferencialRepository departementRepository) : base(navigationService)
    {
        this.logService = logService;
        this.popupService = popupService;
        this.datetimeService = datetimeService;
        this.quotaService = quotaService;
        this.declarationService = declarationService;
        this.popupPageService = popupPageService;
        this.locationSettingsHelper = locationSettingsHelper;
        this.speciesRepository = speciesRepository;
        this.departementRepository = departementRepository;
    }

    #region Commandes
    public IAsyncRelayCommand SelectSpeciesCommand => GetSafeCommand(SelectSpeciesAsync);
    public IAsyncRelayCommand SelectHuntingModeCommand => GetSafeCommand(SelectHuntingModeAsync);
    public IAsyncRelayCommand SubmitCommand => GetSafeCommand(SubmitAsync);
    /// <summary>
    /// A new command is built on each read of this property.
    /// </summary>
    public IAsyncRelayCommand CancelCommand => new AsyncRelayCommand(CancelAsync);
    /// <summary>
    /// Opens an external page; the underlined link span of the photo popup in SubmitAsync uses it.
    /// </summary>
    public IAsyncRelayCommand EnSavoirPlusPopupCommand => new AsyncRelayCommand(async () => await Launcher.OpenAsync("https://www.federation-portal.example/autowing/"));
    #endregion

    public override async Task InitAsync()
    {
        IsLoading = true;

        var departements = await departementRepository.GetDepartements(true);

        DeclarationDate = DateTime.Now;

        // && binds tighter than ||, so the picker shows when the parameters said a mode is
        // available, or when a preselected mode is not flagged to hide as the only option.
        IsHuntingModesPickerVisible = huntingModeAvailable || SelectedHuntingMode != null && !SelectedHuntingMode.ShouldHideHuntingModeIfOnlyAvailable;
        // With a single hunting mode id in the service the picker stays visible but disabled, and
        // SelectHuntingModeAsync then ignores taps.
        IsHuntingModesPickerEnable = IsHuntingModesPickerVisible && declarationService.HuntingModesId.Count > 1;

        QuantityDisplayed = "1";

        // Each entry shows as "code - name", for example code "12" with name "X" gives "12 - X".
        Departments = departements.Select(d => new DepartmentData() { Code = d.Code, FullName = d.Code + " - " + d.Name }).ToObservable();

        // Depends on SelectedSpecies having been set by ApplyQueryAttributes, since its Id is read
        // without a null check.
        var myQuotas = await quotaService.GetSpeciesQuotaForCurrentSeason(CollectivePin.Blocked);
        var currentSpeciesQuota = myQuotas.Where(sq => sq.CanHunting && sq.SpeciesId == SelectedSpecies.Id);
        // Example: quotas (A, no territory), (A, territory) and (no department, no territory) give
        // {"A": true, "NULL": false}.
        isTerritoryAvailablePerDepartment = currentSpeciesQuota
            .GroupBy(sq => sq.DepartmentCode ?? "NULL")
            .ToDictionary(g => g.Key, g => g.Any(sq => sq.IsTerritoryAvailable));

        SetDefaultDepartment();
        // Covers the case where no department was restored, so the flag comes from the "NULL"
        // fallback rules.
        SetIsTerritoryAvailable(SelectedDepartement?.Code);

        // The flag is the inverse of the species' mandatory-geolocation setting;
        // IsDeclarationGeolocalized starts true, so SubmitAsync asks for a position unless it is
        // cleared later.
        IsGeolocationAuthorized = !SelectedSpecies.IsGeolocationMandatory;
        IsDeclarationGeolocalized = true;

        IsLoading = false;
    }

    /// <summary>
    /// Without a department the flag is true only when the map holds nothing but the "NULL" entry
    /// and that entry is true. A known department uses its own entry, and an unknown one falls back
    /// to "NULL". Example with {"A": true, "NULL": false}: "B" gives false, and null gives false
    /// because the map has two entries.
    /// </summary>
    private void SetIsTerritoryAvailable(string selectedDepartment)
    {
        if (selectedDepartment == null)
        {
            if (isTerritoryAvailablePerDepartment.Count() == 1 && isTerritoryAvailablePerDepartment.ContainsKey("NULL"))
            {
                IsTerritoryAvailable = isTerritoryAvailablePerDepartment["NULL"];
                return;
            }

            IsTerritoryAvailable = false;
            return;
        }

        if (isTerritoryAvailablePerDepartment.ContainsKey(selectedDepartment))
        {
            IsTerritoryAvailable = isTerritoryAvailablePerDepartment[selectedDepartment];
            return;
        }

        if (isTerritoryAvailablePerDepartment.ContainsKey("NULL"))
        {
            IsTerritoryAvailable = isTerritoryAvailablePerDepartment["NULL"];
            return;
        }

        IsTerritoryAvailable = false;
    }

    private void SetDefaultDepartment()
    {
        // Placeholder shown until a department is chosen; it stays when no saved department
        // matches.
        DisplayedDepartment = "--";

        // Written by SubmitAsyncFinalization after each successful declaration, so the last
        // department used is preselected.
        var lastDepartment = Preferences.Get("last_department", string.Empty);

        if (!string.IsNullOrEmpty(lastDepartment))
        {
            var department = Departments.FirstOrDefault(x => x.Code == lastDepartment);
            // A saved code that is no longer in the list leaves the selection empty.
            if (department != null)
            {
                SelectedDepartement = department;
            }
        }
    }
    private Task SelectSpeciesAsync() => navigationService.NavigateBackTo<SpeciesPage, SpeciesPageParameters>
        (new SpeciesPageParameters { Mode = currentMode, SelectedSpecies = SelectedSpecies });

    /// <summary>
    /// Navigation happens only when the picker is enabled.
    /// </summary>
    private async Task SelectHuntingModeAsync()
    {
        if (IsHuntingModesPickerEnable)
        {
            await navigationService.NavigateBackTo<HuntingModesPage, HuntingModePageParameters>
            (new HuntingModePageParameters
            {
                Mode = currentMode,
                Species = SelectedSpecies
            });
        }
    }
    private async Task SubmitAsync()
    {
        if (IsDeclarationCreationInProces)
        {
            return;
        }

        IsDeclarationCreationInProces = true;
        IsLoading = true;

        // Vérification initiale : quantité valide, etc.
        if (!await SubmitAsyncInitialVerification())
        {
            IsDeclarationCreationInProces = false;
            IsLoading = false;
            return;
        }

        // Récupération et vérification de l'espèce
        Species species = await GetAndVerifySelectedSpecies();
        if (species == null)
        {
            IsDeclarationCreationInProces = false;
            IsLoading = false;
            return;
        }

        // Récupération des groupements liés et validation
        var groupings = await speciesRepository.GetRelatedGroupingOrderedByDepartmentThenByNational(SelectedSpecies.Id, SelectedHuntingMode.Id, selectedDepartment.Code);
        // actualGrouping is the first eligible grouping in list order, and it is the one the
        // declaration is created against.
        var (isValid, actualGrouping) = await ValidateAndGetGrouping(groupings, species);
        if (!isValid)
        {
            IsDeclarationCreationInProces = false;
            IsLoading = false;
            return;
        }

        // Géolocalisation
        coordinates = null;
        geolocationResult = GeolocationResult.NotNeeded;
        if (IsDeclarationGeolocalized)
        {
            var locationOk = await GetLocationAsync();
            if (!locationOk)
            {
                IsDeclarationCreationInProces = false;
                IsLoading = false;
                return;
            }
        }

        // Création de la déclaration
        var declaration = await declarationService.CreateDeclarationAsync(
            actualGrouping,
            SelectedSpecies.Id,
            quantity,
            SelectedDepartement.Code,
            SelectedHuntingMode.Id,
            IsDPM,
            Coordinates,
            GeolocationResult,
            IsTerritoryAvailable ? Territory : null);

        // Mise à jour des quotas pour chaque groupement
        foreach (var grouping in groupings)
        {
            declaration = await declarationService.UpdateQuotaOnSpeciesAsync(grouping, declaration, quantity);
        }

        // Succès & finalisation
        if (declaration.SampleCount != 0)
        {
            // Declaration details are created only when the AI sampling analysis is active for
            // this declaration.
            if (declaration.IsIaSamplingAnalysisActive)
            {
                await declarationService.CreateDeclarationDetailsAsync(declaration);
            }
            IsLoading = false;

            // Affichage d'un PopUp
            FormattedString formattedString = new FormattedString();
            formattedString.Spans.Add(new Span
            {
                Text = declaration.IsIaSamplingAnalysisActive
                    ? "Prenez l’oiseau en photo, un algorithme d’Intelligence Artificielle (IA) déterminera automatiquement le sexe et l’âge !\n\rVous participerez ainsi au suivi des populations d’oiseaux.\n"
                    : "Prenez l’oiseau en photo, vous participerez ainsi au suivi des populations d’oiseaux !\n"
            });
            formattedString.Spans.Add(new Span
            {
                Text = "En savoir plus",
                TextColor = Colors.Blue,
                TextDecorations = TextDecorations.Underline,
                FontAttributes = FontAttributes.Bold,
                GestureRecognizers = { new TapGestureRecognizer { Command = EnSavoirPlusPopupCommand } }
            });
            formattedString.Spans.Add(new Span { Text = "\n\nVous pouvez prendre la photo maintenant, ou plus tard via l’historique." });

            // Both buttons finalize the declaration: "Plus tard" returns to the root page, and
            // "Maintenant" opens the declaration's history details.
            CustomPopupViewModel popupVM = new CustomPopupViewModel
            {
                Title = Strings.declaration_popup_title,
                Message = null,
                FormattedTextMessage = formattedString,
                Logo = "illustration_camera.png",
                LeftyButtonText = "Plus tard",
                LeftyButtonCommand = new AsyncRelayCommand(async () => await SubmitAsyncFinalization(species, declaration, false)),
                RightyButtonText = "Maintenant",
                RightyButtonCommand = new AsyncRelayCommand(async () => await SubmitAsyncFinalization(species, declaration, true))
            };
            navigationService.ShowPopup(new CustomPopupPage(popupVM));
        }
        else
        {
            IsLoading = false;
            await SubmitAsyncFinalization(species, declaration);
        }
    }

    private async Task<bool> SubmitAsyncInitialVerification()
    {
        if (await AreFieldsEmptyAsync())
        {
            return false;
        }

        // The validator must reject non-numeric text, because Convert.ToInt32 throws
        // FormatException on it.
        if (ValidationHelper.QuantityIsNotValid(quantityDisplayed))
        {
            await popupService.ErrorPopup(Strings.declaration_error_quantity);
            return false;
        }
        else
        {
            quantity = Convert.ToInt32(quantityDisplayed);
        }

        // UpdateLimit is called only when there is no full or constrained internet access.
        if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet && Connectivity.Current.NetworkAccess != NetworkAccess.ConstrainedInternet)
        {
            await quotaService.UpdateLimit();
        }

        return true;
    }

    private async Task<bool> AreFieldsEmptyAsync()
    {
        // Quantity text, department and species are all required; the error popup is shown before
        // true is returned.
        if (string.IsNullOrEmpty(quantityDisplayed) || SelectedDepartement == null || selectedSpecies == null)
        {
            await popupService.ErrorPopup(Strings.declaration_error_empty_fields);
            return true;
        }
        return false;
    }

    private async Task<Species?> GetAndVerifySelectedSpecies()
    {
        // Reloads the species by Id from the repository and does not rely on the instance passed
        // through navigation.
        var selectedSpecies = await speciesRepository.GetSpeciesAsync(SelectedSpecies.Id);
        if (selectedSpecies == null)
        {
            await popupService.ErrorPopup(Strings.declaration_error_selected_species_unvalid);
            return null;
        }

        // Vérif Max Per declaration
        if (selectedSpecies.MaxPerDeclaration > 0 && quantity > selectedSpecies.MaxPerDeclaration)
        {
            await popupService.ErrorPopup(string.Format(Strings.declaration_error_max_per_declaration, selectedSpecies.MaxPerDeclaration));
            return null;
        }

        return selectedSpecies;
    }

    private async Task<(bool IsValid, Grouping actualGrouping)> ValidateAndGetGrouping(List<Grouping> groupings, Species species)
    {
        Grouping actualGrouping = null;
        foreach (var groupping in groupings)
        {
            // HuntingModes is stored as a JSON array of Guids.
            var huntingModes = JsonConvert.DeserializeObject<List<Guid>>(groupping.HuntingModes);

            // A grouping is eligible only when hunting is allowed, it lists the selected mode and
            // it is shown in declarations. Every eligible grouping must pass the limit checks, and
            // the first failure stops the loop.
            if (groupping.CanHunting && huntingModes.Contains(selectedHuntingMode.Id) && groupping.ShowInDeclaration)
            {
                if (!await VerifyRelatedGrouping(groupping, species.MaxPerDay))
                {
                    return (false, actualGrouping);
                }

                actualGrouping ??= groupping;
            }
        }

        // No eligible grouping means hunting is not allowed for this combination, and an error
        // popup is shown.
        if (actualGrouping == null)
        {
            await popupService.ErrorPopup(Strings.declaration_error_canhunting);
            return (false, actualGrouping);
        }

        return (true, actualGrouping);
    }

    private async Task<bool> VerifyRelatedGrouping(Grouping grouping, int? maxPerDay)
    {
        // Verifications par jour
        if (maxPerDay > 0 && quantity + grouping.TotalDailyIndividual > maxPerDay)
        {
            await popupService.ErrorPopup(Strings.declaration_error_max_per_day);
            return false;
        }

        // Vérification Day
        if (quantity + grouping.TotalDailyIndividual > grouping.MaxDailyIndividual)
        {
            await popupService.ErrorPopup(Strings.declaration_error_daily);
            return false;
        }

        // Vérification Week
        if (quantity + grouping.TotalWeeklyIndividual > grouping.MaxWeeklyIndividual)
        {
            await popupService.ErrorPopup(Strings.declaration_error_weekly);
            return false;
        }

        // Vérification Month
        if (quantity + grouping.TotalMonthlyIndividual > grouping.MaxMonthlyIndividual)
        {
            await popupService.ErrorPopup(Strings.declaration_error_monthly);
            return false;
        }

        // Vérification Season
        if (quantity + grouping.TotalSeasonalIndividual > grouping.MaxSeasonalIndividual ||
            quantity + grouping.TotalSeasonalIndividual > grouping.MaxPmaSeasonal)
        {
            await popupService.ErrorPopup(Strings.declaration_error_seasonal);
            return false;
        }

        return true;
    }

    private async Task<bool> GetLocationAsync()
    {
        // -1 means no settings prompt is needed, 2 marks a missing permission and 3 marks a
        // disabled location feature.
        var failedLocationResult = -1;

        try
        {
            // The request times out after two seconds, and the stopwatch uses the same threshold
            // to classify a null result.
            var request = new GeolocationRequest(GeolocationAccuracy.Default, TimeSpan.FromSeconds(2));

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            var location = await Geolocation.GetLocationAsync(request);
            stopwatch.Stop();


            if (location != null)
            {
                coordinates = new Coordinates { Latitude = location.Latitude, Longitude = location.Longitude };
                geolocationResult = GeolocationResult.Valid;
            }
            else if (stopwatch.Elapsed.TotalSeconds < 2)
            {
                geolocationResult = GeolocationResult.NotFound; // blockage gps probable
            }
            else if (stopwatch.Elapsed.TotalSeconds >= 2)
            {
                geolocationResult = GeolocationResult.TooSlow;
            }
        }
        catch (FeatureNotSupportedException)
        {
            geolocationResult = GeolocationResult.NotSupported;
        }
        catch (PermissionException)
        {
            failedLocationResult = 2;
        }
        catch (FeatureNotEnabledException)
        {
            failedLocationResult = 3;
        }
        catch (Exception)
        {
            geolocationResult = GeolocationResult.NotFound; // blockage gps probable
        }

        switch (failedLocationResult)
        {
            // A missing permission stops the submission and offers to open the application
            // settings.
            case 2:
                await OpenIfYesToQuestion(
                        Strings.declaration_geolocation_permission_question_popup_subject,
                        Strings.declaration_geolocation_permission_question_popup_question,
                        locationSettingsHelper.OpenApplicationSettings);
                return false;

            case 3:
                if (locationSettingsHelper.CanOpenSystemSettings())
                {
                    // The settings screen is opened first, and then the user is asked whether to
                    // open the system location settings.
                    AppInfo.Current.ShowSettingsUI();

                    await OpenIfYesToQuestion(
                        Strings.declaration_geolocation_feature_popups_subject,
                        Strings.declaration_geolocation_feature_question_popup_question,
                        locationSettingsHelper.OpenSystemSettings);
                }
                else
                {
                    // When the system settings cannot be opened, the user only gets an information
                    // popup.
                    await popupService.Popup(
                        Strings.declaration_geolocation_feature_popups_subject,
                        Strings.declaration_geolocation_feature_info_popup_message,
                        Strings.common_ok);
                }

                return false;
            default:
                return true;
        }
    }

    private async Task OpenIfYesToQuestion(string subject, string question, Action openSettings)
    {
        var resultQuestionPopup = await popupService
                        .QuestionPopup(
                        subject,
                        question,
                        Strings.common_yes, Strings.common_no);

        // Only an explicit yes runs openSettings.
        if (resultQuestionPopup == true)
        {
            openSettings();
        }
    }

    private async Task SubmitAsyncFinalization(Species species, Declaration declaration, bool withNavigation = false)
    {
        // Stored for SetDefaultDepartment on the next declaration.
        Preferences.Set("last_department", SelectedDepartement.Code);

        // Synchronisation
        declarationService.Synchronize(declaration);
        // The service is reset after synchronizing, the same reset CancelAsync performs.
        declarationService.ResetPublicProperties();
        logService.TrackEvent("Declaration", new Dictionary<string, string>
        {
            { "Departement", SelectedDepartement.Code },
            { "Espèce", SelectedSpecies.Name },
            { "Quantité", QuantityDisplayed },
            { "DPM", IsDPM.ToString() },
            { "SampleCount", declaration.SampleCount.ToString() },
        });

        SetLastSpeciesUsed(species);

        if (!withNavigation)
        {
            // The popup and the return to the root page run one second later on the dispatcher,
            // after this method has already returned.
            Application.Current.Dispatcher.DispatchDelayed(TimeSpan.FromSeconds(1), async () =>
            {
                await popupService.Popup(Strings.declaration_popup_title, Strings.declaration_popup_message, Strings.declaration_popup_button);
                await navigationService.NavigateRoot();
            });
        }
        else
        {
            // Navigation vers résultats IA
            Preferences.Set("declarationId", declaration.Id.ToString());

            var model = new HistoryDeclarationViewModel
            {
                DeclarationId = declaration.Id,
                DepartmentCode = declaration.DepartmentCode,
                SpeciesId = declaration.SpeciesId,
                SpeciesName = SelectedSpecies.Name,
                DPM = IsDPM,
                SampleCount = declaration.SampleCount,
                Quantity = declaration.Quantity,
                Gift = declaration.Gift,
                GiftItems = declaration.GiftItems,
                TotalSeasonalIndividual = declaration.TotalSeasonalIndividual,
                DeclarationDate = declaration.DeclarationDate,
                HuntingModeName = SelectedHuntingMode.Name,
                ShouldHideHuntingMode = SelectedHuntingMode.ShouldHideHuntingModeIfOnlyAvailable
            };

            // AI counts are fetched only when there are samples. "Finished" counts the details
            // whose results are ready or evaluated, so the evaluated count is always part of it.
            if (model.SampleCount > 0)
            {
                var declarationDetails = await declarationService.GetDetails(declaration.Id);
                model.HasIaDetails = declarationDetails.Any();
                model.CurrentIaFinishedCount = declarationDetails.Count(dd => dd.State == "IaResultsReady" || dd.State == "IaResultsEvaluated");
                model.CurrentIaEvaluatedCount = declarationDetails.Count(dd => dd.State == "IaResultsEvaluated");
            }

            await navigationService.NavigateToSpecificPath<HistoryDetailsPage, HistoryDeclarationViewModel>("HomePage/HistoryPage/HistoryDetailsPage", model, true);
        }
    }

    /// <summary>
    /// Keeps a most-recent-first list of at most five species ids as JSON. Example: [A,B,C,D,E]
    /// with C gives [C,A,B,D,E], and with F gives [F,A,B,C,D].
    /// </summary>
    private void SetLastSpeciesUsed(Species species)
    {
        var lastUsed = JsonConvert.DeserializeObject<List<Guid>>(Preferences.Get("last_used", "[]"));

        if (lastUsed.Contains(species.Id))
        {
            lastUsed.Remove(species.Id);
        }

        lastUsed.Insert(0, species.Id);

        lastUsed = lastUsed.Take(5).ToList();
        Preferences.Set("last_used", JsonConvert.SerializeObject(lastUsed));
    }

    private async Task CancelAsync()
    {
        declarationService.ResetPublicProperties();
        await navigationService.NavigateRoot();
    }

    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Sets the species, mode and flags that InitAsync reads; without this key they keep their
        // previous values.
        if (query.ContainsKey("DeclarationPageParameters"))
        {
            var parameters = query["DeclarationPageParameters"] as DeclarationPageParameters;

            SelectedSpecies = parameters.SelectedSpecies;
            SelectedHuntingMode = parameters.SelectedHuntingMode;
            huntingModeAvailable = parameters.HuntingModeAvailable;
            currentMode = parameters.NavMode;
        }
    }
}
