using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using GameServer;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Joins the game as the player does: one server stand-in for the test run (free port, its patch files on port 80 of
// a loopback address of its own), and per test a fresh device (prefs folder) with the player's scenes.
public static class Harness
{
    public static readonly string Data = Path.GetFullPath(Path.Combine(Folder(), "../../data"));
    static ServerHost server;

    public static ServerHost Server
    {
        get
        {
            if (server == null)
            {
                Environment.SetEnvironmentVariable("GAME_DATA", Data);
                string patchHost = "127.0." + System.Random.Shared.Next(1, 250) + "." + System.Random.Shared.Next(2, 250);
                server = ServerHost.Start(new Settings { Port = 0, PatchPort = 80, PatchHost = patchHost, DataDir = Data, StartScenario = 0 });
                HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + server.Port);
            }
            return server;
        }
    }

    // A new device: empty prefs folder, empty world, the player's scene loader.
    public static string NewDevice()
    {
        _ = Server;
        string prefs = Directory.CreateTempSubdirectory("game-prefs").FullName;
        Environment.SetEnvironmentVariable("GAME_PREFS", prefs);
        EngineHost.Reset();
        EngineHost.RealTimeFrames = true;
        EngineHost.LoadLevelHandler = Scenes.Load;
        return prefs;
    }

    public static void Until(Func<bool> done, int maxFrames = 3000)
    {
        Assert.True(EngineHost.RunUntil(done, maxFrames), "not reached within " + maxFrames + " frames");
    }

    public static void Send(string path, string method, object argument = null)
    {
        GameObject target = EngineHost.Find(path);
        Assert.True(target != null, "no object " + path);
        if (argument == null)
            target.SendMessage(method);
        else
            target.SendMessage(method, argument);
    }

    static string Folder([CallerFilePath] string file = "") => Path.GetDirectoryName(file);
}
