/*
 * Contract to insert or update one grouping, and to read groupings either by reference id or all
 * at once.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velveno.Hunter.Api.Client
{
    public interface IGroupingClient
    {
        Task InsertOrUpdate(GroupingDto dto);
        Task<List<GroupingDto>> Get(int referenceId);
        Task<List<GroupingDto>> GetAll();
    }
}
