/*
 * Hands the supplied view model to the base page, then loads this page's XAML-defined controls.
 */
using Velveno.Hunter.Viewmodels;

namespace Velveno.Hunter.Presenter;

public partial class CreateAccountHelpPage
{
    public CreateAccountHelpPage(CreateAccountHelpViewModel viewmodel) 
        : base(viewmodel)
    {
         InitializeComponent();
    }
}
