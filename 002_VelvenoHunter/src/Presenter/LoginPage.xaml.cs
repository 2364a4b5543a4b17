using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;

namespace Velveno.Hunter.Presenter;

public partial class LoginPage : HunterPageBase<LoginViewModel>
{
	LoginViewModel loginViewModel;

	// Assigned by InitializeComponent, which builds the view in code.
	Image BackgroundImage;
	Label CguLabel;

	public LoginPage(LoginViewModel viewmodel)
        : base(viewmodel)
	{
		// Keeps the same view model instance that was handed to the base page.
		loginViewModel = viewmodel;

		InitializeComponent();
		// Set after InitializeComponent, so this value wins over any XAML setting.
		HasTranslucentStatusBar = true;
	}
}
