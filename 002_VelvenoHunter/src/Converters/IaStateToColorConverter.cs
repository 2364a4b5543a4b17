/*
 * Picks a Color for one of three progress icons from a state value, green once the state has
 * reached that icon's step and red before it. The icon name passed as parameter sets the
 * threshold: camera_icon_circle from PicturesReceived, ai_icon from IaResultsReady, eval_icon only
 * at IaResultsEvaluated. These thresholds are the same as in the image-name converter that uses
 * the same icon names. A null value or an unrecognised icon gives black rather than red.
 */
using System.Globalization;
using Microsoft.Maui.Graphics;

namespace Velveno.Hunter.Converters;

public class IaStateToColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Black marks "no state at all", which differs from the red used for an early or unknown
        // state.
        if (value == null)
            return Colors.Black;

        var iconParam = parameter as string;
        switch (iconParam)
        {
            case "camera_icon_circle":
                // The state is matched through ToString, so an enum value and its name as a string
                // map to the same colour.
                switch (value.ToString())
                {
                    case "PicturesReceived":
                        return Colors.Green;

                    case "IaResultsReady":
                        return Colors.Green;

                    case "IaResultsEvaluated":
                        return Colors.Green;

                    case "WaitingPicturesCapturation":
                    default:
                        return Colors.Red;
                }
            // Example: state PicturesReceived makes the camera icon green but this icon red,
            // because results are not yet ready.
            case "ai_icon":
                switch (value.ToString())
                {
                    case "PicturesReceived":
                        return Colors.Red;

                    case "IaResultsReady":
                        return Colors.Green;

                    case "IaResultsEvaluated":
                        return Colors.Green;

                    case "WaitingPicturesCapturation":
                    default:
                        return Colors.Red;
                }
            case "eval_icon":
                switch (value.ToString())
                {
                    case "PicturesReceived":
                        return Colors.Red;

                    case "IaResultsReady":
                        return Colors.Red;

                    case "IaResultsEvaluated":
                        return Colors.Green;

                    case "WaitingPicturesCapturation":
                    default:
                        return Colors.Red;
                }
            // An unknown or missing icon name gets black, even when the state is valid.
            default:
                return Colors.Black;
        }
    }


    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
