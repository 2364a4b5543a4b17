/*
 * Deletes a hunter account on the identity service. It posts JSON carrying the login-birthday
 * username and the password under a bearer token, then turns the HTTP status into a
 * DeleteUserResultCode without throwing.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Velveno.Identity.Api.Client
{
  public class UserClient : IUserClient
	{
		private readonly HttpClient httpClient;

    public UserClient(HttpClient httpClient)
		{
			this.httpClient = httpClient;
		}

		public async Task<DeleteUserResultCode> DeleteUser(string token, string login, DateTime birthday, string password)
		{
      // Same username format as AuthenticateClient, for example "smith-1980-03-03".
      var username = $"{login}-{birthday:yyyy-MM-dd}";
      // An anonymous object, so the property names become the JSON keys, with Type fixed to
      // "hunter".
      var userDelete = new
      {
        ClientId = username,
        CurrentHash = password,
        Type = "hunter"
      };

      var requestContent = JsonConvert.SerializeObject(userDelete);

      // The token goes on this request alone, not on the shared HttpClient.
      var request = new HttpRequestMessage(HttpMethod.Post, "/user/delete") { Content = new StringContent(requestContent, Encoding.UTF8, "application/json") };
      request.Headers.Authorization = AuthenticationHeaderValue.Parse($"bearer {token}");
      var response = await httpClient.SendAsync(request);
			// Only 200 counts as Ok. A 204 or a 403 both map to Error, and the body is never read.
			switch (response.StatusCode)
			{
				case HttpStatusCode.OK:
					return DeleteUserResultCode.Ok;

				case HttpStatusCode.Unauthorized:
					return DeleteUserResultCode.Unauthorized;

				default:
					return DeleteUserResultCode.Error;
			}
		}
  }
}
