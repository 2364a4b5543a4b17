/*
 * Lists the hunting modes allowed for the declaration in progress and stores the user's choice on
 * the shared DeclarationService. The list is loaded from ReferencialRepository using the mode ids
 * that service already holds. ApplyQueryAttributes supplies the navigation mode and species, which
 * decide where a selection leads.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Helpers;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Presenter.PageParameters;
using Velveno.Hunter.Repositories;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Velveno.Hunter.Viewmodels
{
    public partial class HuntingModesViewModel : HunterPageViewModelBase
    {
        private readonly ReferencialRepository referencialRepository;
        private readonly INavigationService navigationService;
        private readonly DeclarationService declarationService;

        /// <summary>
        /// Set only from the "HuntingModePageParameters" query entry; without it the enum keeps its
        /// default value.
        /// </summary>
        private MasterDetailMode navMode;
        private Species species;

        [ObservableProperty]
        private ObservableCollection<HuntingMode> huntingModes;
        [ObservableProperty]
        private HuntingMode selectedHuntingMode;

        public IAsyncRelayCommand SelectItemCommand => new AsyncRelayCommand(SelectItemAsync);

        public HuntingModesViewModel(ReferencialRepository referencialRepository, INavigationService navigationService, DeclarationService declarationService)
        {
            this.referencialRepository = referencialRepository;
            this.declarationService = declarationService;
            this.navigationService = navigationService;
        }

        public override async Task InitAsync()
        {
            this.HuntingModes = (await referencialRepository.GetHuntingModes(this.declarationService.HuntingModesId)).ToObservable();
        }

        private async Task SelectItemAsync()
        {
            // The choice is stored on the service first, so it is kept even in Filter mode, which
            // only navigates back. Simplified and New continue to the declaration page with the
            // chosen mode and the species received earlier. Any other mode stores the choice
            // without navigating.
            this.declarationService.SelectedHuntingMode = this.SelectedHuntingMode;
            switch (navMode)
            {
                // Si le modèle de déclaration est Simplifiée ou Simple
                case MasterDetailMode.Simplified:
                case MasterDetailMode.New:
                    await this.navigationService.NavigateToAsync<DeclarationPage, DeclarationPageParameters>(new DeclarationPageParameters { NavMode = navMode, SelectedHuntingMode = SelectedHuntingMode, SelectedSpecies = species, HuntingModeAvailable = true }, true);
                    break;
                case MasterDetailMode.Filter:
                    await this.navigationService.NavigateBack();
                    break;
            }

        }

        public override void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            if (query.TryGetValue("HuntingModePageParameters", out object huntingModePageParameters))
            {
                HuntingModePageParameters pageParameters = huntingModePageParameters as HuntingModePageParameters;
                this.navMode = pageParameters.Mode;
                this.species = pageParameters.Species;
            }
        }
    }
}
