/*
 * Contract for inserting or updating one hunting mode grouping from its DTO.
 */
using System.Threading.Tasks;

namespace Velveno.Hunter.Api.Client
{
    public interface IHuntingModeGroupingClient
    {
        Task InsertOrUpdate(HuntingModeGroupingDto dto);
    }
}
