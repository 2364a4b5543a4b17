/*
 * A StackLayout that flashes a highlight when tapped. Each tap restores the remembered background,
 * switches to TappedBackgroundColor after 75 ms, then switches back after a further 150 ms. The
 * color changes go through the Dispatcher because the delays run on thread-pool tasks.
 */
namespace Velveno.Hunter.Presenter.Controls;

public class ClickableStackLayout : StackLayout
{
  public static readonly BindableProperty TappedBackgroundColorProperty =
       BindableProperty.Create(
           nameof(TappedBackgroundColor),
           typeof(Color),
           typeof(ClickableStackLayout),
           Colors.LightGray);

  public Color TappedBackgroundColor
  {
    get => (Color)GetValue(TappedBackgroundColorProperty);
    set => SetValue(TappedBackgroundColorProperty, value);
  }

  public ClickableStackLayout()
  {
    // Captured at the first tap, once XAML and styles have set the background.
    Color defaultColor = null;
    GestureRecognizers.Add(new TapGestureRecognizer()
    {
      Command = new Command(async () =>
      {
        defaultColor ??= BackgroundColor;
        // Resetting first means a tap that lands during an earlier flash starts again from the
        // default color.
        BackgroundColor = defaultColor;
        await Task.Run(async () =>
        {
          await Task.Delay(75);
          Dispatcher.Dispatch(() => BackgroundColor = TappedBackgroundColor);
        });

        // This task starts only after the first one finishes, because each is awaited in turn.
        await Task.Run(async () =>
        {
          await Task.Delay(150);
          Dispatcher.Dispatch(() => BackgroundColor = defaultColor);
        });

      })
    });
  }
}
