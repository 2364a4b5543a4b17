/*
 * Gives true, for IsVisible, only for a CollectivePin other than None; null or any other type
 * gives false.
 */
using System.Globalization;
using Velveno.Hunter.Api.Client;

namespace Velveno.Hunter.Converters;

/// <summary>
/// Visible when the grouping has a collective pin.
/// </summary>
public class CollectivePinToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is CollectivePin pin && pin != CollectivePin.None;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // There is no back conversion, so bindings must be one way.
        throw new NotImplementedException();
    }
}
