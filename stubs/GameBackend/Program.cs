// GameBackend: a small working stand-in for the game's REST backend (the real server cannot be
// had here). It keeps real state: accounts, live sessions, stats, gift counters, app versions.
//
// Start:  dotnet run --project stubs/GameBackend -- [--port N] [--data DIR] [--version Platform=x.y.z]...
//   --port N     port on 127.0.0.1 (default 5080; 0 picks a free port, printed on start)
//   --data DIR   keep accounts, stats and gift counters in DIR/gamebackend-data.json
//   --version    current app version of a platform (default Android=1.0.0, iPhone=1.0.0)
// The game then uses API_URL=http://127.0.0.1:5080/api/v1.0/ and POSTs the form field JSON to
// {API_URL}{endpoint}. Any path whose last segment is an endpoint name is accepted.
// Request handling and state live in Backend.cs.

using System.Net;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.WebUtilities;
using GameBackend;

int port = 5080;
string dataDir = null;
var versions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
{
    ["Android"] = "1.0.0",
    ["iPhone"] = "1.0.0",
};

for (int i = 0; i < args.Length; i++)
{
    string value = i + 1 < args.Length ? args[i + 1] : null;
    switch (args[i])
    {
        case "--port" when int.TryParse(value, out int p) && p >= 0 && p <= 65535:
            port = p; i++; break;
        case "--data" when !string.IsNullOrEmpty(value):
            dataDir = value; i++; break;
        case "--version" when value != null && value.IndexOf('=') > 0:
            string platform = value.Substring(0, value.IndexOf('='));
            string known = versions.Keys.FirstOrDefault(k => k.Equals(platform, StringComparison.OrdinalIgnoreCase));
            versions.Remove(platform);
            versions[known ?? platform] = value.Substring(value.IndexOf('=') + 1);
            i++; break;
        default:
            Console.Error.WriteLine($"GameBackend: bad argument '{args[i]}'.");
            Console.Error.WriteLine("usage: GameBackend [--port N] [--data DIR] [--version Platform=x.y.z]...");
            return 2;
    }
}

Backend backend;
try
{
    backend = new Backend(dataDir, versions);
}
catch (Exception e)
{
    Console.Error.WriteLine($"GameBackend: cannot load data from {dataDir}: {e.Message}");
    return 1;
}

var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = Array.Empty<string>() });
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
var app = builder.Build();

app.Run(async ctx =>
{
    string path = ctx.Request.Path.Value ?? "";
    string endpoint = path.Split('/', StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? "";
    Backend.Reply reply;
    try
    {
        if (!Backend.IsEndpoint(endpoint))
            reply = Backend.Reply.Http(404, "Not Found", $"Unknown endpoint '{endpoint}'.");
        else if (!HttpMethods.IsPost(ctx.Request.Method))
            reply = Backend.Reply.Http(405, "Method Not Allowed", "Use POST.");
        else
        {
            var (json, formError) = await ReadJsonField(ctx.Request);
            string token = ctx.Request.Headers.Authorization.ToString();
            reply = backend.Handle(endpoint, token, json, formError);
        }
    }
    catch (Exception e)
    {
        Console.Error.WriteLine($"GameBackend: {endpoint} failed: {e}");
        reply = Backend.Reply.Http(500, "Internal Server Error", "Internal error: " + e.Message);
    }

    ctx.Response.StatusCode = reply.HttpCode;
    ctx.Response.ContentType = "application/json; charset=utf-8";
    Console.WriteLine($"{ctx.Request.Method} {endpoint} -> {reply.HttpCode} {reply.Status}: {reply.Message}");
    Console.Out.Flush();
    await ctx.Response.WriteAsync(reply.ToJson());
});

await app.StartAsync();
var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()?.Addresses.FirstOrDefault();
int actualPort = address != null ? new Uri(address).Port : port;
Console.WriteLine($"GameBackend listening on http://127.0.0.1:{actualPort}/api/v1.0/");
Console.Out.Flush();
await app.WaitForShutdownAsync();
return 0;

// Reads the form field JSON; returns (null, reason) when the body holds none.
static async Task<(string json, string error)> ReadJsonField(HttpRequest request)
{
    try
    {
        if (request.HasFormContentType)
        {
            var form = await request.ReadFormAsync();
            return form.TryGetValue("JSON", out var v) && v.Count > 0 ? (v[0], null) : (null, "Missing form field JSON.");
        }
        // No or another content type: try the body as url-encoded form data anyway.
        using var reader = new StreamReader(request.Body);
        var fields = QueryHelpers.ParseQuery(await reader.ReadToEndAsync());
        return fields.TryGetValue("JSON", out var f) && f.Count > 0 ? (f[0], null) : (null, "Missing form field JSON.");
    }
    catch (Exception e) when (e is InvalidDataException || e is IOException || e is BadHttpRequestException)
    {
        return (null, "Body is not valid form data: " + e.Message);
    }
}
