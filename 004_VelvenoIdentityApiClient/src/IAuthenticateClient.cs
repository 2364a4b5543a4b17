/*
 * Declares the identity-service calls that AuthenticateClient implements. These cover password and
 * refresh-token grants for each role, account creation, resending an SMS code, password and phone
 * changes under a bearer token, user lookups and controller removal.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velveno.Identity.Api.Client
{
	public interface IAuthenticateClient
	{
		Task<AccessTokenResult> AuthenticateHunter(string login, DateTime birthday, string password);

		/// <summary>
		/// clientId is "hunter" or "controller"; the role specific methods
		/// only fix that value.
		/// </summary>
		Task<AccessTokenResult> Authenticate(string clientId, string login, string password);

		Task<AccessTokenResult> AuthenticateController(string login, string password);

		Task<AccessTokenResult> RefreshControllerToken(string refreshToken);

		Task<AccessTokenResult> RefreshHunterToken(string refreshToken);

		Task<AccessTokenResult> RefreshToken(string clientId, string refreshToken);

		/// <summary>
		/// The user is null unless the code is Success, and on Success the code carries no more
		/// detail.
		/// </summary>
		Task<(CreatedUser, CreateUserResultCode)> Create(string login, DateTime birthDay, string password, string phone);

		Task<SendSmsCodeResult> SendNewSmsCode(string login, DateTime birthDay);

		Task SavePassword(string token, string newPassword);

		Task<List<UserAccount>> GetUsers();

		/// <summary>
		/// The account is found by the same login-birthday username that AuthenticateHunter sends.
		/// </summary>
		Task<UserAccount> GetHunter(string login, DateTime birthday);

		Task SavePhone(string token, string phone);

		Task<CreatedUser> CreateController(string login, string password, string phone);

		/// <summary>
		/// Removing an unknown login throws rather than returning a code.
		/// </summary>
		Task DeleteController(string login);
  }
}
