/*
 * Synchronized species category holding only a name.
 */
namespace Velveno.Hunter.Api.Client
{
    public class SpeciesCategory : SynchroEntity
    {
        public string Name { get; set; }
    }
}
