/*
 * Code-behind for a MAUI resource dictionary whose contents come from its paired XAML markup.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
namespace DordeVan.Mobile.Maui.Resources.Styles
{
    public partial class EntryDefaultStyle : global::Microsoft.Maui.Controls.ResourceDictionary
    {
        
        public EntryDefaultStyle()
        {
            // Loads the markup's resources into this dictionary; without this call it stays empty.
            InitializeComponent();
        }
    }
}
