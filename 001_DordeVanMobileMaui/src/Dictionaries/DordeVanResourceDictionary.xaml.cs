using DordeVan.Mobile.Maui.Resources.Colors;
using DordeVan.Mobile.Maui.Resources.Styles;
using Microsoft.Maui.Controls;

namespace DordeVan.Mobile.Maui.Dictionaries;

/// <summary>
/// Ressources graphiques pour DordeVan
/// </summary>
public partial class DordeVanResourceDictionary : ResourceDictionary
{
    /// <summary>
    /// Ressources graphiques pour DordeVan
    /// </summary>
    public DordeVanResourceDictionary()
    {
        // Loads the resources declared in the paired XAML; without it the dictionary stays empty.
        InitializeComponent();
    }
}
