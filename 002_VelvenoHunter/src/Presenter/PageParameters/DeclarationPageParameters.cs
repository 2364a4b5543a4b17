/*
 * Groups the values handed to the declaration page: species, navigation mode and the hunting-mode
 * choice.
 */
using Velveno.Hunter.Api.Client;

namespace Velveno.Hunter.Presenter.PageParameters;

public class DeclarationPageParameters
{
  public Species SelectedSpecies { get; set; }
  public MasterDetailMode NavMode { get; set; }
  public bool HuntingModeAvailable { get; set; }
  public HuntingMode SelectedHuntingMode { get; set; }
}
