/*
 * Help page code-behind: takes its view model by constructor injection and passes it to the base
 * page.
 */
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;

namespace Velveno.Hunter.Presenter;

public partial class QuotasHelpPage : HunterPageBase<QuotasHelpViewModel>
{
	public QuotasHelpPage(QuotasHelpViewModel viewmodel)
			: base(viewmodel)
	{
		// Loads the page's XAML-defined layout and controls.
		InitializeComponent();
	}
}
