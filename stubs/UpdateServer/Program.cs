// Stand-in for the vendor's update server, which can't be had here: the three calls that APIHelper makes
// (login, version, logout) and the installer download that DownloadSetUpWindow makes, on 127.0.0.1.
// Started with: --Username --Password --Api (the one account it knows), --LatestVersion, --LowestVersion
// (older versions must update), --SetupFile (the installer it serves), optionally --SetupPath (the
// installer's URL path, by default the vendor's) and --urls (by default http://127.0.0.1:5000).
using System.Collections.Concurrent;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5000");
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var config = builder.Configuration;
var app = builder.Build();

var tokens = new ConcurrentDictionary<string, bool>();
var latest = Version.Parse(config["LatestVersion"] ?? throw new ArgumentException("--LatestVersion is required"));
var lowest = Version.Parse(config["LowestVersion"] ?? throw new ArgumentException("--LowestVersion is required"));
string setupFile = config["SetupFile"] ?? throw new ArgumentException("--SetupFile is required");

string? Token(HttpRequest request)
{
    string header = request.Headers.Authorization.ToString();
    return header.StartsWith("Bearer ") ? header["Bearer ".Length..] : null;
}

app.MapPost("/api/auth/login", (Login login) =>
{
    if (login.Username != config["Username"] || login.Password != config["Password"] || login.Api != config["Api"])
        return Results.Unauthorized();
    string token = Guid.NewGuid().ToString("N");
    tokens[token] = true;
    return Results.Json(new { Result = new { AccessToken = token } });
});

app.MapPost("/api/setting/version", (HttpRequest request, VersionQuery query) =>
{
    if (Token(request) is not string token || !tokens.ContainsKey(token))
        return Results.Unauthorized();
    if (!Version.TryParse(query.VersionNo, out var version))
        return Results.BadRequest();
    return Results.Json(new { Result = new { Update = version < latest, ForceUpdate = version < lowest, Version = config["LatestVersion"] } });
});

app.MapGet("/api/auth/logout", (HttpRequest request) =>
{
    if (Token(request) is string token)
        tokens.TryRemove(token, out _);
    return Results.Ok();
});

app.MapGet(config["SetupPath"] ?? "/download/reader/ReaderSetup.exe",
    () => Results.File(Path.GetFullPath(setupFile), "application/octet-stream", Path.GetFileName(setupFile)));

app.Run();

record Login(string? Username, string? Password, string? Api);
record VersionQuery(string? ProjectName, string? VersionNo);
