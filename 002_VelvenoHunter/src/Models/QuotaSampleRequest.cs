/*
 * Holds a sampling flag, a quota id and a sample count.
 */
namespace Velveno.Hunter.Models;
public class QuotaSampleRequest
{
    public bool SamplingRequested { get; set; }
    public Guid QuotaId { get; set; }
    public int SampleCount { get; set; }
}
