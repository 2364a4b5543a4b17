/*
 * HTTP abstraction that holds default headers across calls and offers GET, POST, PUT and DELETE
 * returning raw responses. SynchroClient sets the bearer header through it and replaces the
 * FCM-TOKEN and PLATFORM headers with the contains, remove and add methods. Because these headers
 * are defaults, they apply to later requests on the same instance.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Velveno.Hunter.Api.Client
{
    public interface IHttpClient
    {
        void AddDefaultRequestHeader(string key, string value);
        void AddDefaultAuthorizationHeader(AuthenticationHeaderValue authenticationHeaderValue);
        bool ContainsDefaultRequestHeader(string header);
        void RemoveDefaultRequestHeader(string header);

        Task<HttpResponseMessage> GetAsync(string requestUri);
        Task<HttpResponseMessage> PostAsync(string requestUri, MultipartFormDataContent content);
        Task<HttpResponseMessage> PostAsync<TBody>(string requestUri, TBody body);
        Task<HttpResponseMessage> PostAsync(string requestUri, string body);
        Task<HttpResponseMessage> PutAsync<TBody>(string requestUri, TBody body);
        Task<HttpResponseMessage> DeleteAsync(string requestUri);
        Task<string> GetStringAsync(string requestUri);
    }
}
