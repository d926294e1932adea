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
        return Device(Directory.CreateTempSubdirectory("game-prefs").FullName);
    }

    // The device of a prefs folder, in an empty world with the player's scene loader.
    static string Device(string prefs)
    {
        Environment.SetEnvironmentVariable("GAME_PREFS", prefs);
        EngineHost.Reset();
        EngineHost.RealTimeFrames = true;
        EngineHost.LoadLevelHandler = Scenes.Load;
        return prefs;
    }

    // A new player on a new device: patch, terms, a guest account named name, sent on to the city. Returns the device's
    // prefs folder.
    public static string NewPlayer(string name)
    {
        string prefs = NewDevice();
        Scenes.Load("CiScene");
        Until(() => Shown("Manager/popupNewPatch"));
        Send("Manager/popupNewPatch", "OkButton");
        Until(() => Shown("Manager/firstScenario"));
        Send("Manager/firstScenario", "SkipScenario");
        Until(() => Application.loadedLevelName == "LoginScene" && Shown("Manager/accessTermsMenu"));
        foreach (string box in new[] { "checkboxAccessTerms", "checkboxPersonalInformation" })
            if (!EngineHost.Find("Manager/accessTermsMenu/" + box).GetComponent<UICheckbox>().isChecked)
                Send("Manager/accessTermsMenu/" + box, "OnClick");
        Send("Manager/accessTermsMenu", "OnAgreementCheck");
        Until(() => Shown("Manager/LoginManu") || Shown("Manager/initLoginMenu"));
        Send("Manager", "MakeGuest");
        Send("Manager/guestLoginConfirm", "Ok");
        Until(() => Shown(Expedition));
        EngineHost.Find(Expedition + "/expeditionName").GetComponent<UILabel>().text = name;
        Send(Expedition, "SetExpedition");
        return prefs;
    }

    // The same device starts again: no download, the login menu, its login sent.
    public static void Return(string prefs)
    {
        Device(prefs);
        Scenes.Load("CiScene");
        Until(() =>
        {
            if (Shown("Manager/firstScenario")) Send("Manager/firstScenario", "SkipScenario");
            return Application.loadedLevelName == "LoginScene" && Shown("Manager/LoginManu");
        });
        Send("Manager", "StartLogin");
    }

    const string Expedition = "UI Root (2D)/Camera/UIPopup/UIPopupExpedition(Clone)";

    static bool Shown(string path) { GameObject go = EngineHost.Find(path); return go != null && go.activeInHierarchy; }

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

    // A card or an equipment dragged from a list's row (path) and let go on a drop target, as the player's drop: the
    // target's handler (method) gets the row's item, from a row whose own press starts a drag only.
    public static void Drop(string row, string target, string method)
    {
        GameObject onto = EngineHost.Find(target);
        Assert.True(onto != null, "no object " + target);
        object item = Program.Dragged(EngineHost.Find(row));
        Assert.True(item != null, "no drag from " + row);
        onto.SendMessage(method, item);
    }

    public static bool Drags(string row) { return Program.Dragged(EngineHost.Find(row)) != null; }

    static string Folder([CallerFilePath] string file = "") => Path.GetDirectoryName(file);
}
