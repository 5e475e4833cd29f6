// GameBackend state and endpoints: a stand-in for the game's REST backend (the real server cannot
// be had here). Started by Program.cs:
//   dotnet run --project stubs/GameBackend -- [--port N] [--data DIR] [--version Platform=x.y.z]...
// Users, stats and gift counters are kept in memory and, with --data DIR, in
// DIR/gamebackend-data.json (rewritten after each change, read at start). Sessions live in memory
// only. One lock guards all state.

using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace GameBackend;

/// <summary>
/// Every request goes through Handle under one lock. Endpoints marked true in the table need a
/// token that sessions maps to a user. The JSON field must then parse to an object whose UserId
/// equals that user's id, except on logout; the id is read ignoring case, and a number is accepted
/// as its text. Each change to users, stats or gifts calls Save, which writes a temporary file and
/// moves it over the data file, so a failed write leaves the previous file whole. Registration
/// gives 1000 coins and 1000 gems and a zero counter for every name in GiftNames, and loading
/// refills any counter missing from that list. A user holds at most one session: a second login is
/// refused until logout or app_logoutDevices removes the first.
/// </summary>
public sealed class Backend
{
    // Same names and order as the game's enum GiftHandler.Gifts.
    public static readonly string[] GiftNames =
    {
        "BASEBALL_CAP", "BIG_ROSE", "BOWL", "CAT", "CIGGARATE", "COFFEE", "DONKEY", "DOUBLE_ROSE", "COWBOY_HAT",
        "HEART", "LION", "MONKEY", "PIRATES_FLAG", "PRINCESS_CROWN", "SINGLE_ROSE", "SAND_CLOCK", "DANGER_SYMBOL",
        "SKULL_HEAD", "SLEEPERS", "TEA_CUP", "TURKISH_CAP",
    };

    // Endpoint name -> needs the Authorization header.
    static readonly Dictionary<string, bool> Endpoints = new()
    {
        ["app_registration"] = false,
        ["app_login"] = false,
        ["app_logout"] = true,
        ["app_logoutDevices"] = false,
        ["app_updateGameProfile"] = true,
        ["app_getGameProfile"] = true,
        ["app_getUserLeaderboard"] = true,
        ["app_getGuestLeaderboard"] = false,
        ["app_getGiftData"] = true,
        ["app_updateGiftCounter"] = true,
        ["app_updateMulGiftCounter"] = true,
        ["get_app_version"] = false,
    };

    // The e-mail test the game's LoginPlayer uses.
    static readonly Regex EmailPattern = new(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$");

    public static bool IsEndpoint(string name) => Endpoints.ContainsKey(name);

    public sealed class User
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Salt { get; set; }
        public string PasswordHash { get; set; }
        public int Coins { get; set; }
        public int Gems { get; set; }
        public int Wins { get; set; }
        public int Lose { get; set; }
        public Dictionary<string, int> Gifts { get; set; }
    }

    sealed class SavedState
    {
        public int NextId { get; set; }
        public List<User> Users { get; set; }
    }

    public sealed class Reply
    {
        public int HttpCode = 200;
        public string Status;
        public string Message;
        public object Data;

        public static Reply Ok(string message, object data = null) => new() { Status = "success", Message = message, Data = data };
        public static Reply Error(string message) => new() { Status = "error", Message = message };
        public static Reply Http(int code, string reason, string message) => new() { HttpCode = code, Status = reason, Message = message };

        static readonly JsonSerializerOptions Options = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public string ToJson() => JsonSerializer.Serialize(new Dictionary<string, object>
        {
            ["Status"] = HttpCode == 200 ? Status : "error",
            ["Message"] = Message,
            ["data"] = Data ?? new Dictionary<string, object>(),
        }, Options);
    }

    readonly object sync = new();
    readonly List<User> users = new();
    readonly Dictionary<string, string> sessions = new(StringComparer.Ordinal); // token -> user id
    readonly Dictionary<string, string> versions;
    readonly string dataFile;
    int nextId = 1;

    public Backend(string dataDir, Dictionary<string, string> versions)
    {
        this.versions = versions;
        if (dataDir == null) return;
        Directory.CreateDirectory(dataDir);
        dataFile = Path.Combine(dataDir, "gamebackend-data.json");
        if (!File.Exists(dataFile)) return;
        var state = JsonSerializer.Deserialize<SavedState>(File.ReadAllText(dataFile));
        foreach (var u in state?.Users ?? new List<User>())
        {
            var gifts = new Dictionary<string, int>();
            foreach (string g in GiftNames)
                gifts[g] = u.Gifts != null && u.Gifts.TryGetValue(g, out int n) ? n : 0;
            u.Gifts = gifts;
            u.Email ??= "";
            users.Add(u);
        }
        nextId = Math.Max(state?.NextId ?? 1, users.Select(u => int.TryParse(u.Id, out int id) ? id + 1 : 1).DefaultIfEmpty(1).Max());
    }

