// Loopback stand-in for the web services the game calls (not their code), for the host and the tests; nothing here
// leaves this machine. Three services: the Google Drive API v3 as GoogleImageDownloadService calls it, serving the image
// files under drive/<folderId>/ (small blank placeholders: the real folder's art is not had here; the API key is not
// checked); and the HODL play-to-earn game server as HODLRestService calls it (P2E.cs: accounts, assets, NFTs, scores
// and one season in memory, payloads read with the client's own HODLCryptoLibrary); and the exchange's candle API as
// FuturesTradingController calls it (Exchange.cs: the candles of exchange/candles.csv by resolution and time). Run:
//   dotnet run --project stubs/Servers [-- --port N] [--maintenance] [--allowed-version X]
// (default port 5080; the game server's maintenance flag off and allowed version "1.0.1", HODLRestService.Version; both can
// be changed while running with POST /stand-in/settings). It prints one line when ready and stops on Ctrl+C. Point the game
// at Drive with UNITY_HOST_MAP="www.googleapis.com=127.0.0.1:5080" (see stubs/Unity/UnityEngine/Networking.cs), and at
// the game server with GlobalVars.P2EServerEndpoint = "http://127.0.0.1:5080" and the endpoint paths below, and at the
// exchange with FuturesTradingController.BaseURL = "http://127.0.0.1:5080".
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

int port = 5080;
string allowedVersion = "1.0.1";
for (int i = 0; i + 1 < args.Length; i++)
{
    if (args[i] == "--port") port = int.Parse(args[i + 1]);
    if (args[i] == "--allowed-version") allowedVersion = args[i + 1];
}
P2E.Configure(args.Contains("--maintenance"), allowedVersion);

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port));
var app = builder.Build();

// ---- Routes: every service of the stand-in is routed here. ----
// Google Drive API v3 (www.googleapis.com)
app.MapGet("/drive/v3/files", (string q) => Drive.List(q));
app.MapGet("/drive/v3/files/{id}", (string id, string alt) => Drive.Get(id, alt));
// HODL play-to-earn game server (GlobalVars.P2EServerEndpoint = http://127.0.0.1:<port>; the paths are the P2E*Endpoint settings)
app.MapGet("/p2e/key", P2E.Key);
app.MapPost("/p2e/login", P2E.Login);
app.MapPost("/p2e/create-account", P2E.CreateAccount);
app.MapPost("/p2e/change-username", P2E.ChangeUsername);
app.MapPost("/p2e/link-wallet", P2E.LinkWallet);
app.MapPost("/p2e/recover-password", P2E.RecoverPassword);
app.MapGet("/p2e/verify-mail", (string token) => P2E.VerifyMail(token));
app.MapGet("/p2e/wallet-data", P2E.WalletData);
app.MapGet("/p2e/asset", P2E.RetrieveAsset);
app.MapPost("/p2e/asset/add", P2E.AddAsset);
app.MapPost("/p2e/asset/use", P2E.UseAsset);
app.MapPost("/p2e/score", P2E.SubmitScore);
app.MapGet("/p2e/highscores", P2E.Highscores);
// The exchange's candle API (FuturesTradingController.BaseURL = http://127.0.0.1:<port>)
app.MapGet("/api/charts/v1/{tickType}/{symbol}/{resolution}", Exchange.Candles);
// The stand-in's own calls, for the host and the tests: the game server's settings, a user's assets, a wallet's NFTs
app.MapPost("/stand-in/settings", P2E.Settings);
app.MapPost("/stand-in/assets", P2E.GiveAsset);
app.MapPost("/stand-in/nfts", P2E.GiveNft);

app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"Servers stand-in listening on http://127.0.0.1:{port}/ (Google Drive API v3, HODL game server)"));
app.Run();

// Folders are the directories under drive/, named by their folder id; a file's id is derived from its folder and name.
static class Drive
{
    static readonly string root = Path.Combine(AppContext.BaseDirectory, "drive");

    record DriveFile(string id, string name, string mimeType, string path);

    static DriveFile[] Files(string folder) => Directory.GetFiles(Path.Combine(root, folder)).OrderBy(p => p, StringComparer.Ordinal)
        .Select(p => new DriveFile(Id(folder, Path.GetFileName(p)), Path.GetFileName(p), MimeType(p), p)).ToArray();

    static string Id(string folder, string name) => Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(folder + "/" + name)))[..24];

    static string MimeType(string path) => Path.GetExtension(path).ToLowerInvariant() switch
    {
        ".png" => "image/png",
        ".jpg" or ".jpeg" => "image/jpeg",
        ".gif" => "image/gif",
        ".txt" => "text/plain",
        _ => "application/octet-stream",
    };

    static bool IsFolder(string id) => Directory.Exists(root) && Directory.GetDirectories(root).Any(d => Path.GetFileName(d) == id);

    static IResult NotFound(string id) => Results.Json(new { error = new { code = 404, message = $"File not found: {id}." } }, statusCode: 404);

    // q is "'<folderId>' in parents"; the fields asked for are always id, name and mimeType here.
    public static IResult List(string q)
    {
        var match = Regex.Match(q ?? "", @"^\s*'([^']+)'\s+in\s+parents\s*$");
        if (!match.Success) return Results.Json(new { error = new { code = 400, message = $"Invalid Value: q={q}" } }, statusCode: 400);
        string folder = match.Groups[1].Value;
        if (!IsFolder(folder)) return NotFound(folder);
        return Results.Json(new { files = Files(folder).Select(f => new { f.id, f.name, f.mimeType }) });
    }

    // alt=media: the file's bytes; otherwise its metadata.
    public static IResult Get(string id, string alt)
    {
        var file = (Directory.Exists(root) ? Directory.GetDirectories(root) : []).SelectMany(d => Files(Path.GetFileName(d))).FirstOrDefault(f => f.id == id);
        if (file == null) return NotFound(id);
        return alt == "media" ? Results.File(File.ReadAllBytes(file.path), file.mimeType) : Results.Json(new { file.id, file.name, file.mimeType });
    }
}
