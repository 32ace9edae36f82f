// The game server's stand-in as a console program: [PORT] [DATA_DIR], 8080 and stubs/server/data when left out.
using System;
using System.Threading;

static class Program
{
    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        string dataDir = args.Length > 1 ? args[1] : GameServer.DefaultDataDir();
        var server = new GameServer(port, dataDir);
        server.Start();
        Console.WriteLine($"Server stand-in on http://127.0.0.1:{port}/ answering from {dataDir}");
        var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
        stop.Wait();
        server.Stop();
    }
}
