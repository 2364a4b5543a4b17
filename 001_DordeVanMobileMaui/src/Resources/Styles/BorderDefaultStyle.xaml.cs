using Microsoft.Maui.Controls;

namespace DordeVan.Mobile.Maui.Resources.Styles;

/// <summary>
/// Style par défaut pour les Border
/// </summary>
public partial class BorderDefaultStyle : ResourceDictionary
{
	/// <summary>
	/// Style par défaut pour les Border
	/// </summary>
    public BorderDefaultStyle()
    {
        // Loads the Border style declared in the paired XAML file.
        InitializeComponent();
    }
}
