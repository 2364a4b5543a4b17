/*
 * Page that receives its view model through its constructor and passes it to the generic base.
 */
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;

namespace Velveno.Hunter.Presenter;

public partial class SamplingInstructionPage : HunterPageBase<SamplingInstructionViewModel>
{
	public SamplingInstructionPage(SamplingInstructionViewModel viewmodel) : base(viewmodel)
	{
		// Loads the controls declared in the page's XAML, after the base constructor has run.
		InitializeComponent();
	}
}
