/*
 * Tells a binding whether a state has reached at least the step named by the parameter, using the
 * order WaitingPicturesCapturation, PicturesReceived, IaResultsReady, IaResultsEvaluated. The
 * value is compared through ToString, so an enum or a string with those names works the same way.
 * For example, parameter "PicturesReceived" with value IaResultsEvaluated gives true, while value
 * WaitingPicturesCapturation gives false. The conversion is one-way only.
 */
using System.Globalization;

namespace Velveno.Hunter.Converters;

public class HasMinimumIaStateToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null state counts as no step reached, whatever the parameter.
        if (value == null)
            return false;

        var param = parameter as string;
        // The parameter is the minimum step required; a parameter that is null, not a string or
        // not one of the four names gives false.
        switch (param)
        {
            // WaitingPicturesCapturation is the first step, so every recognised state passes; only
            // unknown state names fail.
            case "WaitingPicturesCapturation":
                switch (value.ToString())
                {
                    case "PicturesReceived":
                    case "IaResultsReady":
                    case "IaResultsEvaluated":
                    case "WaitingPicturesCapturation":
                        return true;
                    default:
                        return false;
                }
            case "PicturesReceived":
                switch (value.ToString())
                {
                    case "PicturesReceived":
                    case "IaResultsReady":
                    case "IaResultsEvaluated":
                        return true;
                    case "WaitingPicturesCapturation":
                    default:
                        return false;
                }
            case "IaResultsReady":
                switch (value.ToString())
                {
                    case "IaResultsReady":
                    case "IaResultsEvaluated":
                        return true;
                    case "PicturesReceived":
                    case "WaitingPicturesCapturation":
                    default:
                        return false;
                }
            // The last step, so only the exact state IaResultsEvaluated passes.
            case "IaResultsEvaluated":
                switch (value.ToString())
                {
                    case "IaResultsEvaluated":
                        return true;
                    case "IaResultsReady":
                    case "PicturesReceived":
                    case "WaitingPicturesCapturation":
                    default:
                        return false;
                }
            default:
                return false;
        }
    }

    /// <summary>
    /// Only the state-to-bool direction exists, so a two-way binding that writes back throws here.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
