/*
 * Code-behind for a popup whose two buttons run view-model commands and may then close it, and
 * whose outside-tap dismissal first runs the view model's dismiss command.
 */
using DordeVan.Mobile.Maui.Presenter;

namespace Velveno.Hunter.Presenter.Controls;

public partial class CustomPopupPage : HunterPopupBase<CustomPopupViewModel>
{

    public CustomPopupPage(CustomPopupViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
        // Display width is in pixels, so dividing by density gives device-independent units,
        // capping the popup at 80% of screen width, e.g. 1080 / 2.5 × 0.8 = 345.6.
        Root.MaximumWidthRequest = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density * 0.8;
        CanBeDismissedByTappingOutsideOfPopup = ViewModel.CanBeDismiss;
    }

    private void RightButton_Clicked(object sender, EventArgs e)
    {
        ViewModel?.RightyButtonCommand?.Execute(null);
        // The command runs before the close, while the popup is still open.
        if (ViewModel.DismissAfterClick)
            Close();
    }

    private void LeftButton_Clicked(object sender, EventArgs e)
    {
        ViewModel?.LeftyButtonCommand?.Execute(null);
        if (ViewModel.DismissAfterClick)
            Close();
    }

    protected override Task OnDismissedByTappingOutsideOfPopup(CancellationToken cancellationToken = default)
    {
        ViewModel?.DissmissCommand?.Execute(null);
        return base.OnDismissedByTappingOutsideOfPopup();
    }

    private void MainContainer_SizeChanged(object sender, EventArgs e)
    {

    }
}
