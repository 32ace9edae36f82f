using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DigIt;
using UnityEngine;
using Xunit;

// The tests share the engine's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the host joins it: a scene built by the host's builder in a fresh data folder,
// driven by the host's commands, against the server stand-in started in-process.
public sealed class TestGame : IDisposable
{
    public readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    public readonly HostCommands host = new HostCommands(60);
    public readonly GameServer server;

    // answers: the server's NAME.json files, as (NAME, JSON); serverData: a folder of them instead
    public TestGame(params (string name, string json)[] answers) : this(null, "Main", answers) { }

    public TestGame(string serverData, string scene = "Main", params (string name, string json)[] answers)
    {
        string answerDir = serverData ?? Path.Combine(data, "server");
        Directory.CreateDirectory(answerDir);
        foreach (var (name, json) in answers) {
            File.WriteAllText(Path.Combine(answerDir, name + ".json"), json);
        }
        int port = GameServer.FreePort();
        server = new GameServer(port, answerDir);
        server.Start();
        serverUrl = "http://127.0.0.1:" + port + "/scripts002/";
        EngineLoop.exceptions.Clear();
        Start(scene);
    }

    string serverUrl;

    // the app starts (again) on the same device; serverUrl: another server
    public void Start(string scene = "Main", string serverUrl = null)
    {
        EngineLoop.UnloadScene();
        ResetStatics();
        Program.Setup(Path.Combine(data, "device"), serverUrl ?? this.serverUrl);
        SceneBuilder.Build(scene);
        host.Frames(1);
    }

    // the game's static events outlive a scene, as they would in the engine: a new run starts without them
    static void ResetStatics()
    {
        IAPManager.OnConnectionSucceeded = null;
        IAPManager.OnPurchaseIAPSucceeded = null;
        IAPManager.OnPurchaseIAPFailed = null;
        RSPostServer.queue.Clear();
        Input.SetKey(KeyCode.LeftAlt, false);
    }

    public string Run(params string[] lines)
    {
        StringBuilder shown = new StringBuilder();
        foreach (string line in lines) {
            shown.Append(host.Run(line));
        }
        return shown.ToString();
    }

    public static GameManager Game => GameManager.instance;
    public static LocalDB DB => GameManager.instance.localDB;

    // the server's sign-in answer: player 42 with that admin level (1: beta tester, 2: admin) and level stats (id, unlocked, solved)
    public static (string, string) SignIn(int admin, params (int id, int unlocked, int solved)[] stats)
    {
        string rows = string.Join(",", stats.Select(s => $"{{\"level_id\":{s.id},\"unlocked\":{s.unlocked},\"solved\":{s.solved}}}"));
        return ("signin", $"{{\"error\":0,\"userinfo\":{{\"user_id\":\"42\",\"admin_level\":{admin},\"levelstats\":[{rows}]}}}}");
    }

    public List<ServerRequest> Posts(string name) => server.Requests.Where(r => r.Name == name).ToList();

    // world position to screen pixel, as the main camera sees it
    public static string Pixel(float x, float y)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f));
        return FormattableString.Invariant($"{p.x:0.#} {p.y:0.#}");
    }

    // the first active Text whose path ends with PATH
    public static string Label(string path)
    {
        return UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>()
            .First(t => HostCommands.PathOf(t.transform).EndsWith(path)).text;
    }

    // what the game prints while run runs: its log, the URLs it opens
    public static string Captured(Action run)
    {
        StringWriter log = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(log);
        try { run(); } finally { Console.SetOut(stdout); }
        return log.ToString();
    }

    public void Dispose()
    {
        EngineLoop.UnloadScene();
        server.Stop();
        ResetStatics();
        Directory.Delete(data, true);
        Assert.Empty(EngineLoop.exceptions);
    }
}
