/*
 * Contract to list species groupings by reference grouping id and department code, and to insert,
 * update or delete one.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velveno.Hunter.Api.Client
{
    public interface ISpeciesGroupingClient
    {
        Task<List<SpeciesGroupingDto>> GetAll(int referenceGroupingId, string departmentCode);
        Task InsertOrUpdate(SpeciesGroupingDto dto);
        Task Delete(SpeciesGroupingDto dto);
    }
}
