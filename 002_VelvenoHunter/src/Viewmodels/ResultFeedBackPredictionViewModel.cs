/*
 * Lets the user give feedback on an AI prediction of age and sex for one declaration. The details
 * object arrives through the navigation query. Each of the six age and sex commands writes "Oui",
 * "Non" or "NSP" into that in-memory object, recomputes whether the Validate button is enabled,
 * and raises change notifications on the dispatcher. Validate reloads the stored declaration,
 * copies both evaluations onto it, marks it "IaResultsEvaluated" and saves it, then shows a
 * thank-you popup and navigates back. ApplyQueryAttributes must run before InitAsync, because
 * InitAsync and every command read CurrentIaDeclarationDetails without a null check.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Repositories;

namespace Velveno.Hunter.Viewmodels
{
    public partial class ResultFeedBackPredictionViewModel : HunterPageViewModelBase
    {
        private readonly INavigationService navigationService;
        private readonly DeclarationRepository declarationRepository;
        private readonly IPopupService popupService;
        [ObservableProperty]
        private DeclarationIaDetailsViewModel currentIaDeclarationDetails;
        /// <summary>
        /// Starts true and keeps that value until InitAsync recomputes it from the loaded details.
        /// </summary>
        [ObservableProperty]
        private bool isValidatedButtonEnabled = true;
        /// <summary>
        /// True once the declaration is known to be evaluated, either from its stored state in
        /// InitAsync or after a successful save in Validate. While it is true, the Validate button
        /// stays disabled whatever the evaluations hold.
        /// </summary>
        private bool isIaResultsEvaluated;

        /// <summary>
        /// The view binds to these eight commands. The six age and gender commands differ only in
        /// which evaluation they set and which result text they refresh.
        /// </summary>
        public IAsyncRelayCommand ValidateAgeCommand => new AsyncRelayCommand(ValidateAge);

        public IAsyncRelayCommand RejectAgeCommand => new AsyncRelayCommand(RejectAge);

        public IAsyncRelayCommand DontKnowAgeCommand => new AsyncRelayCommand(DontKnowAge);

        public IAsyncRelayCommand ValidateGenderCommand => new AsyncRelayCommand(ValidateGender);

        public IAsyncRelayCommand RejectGenderCommand => new AsyncRelayCommand(RejectGender);

        public IAsyncRelayCommand DontKnowGenderCommand => new AsyncRelayCommand(DontKnowGender);

        public IAsyncRelayCommand ValidateCommand => new AsyncRelayCommand(Validate);

        public IAsyncRelayCommand CancelCommand => new AsyncRelayCommand(Cancel);

        public ResultFeedBackPredictionViewModel(DeclarationRepository declarationRepository, INavigationService navigationService, IPopupService popupService)
        {
            this.declarationRepository = declarationRepository;
            this.navigationService = navigationService;
            this.popupService = popupService;
        }

        /// <summary>
        /// A null query is ignored. If the value under the key is not a
        /// DeclarationIaDetailsViewModel, the 'as' cast stores null.
        /// </summary>
        public override void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            if (query == null)
            {
                return;
            }

            if (query.TryGetValue(nameof(DeclarationIaDetailsViewModel), out object detailsObject))
            {
                CurrentIaDeclarationDetails = detailsObject as DeclarationIaDetailsViewModel;

                // The two result texts are computed properties with no backing field, so they must
                // be raised by hand once the details object changes. Dispatching puts the
                // notification on the UI thread.
                Application.Current?.Dispatcher.Dispatch(() =>
                {
                    OnPropertyChanged(nameof(AgeHunterEvaluationResultText));
                    OnPropertyChanged(nameof(GenderHunterEvaluationResultText));
                });
            }
        }

        public override Task InitAsync()
        {
            // This is an exact, case-sensitive string match against the stored state; any other
            // value leaves the page open for evaluation.
            isIaResultsEvaluated = CurrentIaDeclarationDetails.State == "IaResultsEvaluated";

            CalculateIsValidatedButtonEnabled();

            Application.Current?.Dispatcher.Dispatch(() =>
            {
                OnPropertyChanged(nameof(CurrentIaDeclarationDetails));
                OnPropertyChanged(nameof(IsValidatedButtonEnabled));
            });

            return base.InitAsync();
        }

        /// <summary>
        /// Enables Validate only when both evaluations are set and nothing has been saved yet. For
        /// example, age "Oui" with gender still null gives false. Both set before saving gives
        /// true. After Validate sets the flag, the result is false even though both evaluations are
        /// set.
        /// </summary>
        private void CalculateIsValidatedButtonEnabled()
        {
            // Pour être sûr qu'il soit mis à false dans tous les cas !
            IsValidatedButtonEnabled = CurrentIaDeclarationDetails.AgeHunterEvaluation != null && CurrentIaDeclarationDetails.GenderHunterEvaluation != null && !isIaResultsEvaluated;
        }

        /// <summary>
        /// Records agreement with the age prediction. The user can change their answer at will,
        /// because each command simply overwrites the previous value.
        /// </summary>
        private Task ValidateAge()
        {
            CurrentIaDeclarationDetails.AgeHunterEvaluation = "Oui";
            CalculateIsValidatedButtonEnabled();

            Application.Current?.Dispatcher.Dispatch(() =>
            {
                OnPropertyChanged(nameof(CurrentIaDeclarationDetails));
                OnPropertyChanged(nameof(IsValidatedButtonEnabled));
                OnPropertyChanged(nameof(AgeHunterEvaluationResultText));
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// Records disagreement with the age prediction; otherwise identical to ValidateAge.
        /// </summary>
        private Task RejectAge()
        {
            CurrentIaDeclarationDetails.AgeHunterEvaluation = "Non";
            CalculateIsValidatedButtonEnabled();

            Application.Current?.Dispatcher.Dispatch(() =>
            {
                OnPropertyChanged(nameof(CurrentIaDeclarationDetails));
                OnPropertyChanged(nameof(IsValidatedButtonEnabled));
                OnPropertyChanged(nameof(AgeHunterEvaluationResultText));
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// Records "NSP" for age, which counts as an answer and so helps enable Validate.
        /// </summary>
        private Task DontKnowAge()
        {
            CurrentIaDeclarationDetails.AgeHunterEvaluation = "NSP";
            CalculateIsValidatedButtonEnabled();

            Application.Current?.Dispatcher.Dispatch(() =>
            {
                OnPropertyChanged(nameof(CurrentIaDeclarationDetails));
                OnPropertyChanged(nameof(IsValidatedButtonEnabled));
                OnPropertyChanged(nameof(AgeHunterEvaluationResultText));
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// A null details object and a null evaluation both become "", which falls to the default
        /// text. Any unrecognised value also shows the default text.
        /// </summary>
        public string AgeHunterEvaluationResultText
        {
            get
            {
                switch (CurrentIaDeclarationDetails?.AgeHunterEvaluation ?? "")
                {
                    case "Oui": return "Vous êtes en accord avec l'IA concernant l'âge.";
                    case "Non": return "Vous estimez que l'IA a mal déterminé l'âge.";
                    case "NSP": return "Vous ne vous prononcez pas sur la prédiction de l'IA concernant l'âge.";
                    default: return "Vous n'avez pas encore évalué la pédiction de l'âge.";
                }
            }
        }

        /// <summary>
        /// Same flow as the age commands, applied to the gender evaluation.
        /// </summary>
        private Task ValidateGender()
        {
            CurrentIaDeclarationDetails.GenderHunterEvaluation = "Oui";
            CalculateIsValidatedButtonEnabled();

            Application.Current?.Dispatcher.Dispatch(() =>
            {
                OnPropertyChanged(nameof(CurrentIaDeclarationDetails));
                OnPropertyChanged(nameof(IsValidatedButtonEnabled));
                OnPropertyChanged(nameof(GenderHunterEvaluationResultText));
            });
            return Task.CompletedTask;
        }

        private Task RejectGender()
        {
            CurrentIaDeclarationDetails.GenderHunterEvaluation = "Non";
            CalculateIsValidatedButtonEnabled();

            Application.Current?.Dispatcher.Dispatch(() =>
            {
                OnPropertyChanged(nameof(CurrentIaDeclarationDetails));
                OnPropertyChanged(nameof(IsValidatedButtonEnabled));
                OnPropertyChanged(nameof(GenderHunterEvaluationResultText));
            });
            return Task.CompletedTask;
        }

        private Task DontKnowGender()
        {
            CurrentIaDeclarationDetails.GenderHunterEvaluation = "NSP";
            CalculateIsValidatedButtonEnabled();

            Application.Current?.Dispatcher.Dispatch(() =>
            {
                OnPropertyChanged(nameof(CurrentIaDeclarationDetails));
                OnPropertyChanged(nameof(IsValidatedButtonEnabled));
                OnPropertyChanged(nameof(GenderHunterEvaluationResultText));
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// Same mapping as the age text: null or unknown values give the not-yet-evaluated message.
        /// </summary>
        public string GenderHunterEvaluationResultText
        {
            get
            {
                switch (CurrentIaDeclarationDetails?.GenderHunterEvaluation ?? "")
                {
                    case "Oui": return "Vous êtes en accord avec l'IA concernant le sexe.";
                    case "Non": return "Vous estimez que l'IA a mal déterminé le sexe.";
                    case "NSP": return "Vous ne vous prononcez pas sur la prédiction de l'IA concernant le sexe.";
                    default: return "Vous n'avez pas encore évalué la prédiction du sexe.";
                }
            }
        }

        /// <summary>
        /// Fetches the stored declaration by DeclarationId and IdTake, so that only the two
        /// evaluations, the state and UpdatedDate change on the saved record. UpdatedDate uses
        /// local time.
        /// </summary>
        private async Task Validate()
        {
            var declaration = await declarationRepository.GetDetails(CurrentIaDeclarationDetails.DeclarationId, CurrentIaDeclarationDetails.IdTake);

            declaration.AgeHunterEvaluation = CurrentIaDeclarationDetails.AgeHunterEvaluation;
            declaration.GenderHunterEvaluation = CurrentIaDeclarationDetails.GenderHunterEvaluation;
            declaration.State = "IaResultsEvaluated";
            declaration.UpdatedDate = DateTime.Now;
            await declarationRepository.Update(declaration);

            // The flag is set only after Update has returned, so a failed save leaves the button
            // state as it was.
            isIaResultsEvaluated = true;
            CalculateIsValidatedButtonEnabled();

            Application.Current?.Dispatcher.Dispatch(() =>
            {
                OnPropertyChanged(nameof(CurrentIaDeclarationDetails));
                OnPropertyChanged(nameof(IsValidatedButtonEnabled));
            });

            // The popup is awaited, so the page closes only after the popup call completes.
            await popupService.InfoPopup("Merci pour votre participation");
            await this.navigationService.NavigateBack();
        }

        /// <summary>
        /// Leaves without writing anything to the repository.
        /// </summary>
        private async Task Cancel()
        {
            await this.navigationService.NavigateBack();
        }
    }
}
