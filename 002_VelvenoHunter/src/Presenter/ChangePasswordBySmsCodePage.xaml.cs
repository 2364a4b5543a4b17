#pragma warning disable SA1200 // using directives should be placed correctly
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;
#pragma warning restore SA1200 // using directives should be placed correctly

namespace Velveno.Hunter.Presenter;

/// <summary>
/// ChangePasswordBySmsCodePage.
/// </summary>
public partial class ChangePasswordBySmsCodePage : HunterPageBase<ChangePasswordBySmsCodeViewModel>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ChangePasswordBySmsCodePage"/> class.
    /// </summary>
    /// <param name="viewmodel">The viewmodel of the page.</param>
    public ChangePasswordBySmsCodePage(ChangePasswordBySmsCodeViewModel viewmodel)
        : base(viewmodel)
    {
        // Builds the XAML elements; the bindings resolve against the viewmodel handed to the base
        // constructor.
        this.InitializeComponent();
        // Set after the XAML loads; the layout ignores safe areas so the background image reaches
        // the status bar area, which this flag leaves see-through.
        this.HasTranslucentStatusBar = true;
    }
}
