/*
 * Contract for adding or removing a hunter's grouping link, keyed by user, reference source,
 * department and hunting mode. Both methods take an optional authorization date and last hunter
 * id, and both return a HunterGroupingAuthorizationUpdate.
 */
using System;
using System.Threading.Tasks;

namespace Velveno.Hunter.Api.Client
{
    public interface IHunterGroupingClient
    {
        Task<HunterGroupingAuthorizationUpdate> InsertOrUpdate(int userId, int idReferenceSource, string departmentCode, int huntingModeId, DateTime? authorizationDate = null, int? lastHunterId = null);
        Task<HunterGroupingAuthorizationUpdate> Delete(int userId, int idReferenceSource, string departmentCode, int huntingModeId, DateTime? authorizationDate = null, int? lastHunterId = null);
    }
}
