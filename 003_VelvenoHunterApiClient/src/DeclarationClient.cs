/*
 * Posts declaration detail updates to routes built from the DTO's DeclarationId. A non-success
 * status throws an HttpRequestException.
 */
using System.Threading.Tasks;

namespace Velveno.Hunter.Api.Client
{
    public class DeclarationClient : IDeclarationClient
    {
        private readonly IHttpClient httpClient;

        public DeclarationClient(IHttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        /// <summary>
        /// The whole DTO is serialized to JSON as the body.
        /// </summary>
        public async Task UpdateDetails(DeclarationDetailsDto dto)
        {
            (await httpClient.PostAsync($"/declaration/{dto.DeclarationId}/details", dto)).EnsureSuccessStatusCode();
        }
        
        /// <summary>
        /// The string "" picks the IHttpClient string overload, so an empty JSON-typed body is
        /// sent; only DeclarationId and IdTake reach the server, in the route.
        /// </summary>
        public async Task NotifyIaReady(DeclarationDetailsDto dto)
        {
            (await httpClient.PostAsync($"/declaration/{dto.DeclarationId}/notifyIaReady/{dto.IdTake}", "")).EnsureSuccessStatusCode();
        }
    }
}
