/*
 * Carries a history declaration together with a side string, set through either constructor or the
 * properties.
 */
namespace Velveno.Hunter.Viewmodels.Data;

public class CameraDataViewModel
{
	public HistoryDeclarationViewModel Declaration { get; set; }
	public string Side { get; set; }

	public CameraDataViewModel(HistoryDeclarationViewModel declaration, string side)
	{
		Declaration = declaration;
		Side		= side;
	}

	public CameraDataViewModel()
	{
	}
}
