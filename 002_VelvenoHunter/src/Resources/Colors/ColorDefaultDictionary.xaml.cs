namespace Velveno.Hunter.Resources.Colors;

public partial class ColorDefaultDictionary : ResourceDictionary
{
    /// <summary>
    /// InitializeComponent loads the palette keys from the XAML into this dictionary.
    /// </summary>
    public ColorDefaultDictionary()
    {
        InitializeComponent();
    }
}
