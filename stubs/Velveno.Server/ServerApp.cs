// Velveno.Server: stand-in for the identity API and the hunter API that the app and the 003/004
// client libraries call. Both APIs are served by one ASP.NET Core minimal-API process on --urls
// (default http://127.0.0.1:5080); bodies are written and read with Newtonsoft.Json through the
// 003/004 classes themselves, so the wire format is the clients' own. State is in memory; --seed
// FILE loads the hunting-title registry and the Calque records.
using System.Text;
using Newtonsoft.Json;

namespace Velveno.Server;

public static class ServerApp
{
    public const string DefaultUrl = "http://127.0.0.1:5080";

    /// <summary>
    /// Builds the server without starting it. Tests pass --urls http://127.0.0.1:0 and read the
    /// bound address from <c>app.Urls</c> after <c>StartAsync</c>; the state is
    /// <c>app.Services.GetRequiredService&lt;Store&gt;()</c>.
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
        {
            builder.WebHost.UseUrls(DefaultUrl);
        }

        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

        var store = new Store();
        var seed = builder.Configuration["seed"];
        if (!string.IsNullOrEmpty(seed))
        {
            store.Load(Store.ReadSeed(seed));
            Console.WriteLine($"Seed {seed}: {store.Registry.Count} hunting titles, {store.Accounts.Count} accounts, {store.Calques.Count} calques");
        }

        builder.Services.AddSingleton(store);

        var app = builder.Build();
        IdentityRoutes.Map(app, store);
        ReferenceRoutes.Map(app, store);
        SynchroRoutes.Map(app, store);
        return app;
    }

    public static IResult Json(object value, int status = 200)
    {
        return Results.Text(JsonConvert.SerializeObject(value), "application/json; charset=utf-8", Encoding.UTF8, status);
    }

    public static async Task<string> ReadBody(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body, Encoding.UTF8);
        return await reader.ReadToEndAsync();
    }

    /// <summary>The request body as T (default when empty).</summary>
    public static async Task<T> ReadJson<T>(HttpRequest request)
    {
        var text = await ReadBody(request);
        if (string.IsNullOrWhiteSpace(text))
        {
            return default;
        }

        return JsonConvert.DeserializeObject<T>(text);
    }
}
