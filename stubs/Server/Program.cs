// Stand-in for the game's web server and Firebase Authentication's REST calls (local development only).
using System.Net;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

if (args.Length < 2 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("usage: Server <port> <dataFolder>");
    return 2;
}
var store = new Store(args[1]);
var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
var app = builder.Build();
app.Run(store.Handle);
await app.StartAsync();
string address = app.Services.GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>()
    .Features.Get<IServerAddressesFeature>().Addresses.First().Replace("localhost", "127.0.0.1");
Store.Print($"listening on {address.TrimEnd('/')}");
await app.WaitForShutdownAsync();
return 0;

/// <summary>All state (users, tokens, saves, records) lives in one JSON file, rewritten after every change.</summary>
class Store
{
    static readonly JsonSerializerOptions Compact = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly JsonSerializerOptions Indented = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = true };
    static readonly object ConsoleLock = new();
    readonly object gate = new();
    readonly string file;
    readonly JsonObject state;
    string query; // the current request's query string, kept with the record it makes

    public Store(string folder)
    {
        Directory.CreateDirectory(folder);
        file = Path.Combine(folder, "server.json");
        state = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) as JsonObject ?? new JsonObject() : new JsonObject();
        foreach (var key in new[] { "users", "idTokens", "refreshTokens", "saves", "records" })
            if (state[key] is not JsonObject) state[key] = new JsonObject();
    }

    JsonObject Users => (JsonObject)state["users"];
    JsonObject IdTokens => (JsonObject)state["idTokens"];
    JsonObject RefreshTokens => (JsonObject)state["refreshTokens"];
    JsonObject Saves => (JsonObject)state["saves"];
    JsonObject Records => (JsonObject)state["records"];

    public static void Print(string line)
    {
        lock (ConsoleLock) { Console.Out.WriteLine(line); Console.Out.Flush(); }
    }

    public async Task Handle(HttpContext ctx)
    {
        var req = ctx.Request;
        string body = await new StreamReader(req.Body).ReadToEndAsync();
        string path = req.Path.HasValue ? req.Path.Value : "/"; // already percent-decoded by Kestrel
        string auth = req.Headers.Authorization.ToString();
        string bearer = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth.Substring(7).Trim() : null;
        int status; JsonNode reply;
        lock (gate)
        {
            query = req.QueryString.Value;
            try { (status, reply) = Route(req.Method.ToUpperInvariant(), path, body, bearer, req.ContentType); }
            catch (Exception e) { (status, reply) = (500, Msg("SERVER_ERROR: " + e.Message)); }
        }
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/json";
        await ctx.Response.WriteAsync(reply == null ? "null" : reply.ToJsonString(Compact));
        Print($"{req.Method} {path} -> {status}");
    }

    (int, JsonNode) Route(string method, string path, string body, string bearer, string contentType)
    {
        // Routes match on method and path alone. The query string, where Firebase's REST API
        // expects its key parameter, is never checked, so calls without a key are served here.
        switch (method, path)
        {
            case ("POST", "/v1/accounts:signInWithPassword"): return SignIn(ParseObject(body));
            case ("POST", "/v1/accounts:sendOobCode"): return SendOobCode(ParseObject(body));
            case ("POST", "/v1/token"): return Refresh(body, contentType);
            case ("POST", "/register"): return Register(body);
            case ("GET", "/calendar"): return (200, Calendar());
            case ("GET", "/departments"): return (200, Departments());
            case ("GET", "/debug/state"): return (200, state.DeepClone());
        }
        string uid = bearer != null && IdTokens[bearer] is JsonNode n ? (string)n : null;
        if (uid != null && Users[uid] == null) uid = null;
        bool gameRoute = method is "GET" or "POST" or "DELETE" && path.Length > 1
            && (method != "GET" || path == "/save" || path.StartsWith("/records/"));
        if (!gameRoute) return (404, Msg("NOT_FOUND"));
        if (uid == null) return (401, Msg("UNAUTHORIZED"));
        string name = path.Substring(1);
        switch (method, path)
        {
            case ("DELETE", "/user/delete"):
                DeleteUser(uid);
                return (200, Msg("User deleted"));
            case ("GET", "/save"):
                return (200, new JsonObject { ["save"] = Saves[uid]?.DeepClone() });
            case ("POST", "/save"):
                StoreSave(uid, ParseObject(body) ?? new JsonObject());
                return (200, Msg("Save stored"));
        }
        if (method == "GET")
        {
            var list = Records[uid]?[path.Substring("/records/".Length)];
            return (200, list?.DeepClone() ?? new JsonArray());
        }
        if (Records[uid] is not JsonObject mine) Records[uid] = mine = new JsonObject();
        if (mine[name] is not JsonArray records) mine[name] = records = new JsonArray();
        var entry = new JsonObject { ["body"] = ParseAny(body), ["at"] = Now() };
        if (method == "DELETE") entry["method"] = "DELETE";
        if (!string.IsNullOrEmpty(query)) entry["query"] = query;
        records.Add(entry);
        Save();
        return (200, Msg("ok"));
    }

    (int, JsonNode) SignIn(JsonObject body)
    {
        string email = Norm((string)body?["email"]), password = (string)body?["password"];
        if (email == "") return FirebaseError("INVALID_EMAIL");
        if (string.IsNullOrEmpty(password)) return FirebaseError("MISSING_PASSWORD");
        string uid = FindUser(email);
        if (uid == null) return FirebaseError("EMAIL_NOT_FOUND");
        if ((string)Users[uid]["password"] != password) return FirebaseError("INVALID_PASSWORD");
        // Tokens are random base64url strings that stay valid until their user is deleted, unlike
        // Firebase ID tokens, which are signed JWTs that expire. The "3600" sent as expiresIn is
        // never enforced.
        string idToken = NewToken(), refreshToken = NewToken();
        IdTokens[idToken] = uid;
        RefreshTokens[refreshToken] = uid;
        Save();
        return (200, new JsonObject
        {
            ["kind"] = "identitytoolkit#VerifyPasswordResponse", ["localId"] = uid, ["email"] = (string)Users[uid]["email"],
            ["displayName"] = "", ["idToken"] = idToken, ["registered"] = true, ["refreshToken"] = refreshToken, ["expiresIn"] = "3600",
        });
    }

    (int, JsonNode) SendOobCode(JsonObject body)
    {
        // Only checks that the email belongs to a registered user. No requestType is read and no
        // email is sent, whereas Firebase requires requestType and mails the code.
        string email = Norm((string)body?["email"]);
        if (email == "") return FirebaseError("MISSING_EMAIL");
        if (FindUser(email) == null) return FirebaseError("EMAIL_NOT_FOUND");
        return (200, new JsonObject { ["kind"] = "identitytoolkit#GetOobConfirmationCodeResponse", ["email"] = email });
    }

    (int, JsonNode) Refresh(string body, string contentType)
    {
        string token = null, grant = null;
        if (contentType != null && contentType.Contains("json"))
        {
            var o = ParseObject(body);
            (token, grant) = ((string)o?["refresh_token"], (string)o?["grant_type"]);
        }
        else
        {
            var form = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(body ?? "");
            if (form.TryGetValue("refresh_token", out var t)) token = t.ToString();
            if (form.TryGetValue("grant_type", out var g)) grant = g.ToString();
        }
        if (string.IsNullOrEmpty(token)) return FirebaseError("MISSING_REFRESH_TOKEN");
        // A missing grant_type is accepted here, whereas Firebase's token endpoint requires
        // grant_type=refresh_token.
        if (grant != null && grant != "refresh_token") return FirebaseError("INVALID_GRANT_TYPE");
        string uid = RefreshTokens[token] is JsonNode n ? (string)n : null;
        if (uid == null || Users[uid] == null) return FirebaseError("INVALID_REFRESH_TOKEN");
        string idToken = NewToken(), refreshToken = NewToken();
        IdTokens[idToken] = uid;
        RefreshTokens[refreshToken] = uid;
        Save();
        return (200, new JsonObject
        {
            ["access_token"] = idToken, ["expires_in"] = "3600", ["token_type"] = "Bearer", ["refresh_token"] = refreshToken,
            ["id_token"] = idToken, ["user_id"] = uid, ["project_id"] = "local",
        });
    }

    // The game posts User, UserOlder or UserBasicInfo (JsonUtility, snake_case): the sign-in email is
    // child_email (parent_email only as a fallback); a plain "email" field is accepted too.
    (int, JsonNode) Register(string body)
    {
        var profile = ParseObject(body);
        if (profile == null) return (400, Msg("MISSING_FIELDS"));
        string email = new[] { "email", "child_email", "parent_email" }
            .Select(k => profile[k] is JsonValue v && v.TryGetValue(out string s) ? Norm(s) : "")
            .FirstOrDefault(s => s != "") ?? "";
        string password = profile["password"] is JsonValue p && p.TryGetValue(out string ps) ? ps : null;
        if (email == "" || string.IsNullOrEmpty(password)) return (400, Msg("MISSING_FIELDS"));
        if (FindUser(email) != null)
            return (409, new JsonObject { ["message"] = "USER_ALREADY_EXISTS", ["error"] = "USER_ALREADY_EXISTS" });
        string uid = Convert.ToHexString(RandomNumberGenerator.GetBytes(14)).ToLowerInvariant();
        Users[uid] = new JsonObject { ["email"] = email, ["password"] = password, ["createdAt"] = Now(), ["profile"] = profile };
        Save();
        return (201, Msg("User registered successfully"));
    }

    void StoreSave(string uid, JsonObject posted)
    {
        var old = Saves[uid] as JsonObject;
        var save = new JsonObject
        {
            ["created_at"] = (string)old?["created_at"] ?? Now(), ["updated_at"] = Now(), ["send_zoho"] = false,
            ["id"] = (string)old?["id"] ?? Guid.NewGuid().ToString(),
        };
        foreach (var (key, value) in posted)
            if (!save.ContainsKey(key)) save[key] = value?.DeepClone();
        Saves[uid] = save;
        Save();
    }

    void DeleteUser(string uid)
    {
        Users.Remove(uid);
        foreach (var tokens in new[] { IdTokens, RefreshTokens })
            foreach (var key in tokens.Where(kv => (string)kv.Value == uid).Select(kv => kv.Key).ToList())
                tokens.Remove(key);
        Saves.Remove(uid);
        Records.Remove(uid);
        Save();
    }

    static JsonObject Calendar()
    {
        string[] names = { "Enero", "Febrero", "Marzo", "Abril", "Mayo", "Junio", "Julio", "Agosto", "Septiembre", "Octubre", "Noviembre", "Diciembre" };
        int year = DateTime.Now.Year;
        return new JsonObject
        {
            ["days"] = new JsonArray(Enumerable.Range(1, 31).Select(d => (JsonNode)d.ToString()).ToArray()),
            ["months"] = new JsonArray(names.Select((n, i) => (JsonNode)new JsonObject { ["id"] = (i + 1).ToString(), ["title"] = n }).ToArray()),
            ["years"] = new JsonArray(Enumerable.Range(1940, year - 1940 + 1).Reverse().Select(y => (JsonNode)y.ToString()).ToArray()),
        };
    }

    // Shape of CityData (src/Datos.cs): {"data":[{"Departamento":{"name":..},"Name":..}, ...]}.
    static JsonObject Departments()
    {
        var departments = new (string, string[])[]
        {
            ("Antioquia", new[] { "Medellín", "Envigado", "Bello" }),
            ("Cundinamarca", new[] { "Bogotá", "Soacha", "Zipaquirá" }),
            ("Valle del Cauca", new[] { "Cali", "Palmira", "Buga" }),
            ("Atlántico", new[] { "Barranquilla", "Soledad" }),
        };
        var data = new JsonArray();
        foreach (var (dept, cities) in departments)
            foreach (var city in cities)
                data.Add(new JsonObject { ["Departamento"] = new JsonObject { ["name"] = dept }, ["Name"] = city });
        return new JsonObject { ["data"] = data };
    }

    string FindUser(string email) =>
        Users.Where(kv => (string)kv.Value?["email"] == email).Select(kv => kv.Key).FirstOrDefault();

    void Save()
    {
        string tmp = file + ".tmp";
        File.WriteAllText(tmp, state.ToJsonString(Indented));
        File.Move(tmp, file, true);
    }

    static (int, JsonNode) FirebaseError(string message) => (400, new JsonObject
    {
        ["error"] = new JsonObject
        {
            ["code"] = 400, ["message"] = message,
            ["errors"] = new JsonArray(new JsonObject { ["message"] = message, ["domain"] = "global", ["reason"] = "invalid" }),
        },
    });

    static JsonObject Msg(string message) => new() { ["message"] = message };
    static string Norm(string email) => (email ?? "").Trim().ToLowerInvariant();
    static string Now() => DateTime.UtcNow.ToString("o");
    static string NewToken() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    static JsonObject ParseObject(string body) => ParseAny(body) as JsonObject;

    static JsonNode ParseAny(string body)
    {
        if (string.IsNullOrWhiteSpace(body)) return null;
        try { return JsonNode.Parse(body); } catch (JsonException) { return JsonValue.Create(body); }
    }
}
