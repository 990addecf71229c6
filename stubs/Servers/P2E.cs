// Loopback stand-in for the HODL play-to-earn game server as HODLRestService calls it (not the real server's code): accounts,
// assets, NFTs, best scores and one season are kept in memory for as long as the program runs, and each answer is computed
// from the request. The routes are registered in Program.cs. Payloads come in header `k` = cipher text + the 16-character IV
// that /p2e/key handed out, ciphered with the client's own HODLCryptoLibrary (linked into this project); the request body is
// not read. Errors are Strapi-shaped, {"error":{"status","name","message"}}, plus "success":false and "status":<message>
// for the client's callers that read those instead. No mail is sent: the verification mail's link is printed on the console
// instead, and a GET on it verifies the address.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Http;

static class P2E
{
    sealed class Account
    {
        public string Username, Password, Email = "", Wallet = "", UserId, MailToken;
        public bool MailVerified;
        public readonly Dictionary<string, double> Assets = new Dictionary<string, double>();
        public readonly Dictionary<(string game, int difficulty), int> Best = new Dictionary<(string, int), int>();
    }

    record Nft(string Wallet, string Asset, int Id, Dictionary<string, string> Attributes);

    static readonly object gate = new object();
    static readonly List<Account> accounts = new List<Account>();
    static readonly List<Nft> nfts = new List<Nft>();
    static readonly HashSet<string> issuedIVs = new HashSet<string>();
    static int lastUserId;
    static bool maintenance;
    static string allowedVersion = "1.0.1";
    static DateTime started = DateTime.UtcNow;


    const string SeasonReward = "[{\"rewardType\":\"HODL\",\"amount\":100000,\"rewardDistribution\":[50000,30000,20000]},{\"rewardType\":\"GEM\",\"amount\":3,\"rewardDistribution\":[2,1]}]";

