/*
 * Compiled XAML page code-behind whose constructor receives its view model and passes it to
 * HunterPageBase.
 */
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;

namespace Velveno.Hunter.Presenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckPasswordPage : HunterPageBase<CheckPasswordViewModel>
    {
        ///<inheritdoc/>
        public CheckPasswordPage(CheckPasswordViewModel viewmodel) : base(viewmodel)
        {
            // Builds the page's controls from the compiled XAML markup.
            this.InitializeComponent();
        }
    }
}
