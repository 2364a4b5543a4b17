/*
 * Wraps one HttpClient behind IHttpClient. Header methods change its DefaultRequestHeaders, which
 * are shared state sent with every later request through the same instance. The generic Post and
 * Put methods serialize bodies with Json.NET as UTF-8 "application/json". The string overload
 * sends its text as-is.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Velveno.Hunter.Api.Client
{
    public class HttpClientProxy : IHttpClient
    {
        private readonly HttpClient httpClient;

        public HttpClientProxy(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        /// <summary>
        /// Add appends rather than replaces; use ContainsDefaultRequestHeader and
        /// RemoveDefaultRequestHeader to swap a value.
        /// </summary>
        public void AddDefaultRequestHeader(string key, string value)
        {
            httpClient.DefaultRequestHeaders.Add(key, value);
        }

        /// <summary>
        /// Assignment replaces any earlier Authorization value, and null clears it.
        /// </summary>
        public void AddDefaultAuthorizationHeader(AuthenticationHeaderValue authenticationHeaderValue)
        {
            httpClient.DefaultRequestHeaders.Authorization = authenticationHeaderValue;
        }

        public bool ContainsDefaultRequestHeader(string header)
        {
            return httpClient.DefaultRequestHeaders.Contains(header);
        }

        public void RemoveDefaultRequestHeader(string header)
        {
            httpClient.DefaultRequestHeaders.Remove(header);
        }

        /// <summary>
        /// Returns the response whatever its status; callers check it.
        /// </summary>
        public async Task<HttpResponseMessage> GetAsync(string requestUri)
        {
            return await httpClient.GetAsync(requestUri);
        }

        public async Task<HttpResponseMessage> PostAsync(string requestUri,
            MultipartFormDataContent content)
        {
            return await httpClient.PostAsync(requestUri, content);
        }

        /// <summary>
        /// For a string argument the compiler prefers the non-generic string overload, so strings
        /// reach this method only through generic callers.
        /// </summary>
        public async Task<HttpResponseMessage> PostAsync<TBody>(string requestUri, TBody body)
        {
            return await httpClient.PostAsync(requestUri, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
        }

        /// <summary>
        /// The text is not JSON-encoded again: "" gives an empty body with a JSON content type.
        /// </summary>
        public async Task<HttpResponseMessage> PostAsync(string requestUri, string body)
        {
            return await httpClient.PostAsync(requestUri, new StringContent(body, Encoding.UTF8, "application/json"));
        }
        
        public async Task<HttpResponseMessage> PutAsync<TBody>(string requestUri, TBody body)
        {
            return await httpClient.PutAsync(requestUri, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
        }

        public async Task<HttpResponseMessage> DeleteAsync(string requestUri)
        {
            return await httpClient.DeleteAsync(requestUri);
        }

        /// <summary>
        /// HttpClient.GetStringAsync throws HttpRequestException on a non-success status, unlike
        /// GetAsync.
        /// </summary>
        public async Task<string> GetStringAsync(string requestUri)
        {
            return await httpClient.GetStringAsync(requestUri);
        }
    }
}
