/*
 * Species payload. The nullable members default to null, so unset values are written as JSON null.
 */
namespace Velveno.Hunter.Api.Client
{
    public class SpeciesDto
    {
        public int IdReferenceSource { get; set; }
        public string Name { get; set; }
        public int IdCategoryReferenceSource { get; set; }
        public bool? IsGeolocationMandatory { get; set; } = null;
        public int? MaxPerDeclaration { get; set; } = null;
        public int? MaxPerDay { get; set; } = null;
    }
}
