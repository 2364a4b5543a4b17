/*
 * Shows the sampling instructions for a declaration before the wing photo is taken. The
 * declaration arrives through the navigation query. InitAsync loads the left and right choice
 * labels from a ShapePictureManager for the declaration's species, then picks the instruction
 * texts and raises their change notifications. Picking a choice checks or requests camera
 * permission and opens CameraPage with the declaration and the chosen text. A second command opens
 * an external web page through the system launcher.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Helpers;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Repositories;
using Velveno.Hunter.Viewmodels.Data;

namespace Velveno.Hunter.Viewmodels
{
    public partial class SamplingInstructionViewModel : HunterPageViewModelBase
    {
        /// <summary>
        /// Created in the constructor from the CalqueRepository. Its labels are meaningful only
        /// after Init has run for a species.
        /// </summary>
        private Pages.ShapePictureManager shapePictureManager;
        private readonly INavigationService navigationService;
        [ObservableProperty]
        private HistoryDeclarationViewModel currentDeclaration;
        ICommand? selectWingCommand;
        ICommand? enSavoirPlusPopupCommand;

        /// <summary>
        /// Both choice labels forward to the manager, and their setters do nothing. Bindings
        /// therefore see new values only when InitAsync raises OnPropertyChanged for them.
        /// </summary>
        public string LeftChoiceText { get { return shapePictureManager.LeftChoiceText; } set { } }
        public string RightChoiceText { get { return shapePictureManager.RightChoiceText; } set { } }
        public string IaNoIaText { get; set; }
        public string FirstPartText { get; set; }

        /// <summary>
        /// The string parameter is the choice sent by the view, and it is passed straight into
        /// CameraDataViewModel.
        /// </summary>
        public ICommand SelectWingCommand =>
            selectWingCommand = new AsyncRelayCommand<string>(SelectWingAsync);

        /// <summary>
        /// Hands a fixed address to the platform launcher, which opens it outside the app.
        /// </summary>
        public IAsyncRelayCommand EnSavoirPlusPopupCommand => new AsyncRelayCommand(async () =>
        {
            await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync("https://www.federation.example/autowing/");
        });

        public SamplingInstructionViewModel(INavigationService navigationService, CalqueRepository calqueRepository)
        {
            this.navigationService = navigationService;
            this.shapePictureManager = new Pages.ShapePictureManager(calqueRepository);
        }

        /// <summary>
        /// Navigates only when the first tuple value is true. If permission is refused, the method
        /// returns without any message.
        /// </summary>
        private async Task SelectWingAsync(string choice)
        {
            var data = new CameraDataViewModel(CurrentDeclaration, choice);
            var (hasPermission, showNoAuthorisationPopup) = await CheckOrRequestPermission();
            if (hasPermission)
            {
                await navigationService.NavigateToAsync<CameraPage, CameraDataViewModel>(data, true);
            }
        }

        /// <summary>
        /// Returns whether the camera may be used now, and as the second value whether a
        /// no-authorisation popup is warranted. Unknown, Restricted and Limited all trigger a
        /// request, and Granted returns true at once. Denied is handled per platform below.
        /// </summary>
        private async Task<(bool, bool)> CheckOrRequestPermission()
        {
            var status = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.Camera>();

            switch (status)
            {
                case Microsoft.Maui.ApplicationModel.PermissionStatus.Unknown:
                    {
                        status = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.Camera>();
                        return (status == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted, false);
                    }
                case Microsoft.Maui.ApplicationModel.PermissionStatus.Granted:
                    {
                        return (true, false);
                    }

                case Microsoft.Maui.ApplicationModel.PermissionStatus.Denied:
                    {
                        // On iOS, a denied permission is not requested again; the call returns
                        // false with the popup flag set.
                        if (DeviceInfo.Platform == DevicePlatform.iOS)
                        {
                            return (false, true);
                        }
                        
                        // Android permission request code
                        Microsoft.Maui.ApplicationModel.Permissions.ShouldShowRationale<Microsoft.Maui.ApplicationModel.Permissions.Camera>();
                        // On other platforms, a denied permission is requested a second time, and
                        // the new status decides the result.
                        status = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.Camera>();
                        return (status == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted, false);
                    }
                case Microsoft.Maui.ApplicationModel.PermissionStatus.Restricted: // Ne devrait pas arriver
                case Microsoft.Maui.ApplicationModel.PermissionStatus.Limited:
                    {
                        status = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.Camera>();
                        return (status == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted, false);
                    }
            }
            // Reached for statuses not handled above, such as Disabled: no permission and no popup
            // flag.
            return (false, false);
        }

        /// <summary>
        /// A null query is ignored. A value of the wrong type under the key stores null, which
        /// makes InitAsync skip its setup.
        /// </summary>
        public override void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            if (query == null)
            {
                return;
            }
            if (query.TryGetValue(nameof(HistoryDeclarationViewModel), out object declarationObject))
            {
                CurrentDeclaration = declarationObject as HistoryDeclarationViewModel;
            }
        }

        public override async Task InitAsync()
        {
            if (CurrentDeclaration != null)
            {
                // Must finish before LeftChoiceText is read below, because the label comes from
                // the manager's loaded data.
                await shapePictureManager.Init(CurrentDeclaration.SpeciesId);

                // A declaration with IA details gets the notification message; one without gets
                // the message about processing and a year-end report.
                IaNoIaText = CurrentDeclaration.HasIaDetails ? "A la fin de l’analyse par l’IA, vous serez prévenu par une notification. Le résultat sera disponible dans votre historique de prélèvements." : "Les photos seront traitées à la VELVENO, elles serviront au développement d’un algorithme de reconnaissance automatique du sexe et de l’âge. Vous recevrez un bilan en fin d’année.";
                // An exact match on the left label "Aile Gauche" selects the text saying either
                // wing may be spread. Any other label gets the text about framing the bird in the
                // silhouette.
                FirstPartText = shapePictureManager.LeftChoiceText == "Aile Gauche" ?
                    "Prenez votre temps : lissez les plumes et faites une photo nette et lumineuse. La silhouette sert d’exemple, vous pouvez déployer l’aile droite ou l’aile gauche." :
                    "Prenez votre temps : lissez les plumes, cadrez bien l’oiseau dans la silhouette et faites une photo nette et lumineuse.";
            }
            // Raised even when there is no declaration, in which case IaNoIaText and FirstPartText
            // stay null.
            OnPropertyChanged(nameof(LeftChoiceText));
            OnPropertyChanged(nameof(RightChoiceText));
            OnPropertyChanged(nameof(IaNoIaText));
            OnPropertyChanged(nameof(FirstPartText));

            await base.InitAsync();
        }
    }
}
