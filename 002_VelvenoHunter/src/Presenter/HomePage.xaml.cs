/*
 * Passes the constructor's view model to the base page, then builds the layout declared in XAML.
 */
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;

namespace Velveno.Hunter.Presenter;
public partial class HomePage : HunterPageBase<HomeViewModel>, IHunterShellContent
{
    public HomePage(HomeViewModel viewmodel) : base(viewmodel)
    {
        InitializeComponent();
    }
}
