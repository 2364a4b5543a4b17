/*
 * Shows a message and a close button in a two-column grid, hidden until IsOpen is true. IsOpen is
 * the single switch: its change callback sets IsVisible. The close button sets IsOpen back to
 * false, and because the property binds two-way by default, that false flows back to a bound view
 * model property.
 */
namespace DordeVan.Mobile.Controls;

/// <summary>
/// A bar at the bottom of a page with a message and a close button; closing sets IsOpen back to
/// false.
/// </summary>
public class SnackBar : ContentView
{
    public static readonly BindableProperty MessageProperty =
        BindableProperty.Create(nameof(Message), typeof(string), typeof(SnackBar));

    /// <summary>
    /// Being TwoWay by default, a binding on IsOpen needs no explicit mode for the close button's
    /// false to reach its source.
    /// </summary>
    public static readonly BindableProperty IsOpenProperty =
        BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SnackBar), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SnackBar)b).IsVisible = (bool)n);

    /// <summary>
    /// The defaults of 14 and white reach the label and button through the bindings below, with no
    /// change callback needed.
    /// </summary>
    public static readonly BindableProperty FontSizeProperty =
        BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SnackBar), 14d);

    public static readonly BindableProperty TextColorProperty =
        BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SnackBar), Colors.White);

    public static readonly BindableProperty ButtonTextColorProperty =
        BindableProperty.Create(nameof(ButtonTextColor), typeof(Color), typeof(SnackBar), Colors.White);

    /// <summary>
    /// With no default, the close button shows no text until CloseButtonText is set.
    /// </summary>
    public static readonly BindableProperty CloseButtonTextProperty =
        BindableProperty.Create(nameof(CloseButtonText), typeof(string), typeof(SnackBar));

    public SnackBar()
    {
        // The change callback does not run for IsOpen's default of false, so this line is what
        // keeps a new bar hidden.
        IsVisible = false;
        var message = new Label { VerticalTextAlignment = TextAlignment.Center, Margin = new Thickness(12, 0) };
        // Each binding uses the control itself as its source, not the inherited BindingContext, so
        // Message, FontSize and colours always come from this control's own properties.
        message.SetBinding(Label.TextProperty, new Binding(nameof(Message), source: this));
        message.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));
        message.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));

        var close = new Button { BackgroundColor = Colors.Transparent };
        close.SetBinding(Button.TextProperty, new Binding(nameof(CloseButtonText), source: this));
        close.SetBinding(Button.TextColorProperty, new Binding(nameof(ButtonTextColor), source: this));
        // Closing goes through IsOpen rather than IsVisible so that the two-way binding and the
        // visibility stay in step.
        close.Clicked += (sender, e) => IsOpen = false;

        Content = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
            Children = { message, close }
        };
        // The message stays in column 0, the star column, and fills the width; the button sits in
        // the auto column sized to its text.
        Grid.SetColumn(close, 1);
    }

    public string Message { get => (string)GetValue(MessageProperty); set => SetValue(MessageProperty, value); }

    public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }

    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }

    public Color ButtonTextColor { get => (Color)GetValue(ButtonTextColorProperty); set => SetValue(ButtonTextColorProperty, value); }

    public string CloseButtonText { get => (string)GetValue(CloseButtonTextProperty); set => SetValue(CloseButtonTextProperty, value); }
}
