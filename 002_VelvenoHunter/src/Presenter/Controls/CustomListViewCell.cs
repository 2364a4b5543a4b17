/*
 * A row built in code: a label in a star column and a 16x16 image in an auto column, padded 20
 * across and 12 down. Text, RightImage and RightImageColor reach the label and image through
 * bindings whose source is the control itself, not its BindingContext.
 */
namespace Velveno.Hunter.Presenter.Controls;

/// <summary>
/// A list row: its text, and an image on the right in the given colour.
/// </summary>
public class CustomListViewCell : ContentView
{
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomListViewCell));

    public static readonly BindableProperty RightImageProperty =
        BindableProperty.Create(nameof(RightImage), typeof(ImageSource), typeof(CustomListViewCell));

    public static readonly BindableProperty RightImageColorProperty =
        BindableProperty.Create(nameof(RightImageColor), typeof(Color), typeof(CustomListViewCell));

    public CustomListViewCell()
    {
        var label = new Label { VerticalTextAlignment = TextAlignment.Center };
        label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
        // The style is looked up by resource key and follows later changes to that resource; if
        // the key is missing, the label keeps its default look.
        label.SetDynamicResource(StyleProperty, "VelvenoListViewCellLabel");

        var image = new Image { WidthRequest = 16, HeightRequest = 16, HorizontalOptions = LayoutOptions.End };
        image.SetBinding(Image.SourceProperty, new Binding(nameof(RightImage), source: this));
        // The colour is bound to the image's BackgroundColor, so it fills the 16x16 box behind the
        // picture rather than tinting the picture.
        image.SetBinding(BackgroundColorProperty, new Binding(nameof(RightImageColor), source: this));

        Content = new Grid
        {
            Padding = new Thickness(20, 12),
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
            Children = { label, image }
        };
        // Only the image needs a column set; the label stays in column 0.
        Grid.SetColumn(image, 1);
    }

    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

    public ImageSource RightImage { get => (ImageSource)GetValue(RightImageProperty); set => SetValue(RightImageProperty, value); }

    public Color RightImageColor { get => (Color)GetValue(RightImageColorProperty); set => SetValue(RightImageColorProperty, value); }
}
