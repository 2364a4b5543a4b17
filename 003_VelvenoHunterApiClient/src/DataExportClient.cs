/*
 * Requests a reporting export by GET and hands back the raw HttpResponseMessage without checking
 * its status, so the caller must do that.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Velveno.Hunter.Api.Client
{
    public class DataExportClient : IDataExportClient
    {
        private readonly IHttpClient httpClient;

        public DataExportClient(IHttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        /// <summary>
        /// Example: season "S1" with no department gives "/dataexport/boreporting?season=S1". An
        /// empty string is not null, so it still appends "&amp;departmentCode=".
        /// </summary>
        public async Task<HttpResponseMessage> GetReporting(string season, string departmentCode = null)
        {
            var requestUrl = $"/dataexport/boreporting?season={season}";
            if (departmentCode != null)
            {
                requestUrl += $"&departmentCode={departmentCode}";
            }

            return await httpClient.GetAsync(requestUrl);
        }
    }
}
