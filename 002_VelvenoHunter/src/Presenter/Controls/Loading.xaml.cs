using Microsoft.Maui.Controls.Xaml;

namespace Velveno.Hunter.Presenter.Controls;

[XamlFilePath("Presenter/Controls/Loading.xaml")]
public partial class Loading : ContentView
{
    /// <summary>
    /// Builds the overlay that DeclarationPage spans across both rows while IsLoading is set.
    /// </summary>
    public Loading()
    {
        InitializeComponent();
    }
}
