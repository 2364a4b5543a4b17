using DordeVan.Mobile.Extensions;
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;
using IView = Microsoft.Maui.IView;

namespace Velveno.Hunter.Presenter;

public partial class HistoryPage : HunterPageBase<HistoryViewModel>
{
    /// <summary>
    ///     Instancie une nouvelle instance de la classe
    /// </summary>
    public HistoryPage()
    {
        InitializeComponent();
    }

    private void DeclarationsList_ItemTapped(object? sender, ItemTappedEventArgs eventArgs)
    {
        if (eventArgs.Item is DeclarationHistoryGridElement myHistory)
        {
            ((ListView)sender!).SelectedItem = null;

            // Invalid declarations stay listed but never open the details page.
            if (myHistory.Invalid == false)
            {
                ViewModel.GoToDeclarationDetailsCommand.Execute(myHistory.DeclarationId);
            }
        }
    }
}