    public Reply Handle(string endpoint, string token, string json, string formError)
    {
        lock (sync)
        {
            User user = null;
            if (Endpoints[endpoint])
            {
                if (string.IsNullOrEmpty(token) || !sessions.TryGetValue(token, out string id))
                    return Reply.Http(401, "Unauthorized", "Unauthorized: missing or unknown access token.");
                user = users.First(u => u.Id == id);
            }
            if (formError != null) return Reply.Error(formError);

            JsonElement req;
            try
            {
                using var doc = JsonDocument.Parse(json);
                req = doc.RootElement.Clone();
            }
            catch (JsonException e)
            {
                return Reply.Error("Field JSON is not valid JSON: " + e.Message);
            }
            if (req.ValueKind != JsonValueKind.Object) return Reply.Error("Field JSON must hold a JSON object.");

            if (user != null && endpoint != "app_logout" && Str(req, "UserId") != user.Id)
                return Reply.Error("UserId does not match the session.");

            switch (endpoint)
            {
                case "app_registration": return Register(req);
                case "app_login": return Login(req);
                case "app_logout":
                    sessions.Remove(token);
                    return Reply.Ok("You are logged out from this device.");
                case "app_logoutDevices": return LogoutDevices(req);
                case "app_updateGameProfile": return UpdateProfile(req, user);
                case "app_getGameProfile":
                    return Reply.Ok("Game profile details.", new
                    {
                        coins = user.Coins, gems = user.Gems, win = user.Wins, lose = user.Lose,
                        rank = (Ranked().IndexOf(user) + 1).ToString(CultureInfo.InvariantCulture),
                    });
                case "app_getUserLeaderboard":
                case "app_getGuestLeaderboard":
                    return Reply.Ok("Leaderboard fetched.", new
                    {
                        topPlayers = Ranked().Take(10).Select(u => new { userName = u.Name, rankedValue = u.Wins }).ToList(),
                    });
                case "app_getGiftData":
                    return Reply.Ok("Gift Data fetched.", new
                    {
                        giftDetails = GiftNames.Select(g => new { gift_name = g, gift_counter = user.Gifts[g] }).ToList(),
                    });
                case "app_updateGiftCounter": return UpdateGift(req, user);
                case "app_updateMulGiftCounter": return UpdateGifts(req, user);
                case "get_app_version": return AppVersion(req);
                default: throw new InvalidOperationException("unhandled endpoint " + endpoint);
            }
        }
    }

    Reply Register(JsonElement req)
    {
        string name = Str(req, "UserName"), password = Str(req, "Password");
        if (string.IsNullOrWhiteSpace(name) || string.IsNullOrEmpty(password))
            return Reply.Error("UserName and Password are required.");
        if (FindByNameOrEmail(name) != null)
            return Reply.Error($"The user name {name} is already taken.");

        byte[] salt = RandomNumberGenerator.GetBytes(16);
        var user = new User
        {
            Id = (nextId++).ToString(CultureInfo.InvariantCulture),
            Name = name,
            Email = EmailPattern.IsMatch(name) ? name : "",
            Salt = Convert.ToBase64String(salt),
            PasswordHash = Hash(salt, password),
            Coins = 1000,
            Gems = 1000,
            Gifts = GiftNames.ToDictionary(g => g, g => 0),
        };
        users.Add(user);
        Save();
        return Reply.Ok("Registration successful.");
    }

