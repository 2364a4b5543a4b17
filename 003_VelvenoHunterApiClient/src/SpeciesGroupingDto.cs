/*
 * Species-to-grouping link payload with per-day and per-declaration maximums. These are
 * non-nullable, so unset values serialize as 0.
 */
namespace Velveno.Hunter.Api.Client
{
    public class SpeciesGroupingDto
    {
        public int ReferenceSpeciesId { get; set; }
        public int ReferenceGroupingId { get; set; }
        public string DepartmentCode { get; set; }
        public int MaximumPerDay { get; set; }
        public int MaximumPerDeclaration { get; set; }
        public bool IsMandatoryGeolocation { get;  set; }
    }
}
