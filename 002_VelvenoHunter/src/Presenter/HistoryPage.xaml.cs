/*
 * Shows the declaration history for a HistoryViewModel with the navigation bar hidden, and builds
 * the list's group header template in code. Tapping an item passes that declaration to the view
 * model's details command, while each group header shows the group's LongName.
 */
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;
using Microsoft.Maui.Controls;
using iOSCell = Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Cell;

namespace Velveno.Hunter.Presenter;
public partial class HistoryPage : HunterPageBase<HistoryViewModel>
{
    public HistoryPage(HistoryViewModel viewmodel) : base(viewmodel)
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        // This must follow InitializeComponent, since DeclarationsList is only assigned once the
        // XAML loads.
        DeclarationsList.GroupHeaderTemplate = CreateDeclarationGroupHeaderTemplate();
    }

    private void DeclarationsList_ItemTapped(
     object? sender,
     ItemTappedEventArgs e)
    {
        if (e?.Item != null)
        {

            // Taps with a null item are skipped; any other item type makes this cast throw.
            var tappedObj = (HistoryDeclarationViewModel)e.Item;
            ViewModel.ShowDetailsCommand?.Execute(tappedObj);
        }
    }

	#region HistoryPage

	private DataTemplate CreateDeclarationGroupHeaderTemplate()
	{
		return new DataTemplate(() =>
		{
			var header = new Label
			{
				Style = FindStyle("VelvenoGrayCardInfoHeader"),
				Margin = new Thickness(16, 10),
			};
			header.SetBinding(Label.TextProperty, nameof(GroupedHistoryDeclarationViewModel.LongName));

			var cell = new ViewCell
			{
				Height = 44,
				View = new Grid { Children = { header } },
			};
			// Sets the iOS-specific default cell background to white.
			cell.SetValue(iOSCell.DefaultBackgroundColorProperty, Colors.White);

			return cell;
		});
	}

	private Style? FindStyle(string key)
	{
		// Page resources are searched before application resources; the result is null if the key
		// is missing or its value is not a Style.
		if (Resources.TryGetValue(key, out var value)
			|| (Application.Current?.Resources.TryGetValue(key, out value) ?? false))
		{
			return value as Style;
		}

		return null;
	}

	#endregion HistoryPage
}
