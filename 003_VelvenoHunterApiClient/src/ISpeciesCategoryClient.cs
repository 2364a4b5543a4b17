/*
 * Contract for inserting or updating one species category from its DTO.
 */
using System.Threading.Tasks;

namespace Velveno.Hunter.Api.Client
{
    public interface ISpeciesCategoryClient
    {
        Task InsertOrUpdate(SpeciesCategoryDto dto);
    }
}