    Reply Login(JsonElement req)
    {
        string name = Str(req, "UserName"), password = Str(req, "Password");
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password))
            return Reply.Error("UserName and Password are required.");
        var user = FindByNameOrEmail(name);
        if (user == null || !CryptographicOperations.FixedTimeEquals(
                Convert.FromBase64String(user.PasswordHash),
                Convert.FromBase64String(Hash(Convert.FromBase64String(user.Salt), password))))
            return Reply.Error("Invalid username or password.");
        if (sessions.ContainsValue(user.Id))
            return Reply.Error($"{user.Name} is already logged-in in another device.");

        string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
        sessions[token] = user.Id;
        return Reply.Ok("Login successful.", new { userName = user.Name, userId = user.Id, emailId = user.Email, accessToken = token });
    }

    Reply LogoutDevices(JsonElement req)
    {
        var user = FindByNameOrEmail(Str(req, "UserNameOrEmail"));
        if (user == null) return Reply.Error("Unknown user.");
        foreach (string t in sessions.Where(s => s.Value == user.Id).Select(s => s.Key).ToList())
            sessions.Remove(t);
        return Reply.Ok("Logged out from all other devices.");
    }

    Reply UpdateProfile(JsonElement req, User user)
    {
        if (!TryInt(req, "Coins", out int coins) || !TryInt(req, "Gems", out int gems) ||
            !TryInt(req, "Wins", out int wins) || !TryInt(req, "Lose", out int lose))
            return Reply.Error("Coins, Gems, Wins and Lose must be whole numbers.");
        user.Coins = coins; user.Gems = gems; user.Wins = wins; user.Lose = lose;
        Save();
        return Reply.Ok("Profile saved.");
    }

    Reply UpdateGift(JsonElement req, User user)
    {
        string gift = Str(req, "GiftType");
        if (gift == null || !user.Gifts.ContainsKey(gift)) return Reply.Error($"Unknown gift '{gift}'.");
        if (!TryInt(req, "GiftCounter", out int counter)) return Reply.Error("GiftCounter must be a whole number.");
        user.Gifts[gift] = counter;
        Save();
        return Reply.Ok("Gift details updates.");
    }

    Reply UpdateGifts(JsonElement req, User user)
    {
        if (!TryProp(req, "giftDetails", out var list) || list.ValueKind != JsonValueKind.Array)
            return Reply.Error("giftDetails must be an array of {GiftName, GiftCounter}.");
        var changes = new List<(string gift, int counter)>();
        foreach (var item in list.EnumerateArray())
        {
            if (item.ValueKind != JsonValueKind.Object) return Reply.Error("giftDetails must be an array of {GiftName, GiftCounter}.");
            string gift = Str(item, "GiftName");
            if (gift == null || !user.Gifts.ContainsKey(gift)) return Reply.Error($"Unknown gift '{gift}'.");
            if (!TryInt(item, "GiftCounter", out int counter)) return Reply.Error($"GiftCounter of {gift} must be a whole number.");
            changes.Add((gift, counter));
        }
        foreach (var (gift, counter) in changes) user.Gifts[gift] = counter;
        Save();
        return Reply.Ok("All Gift details are updated.");
    }

    Reply AppVersion(JsonElement req)
    {
        string type = Str(req, "deviceType");
        string known = type == null ? null : versions.Keys.FirstOrDefault(k => k.Equals(type, StringComparison.OrdinalIgnoreCase));
        if (known == null) return Reply.Error($"Unknown deviceType '{type}'.");
        return Reply.Ok("App version fetched.", new { deviceType = known, version = versions[known] });
    }

    // Leaderboard order: wins desc, coins desc, then name.
    List<User> Ranked() => users
        .OrderByDescending(u => u.Wins).ThenByDescending(u => u.Coins)
        .ThenBy(u => u.Name, StringComparer.OrdinalIgnoreCase).ThenBy(u => u.Name, StringComparer.Ordinal)
        .ToList();

    User FindByNameOrEmail(string nameOrEmail)
    {
        if (string.IsNullOrEmpty(nameOrEmail)) return null;
        return users.FirstOrDefault(u => u.Name.Equals(nameOrEmail, StringComparison.OrdinalIgnoreCase) ||
                                         (u.Email != "" && u.Email.Equals(nameOrEmail, StringComparison.OrdinalIgnoreCase)));
    }

    static string Hash(byte[] salt, string password) =>
        Convert.ToBase64String(SHA256.HashData(salt.Concat(Encoding.UTF8.GetBytes(password)).ToArray()));

    void Save()
    {
        if (dataFile == null) return;
        string tmp = dataFile + ".tmp";
        File.WriteAllText(tmp, JsonSerializer.Serialize(new SavedState { NextId = nextId, Users = users },
            new JsonSerializerOptions { WriteIndented = true }));
        File.Move(tmp, dataFile, overwrite: true);
    }

    // Property lookup ignores case, as Newtonsoft does when the real server's clients deserialize.
    static bool TryProp(JsonElement obj, string name, out JsonElement value)
    {
        foreach (var p in obj.EnumerateObject())
            if (p.Name.Equals(name, StringComparison.OrdinalIgnoreCase)) { value = p.Value; return true; }
        value = default;
        return false;
    }

    static string Str(JsonElement obj, string name)
    {
        if (!TryProp(obj, name, out var v)) return null;
        return v.ValueKind switch
        {
            JsonValueKind.String => v.GetString(),
            JsonValueKind.Number => v.GetRawText(),
            _ => null,
        };
    }

    // Accepts a number or a string holding a whole number (the game sends stats as strings).
    static bool TryInt(JsonElement obj, string name, out int value)
    {
        value = 0;
        if (!TryProp(obj, name, out var v)) return false;
        if (v.ValueKind == JsonValueKind.Number) return v.TryGetInt32(out value);
        return v.ValueKind == JsonValueKind.String &&
               int.TryParse(v.GetString()?.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value);
    }
}
