/*
 * Contract for inserting or updating one species from its DTO.
 */
using System.Threading.Tasks;

namespace Velveno.Hunter.Api.Client
{
    public interface ISpeciesClient
    {
        Task InsertOrUpdate(SpeciesDto dto);
    }
}