    static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    // Called once at startup with the command line's settings; the season is placed around this moment. The chain's NFTs are
    // chain/nfts.csv (wallet,asset,id and the attributes HODLGemstoneConverter reads), a few gems of the wallet stand-in's address.
    public static void Configure(bool maintenanceOn, string allowed)
    {
        maintenance = maintenanceOn;
        allowedVersion = allowed;
        started = DateTime.UtcNow;
        foreach (string[] row in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "chain", "nfts.csv")).Skip(1).Select(line => line.Split(',')))
            nfts.Add(new Nft(row[0], row[1], int.Parse(row[2], CultureInfo.InvariantCulture),
                new[] { "Color", "Shape", "Clarity", "Cut", "Carat" }.Select((name, i) => (name, row[3 + i])).ToDictionary(a => a.name, a => a.Item2)));
    }

    // ---- Answers ----

    static IResult Answer(object data, int status = 200) => Results.Json(data, json, statusCode: status);

    static IResult Error(int status, string message) => Answer(new
    {
        success = false,
        status = message,
        error = new
        {
            status,
            name = status switch { 400 => "ValidationError", 401 => "UnauthorizedError", 404 => "NotFoundError", _ => "ApplicationError" },
            message,
        },
    }, status);

    static IResult Unauthorized() => Error(401, "Invalid username or password");

    static IResult AssetAnswer(Account account, string asset) =>
        Answer(new { status = "ok", asset = new { qty = account.Assets.GetValueOrDefault(asset).ToString(CultureInfo.InvariantCulture) } });

    // ---- Reading a request ----

    // The JSON in header k, or the error answer when it is missing, its IV was not issued here or it does not decipher.
    // Called inside the lock.
    static IResult Payload(HttpRequest request, out JsonElement payload)
    {
        payload = default;
        string k = request.Headers["k"];
        if (string.IsNullOrEmpty(k) || k.Length <= 16) return Error(401, "Missing key");
        string iv = k[^16..];
        if (!issuedIVs.Contains(iv)) return Error(401, "Unknown key");
        try
        {
            using var document = JsonDocument.Parse(HODLCryptoLibrary.DecryptMessage(iv, k[..^16]));
            if (document.RootElement.ValueKind != JsonValueKind.Object) return Error(400, "Unreadable payload");
            payload = document.RootElement.Clone();
            return null;
        }
        catch (Exception e) when (e is FormatException or CryptographicException or JsonException or ArgumentException)
        {
            return Error(400, "Unreadable payload");
        }
    }

    // A field as text ("" when missing or null; numbers as written).
    static string Text(JsonElement payload, string name) =>
        !payload.TryGetProperty(name, out var value) ? "" : value.ValueKind switch
        {
            JsonValueKind.String => value.GetString(),
            JsonValueKind.Number or JsonValueKind.True or JsonValueKind.False => value.GetRawText(),
            _ => "",
        };

    // A field as a number (a number or numeric text); null when missing or not a number.
    static double? Number(JsonElement payload, string name) =>
        double.TryParse(Text(payload, name), NumberStyles.Float, CultureInfo.InvariantCulture, out double number) && double.IsFinite(number) ? number : null;

    static Account Find(string username) => accounts.FirstOrDefault(a => string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase));

    static Account Authenticate(JsonElement payload)
    {
        var account = Find(Text(payload, "username"));
        return account != null && account.Password == Text(payload, "password") ? account : null;
    }

    // Runs the endpoint on the request's payload, under the lock; the error answer when the payload cannot be read.
    static IResult Handle(HttpRequest request, Func<JsonElement, IResult> endpoint)
    {
        lock (gate) return Payload(request, out var payload) is IResult refused ? refused : endpoint(payload);
    }

    // The same for the endpoints that need the account of the payload's username and password.
    static IResult Authenticated(HttpRequest request, Func<JsonElement, Account, IResult> endpoint) =>
        Handle(request, payload => Authenticate(payload) is Account account ? endpoint(payload, account) : Unauthorized());

    static bool SameWallet(string a, string b) => !string.IsNullOrEmpty(a) && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    // ---- Game server endpoints ----

    // A fresh IV for the next payload.
    public static IResult Key()
    {
        string iv = RandomNumberGenerator.GetString("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789", 16);
        lock (gate) issuedIVs.Add(iv);
        return Answer(new { success = true, status = iv });
    }

    // {username,password,game,version}
    public static IResult Login(HttpRequest request) => Authenticated(request, (payload, account) =>
    {
        return Answer(new
        {
            success = true,
            status = "Login successful",
            username = account.Username,
            userid = account.UserId,
            maintenance,
            allowedVersion,
            wallet = account.Wallet,
            user = new { mailVerified = account.MailVerified ? "true" : "false" },
            details = new { user = new { email = account.Email } },
        });
    });

    // Create {username,password,email}; or, without username, enhance the account holding the wallet {password,email,wallet}.
    public static IResult CreateAccount(HttpRequest request) => Handle(request, payload =>
    {
        string username = Text(payload, "username"), password = Text(payload, "password"), email = Text(payload, "email"), wallet = Text(payload, "wallet");
        if (password == "") return Error(400, "Password is required");
        if (username != "")
        {
            if (Find(username) != null) return Error(400, "Username already taken");
            var account = new Account { Username = username, Password = password, Email = email, UserId = (++lastUserId).ToString(CultureInfo.InvariantCulture) };
            accounts.Add(account);
            SendVerificationMail(request, account);
            return Answer(new { success = true, status = "Account created", username, userid = account.UserId });
        }
        if (wallet == "") return Error(400, "Username or wallet is required");
        var holder = accounts.FirstOrDefault(a => SameWallet(a.Wallet, wallet));
        if (holder == null) return Error(404, "No account holds this wallet");
        holder.Password = password;
        holder.Email = email;
        SendVerificationMail(request, holder);
        return Answer(new { success = true, status = "Account enhanced", username = holder.Username, userid = holder.UserId });
    });

    // A new address is unverified until the link of its mail is followed; the mail is the console line.
    static void SendVerificationMail(HttpRequest request, Account account)
    {
        (account.MailVerified, account.MailToken) = (false, RandomNumberGenerator.GetHexString(32, true));
        if (account.Email != "") Console.WriteLine($"Mail to {account.Email}: verify it at http://{request.Host}/p2e/verify-mail?token={account.MailToken}");
    }

    // GET ?token=T: the link of the verification mail.
    public static IResult VerifyMail(string token)
    {
        lock (gate)
        {
            var account = accounts.FirstOrDefault(a => a.MailToken != null && a.MailToken == token);
            if (account == null) return Error(404, "Unknown verification link");
            (account.MailVerified, account.MailToken) = (true, null);
            return Answer(new { success = true, status = "Mail verified: " + account.Email });
        }
    }

    // {username,password,new_username,wallet}; the scores go along (they belong to the account).
    public static IResult ChangeUsername(HttpRequest request) => Authenticated(request, (payload, account) =>
    {
        string newName = Text(payload, "new_username");
        if (newName == "") return Error(400, "New username is required");
        var other = Find(newName);
        if (other != null && other != account) return Error(400, "Username already taken");
        account.Username = newName;
        return Answer(new { success = true, status = "Username changed", username = newName });
    });

    // {username,password,new_wallet}
    public static IResult LinkWallet(HttpRequest request) => Authenticated(request, (payload, account) =>
    {
        string wallet = Text(payload, "new_wallet");
        if (wallet == "") return Error(400, "Wallet is required");
        if (accounts.Any(a => a != account && SameWallet(a.Wallet, wallet))) return Error(400, "Wallet is already linked to another account");
        account.Wallet = wallet;
        return Answer(new { success = true, status = "Wallet linked", wallet });
    });

    // {email,wallet}: nothing is mailed; the answer only says whether such an account exists.
    public static IResult RecoverPassword(HttpRequest request) => Handle(request, payload =>
    {
        string email = Text(payload, "email"), wallet = Text(payload, "wallet");
        if (email == "") return Error(400, "Email is required");
        var account = accounts.FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase) && (wallet == "" || SameWallet(a.Wallet, wallet)));
        if (account == null) return Error(404, "No account with this email" + (wallet == "" ? "" : " and wallet"));
        return Answer(new { success = true, status = "A recovery mail was sent to " + account.Email });
    });

    // {wallet,asset}: the wallet's NFTs of that asset type, by id.
    public static IResult WalletData(HttpRequest request) => Handle(request, payload =>
    {
        string wallet = Text(payload, "wallet"), asset = Text(payload, "asset");
        if (asset == "") return Error(400, "Asset is required");
        var details = nfts.Where(n => n.Asset == asset && SameWallet(n.Wallet, wallet)).OrderBy(n => n.Id)
            .ToDictionary(n => n.Id.ToString(CultureInfo.InvariantCulture), n => new { attributes = n.Attributes });
        return Answer(new
        {
            success = true,
            status = "ok",
            details = new { asset = new Dictionary<string, object> { [asset] = new { details } } },
        });
    });

    // {username,password,wallet,asset}
    public static IResult RetrieveAsset(HttpRequest request) => Authenticated(request, (payload, account) =>
    {
        string asset = Text(payload, "asset");
        if (asset == "") return Error(400, "Asset is required");
        return AssetAnswer(account, asset);
    });

    // {username,password,wallet,asset,qty,source}
    public static IResult AddAsset(HttpRequest request) => ChangeAsset(request, +1);

    // {username,password,wallet,asset,qty,source}: refused with 200 {"status":"Not enough <asset>"} when short.
    public static IResult UseAsset(HttpRequest request) => ChangeAsset(request, -1);

    static IResult ChangeAsset(HttpRequest request, int sign) => Authenticated(request, (payload, account) =>
    {
        string asset = Text(payload, "asset");
        if (asset == "") return Error(400, "Asset is required");
        if (Number(payload, "qty") is not double qty || qty <= 0) return Error(400, "qty must be a positive number");
        double have = account.Assets.GetValueOrDefault(asset);
        if (sign < 0 && have < qty) return Answer(new { status = "Not enough " + asset });
        account.Assets[asset] = have + sign * qty;
        return AssetAnswer(account, asset);
    });

    // {score,game,username,password,wallet,difficulty,checksum,version}: kept when it beats the user's best of (game, difficulty).
    public static IResult SubmitScore(HttpRequest request) => Authenticated(request, (payload, account) =>
    {
        string game = Text(payload, "game");
        if (game == "" || !int.TryParse(Text(payload, "score"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int score)
            || !int.TryParse(Text(payload, "difficulty"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int difficulty))
            return Error(400, "score, game and difficulty are required");
        if (!ChecksumMatches(Text(payload, "checksum"), score)) return Answer(new { success = false, status = "Checksum does not match the score" });
        if (!account.Best.TryGetValue((game, difficulty), out int best) || score > best) account.Best[(game, difficulty)] = score;
        return Answer(new { success = true, status = "Score submitted" });
    });

    // The checksum is HODLAntiCheat.ProduceDivine's "row.column=sum;...". HODLController.AddScore adds each score event to 1.2,
    // 7x it to 2.2 and 11x it to 3.2; SubmitScoreCoroutine submits Score + 1 and adds that to 1.3. The sums are of floats, hence
    // the small relative tolerance.
    static bool ChecksumMatches(string checksum, int score)
    {
        var slots = new Dictionary<string, double>();
        foreach (string part in checksum.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            string[] slot = part.Split('=', 2);
            if (slot.Length != 2 || !double.TryParse(slot[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double value)) return false;
            slots[slot[0].Trim()] = value;
        }
        double Slot(string name) => slots.GetValueOrDefault(name);
        static bool Near(double a, double b) => Math.Abs(a - b) <= Math.Max(1e-6, 1e-6 * Math.Abs(b));
        double sum = Slot("1.2");
        return slots.ContainsKey("1.3") && Near(Slot("1.3"), score) && Near(sum + 1, score) && Near(Slot("2.2"), 7 * sum) && Near(Slot("3.2"), 11 * sum);
    }

    // Plain headers game, difficulty, useramount (no payload): the season and the best scores of (game, difficulty), best first.
    public static IResult Highscores(HttpRequest request)
    {
        string game = request.Headers["game"];
        if (string.IsNullOrEmpty(game) || !int.TryParse(request.Headers["difficulty"], NumberStyles.Integer, CultureInfo.InvariantCulture, out int difficulty))
            return Error(400, "Headers game and difficulty are required");
        int amount = int.TryParse(request.Headers["useramount"], NumberStyles.Integer, CultureInfo.InvariantCulture, out int asked) ? Math.Max(asked, 0) : 10;
        lock (gate)
        {
            var highscores = accounts.Where(a => a.Best.ContainsKey((game, difficulty)))
                .Select(a => new { user = a.Username, highscore = a.Best[(game, difficulty)] })
                .OrderByDescending(h => h.highscore).ThenBy(h => h.user, StringComparer.Ordinal).Take(amount).ToList();
            return Answer(new
            {
                success = true,
                status = "ok",
                season = new
                {
                    name = "Season 1",
                    start = Iso(started.AddDays(-7)),
                    end = Iso(started.AddDays(21)),
                    reward = SeasonReward,
                },
                highscores,
            });
        }
    }

    static string Iso(DateTime utc) => utc.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);

    // ---- The stand-in's own calls (for the host and the tests) ----

    // ?maintenance=true|false&allowedVersion=X, either optional.
    public static IResult Settings(HttpRequest request)
    {
        string maintenanceText = request.Query["maintenance"], version = request.Query["allowedVersion"];
        lock (gate)
        {
            if (!string.IsNullOrEmpty(maintenanceText))
            {
                if (!bool.TryParse(maintenanceText, out bool on)) return Error(400, "maintenance must be true or false");
                maintenance = on;
            }
            if (version != null) allowedVersion = version;
            return Answer(new { maintenance, allowedVersion });
        }
    }

    // ?username=U&asset=A&qty=N: adds to the user's asset.
    public static IResult GiveAsset(HttpRequest request)
    {
        string username = request.Query["username"], asset = request.Query["asset"];
        if (string.IsNullOrEmpty(asset) || !double.TryParse(request.Query["qty"], NumberStyles.Float, CultureInfo.InvariantCulture, out double qty) || !double.IsFinite(qty))
            return Error(400, "username, asset and a numeric qty are required");
        lock (gate)
        {
            var account = Find(username);
            if (account == null) return Error(404, "No user " + username);
            account.Assets[asset] = account.Assets.GetValueOrDefault(asset) + qty;
            return Answer(new { username = account.Username, asset, qty = account.Assets[asset].ToString(CultureInfo.InvariantCulture) });
        }
    }

    // ?wallet=W&asset=Gem%20Fighter&id=N&color=..&shape=..&clarity=..&cut=..&carat=..: puts an NFT in the wallet (asset defaults
    // to "Gem Fighter"); the attribute values are those HODLGemstoneConverter reads (e.g. Fire, Round, I, Poor, 0.75).
    public static IResult GiveNft(HttpRequest request)
    {
        var query = request.Query;
        string asset = string.IsNullOrEmpty(query["asset"]) ? "Gem Fighter" : query["asset"].ToString();
        if (string.IsNullOrEmpty(query["wallet"]) || !int.TryParse(query["id"], NumberStyles.Integer, CultureInfo.InvariantCulture, out int id))
            return Error(400, "wallet and an integer id are required");
        var attributes = new[] { "Color", "Shape", "Clarity", "Cut", "Carat" }.ToDictionary(name => name, name => query[name.ToLowerInvariant()].ToString());
        lock (gate)
        {
            if (nfts.Any(n => n.Asset == asset && n.Id == id)) return Error(400, $"NFT {id} of {asset} already exists");
            nfts.Add(new Nft(query["wallet"], asset, id, attributes));
            return Answer(new { wallet = query["wallet"].ToString(), asset, id, attributes });
        }
    }
}
