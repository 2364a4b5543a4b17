/*
 * Sends app release records to the server: InsertOrUpdate passes an AppVersionDto to
 * IHttpClient.PostAsync for "/appversion" and checks the response status.
 */
using System.Threading.Tasks;

namespace Velveno.Hunter.Api.Client
{
    public class AppVersionClient
    {
        private readonly IHttpClient httpClient;
        /// <summary>
        /// The IHttpClient is shared, so headers the caller set on it beforehand are sent with this
        /// request.
        /// </summary>
        public AppVersionClient(IHttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        /// <summary>
        /// A server error status throws an HttpRequestException.
        /// </summary>
        public async Task InsertOrUpdate(AppVersionDto dto)
        {
            (await httpClient.PostAsync("/appversion", dto)).EnsureSuccessStatusCode();
        }
    }
}
