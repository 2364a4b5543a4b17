/*
 * Holds a sample side and an optional shape image source; side defaults to RIGHT.
 */
using Velveno.Hunter.Infrastructure;

namespace Velveno.Hunter.Viewmodels.Pages;

public class ShapePictureValues
{
    public SampleSide Side { get; set; }
    public string? ShapeSource { get; set; }

    public ShapePictureValues()
    {
        Side = SampleSide.RIGHT;
    }
}
