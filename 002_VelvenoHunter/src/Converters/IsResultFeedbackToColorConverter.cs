/*
 * Colours one of three answer buttons from the current answer, using the parameter to say which
 * answer the button stands for. A button keeps its own colour while no answer exists (null) or
 * when the value equals its answer, and turns Grey otherwise.
 */
using System.Globalization;
using Microsoft.Maui.Graphics;

namespace Velveno.Hunter.Converters;

public class IsResultFeedbackToColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        string param = System.Convert.ToString(parameter);
        // The value is cast directly, so it must be null or a string.
        string stringValue = (string)value;

        if (param == "Green")
        {
            // Null counts as a match for every button, so before any answer all three show their
            // own colours at once.
            if (stringValue == null || stringValue == "Oui")
                return Colors.Green;
        }
        if (param == "Red")
        {
            if (stringValue == null || stringValue == "Non")
                return Colors.Red;
        }
        if (param == "Blue")
        {
            // This button uses the fixed colour #535353 instead of a named colour.
            if (stringValue == null || stringValue == "NSP")
                return Color.Parse("#535353");
        }

        // Reached when the parameter is unknown or the value is a different answer.
        return Colors.Grey;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
