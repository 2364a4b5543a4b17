/*
 * Code-behind for a XAML resource dictionary that is compiled at build time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace DordeVan.Mobile.Maui.Resources.Styles;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ButtonDefaultStyle : ResourceDictionary
{
    public ButtonDefaultStyle()
    {
        // Fills this dictionary from its XAML markup.
        InitializeComponent();
    }
}
