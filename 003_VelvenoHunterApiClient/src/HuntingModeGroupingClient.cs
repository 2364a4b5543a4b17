/*
 * Posts a grouping's hunting-mode list to "/huntingmodegrouping" as JSON. A non-success status
 * throws an HttpRequestException.
 */
using System.Threading.Tasks;

namespace Velveno.Hunter.Api.Client
{
    public class HuntingModeGroupingClient : IHuntingModeGroupingClient
    {
        private readonly IHttpClient httpClient;

        public HuntingModeGroupingClient(IHttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task InsertOrUpdate(HuntingModeGroupingDto dto)
        {
            (await httpClient.PostAsync("/huntingmodegrouping", dto)).EnsureSuccessStatusCode();
        }
    }
}
