/*
 * Page that passes its view model to the base page, builds its XAML layout, then asks for a
 * translucent status bar.
 */
using Velveno.Hunter.Viewmodels;
using DordeVan.Mobile.Maui.Presenter;

namespace Velveno.Hunter.Presenter
{
    public partial class SendPasswordSmsCodePage : HunterPageBase<SendPasswordSmsCodeViewModel>
    {
        public SendPasswordSmsCodePage(SendPasswordSmsCodeViewModel viewmodel)
            : base(viewmodel)
        {
            // Builds the controls declared in this page's XAML half of the partial class.
            this.InitializeComponent();
            this.HasTranslucentStatusBar = true;
        }

    }
}
