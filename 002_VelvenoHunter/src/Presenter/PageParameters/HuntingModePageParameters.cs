/*
 * Values handed to the hunting-mode page: the navigation mode and the species.
 */
using Velveno.Hunter.Api.Client;

namespace Velveno.Hunter.Presenter.PageParameters;

public class HuntingModePageParameters
{
  public MasterDetailMode Mode { get; set; }
  public Species Species { get; set; }
}
