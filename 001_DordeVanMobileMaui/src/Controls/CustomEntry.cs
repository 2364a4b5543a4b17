/*
 * Adds bindable properties to an Entry. Only TextFontFamily and TextFontSize act on the control:
 * each change callback copies the new value onto the Entry's own FontFamily or FontSize. The other
 * properties are held as values on the control.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DordeVan.Mobile.Maui.Controls
{
    /// <summary>
    /// Entry with a leading icon glyph, a delete icon colour and a validity state.
    /// </summary>
    public class CustomEntry : Entry
    {
        public static readonly BindableProperty FontIconProperty =
            BindableProperty.Create(nameof(FontIcon), typeof(string), typeof(CustomEntry));

        /// <summary>
        /// IsValid starts as true, so an entry counts as valid until something sets it to false.
        /// </summary>
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(CustomEntry), true);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomEntry));

        /// <summary>
        /// The callback copies one way only: setting FontFamily directly leaves TextFontFamily
        /// unchanged.
        /// </summary>
        public static readonly BindableProperty TextFontFamilyProperty =
            BindableProperty.Create(nameof(TextFontFamily), typeof(string), typeof(CustomEntry),
                propertyChanged: (b, o, n) => ((CustomEntry)b).FontFamily = (string)n);

        /// <summary>
        /// The default of 15 is not copied at construction, because the callback runs only when the
        /// value changes. The Entry therefore keeps its own FontSize until TextFontSize is set to a
        /// value other than 15; setting 20, for example, sets FontSize to 20.
        /// </summary>
        public static readonly BindableProperty TextFontSizeProperty =
            BindableProperty.Create(nameof(TextFontSize), typeof(double), typeof(CustomEntry), 15d,
                propertyChanged: (b, o, n) => ((CustomEntry)b).FontSize = (double)n);

        public static readonly BindableProperty FontIconColorProperty =
            BindableProperty.Create(nameof(FontIconColor), typeof(Color), typeof(CustomEntry));

        public static readonly BindableProperty FontDeleteIconColorProperty =
            BindableProperty.Create(nameof(FontDeleteIconColor), typeof(Color), typeof(CustomEntry));

        /// <summary>
        /// FontIcon, BorderColor, FontIconColor and FontDeleteIconColor have no change callback
        /// here, so setting them changes nothing else on this control.
        /// </summary>
        public string FontIcon { get => (string)GetValue(FontIconProperty); set => SetValue(FontIconProperty, value); }

        public bool IsValid { get => (bool)GetValue(IsValidProperty); set => SetValue(IsValidProperty, value); }

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }

        public string TextFontFamily { get => (string)GetValue(TextFontFamilyProperty); set => SetValue(TextFontFamilyProperty, value); }

        public double TextFontSize { get => (double)GetValue(TextFontSizeProperty); set => SetValue(TextFontSizeProperty, value); }

        public Color FontIconColor { get => (Color)GetValue(FontIconColorProperty); set => SetValue(FontIconColorProperty, value); }

        public Color FontDeleteIconColor { get => (Color)GetValue(FontDeleteIconColorProperty); set => SetValue(FontDeleteIconColorProperty, value); }
    }
}
