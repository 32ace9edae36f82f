// Stands in for the game's server: a request to any path ending in NAME.php is answered with the JSON
// object in DATA_DIR/NAME.json (or {"error":0,"status":0}), with the request's form fields it lacks added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

public record ServerRequest(string Name, Dictionary<string, string> Fields);

public class GameServer
{
    readonly HttpListener listener = new HttpListener();
    readonly string dataDir;
    readonly List<ServerRequest> requests = new List<ServerRequest>();

    public GameServer(int port, string dataDir)
    {
        this.dataDir = dataDir;
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
    }

    // The requests received so far, oldest first.
    public List<ServerRequest> Requests { get { lock (requests) return requests.ToList(); } }

    public void Start()
    {
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                Answer(ctx);
            }
        }) { IsBackground = true }.Start();
    }

    public void Stop() => listener.Close();

    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    // stubs/server/data of the repository that holds the running program.
    public static string DefaultDataDir()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (Directory.Exists(Path.Combine(d.FullName, "stubs", "server", "data")))
                return Path.Combine(d.FullName, "stubs", "server", "data");
        return Path.GetFullPath("data");
    }

    void Answer(HttpListenerContext ctx)
    {
        using var response = ctx.Response;
        string file = ctx.Request.Url.AbsolutePath.Split('/').Last();
        if (!file.EndsWith(".php"))
        {
            response.StatusCode = 404;
            return;
        }
        string name = file[..^4];
        var fields = ReadFields(ctx.Request);
        lock (requests) requests.Add(new ServerRequest(name, fields));
        Console.WriteLine(name + string.Concat(fields.Select(f => " " + f.Key + "=" + (f.Value.Length > 80 ? f.Value[..80] + "..." : f.Value))));

        string path = Path.Combine(dataDir, name + ".json");
        var answer = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject { ["error"] = 0, ["status"] = 0 };
        foreach (var f in fields)
            if (!answer.ContainsKey(f.Key))
                answer[f.Key] = f.Value;
        byte[] body = Encoding.UTF8.GetBytes(answer.ToJsonString());
        response.ContentType = "application/json; charset=utf-8";
        response.OutputStream.Write(body);
    }

    // Url-encoded fields, or multipart/form-data fields: text by value, files by their file name.
    static Dictionary<string, string> ReadFields(HttpListenerRequest request)
    {
        var fields = new Dictionary<string, string>();
        var body = new MemoryStream();
        request.InputStream.CopyTo(body);
        string type = request.ContentType ?? "";
        string text = Encoding.Latin1.GetString(body.ToArray());
        string Utf8(string s) => Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(s));
        var boundary = Regex.Match(type, "boundary=\"?([^\";]+)");
        if (type.StartsWith("multipart/form-data") && boundary.Success)
        {
            foreach (string part in text.Split("--" + boundary.Groups[1].Value))
            {
                int head = part.IndexOf("\r\n\r\n");
                var name = Regex.Match(head < 0 ? "" : part[..head], "\\bname=\"([^\"]*)\"");
                if (!name.Success)
                    continue;
                var fileName = Regex.Match(part[..head], "\\bfilename=\"([^\"]*)\"");
                string value = part[(head + 4)..];
                fields[Utf8(name.Groups[1].Value)] = fileName.Success ? Utf8(fileName.Groups[1].Value)
                    : Utf8(value.EndsWith("\r\n") ? value[..^2] : value);
            }
        }
        else if (type.StartsWith("application/x-www-form-urlencoded"))
        {
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                fields[WebUtility.UrlDecode(Utf8(kv[0]))] = kv.Length > 1 ? WebUtility.UrlDecode(Utf8(kv[1])) : "";
            }
        }
        return fields;
    }
}
