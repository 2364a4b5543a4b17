/*
 * Resource dictionary whose entries are loaded from its XAML by InitializeComponent.
 */
using Microsoft.Maui.Controls;

namespace DordeVan.Mobile.Maui.Resources.Colors
{
    public partial class ColorDefaultDictionary : ResourceDictionary
    {
        public ColorDefaultDictionary()
        {
            InitializeComponent();
        }
    }
}
