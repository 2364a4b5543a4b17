/*
 * Posts one species category to "/speciescategory" as JSON; a non-success status throws an
 * HttpRequestException.
 */
using System.Threading.Tasks;

namespace Velveno.Hunter.Api.Client
{
    public class SpeciesCategoryClient : ISpeciesCategoryClient
    {
        private readonly IHttpClient httpClient;
        public SpeciesCategoryClient(IHttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task InsertOrUpdate(SpeciesCategoryDto dto)
        {
            (await httpClient.PostAsync("/speciescategory", dto)).EnsureSuccessStatusCode();
        }
    }
}
