/*
 * Builds the account page from its XAML, passes the given viewmodel to the base page, and hides
 * the navigation bar.
 */
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;

namespace Velveno.Hunter.Presenter;


public partial class AccountPage : HunterPageBase<AccountViewModel>
{
    public AccountPage( AccountViewModel viewmodel )
        : base( viewmodel )
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar( this, false );
    }
}
