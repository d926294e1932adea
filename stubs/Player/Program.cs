// Stand-in for the Unity player: loads the first scene (or one sample screen), runs frames, and takes the
// player's input as lines on standard input.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
    static readonly BlockingCollection<string> input = new BlockingCollection<string>();
    static readonly LogWatch log = new LogWatch(Console.Out);

    // Settings: GAME_SERVER (server stand-in address, e.g. http://127.0.0.1:8080), GAME_DATA, GAME_PREFS (read by the
    // engine stand-in), GAME_FRAMES (frame limit, 0 = none). Argument: --screen <ClassName> starts a sample screen.
    public static int Main(string[] args)
    {
        Console.SetOut(log);
        string server = Environment.GetEnvironmentVariable("GAME_SERVER");
        if (!string.IsNullOrEmpty(server))
            HttpClient.DefaultProxy = new WebProxy(server);
        int.TryParse(Environment.GetEnvironmentVariable("GAME_FRAMES"), out int frameLimit);

        EngineHost.RealTimeFrames = true;
        EngineHost.LoadLevelHandler = Scenes.Load;
        int screen = Array.IndexOf(args, "--screen");
        MonoBehaviour gui = null;
        if (screen >= 0 && screen + 1 < args.Length)
            gui = StartScreen(args[screen + 1]);
        else
            Scenes.Load("CiScene");

        new Thread(() => { string line; while ((line = Console.In.ReadLine()) != null) input.Add(line); input.CompleteAdding(); })
            { IsBackground = true }.Start();

        int waitFrames = 0;
        string waitText = null;
        for (int frame = 0; frameLimit <= 0 || frame < frameLimit; frame++)
        {
            if (EngineHost.QuitRequested)
                break;
            if (waitText != null && (log.Seen(waitText) || waitFrames-- <= 0))
                waitText = null;
            else if (waitText == null && waitFrames > 0)
                waitFrames--;
            while (waitText == null && waitFrames <= 0 && input.TryTake(out string line))
                Command(line.Trim(), ref waitFrames, ref waitText);
            if (gui != null && gui)
                gui.SendMessage("OnGUI", SendMessageOptions.DontRequireReceiver);
            EngineHost.Frame();
        }
        return 0;
    }

    static MonoBehaviour StartScreen(string name)
    {
        Type type = typeof(ClientManager).Assembly.GetTypes().First(t => t.Name == name || t.FullName == name);
        return (MonoBehaviour)EngineHost.CreateSceneObject(type.Name, type).GetComponent(type);
    }

    // send <object path> <method> [argument] | key <KeyCode> | press <button label> | wait <frames>
    // | waitfor <log text> [frames] | tree | quit
    static void Command(string line, ref int waitFrames, ref string waitText)
    {
        string[] part = line.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        if (part.Length == 0 || part[0].StartsWith("#"))
            return;
        Console.WriteLine("> " + line);
        switch (part[0])
        {
            case "send":
                GameObject target = part.Length > 2 ? EngineHost.Find(part[1]) : null;
                if (target == null)
                    Console.WriteLine("no object " + (part.Length > 1 ? part[1] : ""));
                else if (part.Length > 3)
                    target.SendMessage(part[2], Argument(part[3]), SendMessageOptions.DontRequireReceiver);
                else
                    target.SendMessage(part[2], SendMessageOptions.DontRequireReceiver);
                break;
            case "key":
                EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), part[1]));
                break;
            case "press":
                EngineHost.PressButton(line.Substring(6));
                break;
            case "wait":
                waitFrames = int.Parse(part[1]);
                break;
            case "waitfor":
                log.Clear();
                waitText = part[1];
                waitFrames = part.Length > 2 ? int.Parse(part[2]) : 3600;
                break;
            case "tree":
                foreach (GameObject root in EngineHost.AllRootObjects())
                    Tree(root.transform, root.name);
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Console.WriteLine("unknown command " + part[0]);
                break;
        }
    }

    static object Argument(string text)
    {
        if (int.TryParse(text, out int i)) return i;
        if (bool.TryParse(text, out bool b)) return b;
        return text;
    }

    static void Tree(Transform node, string path)
    {
        if (!node.gameObject.activeInHierarchy)
            return;
        Console.WriteLine(path + "  [" + string.Join(", ", node.GetComponents<Component>().Select(c => c.GetType().Name)) + "]");
        foreach (Transform child in node)
            Tree(child, path + "/" + child.name);
    }

    // Console writer that remembers the lines printed since the last check, for "waitfor".
    sealed class LogWatch : TextWriter
    {
        readonly TextWriter output;
        readonly System.Text.StringBuilder recent = new System.Text.StringBuilder();
        public LogWatch(TextWriter output) { this.output = output; }
        public override System.Text.Encoding Encoding => output.Encoding;
        public override void Write(char value) { lock (recent) recent.Append(value); output.Write(value); }
        public override void Write(string value) { lock (recent) recent.Append(value); output.Write(value); }
        public override void WriteLine(string value) { Write(value + "\n"); }
        public void Clear() { lock (recent) recent.Clear(); }
        public bool Seen(string text)
        {
            lock (recent)
            {
                bool seen = recent.ToString().Contains(text);
                if (seen) recent.Clear();
                return seen;
            }
        }
    }
}
