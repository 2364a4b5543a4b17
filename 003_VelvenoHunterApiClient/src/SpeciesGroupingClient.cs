/*
 * Reads, inserts and deletes species-grouping links. Every call throws HttpRequestException on a
 * non-success status: GetAll through GetStringAsync, the posts through EnsureSuccessStatusCode.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Velveno.Hunter.Api.Client
{
    public class SpeciesGroupingClient : ISpeciesGroupingClient
    {
        private readonly IHttpClient httpClient;

        public SpeciesGroupingClient(IHttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        /// <summary>
        /// Example: referenceGroupingId 4 with department "12" gives "/speciesgrouping/4/12". Null
        /// or empty leaves "/speciesgrouping/4".
        /// </summary>
        public async Task<List<SpeciesGroupingDto>> GetAll(int referenceGroupingId, string departmentCode)
        {
            var url = $"/speciesgrouping/{referenceGroupingId}";

            if(!string.IsNullOrEmpty(departmentCode))
            {
                url += $"/{departmentCode}";
            }

            return JsonConvert.DeserializeObject<List<SpeciesGroupingDto>>(await httpClient.GetStringAsync(url).ConfigureAwait(false));
        }

        public async Task InsertOrUpdate(SpeciesGroupingDto dto)
        {
            (await httpClient.PostAsync("/speciesgrouping", dto).ConfigureAwait(false)).EnsureSuccessStatusCode();
        }
        
        /// <summary>
        /// Deletion is a POST to "/speciesgrouping/delete" with the DTO as JSON, not an HTTP
        /// DELETE.
        /// </summary>
        public async Task Delete(SpeciesGroupingDto dto)
        {
            (await httpClient.PostAsync("/speciesgrouping/delete", dto).ConfigureAwait(false)).EnsureSuccessStatusCode();
        }
    }
}
