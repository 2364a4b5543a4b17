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
        /// Response is ignored; failures surface only as exceptions from the transport.
        /// </summary>
        public async Task InsertOrUpdate(DepartmentDto dto)
        {
            await httpClient.PostAsync("/department", dto);
        }
    }
}
