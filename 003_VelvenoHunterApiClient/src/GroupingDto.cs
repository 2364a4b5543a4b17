/*
 * Grouping payload keyed by ReferenceId, read and written by GroupingClient.
 */
namespace Velveno.Hunter.Api.Client
{
    public class GroupingDto
    {
        public int ReferenceId { get; set; }
        public string Name { get; set; }
        public string DepartmentCode { get; set; }
        public bool IsTerritoryAvailable { get; set; }
    }
}
