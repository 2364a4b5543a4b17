/*
 * Turns a state value into the name of a check or cross image for one of three progress icons,
 * using the same per-icon thresholds as the colour converter. camera_icon_circle is checked from
 * PicturesReceived on, ai_icon from IaResultsReady on, and eval_icon only at IaResultsEvaluated.
 * Any state before the icon's step, or any unknown state name, gives the red cross. An unknown
 * icon parameter gives an empty string, so no image is named.
 */
using System.Globalization;

namespace Velveno.Hunter.Converters;

public class IaStateToOkNOkConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null state has reached no step, so it shows the red cross.
        if (value == null)
            return "cross_icon_red";

        var iconParam = parameter as string;
        // The null check above runs first, so a null state gives the cross even when the icon name
        // is unknown.
        switch (iconParam)
        {
            case "camera_icon_circle":
                switch (value.ToString())
                {
                    case "PicturesReceived":
                        return "check_icon_green";

                    case "IaResultsReady":
                        return "check_icon_green";

                    case "IaResultsEvaluated":
                        return "check_icon_green";

                    case "WaitingPicturesCapturation":
                    default:
                        return "cross_icon_red";
                }
            // Example: IaResultsReady gives the green check here and on the camera icon, but the
            // red cross on eval_icon.
            case "ai_icon":
                switch (value.ToString())
                {
                    case "PicturesReceived":
                        return "cross_icon_red";

                    case "IaResultsReady":
                        return "check_icon_green";

                    case "IaResultsEvaluated":
                        return "check_icon_green";

                    case "WaitingPicturesCapturation":
                    default:
                        return "cross_icon_red";
                }
            case "eval_icon":
                switch (value.ToString())
                {
                    case "PicturesReceived":
                        return "cross_icon_red";

                    case "IaResultsReady":
                        return "cross_icon_red";

                    case "IaResultsEvaluated":
                        return "check_icon_green";

                    case "WaitingPicturesCapturation":
                    default:
                        return "cross_icon_red";
                }
            // An unrecognised icon parameter returns an empty string instead of a cross, so the
            // bound image has no name to load.
            default:
                return "";
                    
        }
    }

    /// <summary>
    /// One-way only; writing back from the view throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
