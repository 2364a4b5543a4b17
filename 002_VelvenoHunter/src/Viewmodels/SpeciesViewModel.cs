/*
 * Drives a two-level species picker in which InitAsync loads the species list, derives its
 * categories and rebuilds the recently used list from a JSON array of ids kept in Preferences.
 * Choosing a category through SelectedSpeciesCategory filters that shared list and swaps the
 * category view for the species view, and BackToSpeciesCommand swaps it back. SelectSpeciesAsync
 * routes the chosen species according to currentMode. currentMode and cachedCategory are read
 * inside InitAsync, so they only take effect when ApplyQueryAttributes has run before it.
 */
namespace Velveno.Hunter.Viewmodels;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Helpers;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Presenter.Base;
using Velveno.Hunter.Presenter.PageParameters;
using Velveno.Hunter.Repositories;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

public partial class SpeciesViewModel : HunterBackViewModelBase
{
    /// <summary>
    /// Categories returned by the repository for the species loaded in InitAsync, so their content
    /// depends on the load mode.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<SpeciesCategory > speciesCategories;

    /// <summary>
    /// Starts true so the category list is what the view shows first.
    /// </summary>
    [ObservableProperty]
    private bool isSpeciesCategoriesVisible = true;

    /// <summary>
    /// Species of the selected category; replaced by a new empty collection when the category is
    /// cleared.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<Species> filteredSpecies;

    /// <summary>
    /// Keeps the order of the stored ids; ids with no matching loaded species are dropped.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<Species> lastSpecies;

    [ObservableProperty]
    private Species selectedSpecies;

    [ObservableProperty]
    private bool isSpeciesVisible;

    /// <summary>
    /// IsTabSpeciesVisible and IsTabLastSpeciesVisible are always set together as opposites, so
    /// exactly one tab shows after any command.
    /// </summary>
    [ObservableProperty]
    private bool isTabSpeciesVisible;

    [ObservableProperty]
    private bool isTabLastSpeciesVisible;

    private readonly DeclarationService declarationService;
    private readonly SpeciesRepository speciesRepository;
    /// <summary>
    /// Left at the enum default until ApplyQueryAttributes sets it; it selects both the repository
    /// load call and the navigation branch in SelectSpeciesAsync.
    /// </summary>
    private MasterDetailMode currentMode;

    public SpeciesViewModel(SpeciesRepository speciesRepository, INavigationService navigationService, DeclarationService declarationService)
        : base(navigationService)
    {
        this.speciesRepository = speciesRepository;
        this.declarationService = declarationService;
    }

    public IAsyncRelayCommand BackToSpeciesCommand => new AsyncRelayCommand(BackToSpeciesAsync);
    public IAsyncRelayCommand SelectSpeciesCommand => new AsyncRelayCommand(SelectSpeciesAsync);
    public IAsyncRelayCommand OpenLastSpeciesCommand => new AsyncRelayCommand(OpenLastSpeciesAsync);

    private Task OpenLastSpeciesAsync()
    {
        IsTabLastSpeciesVisible = true;
        IsTabSpeciesVisible = false;

        return Task.CompletedTask;
    }

    public IAsyncRelayCommand OpenSpeciesCommand => new AsyncRelayCommand(OpenSpeciesAsync);

    private Task OpenSpeciesAsync()
    {
        IsTabLastSpeciesVisible = false;
        IsTabSpeciesVisible = true;

        return Task.CompletedTask;
    }

    /// <summary>
    /// Category of a species handed in through page parameters, used by InitAsync to reopen that
    /// category.
    /// </summary>
    private System.Guid? cachedCategory;
    public override async Task InitAsync()
    {
        IsTabLastSpeciesVisible = false;
        IsTabSpeciesVisible = true;

        // Filter mode uses the parameterless repository call, and every other mode passes two true
        // flags, so the list can differ between modes.
        if (currentMode == MasterDetailMode.Filter)
        {
            this.species = (await this.speciesRepository.GetSpeciesAsync()).ToObservable();
        }
        else
        {
            var speciesList = await this.speciesRepository.GetSpeciesAsync(true, true);
            this.species = speciesList.ToObservable();
        }

        var speciesCategories = await this.speciesRepository.GetSpeciesCategoriesAsync(this.species);

        this.SpeciesCategories = speciesCategories.ToObservable();

        // A missing "last_used" key falls back to "[]", which gives an empty list. For example,
        // stored ids [A, B] where only B matches a loaded species gives LastSpecies one item.
        var lastUsedStr = Preferences.Get("last_used", "[]");
        var lastUsed = JsonConvert.DeserializeObject<List<Guid>>(lastUsedStr);
        this.LastSpecies = lastUsed.Select(l => this.species.FirstOrDefault(s => s.Id == l)).Where(s => s != null)
                                   .ToObservable();

        // Any recent species overrides the default tab chosen at the start of InitAsync.
        if (this.LastSpecies.Any())
        {
            IsTabLastSpeciesVisible = true;
            IsTabSpeciesVisible = false;
        }

        // This runs after the recent-tab choice, so a cached category wins: the species tab opens
        // and the setter filters the list.
        if (this.cachedCategory != null)
        {
            var category = this.SpeciesCategories.FirstOrDefault(sc => sc.Id == this.cachedCategory);
            if (category != null)
            {
                await OpenSpeciesAsync();
                SelectedSpeciesCategory = category;
            }
        }
    }

