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
            {
                // The text was seen (or the frames ran out): the next line is taken at once.
                waitText = null;
                waitFrames = 0;
            }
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

    // send <object path> <method> [argument, @<object path> for an object] | type <object path> [text] | drop <card or equipment row path> <target path> <method>
    // | key <KeyCode> | press <button label> | wait <frames>
    // | tap [object path] | waitfor <log text> [frames] | tree | quit
    static void Command(string line, ref int waitFrames, ref string waitText)
    {
        string[] part = Words(line, 4);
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
            case "type":
                // What an NGUI input field does with the phone keyboard's text: it writes it into its label.
                GameObject field = part.Length > 1 ? EngineHost.Find(part[1]) : null;
                UILabel label = field != null ? field.GetComponent<UILabel>() : null;
                if (label == null)
                    Console.WriteLine("no label " + (part.Length > 1 ? part[1] : ""));
                else
                    label.text = part.Length > 2 ? Words(line, 3)[2] : "";
                break;
            case "tap":
                // A finger's tap: the mouse button goes down and up on the object named (on nothing without a path).
                GameObject tapped = part.Length > 1 ? EngineHost.Find(part[1]) : null;
                if (part.Length > 1 && tapped == null)
                    Console.WriteLine("no object " + part[1]);
                else
                    EngineHost.Tap(tapped);
                break;
            case "drop":
                // A card (or an equipment) dragged from a list's row and let go on a drop target: DragCardObject hands
                // the target the row's item (ItemData) through the drop handler named (SetCard, CardInsert, SetData,
                // SetSale), when the row's own press starts a drag (Dragged).
                GameObject row = part.Length > 3 ? EngineHost.Find(part[1]) : null;
                GameObject onto = part.Length > 3 ? EngineHost.Find(part[2]) : null;
                object item = Dragged(row);
                if (row == null || onto == null)
                    Console.WriteLine("no card or target " + line.Substring(5));
                else if (item == null)
                    Console.WriteLine("the row starts no drag " + part[1]);
                else
                    onto.SendMessage(part[3], item, SendMessageOptions.DontRequireReceiver);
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

    // The item a list row's own Press hands a drag on a long press, or null where it starts none: a ListItemCard row
    // only while isDrag and not chosen (selected), a ListItemEquipmentThumbnail row of the Select kind with an item and
    // not chosen; other rows (ListItemEquipment) have no drag. A hidden row is not pressed.
    public static object Dragged(GameObject row)
    {
        if (row == null || !row.activeInHierarchy)
            return null;
        MonoBehaviour[] parts = row.GetComponents<MonoBehaviour>();
        if (parts.OfType<ListItemCard>().FirstOrDefault() is ListItemCard card)
            return card.isDrag && !card.selected.activeSelf ? card.itemData?.variableData : null;
        if (parts.OfType<ListItemEquipmentThumbnail>().FirstOrDefault() is ListItemEquipmentThumbnail equipment)
        {
            object Field(string name) => typeof(ListItemEquipmentThumbnail).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(equipment);
            bool chosen = equipment.selected && equipment.selected.activeSelf;
            return ListItemEquipmentThumbnail.ObjectType.Select.Equals(Field("objectType")) && !chosen ? Field("itemData") : null;
        }
        return null;
    }

    // The line's words split on spaces, the last one taking the rest of the line; a word in double quotes may hold
    // spaces (object paths such as "UI Root (2D)/Camera/UIPopup").
    static string[] Words(string line, int count)
    {
        var words = new System.Collections.Generic.List<string>();
        int i = 0;
        while (i < line.Length)
        {
            if (line[i] == ' ') { i++; continue; }
            if (words.Count == count - 1) { words.Add(line.Substring(i).TrimEnd()); break; }
            int end = line[i] == '"' ? line.IndexOf('"', i + 1) : line.IndexOf(' ', i);
            if (end < 0) end = line.Length;
            words.Add(line[i] == '"' ? line.Substring(i + 1, end - i - 1) : line.Substring(i, end - i));
            i = end + 1;
        }
        return words.ToArray();
    }

    static object Argument(string text)
    {
        // "@<object path>": the object itself, as NGUI's UIButtonMessage passes the pressed button.
        if (text.StartsWith("@")) return EngineHost.Find(text.Substring(1));
        if (int.TryParse(text, out int i)) return i;
        if (bool.TryParse(text, out bool b)) return b;
        return text;
    }

    static void Tree(Transform node, string path)
    {
        if (!node.gameObject.activeInHierarchy)
            return;
        Console.WriteLine(path + "  [" + string.Join(", ", node.GetComponents<Component>().Select(c => c.GetType().Name)) + "]"
            + (node.localPosition != Vector3.zero ? "  at " + node.localPosition : "")
            + (node.GetComponents<Component>().OfType<UILabel>().FirstOrDefault() is UILabel label && !string.IsNullOrEmpty(label.text) ? "  \"" + label.text + "\"" : ""));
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
