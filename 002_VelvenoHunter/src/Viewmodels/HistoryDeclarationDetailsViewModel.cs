/*
 * Wraps one catch's IA details with paging data: a take counter, previous and next flags, and a
 * DPM flag.
 */
namespace Velveno.Hunter.Viewmodels;

public class HistoryDeclarationDetailsViewModel
{
    public HistoryDeclarationDetailsViewModel(DeclarationIaDetailsViewModel iaDetails, bool dpm)
    {
        IaDetails = iaDetails;
        DPM = dpm;
    }

    public DeclarationIaDetailsViewModel IaDetails { get; private set; }

    public bool DPM { get; set; }

    public int Counter { get; set; }

    public bool HasPrevious { get; set; }

    public bool HasNext { get; set; }

    /// <summary>
    /// Returns an empty string when this catch has no IA details.
    /// </summary>
    public string IaState => IaDetails != null ? IaDetails.State : "";

}
