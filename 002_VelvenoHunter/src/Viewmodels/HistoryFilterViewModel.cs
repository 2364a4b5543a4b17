/*
 * Backs a history filter page where the user picks a species, a department, a DPM choice and a
 * date range. InitAsync loads the departments and builds the DPM choices. Picking a species opens
 * the species page in filter mode, and the choice comes back through ApplyQueryAttributes.
 * FilterAsync checks the dates and, if they pass, navigates back with the chosen values, while
 * CancelAsync navigates back without them. A date equal to DateTime.MinValue counts as unset, so
 * the dates must be both unset or both set, with the start date not after the end date.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Helpers;
using Velveno.Hunter.Models;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Repositories;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Velveno.Hunter.Viewmodels
{
    public partial class HistoryFilterViewModel : HunterPageViewModelBase
    {
        #region Fields
        private readonly INavigationService navigationService;
        private readonly ReferencialRepository departementRepository;
        private readonly IPopupService popupService;

        [ObservableProperty]
        private Guid speciesId;

        [ObservableProperty]
        private string displayedSpecies;

        [ObservableProperty]
        private ObservableCollection<DepartmentData> departments;

        /// <summary>
        /// This field is kept without the generated property so that the SelectedDepartement setter
        /// can also update DisplayedDepartment.
        /// </summary>
        private DepartmentData selectedDepartment;

        [ObservableProperty]
        private string displayedDepartment;

        [ObservableProperty]
        private bool isDepartmentPickerVisible;

        [ObservableProperty]
        private ObservableCollection<DpmItem> dpmItems;

        private DpmItem selectedDpm;

        [ObservableProperty]
        private string displayedDpm;

        [ObservableProperty]
        private DateTime dateFrom;

        [ObservableProperty]
        private DateTime? validatedDateFrom;

        [ObservableProperty]
        private DateTime dateTo;

        [ObservableProperty]
        private DateTime? validatedDateTo;

        /// <summary>
        /// FilterAsync sets this to true before it checks anything, and it turns false only when
        /// exactly one date is set; a date order error leaves it true.
        /// </summary>
        [ObservableProperty]
        private bool areDateFieldsWellFilled;
        #endregion

        #region properties
        public DepartmentData SelectedDepartement
        {
            get => selectedDepartment;
            set
            {
                SetProperty(ref selectedDepartment, value);
                // A null selection leaves the previous code in DisplayedDepartment.
                if (value != null)
                {
                    DisplayedDepartment = value.Code;
                }

            }
        }

        public DpmItem SelectedDpm
        {
            get { return selectedDpm; }
            set
            {
                SetProperty(ref selectedDpm, value);
                if (value != null)
                {
                    DisplayedDpm = value.Code;
                }
            }
        }
        #endregion

        #region Commands
        public IAsyncRelayCommand SelectSpeciesCommand => GetSafeCommand(SelectSpeciesAsync);
        /// <summary>
        /// Each read of this property builds a new command, so running state is not shared between
        /// reads.
        /// </summary>
        public IAsyncRelayCommand FilterCommand => new AsyncRelayCommand(FilterAsync);
        public IAsyncRelayCommand CancelCommand => new AsyncRelayCommand(CancelAsync);
        #endregion

        #region constructor

        public HistoryFilterViewModel(INavigationService navigationService, ReferencialRepository departementRepository, IPopupService popupService)
        {
            this.navigationService = navigationService;
            this.departementRepository = departementRepository;
            this.popupService = popupService;
        }

        #endregion

        #region Methods

        public override async Task InitAsync()
        {
            // Département
            var deps = await departementRepository.GetDepartements(true);

            Departments = deps.Select(d =>
            {
                // A department with Code "A" and Name "B" gets the FullName "A - B".
                return new DepartmentData { Code = d.Code, FullName = d.Code + " - " + d.Name };
            }).ToObservable();
            // Espèce
            // On ne réinitialise les labels que si ils sont pas déjà remplis, sinon à cause du filtre on a plus les bons affichés
            if (string.IsNullOrWhiteSpace(DisplayedSpecies))
                DisplayedSpecies = Strings.history_filter_label_species;

            // DPM
            var dpmList = new List<DpmItem>
            {
                new DpmItem { Value = null, Code = "Tous" },
                new DpmItem { Value = true, Code = "Oui" },
                new DpmItem { Value = false, Code = "Non" }
            };

            DpmItems = dpmList.ToObservable();
            // Every InitAsync resets the choice to the first entry, whose Value is null, which
            // sets DisplayedDpm to "Tous".
            SelectedDpm = DpmItems[0];
        }

        private Task SelectSpeciesAsync()
        {
            // The species page opens in Filter mode, and the picked species comes back here
            // through ApplyQueryAttributes.
            return navigationService.NavigateToAsync<SpeciesPage, SpeciesPageParameters>(new SpeciesPageParameters { Mode = MasterDetailMode.Filter });
        }

        public override void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // Without the key, the species state stays as it was.
            if (query.ContainsKey(nameof(HistoryFilterPageParameters)))
            {
                var param = query[nameof(HistoryFilterPageParameters)] as HistoryFilterPageParameters;

                // Only a non-null species replaces the label and SpeciesId.
                if (param.SelectedSpecies != null)
                {
                    DisplayedSpecies = param.SelectedSpecies.Name;
                    SpeciesId = param.SelectedSpecies.Id;
                }
            }
        }

        private Task CancelAsync()
        {
            return navigationService.NavigateBack();
        }

        private async Task FilterAsync()
        {
            // Resetting this first clears the flag left by an earlier failed attempt.
            AreDateFieldsWellFilled = true;

            // When both dates are unset, the checks are skipped and the filter is sent with null
            // dates.
            if (!AreDateFieldsEmpty())
            {

                // S'il y a une erreur de date de renseigné
                if (await AreDateFieldsPartiallyFilledAsync())
                    return;

                // On vérifie que la 2eme date soit bien postérieure à la 1ere
                if (await IsDatesOrderNotValidAsync(DateFrom, DateTo))
                    return;
            }

            // The dates sent back are the DateFrom and DateTo that were just checked, or none when
            // both are unset.
            var param = new HistoryFilterPageParameters
            {
                SpeciesId = SpeciesId,
                SelectedDepartement = SelectedDepartement,
                SelectedDpm = SelectedDpm,
                ValidatedDateFrom = AreDateFieldsEmpty() ? null : DateFrom,
                ValidatedDateTo = AreDateFieldsEmpty() ? null : DateTo
            };

            // The chosen values go back to the page that opened this one.
            await navigationService.NavigateBack(param);
        }

        /// <summary>
        /// Tous les champs sont vides
        /// </summary>
        private bool AreDateFieldsEmpty()
        { if (DateFrom == DateTime.MinValue && DateTo == DateTime.MinValue) return true; return false; }


        /// <summary>
        /// Un seul des 2 champs est renseigné, il en faut 2.
        /// </summary>
        private async Task<bool> AreDateFieldsPartiallyFilledAsync()
        {
            // The test is true when exactly one date is set; for example, a set DateFrom with
            // DateTo still at MinValue shows the error and makes FilterAsync stop without
            // navigating.
            if ((DateFrom == DateTime.MinValue && DateTo != DateTime.MinValue)
                || (DateFrom != DateTime.MinValue && DateTo == DateTime.MinValue))
            {
                AreDateFieldsWellFilled = false;
                await popupService.ErrorPopup(Strings.history_filter_error_date_fields_badly_filled);
                return true;
            }
            return false;
        }

        /// <summary>
        /// La 2eme date doit être postérieure à la 1ere.
        /// </summary>
        private async Task<bool> IsDatesOrderNotValidAsync(DateTime dateFrom, DateTime dateTo)
        {
            // Only a start date strictly later than the end date fails, so equal dates pass.
            if (dateFrom > dateTo)
            {
                await popupService.ErrorPopup(Strings.history_filter_error_dates_order);
                return true;
            }
            return false;
        }
        #endregion
    }
}
