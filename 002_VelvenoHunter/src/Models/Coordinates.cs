/*
 * Holds a latitude and longitude pair as plain double values.
 */
namespace Velveno.Hunter.Models;
public class Coordinates
{
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}
