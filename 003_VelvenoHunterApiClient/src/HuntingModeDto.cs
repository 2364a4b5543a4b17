/*
 * Hunting mode payload keyed by ReferenceId, nested in HuntingModeGroupingDto.
 */
namespace Velveno.Hunter.Api.Client
{
    public class HuntingModeDto
    {
        public string Name { get; set; }

        public bool ShouldHideHuntingModeIfOnlyAvailable { get; set; }

        public int ReferenceId { get; set; }
    }
}
