/*
 * Posts and reads groupings. InsertOrUpdate checks the status, but the two reads deserialize
 * whatever body the server returns.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Velveno.Hunter.Api.Client
{
    public class GroupingClient : IGroupingClient
    {
        private readonly IHttpClient httpClient;
        public GroupingClient(IHttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task InsertOrUpdate(GroupingDto dto)
        {
            (await httpClient.PostAsync("/grouping", dto)).EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Without a status check, an error body that is not a JSON list makes Json.NET throw, and
        /// a literal null returns null.
        /// </summary>
        public async Task<List<GroupingDto>> Get(int referenceId)
        {
            return JsonConvert.DeserializeObject<List<GroupingDto>>(await (await httpClient.GetAsync($"/grouping/{referenceId}")).Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Same as Get, but with the trailing-slash "/grouping/" route.
        /// </summary>
        public async Task<List<GroupingDto>> GetAll()
        {
            return JsonConvert.DeserializeObject<List<GroupingDto>>(await (await httpClient.GetAsync("/grouping/")).Content.ReadAsStringAsync());
        }
    }
}
