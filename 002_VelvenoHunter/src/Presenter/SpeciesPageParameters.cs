using Velveno.Hunter.Api.Client;

namespace Velveno.Hunter.Presenter;

/// <summary>
/// Passed when opening the species page: what the choice is for, and the species already chosen.
/// </summary>
public class SpeciesPageParameters
{
    public MasterDetailMode Mode { get; set; }

    public Species SelectedSpecies { get; set; }
}
