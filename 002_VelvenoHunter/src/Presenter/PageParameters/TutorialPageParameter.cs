/*
 * A tutorial page option whose IsCreation flag is true unless changed after construction.
 */
namespace Velveno.Hunter.Presenter.PageParameters;
public class TutorialPageParameter
{
  public TutorialPageParameter()
  {
    IsCreation = true;
  }
  public bool IsCreation { get; set; }
}
