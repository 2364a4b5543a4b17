using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;
using Microsoft.Maui.Controls;

namespace Velveno.Hunter.Presenter;
public partial class HistoryPage : HunterPageBase<HistoryViewModel>
{
    public HistoryPage(HistoryViewModel viewmodel) : base(viewmodel)
    {
        InitializeComponent();
        // Hides the bar only when this page is hosted inside a NavigationPage.
        NavigationPage.SetHasNavigationBar(this, false);
    }

    private void DeclarationsList_ItemTapped(
     object? sender,
     ItemTappedEventArgs e)
    {
        if (e?.Item != null)
        {

            // The cast throws InvalidCastException if the list's items are not
            // HistoryDeclarationViewModel instances.
            var tappedObj = (HistoryDeclarationViewModel)e.Item;
            ViewModel.ShowDetailsCommand?.Execute(tappedObj);
        }
    }
}
