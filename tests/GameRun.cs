using System.Diagnostics;
using System.Text.Json.Nodes;

/// <summary>
/// Runs the built game as a process with a list of console commands, with its own data folder and its own
/// server stand-in on a free port, as ./play does.
/// </summary>
public sealed class GameRun : IDisposable
{
    public string DataPath { get; } = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    public string BaseUrl { get; }
    readonly Process _server;
    static readonly HttpClient Http = new HttpClient();
    readonly System.Text.StringBuilder _log = new System.Text.StringBuilder();

    /// <summary>The server stand-in's output so far: one line a request.</summary>
    public string ServerLog { get { lock (_log) return _log.ToString(); } }

    /// <summary>Where the game server's host goes (null: the server stand-in); the sign-in hosts stay on the stand-in.</summary>
    public string GameServer { get; set; }

    public GameRun()
    {
        Directory.CreateDirectory(DataPath);
        _server = Start("Server.dll", $"0 \"{DataPath}\"", null);
        var listening = new TaskCompletionSource<string>();
        _server.OutputDataReceived += (_, e) =>
        {
            if (e.Data == null) return;
            if (e.Data.StartsWith("listening on ")) listening.TrySetResult(e.Data.Split(' ')[2]);
            else lock (_log) _log.AppendLine(e.Data);
        };
        _server.BeginOutputReadLine();
        if (!listening.Task.Wait(30000)) { _server.Kill(true); Assert.Fail("the server stand-in did not start"); }
        BaseUrl = listening.Task.Result;
    }

    static Process Start(string dll, string args, Action<ProcessStartInfo> configure)
    {
        var psi = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, dll)}\" {args}")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        configure?.Invoke(psi);
        return Process.Start(psi);
    }

    /// <summary>Runs the game on SCENE (null: the first scene) with the commands, one a line; returns what it printed.</summary>
    public string Play(string scene, params string[] commands)
    {
        using var game = Start("Game.dll", scene ?? "", psi =>
        {
            psi.Environment["UNITY_DATA_PATH"] = DataPath;
            psi.Environment["UNITY_HOST_MAP"] = $"identitytoolkit.googleapis.com={BaseUrl} securetoken.googleapis.com={BaseUrl} game-server.local={GameServer ?? BaseUrl}";
        });
        var stderr = game.StandardError.ReadToEndAsync();
        game.StandardInput.Write(string.Join("\n", commands) + "\n");
        game.StandardInput.Close();
        var output = game.StandardOutput.ReadToEnd();
        Assert.True(game.WaitForExit(60000), "the game did not end");
        return output + stderr.Result;
    }

    /// <summary>Like Play, but runs `between` (a change on the server, say) once the game has run the first commands, then the rest.</summary>
    public string Play(string scene, string[] first, Action between, params string[] rest)
    {
        using var game = Start("Game.dll", scene ?? "", psi =>
        {
            psi.Environment["UNITY_DATA_PATH"] = DataPath;
            psi.Environment["UNITY_HOST_MAP"] = $"identitytoolkit.googleapis.com={BaseUrl} securetoken.googleapis.com={BaseUrl} game-server.local={GameServer ?? BaseUrl}";
        });
        var stderr = game.StandardError.ReadToEndAsync();
        var output = new System.Text.StringBuilder();
        int screens = 0, wanted = first.Count(c => c == "show") + 1;
        var ran = new ManualResetEventSlim();
        game.OutputDataReceived += (_, e) =>
        {
            if (e.Data == null) return;
            lock (output) output.AppendLine(e.Data);
            if (e.Data == "---" && ++screens == wanted) ran.Set(); // the end of the screen that `show` prints after the first commands
        };
        game.BeginOutputReadLine();
        game.StandardInput.Write(string.Join("\n", first.Append("show")) + "\n");
        game.StandardInput.Flush();
        Assert.True(ran.Wait(60000), "the game did not run the first commands");
        between();
        game.StandardInput.Write(string.Join("\n", rest) + "\n");
        game.StandardInput.Close();
        Assert.True(game.WaitForExit(60000), "the game did not end");
        game.WaitForExit();
        lock (output) return output.ToString() + stderr.Result;
    }

    /// <summary>Plays SCENE as ./play opens it, by the user ana@example.com who signed in before (the tokens that the login
    /// scene leaves are stored).</summary>
    public string PlaySignedIn(string scene, params string[] commands)
    {
        AddUser("ana@example.com", "secreto1");
        File.WriteAllText(Path.Combine(DataPath, "PlayerPrefs.json"), new JsonObject { ["BearerToken"] = SignIn("ana@example.com", "secreto1") }.ToJsonString());
        return Play(scene, commands);
    }

    /// <summary>Level 1 pauses under its instructions panel two seconds after it starts: these commands let it come and close it.</summary>
    public static readonly string[] CloseInstructions = { "wait 2.1", "click CloseInstructionsButton" };

    /// <summary>Sends one request to the server stand-in as the game would.</summary>
    public JsonNode Send(string method, string path, string json = null, string token = null)
    {
        var req = new HttpRequestMessage(new HttpMethod(method), BaseUrl + path);
        if (json != null) req.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
        if (token != null) req.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
        var text = Http.Send(req).Content.ReadAsStringAsync().Result;
        return JsonNode.Parse(text);
    }

    /// <summary>Registers a user on the server stand-in, as the register scene does.</summary>
    public void AddUser(string email, string password) =>
        Send("POST", "/register", $"{{\"child_email\":\"{email}\",\"password\":\"{password}\"}}");

    /// <summary>Signs in on the server stand-in and returns the id token.</summary>
    public string SignIn(string email, string password) =>
        (string)Send("POST", "/v1/accounts:signInWithPassword?key=k", $"{{\"email\":\"{email}\",\"password\":\"{password}\",\"returnSecureToken\":true}}")["idToken"];

    public JsonObject State => (JsonObject)Send("GET", "/debug/state");

    /// <summary>The screens that `show` printed, in order.</summary>
    public static string[] Screens(string output) =>
        output.Split("--- screen").Skip(1).Select(s => s.Substring(0, s.IndexOf("\n---\n", StringComparison.Ordinal) + 1)).ToArray();

    public void Dispose()
    {
        try { _server.Kill(true); _server.WaitForExit(5000); } catch { }
        try { Directory.Delete(DataPath, true); } catch { }
    }
}