    private SpeciesCategory selectedSpeciesCategory;
    /// <summary>
    /// Written by hand because setting it has side effects. A non-null value filters the shared
    /// species list by CategoryId and shows the species view. Null empties FilteredSpecies and
    /// shows the category list again.
    /// </summary>
    public SpeciesCategory SelectedSpeciesCategory
    {
        get => this.selectedSpeciesCategory;
        set
        {
            SetProperty(ref this.selectedSpeciesCategory, value);
            if (value != null)
            {
                this.FilteredSpecies = this.species.Where(s => s.CategoryId == value.Id)
                                           .ToObservable();

                IsSpeciesCategoriesVisible = false;
                IsSpeciesVisible = true;
            }
            else
            {
                this.selectedSpeciesCategory = null;
                this.FilteredSpecies = new ObservableCollection<Species>();

                IsSpeciesCategoriesVisible = true;
                IsSpeciesVisible = false;
            }
        }
    }
    /// <summary>
    /// Clearing the category goes through the property setter, which is what restores the category
    /// view.
    /// </summary>
    private Task BackToSpeciesAsync()
    {
        SelectedSpecies = null;
        SelectedSpeciesCategory = null;

        return Task.CompletedTask;
    }

    private ObservableCollection<Species> species;
    /// <summary>
    /// Does nothing with no selection. The switch has no default branch, so a mode other than
    /// Filter, New or Edit leads nowhere.
    /// </summary>
    private async Task SelectSpeciesAsync()
    {
        if (SelectedSpecies == null)
        {
            return;
        }
        var spe = SelectedSpecies;

        switch (this.currentMode)
        {
            case MasterDetailMode.Filter:
                await NavigateBackToHistoryFilters(spe);
                break;
            case MasterDetailMode.New:
                await NavigateToHuntingModeOrDeclaration(spe);
                break;
            case MasterDetailMode.Edit:
                await NavigateBackToDeclaration(spe);
                break;
        }
    }

    /// <summary>
    /// Edit mode registers the species with the declaration service before returning to the
    /// previous page with it.
    /// </summary>
    private async Task NavigateBackToDeclaration(Species spe)
    {
        await this.declarationService.SelectSpecies(spe);
        var declarationPageParameters = new DeclarationPageParameters
        {
            SelectedSpecies = spe
        };

        await this.navigationService.NavigateBack(declarationPageParameters);
    }

    /// <summary>
    /// Filter mode only hands the species back to the previous page and does not touch the
    /// declaration service.
    /// </summary>
    private async Task NavigateBackToHistoryFilters(Species spe)
    {
        var historyFilterPageParameters = new HistoryFilterPageParameters
        {
            SelectedSpecies = spe
        };

        await this.navigationService.NavigateBack(historyFilterPageParameters);
    }

    /// <summary>
    /// New mode relies on the count that SelectSpecies returns. Multiple opens the hunting-mode
    /// page, while Unique goes straight to the declaration page with the default mode preselected
    /// and mode choice turned off. Any other count value navigates nowhere.
    /// </summary>
    private async Task NavigateToHuntingModeOrDeclaration(Species spe)
    {
        var (count, defaultMode) = await this.declarationService.SelectSpecies(spe);

        switch (count)
        {
            case HuntingModeCount.Multiple:
                var huntingModeParam = new HuntingModePageParameters
                {
                    Mode = this.currentMode,
                    Species = spe,
                };

                await this.navigationService.NavigateToAsync<HuntingModesPage, HuntingModePageParameters>(huntingModeParam, true);
                break;

            case HuntingModeCount.Unique:
                var declarationPageParameters = new DeclarationPageParameters
                {
                    SelectedSpecies = spe,
                    NavMode = this.currentMode,
                    HuntingModeAvailable = false,
                    SelectedHuntingMode = defaultMode,
                };

                await this.navigationService.NavigateToAsync<DeclarationPage, DeclarationPageParameters>(declarationPageParameters, true);
                break;
        }

        this.selectedSpecies = null;
    }

    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Without the key, both mode and cached category keep their previous values. The category
        // is updated only when a species is passed.
        if (query.ContainsKey("SpeciesPageParameters"))
        {
            var pageParameter = query["SpeciesPageParameters"] as SpeciesPageParameters;
            this.currentMode = pageParameter.Mode;

            if (pageParameter.SelectedSpecies != null)
            {
                this.cachedCategory = pageParameter.SelectedSpecies.CategoryId;
            }
        }
    }
}
