using System.Globalization;

namespace Velveno.Hunter.Converters;

/// <summary>
/// Changes the case of a text: parameter "u" gives upper case, "l" lower case; anything else
/// leaves it as it is.
/// </summary>
public class StringCaseConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var text = value as string;
        return System.Convert.ToString(parameter)?.ToLowerInvariant() switch
        {
            "u" => text?.ToUpper(culture),
            "l" => text?.ToLower(culture),
            _ => text
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
