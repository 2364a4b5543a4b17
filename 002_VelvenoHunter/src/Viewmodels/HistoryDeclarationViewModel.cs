/*
 * Describes one declaration in the history list: species, hunting mode, quantity, department, gift
 * data and sample and IA counters. Derived properties turn these values into a title, "done/total"
 * texts and French tooltip texts. They also set flags that decide which sampling and IA indicators
 * appear. Only Gift raises change notifications. The derived values are computed each time they
 * are read. HistoryDetailsViewModel receives an instance, increments Gift and rewrites GiftItems
 * when a catch is given.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Velveno.Hunter.Api.Client;

namespace Velveno.Hunter.Viewmodels;

public partial class HistoryDeclarationViewModel : ObservableObject
{
    public Guid DeclarationId { get; set; }

    public DateTime DeclarationDate { get; set; }

    public string HuntingModeName { get; set; }

    public bool ShouldHideHuntingMode { get; set; }

    public Guid SpeciesId { get; set; }

    public string SpeciesName { get; set; }

    /// <summary>
    /// For mode "A" and species "B" the title is "A - B". When the mode is hidden or empty it is
    /// only the species name, or "" if that is null.
    /// </summary>
    public string Title => !ShouldHideHuntingMode && !string.IsNullOrEmpty(HuntingModeName) ? $"{HuntingModeName} - {SpeciesName}" : SpeciesName ?? "";

    public string DepartmentCode { get; set; }

    public int Quantity { get; set; }

    public int SampleCount { get; set; }

    public int SynchronizedSampleCount { get; set; }

    /// <summary>
    /// The generated Gift property raises PropertyChanged, so a bound count updates when a gift is
    /// recorded.
    /// </summary>
    [ObservableProperty]
    private int gift;

    public CollectivePin CollectivePin { get; set; }

    public string GiftItems { get; set; }

    public bool DPM { get; set; }

    public int TotalSeasonalIndividual { get; set; }

    /// <summary>
    /// &amp;&amp; binds before ||, so this is true for IA details with at least one sample, or for
    /// no IA details with unsynchronized samples. For example, 3 samples with 1 synced and no IA
    /// details gives true.
    /// </summary>
    public bool ShouldDisplaySamplingInfo => SampleCount > 0 && HasIaDetails || (!HasIaDetails && !(SampleCount == SynchronizedSampleCount));

    public bool ShouldDisplayIaSamplingInfo => SampleCount > 0 && HasIaDetails;

    /// <summary>
    /// True while some samples are not synchronized. The details page uses it to open the sampling
    /// page and to block giving.
    /// </summary>
    public bool ShouldDisplaySampling => !(SampleCount == SynchronizedSampleCount);

    public bool HasIaDetails { get; set; }

    /// <summary>
    /// With 2 of 5 samples synced this reads "2/5".
    /// </summary>
    public string SampleText => $"{SynchronizedSampleCount}/{SampleCount}";

    public int CurrentIaFinishedCount { get; set; }

    public string CurrentIaFinishedCountText => $"{CurrentIaFinishedCount}/{SampleCount}";

    public int CurrentIaEvaluatedCount { get; set; }

    public string CurrentIaEvaluatedCountText => $"{CurrentIaEvaluatedCount}/{SampleCount}";

    /// <summary>
    /// Has three cases: nothing synced, all synced, or partial. With 5 samples and 2 synced, the
    /// partial case reports 2 taken and 3 to take. Zero samples falls into the first case.
    /// </summary>
    public string PicturesCapturationToolTipText
    {
        get
        {
            if (SynchronizedSampleCount == 0)
            {
                return "Photo(s) à prendre";
            }

            return SynchronizedSampleCount == SampleCount
                ? "Toutes les Photos ont été prises"
                : $"{SynchronizedSampleCount} Photo prise, {SampleCount - SynchronizedSampleCount} Photo à prendre";
        }
    }

    /// <summary>
    /// Follows the same three-case pattern as the photo tooltip, using the count of catches with a
    /// finished IA result.
    /// </summary>
    public string IaFinishedToolTipText
    {
        get
        {
            if (CurrentIaFinishedCount == 0)
            {
                return "Aucun retour de l'IA";
            }

            return CurrentIaFinishedCount == SampleCount
                ? "Retour de l'IA sur toutes les prises"
                : $"Retour IA sur {CurrentIaFinishedCount} prise, Traitement en cours sur {SampleCount - CurrentIaFinishedCount} prise";
        }
    }

    /// <summary>
    /// Uses the same pattern with the count of catches the hunter has evaluated. The partial case
    /// reports how many remain.
    /// </summary>
    public string IaEvaluatedToolTipText
    {
        get
        {
            if (CurrentIaEvaluatedCount == 0)
            {
                return "en attente de vos évaluations";
            }

            return CurrentIaEvaluatedCount == SampleCount
                ? "Merci pour votre participation"
                : $"Reste {SampleCount - CurrentIaEvaluatedCount} prise en attente de votre évaluation";
        }
    }

    public bool IsIaIConVisible => HasIaDetails && SynchronizedSampleCount > 0;

    /// <summary>
    /// Take number the details page should open on. Null keeps the current index.
    /// </summary>
    public int? IdTakeTarget { get; set; }
}
