/*
 * Posts one species as JSON to "/species"; a non-success status throws an HttpRequestException.
 */
using System.Threading.Tasks;

namespace Velveno.Hunter.Api.Client
{
    public class SpeciesClient : ISpeciesClient
    {
        private readonly IHttpClient httpClient;
        public SpeciesClient(IHttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task InsertOrUpdate(SpeciesDto dto)
        {
            (await httpClient.PostAsync("/species", dto)).EnsureSuccessStatusCode();
        }
    }
}
