using System.Globalization;

namespace Velveno.Hunter.Converters;

/// <summary>
/// True when the value differs from the parameter, compared as text (XAML parameters are
/// strings).
/// </summary>
public class NotEqualsParameterConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return System.Convert.ToString(value, CultureInfo.InvariantCulture) != System.Convert.ToString(parameter, CultureInfo.InvariantCulture);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
