/*
 * The start: does the engine's part of running the game. It builds the Main (or LevelPicker)
 * scene, runs its frames and reads one command a line from standard input until its end or quit.
 */
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    // points the engine at the data, the screen and the server; shared with the tests
    public static void Setup(string dataDir, string serverUrl, int width = 1080, int height = 1920)
    {
        Directory.CreateDirectory(dataDir);
        EngineLoop.persistentDataPath = dataDir;
        EngineLoop.dataPath = AssetsFolder();
        Screen.SetResolution(width, height, true);
        LayerMask.SetLayers(SceneBuilder.layers);
        GameGlobals.server_url = serverUrl;
        EngineLoop.loadScene = SceneBuilder.Build;
    }

    static string AssetsFolder()
    {
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent) {
            if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "StreamingAssets"))) {
                return Path.Combine(dir.FullName, "Assets");
            }
        }
        throw new DirectoryNotFoundException("Assets folder not found above " + AppContext.BaseDirectory);
    }

    public static int Main(string[] args)
    {
        string scene = "Main";
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".digging-game");
        string server = "http://127.0.0.1:8080/scripts002/";
        string[] screen = { "1080", "1920" };
        int fps = 60;
        for (int i = 0; i + 1 < args.Length; i += 2) {
            switch (args[i]) {
                case "--scene": scene = args[i + 1]; break;
                case "--data": data = args[i + 1]; break;
                case "--server": server = args[i + 1]; break;
                case "--screen": screen = args[i + 1].Split('x'); break;
                case "--fps": fps = int.Parse(args[i + 1]); break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }
        Setup(data, server, int.Parse(screen[0]), int.Parse(screen[1]));
        bool quit = false;
        EngineLoop.quit = () => quit = true;
        HostCommands commands = new HostCommands(fps);
        SceneBuilder.Build(scene);
        commands.Frames(1);
        string line;
        while (!quit && (line = Console.ReadLine()) != null && line.Trim() != "quit") {
            try {
                Console.Write(commands.Run(line));
            } catch (Exception e) {
                // a script's exception is logged and the game goes on, as in the engine
                Debug.LogError((e.InnerException ?? e).ToString());
            }
        }
        return 0;
    }
}
