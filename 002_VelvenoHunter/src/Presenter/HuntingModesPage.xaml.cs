/*
 * Code-behind for a list page whose item selection runs the view model's select-item command.
 */
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;

using Microsoft.Maui.Controls;

namespace Velveno.Hunter.Presenter;

public partial class HuntingModesPage : HunterPageBase<HuntingModesViewModel>
{
	public HuntingModesPage(HuntingModesViewModel viewmodel) : base(viewmodel)
	{
		InitializeComponent();
	}

	private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
	{
		// Passes null rather than e.SelectedItem, so the command receives no item from this event.
		ViewModel.SelectItemCommand.Execute(null);
	}
}
