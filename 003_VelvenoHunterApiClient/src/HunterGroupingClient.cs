/*
 * Posts hunter-grouping authorization changes and reads back a HunterGroupingAuthorizationUpdate.
 * Both public methods build the same route, optionally with a department segment, then add query
 * parameters. The body is always the empty string, so all data travels in the URL.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace Velveno.Hunter.Api.Client
{
    public class HunterGroupingClient : IHunterGroupingClient
    {
        private readonly IHttpClient httpClient;

        public HunterGroupingClient(IHttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        /// <summary>
        /// Example: userId 5, idReferenceSource 7, huntingModeId 2, no department, lastHunterId 9
        /// gives "/huntergrouping/5/7/2?lastHunterId=9&amp;". Each query part ends in "&amp;", and
        /// with no optional values the URL ends in "?".
        /// </summary>
        public async Task<HunterGroupingAuthorizationUpdate> InsertOrUpdate(int userId, int idReferenceSource, string departmentCode, int huntingModeId, DateTime? authorizationDate = null, int? lastHunterId = null)
        {
            // Only null skips the department segment: an empty string takes the first branch and
            // yields "/5/7/2/?...".
            var result = departmentCode != null ?
                await httpClient.PostAsync($"/huntergrouping/{userId}/{idReferenceSource}/{huntingModeId}/{departmentCode}?{(authorizationDate != null ? "authorizationDate=" + ConvertToString((DateTime)authorizationDate) + "&" : "")}{(lastHunterId != null ? $"lastHunterId={lastHunterId}&" : "")}", string.Empty).ConfigureAwait(false) :
                await httpClient.PostAsync($"/huntergrouping/{userId}/{idReferenceSource}/{huntingModeId}?{(authorizationDate != null ? "authorizationDate=" + ConvertToString((DateTime)authorizationDate) + "&" : "")}{(lastHunterId != null ? $"lastHunterId={lastHunterId}&" : "")}", string.Empty).ConfigureAwait(false);

            // An error status throws an HttpRequestException; a literal null returns null.
            result.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<HunterGroupingAuthorizationUpdate>(await result.Content.ReadAsStringAsync().ConfigureAwait(false));
        }

        /// <summary>
        /// Json.NET writes a DateTime as quoted ISO 8601 text. Trim drops the quotes and UrlEncode
        /// escapes characters such as ':' and '+' for the query string.
        /// </summary>
        private static string ConvertToString(DateTime authorizationDate)
        {
            return HttpUtility.UrlEncode(JsonConvert.SerializeObject(authorizationDate).Trim('\"'));
        }

        /// <summary>
        /// Mirrors InsertOrUpdate with "/delete" appended to the path, still as a POST.
        /// </summary>
        public async Task<HunterGroupingAuthorizationUpdate> Delete(int userId, int idReferenceSource, string departmentCode, int huntingModeId, DateTime? authorizationDate = null, int? lastHunterId = null)
        {
            var result = departmentCode != null ?
                await httpClient.PostAsync($"/huntergrouping/{userId}/{idReferenceSource}/{huntingModeId}/{departmentCode}/delete?{(authorizationDate != null ? "authorizationDate=" + ConvertToString((DateTime)authorizationDate) + "&" : "")}{(lastHunterId != null ? $"lastHunterId={lastHunterId}&" : "")}", string.Empty).ConfigureAwait(false) :
                await httpClient.PostAsync($"/huntergrouping/{userId}/{idReferenceSource}/{huntingModeId}/delete?{(authorizationDate != null ? "authorizationDate=" + ConvertToString((DateTime)authorizationDate) + "&" : "")}{(lastHunterId != null ? $"lastHunterId={lastHunterId}&" : "")}", string.Empty).ConfigureAwait(false);

            // Throws before the body is read, so a failed call never reaches deserialization.
            result.EnsureSuccessStatusCode();
            // ConfigureAwait(false) here and on the posts lets the continuation run without the
            // caller's synchronization context.
            return JsonConvert.DeserializeObject<HunterGroupingAuthorizationUpdate>(await result.Content.ReadAsStringAsync().ConfigureAwait(false));
        }      
    }
}
