/*
 * Resource dictionary whose entries are loaded from its paired XAML by InitializeComponent.
 */
using Microsoft.Maui.Controls.Xaml;

namespace Velveno.Hunter.Presenter.Infrastructure;

public partial class HuntingModPickerResources : ResourceDictionary
{
	public HuntingModPickerResources()
	{
		InitializeComponent();
	}
}
