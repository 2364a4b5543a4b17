/*
 * A XAML markup extension that uses Text as a key into the Strings resources for Strings.Culture.
 * When ToUpper is set, it upper-cases the result in that culture, and a null key yields an empty
 * string.
 */
using Microsoft.Maui.Controls.Xaml;

namespace Velveno.Hunter.Presenter.Infrastructure;

[ContentProperty(nameof(Text))]
public class StringsExtension : IMarkupExtension
{

  public string Text { get; set; }
  public bool ToUpper { get; set; }
  public object ProvideValue(IServiceProvider serviceProvider)
  {
    if (Text == null)
      return string.Empty;

    if (ToUpper)
      return Velveno.Hunter.Presenter.Strings.ResourceManager.GetString(Text, Velveno.Hunter.Presenter.Strings.Culture).ToUpper(Velveno.Hunter.Presenter.Strings.Culture);
    else
      return Velveno.Hunter.Presenter.Strings.ResourceManager.GetString(Text, Velveno.Hunter.Presenter.Strings.Culture);

  }
}
