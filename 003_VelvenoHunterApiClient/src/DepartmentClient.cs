using System.Threading.Tasks;

namespace Velveno.Hunter.Api.Client
{
    /// <summary>
    /// Pushes department reference data to the server.
    /// </summary>
    public class DepartmentClient
    {
        private readonly IHttpClient httpClient;
        public DepartmentClient(IHttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        /// <summary>
        /// A server error status throws an HttpRequestException, as transport failures do.
        /// </summary>
        public async Task InsertOrUpdate(DepartmentDto dto)
        {
            (await httpClient.PostAsync("/department", dto)).EnsureSuccessStatusCode();
        }
    }
}
