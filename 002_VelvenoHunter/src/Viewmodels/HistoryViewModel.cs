/*
 * Shows the declaration history in up to two groups, sample-required rows first, and lets the user
 * narrow it through a filter page. Filter values come back through ApplyQueryAttributes, which
 * turns them into a WHERE clause with positional placeholders in optionalQuery and matching values
 * in optionalParams. RefreshHistory passes both to DeclarationService.GetHistoryAsync and rebuilds
 * the bound collection and the panel title. ResetFilterAsync clears that shared query state to
 * give an unfiltered load. It runs on first initialization and whenever the page is reached with a
 * HistoryParameter.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Models;
using Velveno.Hunter.Presenter;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using System;
using System.Linq;

namespace Velveno.Hunter.Viewmodels
{
    public partial class HistoryViewModel : HunterPageViewModelBase
    {
        private readonly INavigationService navigationService;
        private readonly DeclarationService declarationService;

        [ObservableProperty]
        private ObservableCollection<HistoryDeclarationViewModel> historyDeclarations;
        [ObservableProperty]
        private ObservableCollection<GroupedHistoryDeclarationViewModel> declarations;
        [ObservableProperty]
        private int filterResultsCount;
        [ObservableProperty]
        private string filterPanelTitle;
        [ObservableProperty]
        private bool isFilterSetted;
        [ObservableProperty]
        private bool shouldDisplaySnackbar;

        /// <summary>
        /// Criteria and values are appended in the same order, so the n-th "?" in optionalQuery
        /// binds to the n-th entry of optionalParams.
        /// </summary>
        private List<string> optionalCriterias;
        private List<object> optionalParams;
        private string optionalQuery;
        private bool isInitialized;
        public IAsyncRelayCommand FilterCommand => GetSafeCommand(FilterAsync);
        public IAsyncRelayCommand ResetFilterCommand => new AsyncRelayCommand(ResetFilterAsync);
        public IAsyncRelayCommand ShowDetailsCommand => new AsyncRelayCommand<HistoryDeclarationViewModel>(ShowDetailsAsync);

        public HistoryViewModel(DeclarationService declarationService, INavigationService navigationService)
        {
            this.declarationService = declarationService;
            this.navigationService = navigationService;
        }

        public override async Task InitAsync()
        {
            // The flag is set only after the first reset-and-load, so later calls keep the current
            // list and any applied filter.
            if (isInitialized)
            {
                return;
            }

            await this.ResetFilterAsync().ConfigureAwait(false);
            this.isInitialized = true;
        }

        private async Task RefreshHistory()
        {
            HistoryGroupedData result = await declarationService.GetHistoryAsync(optionalQuery, optionalParams.ToArray());
            this.FilterResultsCount = result.FilterResultsCount;
            // A new collection replaces the old one rather than clearing it. Empty groups are
            // skipped, so only groups with rows appear.
            this.Declarations = new ObservableCollection<GroupedHistoryDeclarationViewModel>();
            if (result.SampleRequired.Count > 0)
            {
                this.Declarations.Add(result.SampleRequired);
            }

            if (result.Declarations.Count > 0)
            {
                this.Declarations.Add(result.Declarations);
            }

            // The title shows the count only while a filter is active. For example, 1 gives "1"
            // followed by the singular suffix, 5 gives "5" followed by the plural suffix, and 0
            // uses a dedicated no-results string with no number.
            if (IsFilterSetted)
            {
                switch (FilterResultsCount)
                {
                    case 0:
                        this.FilterPanelTitle = Strings.history_header_title_results_null;
                        break;
                    case 1:
                        this.FilterPanelTitle = this.FilterResultsCount + Strings.history_header_title_results_single;
                        break;
                    default:
                        this.FilterPanelTitle = this.FilterResultsCount + Strings.history_header_title_results_many;
                        break;
                }
            }
        }

        /// <summary>
        /// An empty query string and an empty parameter list make GetHistoryAsync load every
        /// declaration, and the header goes back to its default title.
        /// </summary>
        private async Task ResetFilterAsync()
        {
            this.IsFilterSetted = false;
            this.FilterPanelTitle = Strings.history_header_title;
            this.optionalQuery = string.Empty;
            this.optionalParams = new List<object>();
            await RefreshHistory().ConfigureAwait(false);
        }

        /// <summary>
        /// Only opens the filter page; the chosen criteria return through ApplyQueryAttributes
        /// under the "HistoryFilterPageParameters" key.
        /// </summary>
        private async Task FilterAsync()
        {
            await this.navigationService.NavigateToAsync<HistoryFilterPage>(true);
        }

        /// <summary>
        /// Filter parameters take precedence and rebuild the query. Otherwise a HistoryParameter
        /// sets the snackbar flag and resets the filter. With neither key present, nothing changes.
        /// </summary>
        public override async void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            bool isFilter = query.TryGetValue("HistoryFilterPageParameters", out object historyFilterPageParameters);

            if (isFilter)
            {
                HistoryFilterPageParameters filter = historyFilterPageParameters as HistoryFilterPageParameters;
                // Both lists are recreated, so a new filter replaces the previous one instead of
                // adding to it.
                this.optionalCriterias = new List<string>();
                this.optionalParams = new List<object>();
                this.IsFilterSetted = true;

                if (filter.SpeciesId != Guid.Empty)
                {
                    const string condition = "D.SpeciesId = ?";
                    this.optionalCriterias.Add(condition);
                    optionalParams.Add(filter.SpeciesId);
                }

                if (filter.SelectedDepartement != null)
                {
                    const string condition = "DepartmentCode = ?";
                    this.optionalCriterias.Add(condition);
                    optionalParams.Add(filter.SelectedDepartement.Code);
                }

                if (filter.SelectedDpm.Value != null)
                {
                    const string condition = "DPM = ?";
                    this.optionalCriterias.Add(condition);
                    optionalParams.Add(filter.SelectedDpm.Value);
                }

                // This condition has two placeholders, so it pushes two values. The end bound is
                // stretched to the last second of the chosen day: a To value at midnight, plus one
                // day, minus one second, gives 23:59:59 of that same day.
                if (filter.ValidatedDateFrom != null)
                {
                    const string condition = "DeclarationDate between ? and ?";
                    this.optionalCriterias.Add(condition);
                    optionalParams.Add(filter.ValidatedDateFrom);
                    // Filter with uniquement le jour, il manque la precision des heures
                    this.optionalParams.Add(filter.ValidatedDateTo.Value.AddDays(1).AddSeconds(-1));
                }

                StringBuilder sb = new StringBuilder();

                // The first criterion gets " where " and the rest get " and ". A species and DPM
                // filter yields " where D.SpeciesId = ? and DPM = ?". With no criteria the string
                // stays empty.
                if (this.optionalCriterias.Count > 0)
                {
                    int i = 0;
                    foreach (string criteria in this.optionalCriterias)
                    {
                        if (i == 0)
                        {
                            sb.Append(" where " + criteria);
                        }
                        else
                        {
                            sb.Append(" and " + criteria);
                        }

                        i++;
                    }
                }

                this.optionalQuery = sb.ToString();
                await RefreshHistory();
            }
            else
            {
                bool isParameter = query.TryGetValue("HistoryParameter", out object historyParameter);
                if (isParameter)
                {
                    HistoryParameter parameter = historyParameter as HistoryParameter;
                    if (parameter != null)
                    {
                        // A parameter that fails the cast leaves the snackbar flag as it was, but
                        // the filter is still reset.
                        ShouldDisplaySnackbar = parameter.ShouldDisplayBar;
                    }
                    await ResetFilterAsync();
                }
            }
        }

        /// <summary>
        /// A null selection is ignored; otherwise the selected row's view model is passed to the
        /// details page.
        /// </summary>
        private async Task ShowDetailsAsync(HistoryDeclarationViewModel historyDeclarationViewModel)
        {
            if (historyDeclarationViewModel == null)
            {
                return;
            }

            await navigationService.NavigateToAsync<HistoryDetailsPage, HistoryDeclarationViewModel>(historyDeclarationViewModel, true);
        }
    }
}
