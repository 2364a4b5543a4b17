/*
 * Turns a string into a bool for visibility bindings, chosen by the converter parameter without
 * regard to case. "INV" gives true only for null or empty strings, while "DEF" or any other
 * parameter gives true only for non-empty ones.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace Velveno.Hunter.Converters;

/// <inheritdoc />
public class StringToVisibilityConverter : IValueConverter
{
    /// <inheritdoc />
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        string str = (string)value;

        // A null parameter becomes an empty string here and takes the default branch.
        switch (System.Convert.ToString(parameter).ToUpper())
        {
            case "INV":
                if (string.IsNullOrEmpty(str))
                {
                   return true;
                }
                break;

            default:
            case "DEF":
                if (string.IsNullOrEmpty(str))
                {
                   return false;
                }
                return true;

        }
        return false;
    }

    /// <inheritdoc />
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
