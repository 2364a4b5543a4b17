using Microsoft.Maui.Controls.Xaml;

namespace Velveno.Hunter.Presenter.Infrastructure;

[ContentProperty(nameof(Text))]
public class StringsExtension : IMarkupExtension
{

  public string Text { get; set; }
  public bool ToUpper { get; set; }
  /// <summary>
  /// Returns an empty string when no key is set, so the markup never receives null from a missing
  /// Text.
  /// </summary>
  public object ProvideValue(IServiceProvider serviceProvider)
  {
    if (Text == null)
      return string.Empty;

    // Both lookups use the same culture, so upper-casing follows that culture's casing rules.
    if (ToUpper)
      return Resources.Local.Strings.ResourceManager.GetString(Text, Resources.Local.Strings.Culture).ToUpper(Resources.Local.Strings.Culture);
    else
      return Resources.Local.Strings.ResourceManager.GetString(Text, Resources.Local.Strings.Culture);

  }
}
