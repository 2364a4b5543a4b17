// Velveno.Server: the identity API stand-in (what 004's AuthenticateClient and UserClient call):
// tokens (password and refresh grants), hunter accounts checked against the hunting-title
// registry, SMS codes (printed on the console, accepted once as the password), password and phone
// changes, account deletion, account lookups and controller accounts.
using Velveno.Identity.Api.Client;
using static Velveno.Server.ServerApp;

namespace Velveno.Server;

public static class IdentityRoutes
{
    private const int AccessTokenSeconds = 3600;
    private const string IntervalBetweenTwoConnections = "2592000"; // 30 days, in seconds
    private static readonly TimeSpan SmsCodeLifetime = TimeSpan.FromMinutes(15);

    public static void Map(WebApplication app, Store store)
    {
        app.MapPost("/connect/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            lock (store)
            {
                return Token(store, form["grant_type"], form["client_id"], form["username"], form["password"], form["refresh_token"]);
            }
        });

        app.MapPost("/account", async (HttpRequest request) =>
        {
            var body = await ReadJson<CreateUser>(request);
            lock (store)
            {
                var userName = $"{body?.Login}-{body?.BirthDay:yyyy-MM-dd}";
                if (body == null || !store.Registry.TryGetValue(userName, out var title))
                {
                    return Json(CreateUserResultCode.NoHuntingTitleFound, 404);
                }

                if (store.DeletedAt.TryGetValue(userName, out var deleted) && Store.SeasonStart(deleted) == Store.SeasonStart(DateTime.Now))
                {
                    return Json(CreateUserResultCode.AlreadyDeletedInCurrentHuntingSeason, 409);
                }

                var alreadyCreated = store.Accounts.TryGetValue(userName, out var account);
                account ??= store.CreateAccount(title, body.Password, body.Phone);
                return Json(new CreatedUser
                {
                    FirstName = account.FirstName,
                    LastName = account.LastName,
                    IsAlreadyCreated = alreadyCreated,
                    BirthDay = account.BirthDay,
                    Login = account.Login,
                });
            }
        });

        app.MapGet("/account", () =>
        {
            lock (store)
            {
                return Json(store.Accounts.Values.OrderBy(a => a.Id).Select(ToUserAccount).ToList());
            }
        });

        app.MapGet("/account/{userName}", (string userName) =>
        {
            lock (store)
            {
                return store.Accounts.TryGetValue(userName, out var account) ? Json(ToUserAccount(account)) : Json(null, 404);
            }
        });

        app.MapPost("/account/{userName}/send-sms-code", (string userName) =>
        {
            lock (store)
            {
                if (!store.Accounts.TryGetValue(userName, out var account))
                {
                    return Json(new SendSmsCodeResult { Result = AuthenticationResultType.UnknownUser }, 404);
                }

                if (LicenceExpired(store, userName))
                {
                    return Json(new SendSmsCodeResult { Result = AuthenticationResultType.ExpiredLicense }, 403);
                }

                if (string.IsNullOrEmpty(account.Phone))
                {
                    return Json(new SendSmsCodeResult { Result = AuthenticationResultType.InvalidGrant }, 400);
                }

                // Four digits: the app's code entry takes no more (VerifySmsCodePage MaxLength 4).
                var code = Random.Shared.Next(0, 10_000).ToString("D4");
                store.SmsCodes[userName] = new SmsCode(code, DateTime.Now + SmsCodeLifetime);
                // The code is only written to the console and never texted to the phone, unlike
                // the identity service this imitates, which sends it by SMS.
                Console.WriteLine($"[sms] to {account.Phone} for {userName}: code {code}");
                return Json(new SendSmsCodeResult { Result = AuthenticationResultType.Success, MaskedPhone = Mask(account.Phone) });
            }
        });

        app.MapPost("/account/password", async (HttpRequest request) => await ChangeAccount(request, store, (a, value) => a.Password = value));
        app.MapPost("/account/phone", async (HttpRequest request) => await ChangeAccount(request, store, (a, value) => a.Phone = value));

        app.MapPost("/user/delete", async (HttpRequest request) =>
        {
            var body = await ReadJson<DeleteUserBody>(request);
            lock (store)
            {
                var account = store.FindByToken(request.Headers.Authorization, Store.Hunter);
                if (account == null || body == null || !string.Equals(account.UserName, body.ClientId, StringComparison.OrdinalIgnoreCase)
                    || account.Password != body.CurrentHash)
                {
                    return Results.StatusCode(401);
                }

                store.Accounts.Remove(account.UserName);
                store.RevokeTokens(account.UserName);
                store.DeletedAt[account.UserName] = DateTime.Now;
                Console.WriteLine($"[account] {account.UserName} deleted");
                return Results.Ok();
            }
        });

