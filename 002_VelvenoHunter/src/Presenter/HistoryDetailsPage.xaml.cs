/*
 * Hides the navigation bar and, on the first page resize after the QR container is measured, sizes
 * the QR code to a square matching the container width, then leaves it fixed.
 */
namespace Velveno.Hunter.Presenter;

public partial class HistoryDetailsPage : DordeVan.Mobile.Maui.Presenter.HunterPageBase<Viewmodels.HistoryDetailsViewModel>
{
    bool isQrCodeSizeSet = false;

    public HistoryDetailsPage(Viewmodels.HistoryDetailsViewModel viewmodel) : base(viewmodel)
    {
        InitializeComponent();

        NavigationPage.SetHasNavigationBar(this, false);
    }

    void QrCodeContainer_SizeChanged(object sender, EventArgs e)
    {
    }

    void HistoryDetailsPage_SizeChanged(object sender, EventArgs e)
    {
        // Width stays -1 until MAUI lays the container out, so earlier resizes are skipped.
        if (false == isQrCodeSizeSet && QrCodeContainer.Width != -1)
        {
            QrCode.MinimumHeightRequest = QrCodeContainer.Width;
            QrCode.MinimumWidthRequest = QrCodeContainer.Width;
            QrCode.HeightRequest = QrCodeContainer.Width;
            QrCode.WidthRequest = QrCodeContainer.Width;

            isQrCodeSizeSet = true;
        }
    }
}
