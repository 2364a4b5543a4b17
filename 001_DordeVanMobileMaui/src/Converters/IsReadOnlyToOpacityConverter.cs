/*
 * Turns a boolean into an opacity: true gives 0.5 and false gives 1. Converting back is not
 * supported.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace DordeVan.Mobile.Maui.Converters
{
    public class IsReadOnlyToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing requires a bool, so a null value or any other type throws here.
            if((bool)value)
            {
                return 0.5;
            }
            return 1d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