        app.MapPost("/account/controller", async (HttpRequest request) =>
        {
            var body = await ReadJson<CreateUser>(request);
            lock (store)
            {
                if (string.IsNullOrEmpty(body?.Login))
                {
                    return Json(null, 400);
                }

                var alreadyCreated = store.Controllers.ContainsKey(body.Login);
                if (!alreadyCreated)
                {
                    store.Controllers[body.Login] = new Account
                    {
                        Id = store.NextAccountId++, UserName = body.Login, Login = body.Login,
                        Password = body.Password, Phone = body.Phone, IsController = true,
                    };
                }

                return Json(new CreatedUser { Login = body.Login, IsAlreadyCreated = alreadyCreated });
            }
        });

        app.MapPost("/account/delete/controller/{userName}", (string userName) =>
        {
            lock (store)
            {
                store.RevokeTokens(userName);
                return store.Controllers.Remove(userName) ? Results.Ok() : Results.NotFound();
            }
        });
    }

    private static IResult Token(Store store, string grantType, string clientId, string userName, string password, string refreshToken)
    {
        Account account;
        if (grantType == "refresh_token")
        {
            if (!store.RefreshTokens.Remove(refreshToken ?? "", out var session) || session.ClientId != clientId)
            {
                return Error("invalid_grant");
            }

            account = (clientId == Store.Controller ? store.Controllers : store.Accounts).GetValueOrDefault(session.UserName);
            if (account == null)
            {
                return Error("invalid_grant");
            }
        }
        else if (grantType == "password")
        {
            var accounts = clientId == Store.Controller ? store.Controllers : clientId == Store.Hunter ? store.Accounts : null;
            if (accounts == null || !accounts.TryGetValue(userName ?? "", out account))
            {
                return Error("unknown_user");
            }

            // A pending SMS code is accepted once, in place of the password.
            var smsCode = store.SmsCodes.GetValueOrDefault(account.UserName);
            var bySms = smsCode != null && smsCode.Code == password && smsCode.Expires > DateTime.Now;
            if (!bySms && account.Password != password)
            {
                return Error("invalid_grant");
            }

            if (clientId == Store.Hunter && LicenceExpired(store, account.UserName))
            {
                return Error("expired_license");
            }

            if (bySms)
            {
                store.SmsCodes.Remove(account.UserName);
            }
        }
        else
        {
            return Error("unsupported_grant_type");
        }

        var accessToken = Store.NewSecret();
        var newRefreshToken = Store.NewSecret();
        store.AccessTokens[accessToken] = new Session(account.UserName, clientId, DateTime.Now.AddSeconds(AccessTokenSeconds));
        store.RefreshTokens[newRefreshToken] = new Session(account.UserName, clientId, DateTime.MaxValue);
        return Json(new AccessTokenResult
        {
            AccessToken = accessToken,
            AccessTokenExpiresIn = AccessTokenSeconds,
            RefreshToken = newRefreshToken,
            FirstName = account.FirstName,
            LastName = account.LastName,
            Phone = account.Phone,
            IntervalBetweenTwoConnections = IntervalBetweenTwoConnections,
        });
    }

    private static IResult Error(string error) => Json(new { error }, 400);

    private static bool LicenceExpired(Store store, string userName) =>
        !store.Registry.TryGetValue(userName, out var title) || title.LicenceEndDate.Date < DateTime.Today;

    private static async Task<IResult> ChangeAccount(HttpRequest request, Store store, Action<Account, string> change)
    {
        var value = await ReadJson<string>(request);
        lock (store)
        {
            var account = store.FindByToken(request.Headers.Authorization);
            if (account == null)
            {
                return Results.StatusCode(401);
            }

            if (string.IsNullOrEmpty(value))
            {
                return Results.BadRequest();
            }

            change(account, value);
            return Results.Ok();
        }
    }

    private static UserAccount ToUserAccount(Account a) =>
        new() { Id = a.Id, Login = a.Login, BirthDay = a.BirthDay, FirstName = a.FirstName, LastName = a.LastName };

    /// <summary>"+33612345678" becomes "+336******78".</summary>
    private static string Mask(string phone) =>
        phone.Length <= 6 ? new string('*', phone.Length) : phone[..4] + new string('*', phone.Length - 6) + phone[^2..];

    private class DeleteUserBody
    {
        public string ClientId { get; set; }
        public string CurrentHash { get; set; }
        public string Type { get; set; }
    }
}
