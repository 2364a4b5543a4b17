// Example of the back-office calls of Velveno.Identity.Api.Client: the controller accounts and
// the account lookups, which the phone app never calls. It runs them against the identity API at
// BASE_URL, such as the stand-in server, and prints what comes back.
//
//   dotnet run --project 004_VelvenoIdentityApiClient/example -- BASE_URL COMMAND [ARGS]
//
//   controller LOGIN PASSWORD PHONE    create a controller account, sign it in, refresh its token
//   delete-controller LOGIN            remove a controller account
//   users                              every account
//   hunter LOGIN BIRTHDAY              one hunter account (BIRTHDAY as yyyy-MM-dd)
using System;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Velveno.Identity.Api.Client.Example
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            if (args.Length < 2)
            {
                return Usage();
            }

            var client = new AuthenticateClient(new HttpClient(new PrintingHandler(new HttpClientHandler())) { BaseAddress = new Uri(args[0]) });

            switch (args[1])
            {
                case "controller" when args.Length == 5:
                    await Controller(client, args[2], args[3], args[4]);
                    return 0;
                case "delete-controller" when args.Length == 3:
                    await client.DeleteController(args[2]);
                    return 0;
                case "users" when args.Length == 2:
                    Print(await client.GetUsers());
                    return 0;
                case "hunter" when args.Length == 4:
                    Print(await client.GetHunter(args[2], DateTime.ParseExact(args[3], "yyyy-MM-dd", CultureInfo.InvariantCulture)));
                    return 0;
                default:
                    return Usage();
            }
        }

        /// <summary>
        /// A controller signs in with its plain login (no birthday), then renews its token with the
        /// refresh token it got.
        /// </summary>
        private static async Task Controller(AuthenticateClient client, string login, string password, string phone)
        {
            Console.WriteLine("CreateController:");
            Print(await client.CreateController(login, password, phone));

            Console.WriteLine("AuthenticateController:");
            var token = await client.AuthenticateController(login, password);
            Print(token);

            Console.WriteLine("RefreshControllerToken:");
            Print(await client.RefreshControllerToken(token?.RefreshToken));
        }

        private static void Print(object value)
        {
            Console.WriteLine(JsonConvert.SerializeObject(value, Formatting.Indented));
        }

        private static int Usage()
        {
            Console.Error.WriteLine("usage: BASE_URL controller LOGIN PASSWORD PHONE | delete-controller LOGIN | users | hunter LOGIN BIRTHDAY");
            return 1;
        }
    }

    /// <summary>
    /// Some calls return nothing (DeleteController), so each request prints its route and the
    /// server's status.
    /// </summary>
    public class PrintingHandler : DelegatingHandler
    {
        public PrintingHandler(HttpMessageHandler innerHandler) : base(innerHandler)
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = await base.SendAsync(request, cancellationToken);
            Console.WriteLine($"{request.Method} {request.RequestUri.PathAndQuery} -> {(int)response.StatusCode} {response.ReasonPhrase}");
            return response;
        }
    }
}
