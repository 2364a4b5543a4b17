/*
 * Builds an image name from the parameter prefix and a suffix, comparing a current count with a
 * total count from a multi-binding.
 */
using System.Globalization;

namespace Velveno.Hunter.Converters;

public class SampleCountToImageSourceConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var colorParam = parameter as string;
        // If either bound value is still null, the name ends in _black instead of a count state.
        if (values.Any(v => v == null))
        {
            return $"{colorParam}_black";
        }
        else
        {
            // values[0] is the current count and values[1] the total, and both must be boxed ints
            // because of the direct casts.
            var currentCount = (int)values[0];
            var totalCount = (int)values[1];

            // Zero is tested before equality, so 0 of 0 gives _red; for example, prefix "x" with 2
            // of 3 gives "x_grey" and 3 of 3 gives "x_green".
            if (currentCount == 0)
            {
                return $"{colorParam}_red";
            }
            else if (currentCount == totalCount)
            {
                return $"{colorParam}_green";
            }
            else
            {
                return $"{colorParam}_grey";
            }
        }
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
