/*
 * Posts a list of quotas for one reference, with an optional department query parameter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velveno.Hunter.Api.Client
{
    public class QuotaClient : IQuotaClient
    {
        private readonly IHttpClient httpClient;

        public QuotaClient(IHttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        /// <summary>
        /// Null or empty department drops the query. Example: referenceId 3 with "01" posts to
        /// "/quota/3?departmentCode=01"; the list goes as a JSON array.
        /// </summary>
        public async Task InsertOrUpdate(int referenceId, List<QuotaDto> dto, string departmentCode)
        {
            (await httpClient.PostAsync($"/quota/{referenceId}" + (string.IsNullOrEmpty(departmentCode) ? "" : "?departmentCode=" + departmentCode), dto).ConfigureAwait(false)).EnsureSuccessStatusCode();
        }
    }
}
