/*
 * Contract that inserts or updates a list of quotas for one reference id within a department.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velveno.Hunter.Api.Client
{
    public interface IQuotaClient
    {
        Task InsertOrUpdate(int referenceId, List<QuotaDto> dto, string departmentCode);
    }
}
