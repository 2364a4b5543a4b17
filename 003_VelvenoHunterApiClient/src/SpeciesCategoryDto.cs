/*
 * Category payload keyed by IdReferenceSource, with a name.
 */
namespace Velveno.Hunter.Api.Client
{
    public class SpeciesCategoryDto
    {
        public int IdReferenceSource { get; set; }
        public string Name { get; set; }
    }
}
