/*
 * Builds two prediction panels in code, one for age and one for gender. Their labels bind to
 * values reached through the CurrentIaDeclarationDetails path of the binding context. The age
 * panel holds a bordered result label and a row of three command buttons. Both use the same
 * AgeHunterEvaluation value with opposite converters, so only one of them is visible at a time.
 * Each button also has triggers that set its opacity from the recorded evaluation.
 */
using DordeVan.Mobile.Maui.Presenter;
using Microsoft.Maui.Controls.Shapes;
using CommunityToolkit.Maui.Converters;
using Velveno.Hunter.Viewmodels;

namespace Velveno.Hunter.Presenter;

public partial class ResultFeedBackPredictionPage : HunterPageBase<ResultFeedBackPredictionViewModel>
{
    public ResultFeedBackPredictionPage(ResultFeedBackPredictionViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }

    /// <summary>
    /// Prefix for every details binding below; these are string paths, so a renamed property fails
    /// only at runtime, not at compile time.
    /// </summary>
    private const string DetailsPath = "CurrentIaDeclarationDetails";

    private View CreateAgePredictionView()
    {
        var specieLabel = new Label();
        specieLabel.SetBinding(Label.TextProperty, DetailsPath + ".Specie");

        var ageLabel = new Label();
        ageLabel.SetBinding(Label.TextProperty, DetailsPath + ".AgeIa");

        var ageScoreLabel = new Label();
        ageScoreLabel.SetBinding(Label.TextProperty, DetailsPath + ".AgeConfidenceScore");

        var resultLabel = new Label();
        resultLabel.SetBinding(Label.TextProperty, nameof(ResultFeedBackPredictionViewModel.AgeHunterEvaluationResultText));

        var resultBorder = new Border
        {
            StrokeShape = new RoundRectangle { CornerRadius = 8 },
            Content = resultLabel
        };
        // Visible once an evaluation exists; the button row below uses the inverse converter on
        // the same path, so the two swap as the evaluation is set or cleared.
        resultBorder.SetBinding(VisualElement.IsVisibleProperty,
            new Binding(DetailsPath + ".AgeHunterEvaluation", converter: new IsStringNotNullOrEmptyConverter()));

        var validateButton = CreateAgeEvaluationButton("Oui", nameof(ResultFeedBackPredictionViewModel.ValidateAgeCommand));
        var rejectButton = CreateAgeEvaluationButton("Non", nameof(ResultFeedBackPredictionViewModel.RejectAgeCommand));
        var dontKnowButton = CreateAgeEvaluationButton("NSP", nameof(ResultFeedBackPredictionViewModel.DontKnowAgeCommand));

        var buttonsLayout = new HorizontalStackLayout
        {
            Spacing = 8,
            Children = { validateButton, rejectButton, dontKnowButton }
        };
        buttonsLayout.SetBinding(VisualElement.IsVisibleProperty,
            new Binding(DetailsPath + ".AgeHunterEvaluation", converter: new IsStringNullOrEmptyConverter()));

        return new VerticalStackLayout
        {
            Spacing = 8,
            Children = { specieLabel, ageLabel, ageScoreLabel, resultBorder, buttonsLayout }
        };
    }

    private View CreateGenderPredictionView()
    {
        var genderLabel = new Label();
        genderLabel.SetBinding(Label.TextProperty, DetailsPath + ".GenderIa");

        var genderScoreLabel = new Label();
        genderScoreLabel.SetBinding(Label.TextProperty, DetailsPath + ".GenderConfidenceScore");

        var genderEvaluationLabel = new Label();
        // Hidden while GenderHunterEvaluation is null or empty, so the text binding below never
        // shows a blank label.
        genderEvaluationLabel.SetBinding(VisualElement.IsVisibleProperty,
            new Binding(DetailsPath + ".GenderHunterEvaluation", converter: new IsStringNotNullOrEmptyConverter()));
        genderEvaluationLabel.SetBinding(Label.TextProperty, DetailsPath + ".GenderHunterEvaluation");

        return new VerticalStackLayout
        {
            Spacing = 8,
            Children = { genderLabel, genderScoreLabel, genderEvaluationLabel }
        };
    }

    private static Button CreateAgeEvaluationButton(string evaluation, string commandPath)
    {
        var button = new Button();
        // Adds one DataTrigger per possible evaluation: for the Non button, an evaluation of Non
        // gives opacity 1.0, while Oui or NSP gives 0.5; any other value matches no trigger and
        // keeps the default opacity.
        foreach (var value in new[] { "Oui", "Non", "NSP" })
        {
            var trigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding(DetailsPath + ".AgeHunterEvaluation"),
                Value = value
            };
            trigger.Setters.Add(new Setter
            {
                Property = VisualElement.OpacityProperty,
                Value = value == evaluation ? 1.0 : 0.5
            });
            button.Triggers.Add(trigger);
        }
        // The command path is resolved against the binding context itself, not under DetailsPath.
        button.SetBinding(Button.CommandProperty, commandPath);
        return button;
    }
}
