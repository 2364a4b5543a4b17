/*
 * Carries two picture strings, each with its own label, as plain settable properties.
 */
namespace Velveno.Hunter.Infrastructure;
public class Sample
{
    public string Picture1 { get; set; }
    public string Picture1Label { get; set; }
    public string Picture2 { get; set; }
    public string Picture2Label { get; set; }
}
