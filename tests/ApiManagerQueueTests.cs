/*
 * Checks what ApiManager's offline queue sends to the GameRun server. The first test builds the
 * manager in this process, points its hosts at the server through environment variables and steps
 * frames by hand; the second seeds the saved preferences with a queued request and lets a run send
 * it. Together they cover send order, the queue kept under RequestQueueOffline until delivery, and
 * one token refresh after a 401.
 */
using UnityEngine;

/// <summary>ApiManager's queue, run in this process through the player's frames against the server stand-in.</summary>
public class ApiManagerQueueTests
{
    [Fact]
    public void RequestsGoOutInOrderStayStoredUntilDeliveredAndA401RefreshesOnce()
    {
        using var run = new GameRun();
        run.AddUser("ana@example.com", "secreto1");
        var refresh = (string)run.Send("POST", "/v1/accounts:signInWithPassword?key=k", "{\"email\":\"ana@example.com\",\"password\":\"secreto1\"}")["refreshToken"];
        System.Environment.SetEnvironmentVariable("UNITY_DATA_PATH", run.DataPath);
        System.Environment.SetEnvironmentVariable("UNITY_HOST_MAP", $"securetoken.googleapis.com={run.BaseUrl} game-server.local={run.BaseUrl}");
        var enviroment = Player.Asset<EnviromentSO>();
        SceneFile.Set(enviroment, "serverUrl", "http://game-server.local");

        var api = new GameObject("ApiManager").AddComponent<ApiManager>();
        api.enviroment = enviroment;
        // The bearer token is unknown to the server, so the first request gets 401 and only the
        // valid refresh token can recover it.
        api.SaveBearerToken("a-token-the-server-never-issued", refresh);
        var delivered = new List<string>();
        api.PostRequest("transactions", "{\"n\":1}", _ => delivered.Add("transactions"));
        api.PostRequest("articles", "{\"n\":2}", _ => delivered.Add("articles"));
        Assert.Contains("articles", PlayerPrefs.GetString("RequestQueueOffline"));

        // Pumps at most 30 frames and stops as soon as both callbacks have run.
        for (int i = 0; i < 30 && delivered.Count < 2; i++) Player.Frame();

        Assert.Equal(new[] { "transactions", "articles" }, delivered);
        // the server's lines reach the log through its output, a little after the replies
        SpinWait.SpinUntil(() => run.ServerLog.Contains("POST /articles"), 5000);
        // The log's first two lines are skipped; the remaining four must match exactly, so a
        // second refresh or an extra retry fails the test.
        var requests = run.ServerLog.Split('\n', StringSplitOptions.RemoveEmptyEntries).Skip(2);
        Assert.Equal(new[] { "POST /transactions -> 401", "POST /v1/token -> 200", "POST /transactions -> 200", "POST /articles -> 200" }, requests);
        Assert.DoesNotContain("articles", PlayerPrefs.GetString("RequestQueueOffline"));
    }

    [Fact]
    public void RequestsStoredByAnEarlierRunGoOutAtTheNextStart()
    {
        using var run = new GameRun();
        run.AddUser("ana@example.com", "secreto1");
        File.WriteAllText(Path.Combine(run.DataPath, "PlayerPrefs.json"), new System.Text.Json.Nodes.JsonObject
        {
            ["BearerToken"] = run.SignIn("ana@example.com", "secreto1"),
            ["RequestQueueOffline"] = "{\"Requests\":[{\"Method\":\"POST\",\"Endpoint\":\"transactions\",\"JsonData\":\"{\\\"n\\\":1}\",\"IsEpCandidate\":false}]}",
        }.ToJsonString());
        run.Play(null, "wait 0.5");
        Assert.Single(run.State["records"].AsObject().Single().Value["transactions"].AsArray());
    }
}
