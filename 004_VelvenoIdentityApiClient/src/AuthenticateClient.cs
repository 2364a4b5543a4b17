/*
 * Wraps one injected HttpClient to call an identity service. Token grants go as form posts to
 * /connect/token/, and account calls send JSON. Hunter usernames join the login and the birthday
 * as yyyy-MM-dd, so "smith" born 3 March 1980 becomes "smith-1980-03-03". The paths are relative,
 * so the HttpClient needs a BaseAddress. Most methods deserialize the body whatever the status is.
 * Only SavePassword, SavePhone and DeleteController throw when the server refuses.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Velveno.Identity.Api.Client
{
  public class AuthenticateClient : IAuthenticateClient
	{
		/// <summary>
		/// Shared by every call. No default headers are set on it, so bearer tokens go on single
		/// requests.
		/// </summary>
		private readonly HttpClient httpClient;

		public AuthenticateClient(HttpClient httpClient)
		{
			this.httpClient = httpClient;
		}

		public Task<AccessTokenResult> AuthenticateController(string login, string password)
		{
			// A null login becomes empty here, and Encode turns a null password into an empty one
			// as well.
			return Authenticate("controller", login ?? "", password);
		}

		public Task<AccessTokenResult> AuthenticateHunter(string login, DateTime birthday, string password)
		{
			// A null login still yields "-1980-03-03", because interpolation renders null as
			// nothing.
			return Authenticate("hunter", $"{login}-{birthday:yyyy-MM-dd}", password);
		}

		public async Task<AccessTokenResult> Authenticate(string clientId, string login, string password)
		{
			// Each value is percent-escaped, so a password such as "a&b=c" is sent as "a%26b%3Dc"
			// and cannot split the form fields.
			var request = $"client_id={Encode(clientId)}&username={Encode(login)}&password={Encode(password)}&grant_type=password";

			var response = await httpClient.PostAsync("/connect/token/", new StringContent(request, Encoding.UTF8, "application/x-www-form-urlencoded"));

			// The status is not checked, so a refused grant comes back as an AccessTokenResult
			// with Error set rather than as an exception.
			return JsonConvert.DeserializeObject<AccessTokenResult>(await response.Content.ReadAsStringAsync());
		}
		public Task<AccessTokenResult> RefreshControllerToken(string refreshToken)
		{
			return RefreshToken("controller", refreshToken);
		}

		public Task<AccessTokenResult> RefreshHunterToken(string refreshToken)
		{
			return RefreshToken("hunter", refreshToken);
		}

		public async Task<AccessTokenResult> RefreshToken(string clientId, string refreshToken)
		{
			// The refresh grant has the same shape as the password grant, with only refresh_token
			// in place of the credentials.
			var request = $"client_id={Encode(clientId)}&refresh_token={Encode(refreshToken)}&grant_type=refresh_token";

			var response = await httpClient.PostAsync("/connect/token/", new StringContent(request, Encoding.UTF8, "application/x-www-form-urlencoded"));

			return JsonConvert.DeserializeObject<AccessTokenResult>(await response.Content.ReadAsStringAsync());
		}

		public async Task<(CreatedUser, CreateUserResultCode)> Create(string login, DateTime birthDay, string password, string phone)
		{
      var userCreate = new CreateUser
      {
        BirthDay = birthDay,
        Password = password,
        Login = login,
        Phone = phone
      };

      var requestContent = JsonConvert.SerializeObject(userCreate);

      // The status is read once the body is in hand, because both branches below parse the same
      // content.
      var response = await httpClient.PostAsync("/account/", new StringContent(requestContent, Encoding.UTF8, "application/json"));
			var content = await response.Content.ReadAsStringAsync();

			if (response.IsSuccessStatusCode)
			{
				return (JsonConvert.DeserializeObject<CreatedUser>(content), CreateUserResultCode.Success);
			}

			// On failure the body is read as the enum itself. Newtonsoft accepts either the name,
			// such as "NoHuntingTitleFound", or its number, 1.
			return (null, JsonConvert.DeserializeObject<CreateUserResultCode>(content));
		}

		public async Task<SendSmsCodeResult> SendNewSmsCode(string login, DateTime birthDay)
		{
			// Built like the hunter login in AuthenticateHunter, and used here as a path segment.
			var username = $"{login}-{birthDay:yyyy-MM-dd}";
			var response = await httpClient.PostAsync($"/account/{username}/send-sms-code/", new StringContent(string.Empty));

			return JsonConvert.DeserializeObject<SendSmsCodeResult>(await response.Content.ReadAsStringAsync());
		}

		public async Task SavePassword(string token, string newPassword)
		{
			// The bearer header goes on this request alone. The password is sent as a bare JSON
			// string, quotes included; a refusal throws an HttpRequestException.
			var request = new HttpRequestMessage(HttpMethod.Post, "/account/password/") { Content = new StringContent(JsonConvert.SerializeObject(newPassword), Encoding.UTF8, "application/json") };
			request.Headers.Authorization = AuthenticationHeaderValue.Parse($"bearer {token}");
			(await httpClient.SendAsync(request)).EnsureSuccessStatusCode();
		}

		public async Task<List<UserAccount>> GetUsers()
		{
			// No token is attached, and an error body is parsed as the list all the same.
			var response = await httpClient.GetAsync("/account/");
			var content = await response.Content.ReadAsStringAsync();

			return JsonConvert.DeserializeObject<List<UserAccount>>(content);
		}

		public async Task<UserAccount> GetHunter(string login, DateTime birthday)
		{
			var response = await httpClient.GetAsync($"/account/{login}-{birthday:yyyy-MM-dd}");
			var content = await response.Content.ReadAsStringAsync();

			return JsonConvert.DeserializeObject<UserAccount>(content);
		}

		public async Task SavePhone(string token, string phone)
		{
			// Same per-request header and refusal as SavePassword.
			var request = new HttpRequestMessage(HttpMethod.Post, "/account/phone/") { Content = new StringContent(JsonConvert.SerializeObject(phone), Encoding.UTF8, "application/json") };
			request.Headers.Authorization = AuthenticationHeaderValue.Parse($"bearer {token}");
			(await httpClient.SendAsync(request)).EnsureSuccessStatusCode();
		}

		public async Task<CreatedUser> CreateController(string login, string password, string phone)
		{
      // BirthDay is left unset, so it is serialized as DateTime's default, 0001-01-01T00:00:00.
      var userCreate = new CreateUser
      {
        Login = login,
        Password = password,
        Phone = phone
      };

      var requestContent = JsonConvert.SerializeObject(userCreate);

      var response = await httpClient.PostAsync("/account/controller/", new StringContent(requestContent, Encoding.UTF8, "application/json"));
			var content = await response.Content.ReadAsStringAsync();

			// The status is not checked before the body is parsed.
			return JsonConvert.DeserializeObject<CreatedUser>(content);
		}

		/// <summary>
		/// A refusal, such as an unknown login, throws an HttpRequestException.
		/// </summary>
		public async Task DeleteController(string login)
		{
			var response = await httpClient.PostAsync($"/account/delete/controller/{login}", new StringContent(""));
			response.EnsureSuccessStatusCode();
		}

		private static string Encode(string value)
		{
			// Null and empty both give an empty value, so the field is sent as "key=".
			return string.IsNullOrEmpty(value) ? string.Empty : Uri.EscapeDataString(value);
		}
  }
}
