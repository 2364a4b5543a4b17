/*
 * Code-behind pairing this class with its XAML markup, which is compiled ahead of time and loaded
 * on construction.
 */
using System.Diagnostics.CodeAnalysis;

namespace DordeVan.Mobile.Maui.Resources.Styles;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LabelDefaultStyle
{
    #region Constructor

    public LabelDefaultStyle()
    {
        // Without this call, the markup's content is never loaded into this instance.
        InitializeComponent();
    }

    #endregion
}
