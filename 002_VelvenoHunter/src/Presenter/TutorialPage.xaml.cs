/*
 * Builds the tutorial screen from its XAML, handing the given view model to the base page.
 */
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;

namespace Velveno.Hunter.Presenter;

public partial class TutorialPage : HunterPageBase<TutorialViewModel>
{
    public TutorialPage(TutorialViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
        // Hides the bar only while this page sits inside a NavigationPage.
        NavigationPage.SetHasNavigationBar(this, false);
    }
}
