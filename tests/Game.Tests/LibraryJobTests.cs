/*
 * Tests the game's client library against the ServerHost that Harness starts. Each fact builds a
 * fresh device through Harness, creates the scene objects a piece needs with
 * EngineHost.CreateSceneObject, runs that piece's coroutines to their end with Run, and checks the
 * outcome against the server's store or the shipped data files. The table and localization facts
 * share one patched device: its prefs folder is kept in a static field, so the patch downloads
 * once per run and later calls only reset the world on it. Rows, Table, SameValue and Snake turn
 * the plain XML under the data folder into the values that the loaded caches must match.
 * Reflection reaches Trigger's private checks, the Cache types and the server's reason constants,
 * and the facts rely on the assembly's non-parallel setting because they share static singletons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Xml;
using GameServer;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using Xunit;

// The library parts a caller uses directly (HTTP and WebSocket clients, packet envelope, observer bus, data
// refresh, downloader, tables and state, localization, conditions and converters, crash and analytics reporting),
// through the game's own classes.
public class LibraryJobTests
{
    /// <summary>
    /// A coroutine that has already finished, given to callbacks whose type needs an IEnumerator
    /// when they have nothing left to do.
    /// </summary>
    static IEnumerator Nothing() { yield break; }

    /// <summary>
    /// Yielding the inner IEnumerator makes the coroutine runner finish it first and only then
    /// resume here, so end marks the routine's real completion and not its first yield.
    /// </summary>
    static IEnumerator Then(IEnumerator routine, Action end)
    {
        yield return routine;
        end();
    }

    // Runs one of the game's coroutines on its owner until it ends.
    static void Run(MonoBehaviour owner, IEnumerator routine, int maxFrames = 600)
    {
        // The end callback sets this flag inside the engine's frame loop, and Harness.Until reads
        // it between frames.
        bool done = false;
        owner.StartCoroutine(Then(routine, () => done = true));
        // If the routine has not ended within maxFrames, Harness.Until's assertion fails the test
        // instead of letting it hang.
        Harness.Until(() => done, maxFrames);
    }


    [Fact]
    public void HttpTakesTheSuccessFailureAndErrorPathsAndKeepsTheSessionCookie()
    {
        // A fresh prefs folder means the server holds no user for this device yet, which the first
        // /Login depends on to be refused.
        Harness.NewDevice();
        // Http is a component, so it needs a scene object; one frame then runs so the component
        // has started before any request is made.
        var http = EngineHost.CreateSceneObject("Client", typeof(Module.Http)).GetComponent<Module.Http>();
        EngineHost.Frame();

        // A new device has no user yet: the failure path gets the envelope and its reason.
        Packet2.Result refused = null;
        // The success callback must not run here; the failure callback keeps the result envelope
        // so its reason can be checked.
        Run(http, http.Request("/Login").DoPost(t => Nothing(), (t, r) => { refused = r; return Nothing(); }));
        Assert.Equal("NOT_FOUND_USER", refused.reason);
        // The refused request still set a session cookie, and exactly one is held; it is kept to
        // compare with the cookie after the next request.
        var cookie = Assert.Single(http.GetCookie());
        Assert.Equal("JSESSIONID", cookie.Key);

        // A success without a payload hands over the whole reply. The cookie went back: no new session was set.
        string added = null;
        // With only a success callback given, the callback gets the whole reply text; its identity
        // field is the new user index.
        Run(http, http.Request("/UserAdd").DoPost(t => { added = t; return Nothing(); }));
        long user = JsonReader.Deserialize<Packet2.Result>(added).identity;
        // That index must equal the user the server stored under this device's UDID pref, which
        // ties the request to the device.
        Assert.Equal(user, Harness.Server.Store.ByUdid(PlayerPrefs.GetString("UDID")).data.user_index);
        Assert.Equal(cookie, Assert.Single(http.GetCookie()));

        // DoPostVoidFunction: plain callbacks; the payload (_d) of /Login is the user's info.
        string info = null;
        // The same user read through a second reply shape: in UserInfo the user's fields sit under
        // data.
        Run(http, http.Request("/Login").DoPostVoidFunction(t => info = t));
        Assert.Equal(user, JsonReader.Deserialize<Packet2.UserInfo>(info).data.user_index);

        // A reply that is no game reply (an address the server does not serve) takes the error path.
        string error = null;
        // Requests go through the proxy that Harness set, so this host name reaches ServerHost,
        // which serves no such path and answers 404.
        http.servletUrl = "http://game-lb.example/none";
        // Both result callbacks are null, so only the error callback can record anything.
        Run(http, http.Request("/Login").DoPost(null, null, e => { error = e; return Nothing(); }));
        Assert.StartsWith("404", error);

        // A reply that is not JSON (the patch server's version text) takes the error path in both forms.
        http.servletUrl = "http://patch.example/Patch";
        // The patch path returns plain version text, so the JSON parse fails before any result
        // callback runs.
        Run(http, http.Request("/client_version").DoPost(null, null, e => { error = e; return Nothing(); }));
        Assert.Equal("Invalid response", error);
        // Cleared so that the second assertion cannot pass on the value left by the first call.
        error = null;
        Run(http, http.Request("/client_version").DoPostVoidFunction(null, null, e => error = e));
        Assert.Equal("Invalid response", error);
    }

    [Fact]
    public void WebSocketAnswersEachPacketOverTheSessionWithAndWithoutWaitingThenCloses()
    {
        Harness.NewDevice();
        // The socket sits on the same object as Http, and the packets below name their user only
        // through the session that the Http login set.
        GameObject client = EngineHost.CreateSceneObject("Client", typeof(Module.Http), typeof(Module.WebSocket));
        var http = client.GetComponent<Module.Http>();
        var socket = client.GetComponent<Module.WebSocket>();
        EngineHost.Frame();
        string info = null;
        // Create a user and log in first, so that the socket's session belongs to a known user
        // index.
        Run(http, http.Request("/UserAdd").DoPost(t => Nothing()));
        Run(http, http.Request("/Login").DoPostVoidFunction(t => info = t));
        int user = JsonReader.Deserialize<Packet2.UserInfo>(info).data.user_index;

        bool opened = false, closed = false;
        // Connect takes an open handler, a close handler and a null error handler; the open event
        // can come after the coroutine ends, hence the separate wait below.
        Run(socket, socket.Connect((s, e) => opened = true, (s, e) => closed = true, null));
        Harness.Until(() => opened, 300);
        Assert.Equal(WebSocket4Net.WebSocketState.Open, socket.GetState());

        // Waiting: the coroutine ends once the reply packet (e = true) came; the callback runs on the next Update with
        // the reply's envelope. The packet carries no device header, only the session cookie, which names the user.
        string data = null;
        Run(socket, socket.Send(new PacketData { r = "/UserData" }, json => data = json), 300);
        // A small bound: the reply is already in, and only the deferred callback is left to run.
        Harness.Until(() => data != null, 5);
        var result = JsonReader.Deserialize<Packet2.Result>(data);
        Assert.True(result.success);
        // The envelope's _d carries the payload as JSON text, so it is deserialized on its own.
        Assert.Equal(user, JsonReader.Deserialize<Packet2.UserData>(result._d).user_index);
        // Nothing is pending any more: Receiving returns at once.
        Run(socket, socket.Receiving(), 3);

        // Not waiting: Send returns at once and Receiving waits for the reply, well before its time-out; a refused
        // request gives the callback an empty text.
        string refused = null;
        // The frame count before the send, used to show that Receiving ended on the reply and not
        // on its time-out.
        int frame = Time.frameCount;
        // A two-frame bound on SendNoWait shows that it returns without waiting for the reply.
        Run(socket, socket.SendNoWait(new PacketData { r = "/NoSuchRequest" }, json => refused = json), 2);
        Run(socket, socket.Receiving(), 300);
        Assert.True(Time.frameCount - frame < 300);
        Harness.Until(() => refused != null, 5);
        Assert.Equal(string.Empty, refused);

        // The close handler given to Connect must fire after Disconnect, and the state must then
        // read Closed.
        Run(socket, socket.Disconnect(), 300);
        Harness.Until(() => closed, 300);
        Assert.Equal(WebSocket4Net.WebSocketState.Closed, socket.GetState());

        // A send on the closed socket connects again with the connect's handlers (it named no error handler).
        data = null;
        // The same Send as before, now on the closed socket: it has to connect again by itself
        // before the reply can come.
        Run(socket, socket.Send(new PacketData { r = "/UserData" }, json => data = json), 300);
        Harness.Until(() => data != null, 5);
        Assert.True(JsonReader.Deserialize<Packet2.Result>(data).success);
        // Disconnect again so that no open socket is left for the next fact.
        Run(socket, socket.Disconnect(), 300);
    }

    [Fact]
    public void DownloaderFailsOnARefusedConnectionAnErrorReplyAndAnEarlyEndThenDownloadsAgain()
    {
        Harness.NewDevice();
        // The target file lies in the device's persistent data path, so each fresh device starts
        // without it.
        string patchHost = Harness.Server.Settings.PatchHost, file = Path.Combine(Application.persistentDataPath, "file");
        // Harness draws the patch host's last byte from 2 to 249, so an address ending in 250 or
        // 251 has no listener on port 80 and the connect is refused.
        string freeHost = patchHost == "127.0.0.250" ? "127.0.0.251" : "127.0.0.250";
        var downloader = new Downloader.NetworkStreamDownloader();
        // FileDownloadStart returns false at once when the connection fails, and leaves a
        // non-empty Error.
        Assert.False(downloader.FileDownloadStart("http://" + freeHost + "/Patch/Android/Item_1.unity3d", file));
        Assert.NotEmpty(downloader.Error);

        // The next download connects again; a reply that is not 200 fails and is not saved.
        Assert.False(downloader.FileDownloadStart("http://" + patchHost + "/Patch/Android/None.unity3d", file));
        // For an error reply, Error begins with the server's status line.
        Assert.StartsWith("HTTP/1.1 404", downloader.Error);
        // The failed reply left neither a saved file nor a success flag.
        Assert.False(File.Exists(file) || downloader.IsSuccess);
        // The same downloader still starts after two failures; true means only that the download
        // began, and the end is then polled through IsSuccess.
        Assert.True(downloader.FileDownloadStart("http://" + patchHost + "/Patch/Android/Item_1.unity3d", file));
        Harness.Until(() => downloader.IsSuccess, 300);
        // The bytes saved for the Android bundle path must equal the PNG that the server serves
        // for it from the data folder.
        Assert.Equal(File.ReadAllBytes(Path.Combine(Harness.Data, "Patch/Item_1.png")), File.ReadAllBytes(file));

        // A server that ends the connection before the body's announced length.
        var listener = new System.Net.Sockets.TcpListener(IPAddress.Parse(freeHost), 80);
        // A raw listener on the free address plays the server: it announces ten bytes of body and
        // sends only three.
        listener.Start();
        try
        {
            // The accept is started before the download so that the client's connection has
            // somewhere to land.
            var ending = listener.AcceptSocketAsync();
            downloader = new Downloader.NetworkStreamDownloader();
            // Reads the request, replies with Content-Length 10 and the body abc, and the using
            // block closes the socket seven bytes short.
            var send = System.Threading.Tasks.Task.Run(() => { using var s = ending.Result; s.Receive(new byte[1024]); s.Send(System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 10\r\n\r\nabc")); });
            Assert.True(downloader.FileDownloadStart("http://" + freeHost + "/Patch/Android/Item_1.unity3d", file));
            // Error leaves the empty string once the short body is noticed, and IsSuccess must
            // stay false.
            Harness.Until(() => downloader.Error != string.Empty, 300);
            Assert.False(downloader.IsSuccess);
        }
        finally
        {
            // Stop the listener even when an assertion fails, so that port 80 on that address is
            // free for later facts.
            listener.Stop();
        }
    }

    // The persistent "Client" object of CiScene (ClientManager, Module.Http, Client).
    static GameObject ClientObject()
    {
        // Callers run one frame after this so the components start; later code then reaches the
        // Http client through ClientManager.Instance.
        return EngineHost.CreateSceneObject("Client", typeof(ClientManager), typeof(Module.Http), typeof(Client));
    }

    [Fact]
    public void PacketDataReadsOnlyItsOwnRequestAndObDataKeepsAnEqualValue()
    {
        Harness.NewDevice();
        ClientObject();
        EngineHost.Frame();

        // A reply packet as the socket delivers it: d is the escaped JSON of the payload, p carries the request id.
        var sent = new PacketData { i = 3, a = "get", r = "/UserData", d = Uri.EscapeDataString("{\"user_index\":7,\"name\":\"A b&c\"}") };
        // The payload's name holds a space and an ampersand, so the escaping is really exercised;
        // AddParam then refuses a second value for a key it already holds, leaving 12.
        sent.AddParam("_UI", "12");
        Assert.Throws<ArgumentException>(() => sent.AddParam("_UI", "13"));
        // A round trip through JsonFx gives the packet text as it would arrive.
        string text = JsonWriter.Serialize(sent);
        var packet = new PacketData(text);
        Assert.Equal("12", packet.p["_UI"]);
        // The request name matches without regard to case (/userdata reads a packet sent as
        // /UserData), and Deserialize also stores the result in d, which the next line reads back.
        Assert.Equal(7, packet.Deserialize<Packet2.UserData>("/userdata").user_index);
        Assert.Equal("A b&c", ((Packet2.UserData)packet.d).name);
        // Another request's name, or a payload that is no JSON, gives nothing and drops d.
        var other = new PacketData(text);
        // Parsed again from the text, because the previous packet's d was already replaced by the
        // result object.
        Assert.Null(other.Deserialize<Packet2.UserData>("/ItemData"));
        Assert.Null(other.d);
        // A payload that cannot be parsed: Deserialize returns null and drops d instead of
        // throwing.
        var broken = new PacketData(JsonWriter.Serialize(new PacketData { r = "/UserData", d = "{not json" }));
        Assert.Null(broken.Deserialize<Packet2.UserData>("/UserData"));
        Assert.Null(broken.d);

        // ObData: a value equal to the held one (same JSON) keeps the held object; a different one replaces it.
        var held = new Packet2.UserData { user_index = 7 };
        var ob = new Module.ObData<Packet2.UserData>(held);
        // A different object whose fields are equal, so the setter keeps the reference it already
        // holds.
        ob.Data = new Packet2.UserData { user_index = 7 };
        Assert.Same(held, ob.Data);
        var next = new Packet2.UserData { user_index = 8 };
        ob.Data = next;
        Assert.Same(next, ob.Data);
    }

    [Fact]
    public void DataRequestRefreshesTheStateAndTellsTheListenersOfThatMessage()
    {
        Harness.NewDevice();
        ClientObject();
        // DataRequest and ObserverManager share one object; both are reached through their
        // Instance properties after the next frame.
        EngineHost.CreateSceneObject("Manager", typeof(DataRequest), typeof(ObserverManager));
        GameObject screen = EngineHost.CreateSceneObject("Screen", typeof(ObserverProbe));
        EngineHost.Frame();
        Module.Http http = ClientManager.Instance.http;
        // Register and log in so that the data requests come back for this device's user.
        Run(http, http.Request("/UserAdd").DoPost(t => Nothing()));
        Run(http, http.Request("/Login").DoPost(t => Nothing()));
        var user = Harness.Server.Store.ByUdid(PlayerPrefs.GetString("UDID"));
        var probe = screen.GetComponent<ObserverProbe>();
        // Each listener pairs a message name with a method called on the screen object;
        // ObserverProbe.Refresh records every value it receives.
        var userListener = new ObserverListener(screen, "UserData", "Refresh");
        ObserverManager.Instance.AddListner(userListener);
        ObserverManager.Instance.AddListner(new ObserverListener(screen, "CompleteList", "Refresh"));

        // A blank state, so that the user index read back can only come from the request.
        ElhazData.userDataRenewal = new Packet2.UserInfo();
        Run(DataRequest.Instance, DataRequest.Instance.RequestUserData(true));
        Assert.Equal(user.data.user_index, ElhazData.userDataRenewal.data.user_index);
        // The UserData listener received, exactly once, the very data object the state now holds.
        Assert.Same(ElhazData.userDataRenewal.data, Assert.Single(probe.received));

        // A section's refresh replaces that section's rows only; a removed listener hears nothing more.
        ObserverManager.Instance.RemoveListner(userListener);
        // An ACHIEVEMENT row that must survive, and a SCENARIO row with index 999 that the refresh
        // must drop.
        var achievement = new Packet2.CompleteData { section = "ACHIEVEMENT", index = 9 };
        ElhazData.userDataRenewal.complete = new List<Packet2.CompleteData> { achievement, new Packet2.CompleteData { section = "SCENARIO", index = 999 } };
        Run(DataRequest.Instance, DataRequest.Instance.RequestCompleteList(true, "SCENARIO"));
        // The later user data request leaves the complete rows alone, and its UserData message
        // reaches no listener, so the probe ends up with two values.
        Run(DataRequest.Instance, DataRequest.Instance.RequestUserData(true));
        Assert.Same(achievement, ElhazData.userDataRenewal.complete[0]);
        // The refreshed SCENARIO rows follow the kept ACHIEVEMENT row in the server's order, and
        // the 999 row is gone.
        Assert.Equal(user.complete.Where(c => c.section == "SCENARIO").Select(c => c.index),
            ElhazData.userDataRenewal.complete.Skip(1).Select(c => c.index));
        Assert.Equal(2, probe.received.Count);
        // The CompleteList listener received the section's new rows as a list equal to the state's
        // tail.
        Assert.Equal(ElhazData.userDataRenewal.complete.Skip(1), (List<Packet2.CompleteData>)probe.received[1]);
    }

    [Fact]
    public void UIEventRunsEachPostedNameOnceOnTheNextUpdate()
    {
        Harness.NewDevice();
        var events = EngineHost.CreateSceneObject("UIEvent", typeof(Module.UIEvent)).GetComponent<Module.UIEvent>();
        EngineHost.Frame();
        var ran = new List<string>();
        // Post only queues the action; nothing runs until the next Update.
        events.Post("refresh", () => ran.Add("refresh"));
        // A second post under a name that is still pending is dropped, and the first action is the
        // one kept.
        events.Post("refresh", () => ran.Add("refresh posted twice"));
        // Posts made while an action runs take effect on a later Update: reopen runs, while the
        // re-post of close, the name now running, is lost.
        events.Post("close", () =>
        {
            ran.Add("close");
            events.Post("close", () => ran.Add("close posted by itself"));
            events.Post("reopen", () => ran.Add("reopen"));
        });
        // Nothing runs at Post time.
        Assert.Empty(ran);
        EngineHost.Frame();
        Assert.Equal(new[] { "refresh", "close" }, ran);
        EngineHost.Frame();
        // Two frames, so that an action deferred by more than one Update would also show up here.
        EngineHost.Frame();
        Assert.Equal(new[] { "refresh", "close", "reopen" }, ran);
        // Once its action has run, a name can be posted again.
        events.Post("refresh", () => ran.Add("refresh again"));
        EngineHost.Frame();
        Assert.Equal("refresh again", ran.Last());
    }


    /// <summary>
    /// The prefs folder of the one patched device; it is null until PatchedDevice first runs.
    /// </summary>
    static string patchedPrefs;

    // A device that downloaded the patch (once a run); each call starts an empty world on it with Download ready: the
    // patch list read and compared (nothing left to download), nothing loaded.
    static Download PatchedDevice()
    {
        // The first call makes a device through Harness, and later calls repeat the private
        // Harness.Device steps for the kept folder: the GAME_PREFS variable, a reset world,
        // real-time frames and the scene loader.
        if (patchedPrefs == null)
            patchedPrefs = Harness.NewDevice();
        else
        {
            Environment.SetEnvironmentVariable("GAME_PREFS", patchedPrefs);
            EngineHost.Reset();
            EngineHost.RealTimeFrames = true;
            EngineHost.LoadLevelHandler = Scenes.Load;
        }
        Download download = Download.Instance;
        bool ended = false;
        // Points Download at the local patch list file and the remote list before PatchProcess
        // compares the two.
        download.Init(Application.persistentDataPath + "/patchList.data", "http://patch.example/Patch/AndroidPatchList/AndroidPatchList.txt");
        // The start callback gets the patch size and returns a finished coroutine, so no prompt is
        // awaited and the process goes on.
        download.CallbackOnStartPatchProcess = size => Nothing();
        download.CallbackEndProcess = () => ended = true;
        download.StartCoroutine(download.PatchProcess());
        Harness.Until(() => ended);
        // What follows reads local files only.
        EngineHost.RealTimeFrames = false;
        return download;
    }

    /// <summary>
    /// Shipped patch file names without extension whose part before the first underscore equals
    /// factor: for Xml, Xml_Item is included and LocalXml_CardString is not.
    /// </summary>
    static IEnumerable<string> PatchNames(string factor)
    {
        return Directory.GetFiles(Path.Combine(Harness.Data, "Patch")).Select(Path.GetFileNameWithoutExtension)
            .Where(n => n.Split('_')[0] == factor);
    }

    [Fact]
    public void FactorLoadDataLoadsByNamePrefixAndDataListClearKeepsTheLockedData()
    {
        Download download = PatchedDevice();
        // The true flag marks these tables as locked, which the argument-free DataListClear below
        // keeps; LocalXml_ shares letters but not the prefix, so it stays unloaded.
        Run(download, download.FactorLoadData("Xml", true));
        Assert.All(PatchNames("Xml"), n => Assert.IsType<TextAsset>(download.GetData(n)));
        Assert.Null(download.GetData("LocalXml_CardString"));
        // A table is the text the server sent: encrypted with its loader's key.
        Assert.Equal(new XmlDocument { InnerXml = File.ReadAllText(Path.Combine(Harness.Data, "Patch/Xml_Item.xml")) }.OuterXml,
            new XmlDocument { InnerXml = RijndaelAES.DecryptString(((TextAsset)download.GetData("Xml_Item")).text, "YOUR_DATA_KEY") }.OuterXml);

        // The array overload loads several prefixes in one run, and Item and Buff come back as
        // textures.
        Run(download, download.FactorLoadData(new[] { "Item", "Buff" }));
        Assert.All(PatchNames("Item").Concat(PatchNames("Buff")), n => Assert.IsType<Texture2D>(download.GetData(n)));

        // Without an argument, the clear drops the textures and keeps the locked tables.
        download.DataListClear();
        Assert.Null(download.GetData("Item_1"));
        Assert.Null(download.GetData("Buff_7"));
        Assert.NotNull(download.GetData("Xml_Item"));
        // With true, the locked tables are cleared as well.
        download.DataListClear(true);
        Assert.Null(download.GetData("Xml_Item"));
        // What was cleared loads again from the device's cache.
        Run(download, download.LoadData("Item_1"));
        Assert.IsType<Texture2D>(download.GetData("Item_1"));
    }

    [Fact]
    public void ServerStoppingDuringThePatchShowsTheNetworkErrorPopup()
    {
        Harness.NewDevice();
        // A server of its own, stopped once the patch is under way (its list read, the download agreed); the proxy
        // points the game's hosts at it meanwhile.
        string patchHost = "127.0." + System.Random.Shared.Next(1, 250) + "." + System.Random.Shared.Next(2, 250);
        // The same settings as the shared server but on its own random loopback patch host, so
        // stopping it leaves the shared server running.
        ServerHost stopping = ServerHost.Start(new Settings { Port = 0, PatchPort = 80, PatchHost = patchHost, DataDir = Harness.Data, StartScenario = 0 });
        // The DefaultProxy that Harness set is a WebProxy; its address is switched to the new
        // server now and restored in finally, because later facts use the shared server.
        var proxy = (WebProxy)HttpClient.DefaultProxy;
        Uri address = proxy.Address;
        proxy.Address = new Uri("http://127.0.0.1:" + stopping.Port);
        try
        {
            Scenes.Load("CiScene");
            // popupNewPatch appears once the patch list has been read and a download is offered.
            Harness.Until(() => EngineHost.Find("Manager/popupNewPatch") is GameObject p && p.activeInHierarchy);
            // Stopped before the player agrees, so the download itself meets a dead server.
            stopping.Dispose();
            Harness.Send("Manager/popupNewPatch", "OkButton");

            GameObject popup = EngineHost.Find("Manager/errorPopup");
            Harness.Until(() => popup.activeInHierarchy, 60);
            Assert.Equal(LocalizeManager.Instance.GetSystemString("PATCH_NETWORK_WARNING"), popup.GetComponent<PopupSystemMessage>().text.text);
            // Rules out GetSystemString returning the key unchanged, which would let the previous
            // assertion pass without any localized text.
            Assert.NotEqual("PATCH_NETWORK_WARNING", popup.GetComponent<PopupSystemMessage>().text.text);
            // Download records the failure in its error flag as well as showing the popup.
            Assert.True(Download.Instance.patchStateErrorCheck);
        }
        finally
        {
            proxy.Address = address;
            // Disposed again here so that a failure before the stop cannot leave this server
            // running.
            stopping.Dispose();
        }
    }


    // The tables as the game loads them: the patch's tables (encrypted as served) through Download, the localized
    // strings first (CiScene, PatchScene), then Client.CacheInitialize (at /Enter).
    static void LoadedTables()
    {
        Download download = PatchedDevice();
        GameObject client = ClientObject();
        EngineHost.Frame();
        // Korean is chosen so that the localized names compared later come from the ko columns.
        LocalizeManager.Instance.Language = LocalLanguage.Korean;
        LocalizeManager.Instance.Init();
        // Every prefix the caches read is loaded before InitServerXml takes the server-side
        // strings from the LocalXml tables.
        Run(download, download.FactorLoadData(new[] { "Xml", "LocalXml", "Item", "Thumbnail", "Buff", "AdventureMap", "Adventure" }));
        LocalizeManager.Instance.InitServerXml();
        // CacheInitialize fills the static data lists of the Cache types from the loaded tables;
        // the progress callback is ignored.
        Run(client.GetComponent<Client>(), client.GetComponent<Client>().CacheInitialize(progress => { }));
    }

    // The rows of a shipped table (plain XML).
    internal static List<Dictionary<string, string>> Rows(string file)
    {
        // Each data element under the Elhaz root becomes one dictionary of attribute name to raw
        // text, in document order, which is also the order the caches are expected to hold.
        var doc = new XmlDocument();
        doc.Load(Path.Combine(Harness.Data, "Patch", file + ".xml"));
        return doc.SelectNodes("Elhaz/data").Cast<XmlNode>()
            .Select(n => n.Attributes.Cast<XmlAttribute>().ToDictionary(a => a.Name, a => a.Value)).ToList();
    }

    static string Table(Type cache)
    {
        // Usually Xml_ plus the type name; two types differ from their files: CharaterModel reads
        // Xml_CharacterModel and AbilityEffectId reads Xml_AbilityEffect.
        return "Xml_" + (cache.Name == "CharaterModel" ? "CharacterModel" : cache.Name == "AbilityEffectId" ? "AbilityEffect" : cache.Name);
    }

    static bool SameValue(string text, object value)
    {
        // A bool is true for any trimmed text other than 0, so both 1 and 2 read as true.
        if (value is bool b) return (text.Trim() != "0") == b;
        // Numeric text against a non-string value is compared as doubles within 1e-6, so 1.50
        // matches 1.5 and 3 matches an int 3.
        if (double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double number)
            && value != null && !(value is string))
            return Math.Abs(Convert.ToDouble(value) - number) < 1e-6;
        // Everything else, string properties included, must match the text exactly in
        // invariant-culture form.
        return text == Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    static string Snake(string name)
    {
        // Puts an underscore before each capital and lower-cases it: itemIndex becomes item_index,
        // the table column named by a lookup's parameter.
        return string.Concat(name.Select(c => char.IsUpper(c) ? "_" + char.ToLowerInvariant(c) : c.ToString()));
    }

    [Fact]
    public void EveryTableLoadsAsShippedAndEachLookupFindsItsRows()
    {
        LoadedTables();
        // Every type in the Cache namespace that has a data field; the count fixes the set, so a
        // cache added or removed fails here first.
        Type[] caches = typeof(Cache.Item).Assembly.GetTypes().Where(t => t.Namespace == "Cache" && t.GetField("data") != null).ToArray();
        Assert.Equal(40, caches.Length);
        int lookups = 0;
        foreach (Type cache in caches)
        {
            var rows = Rows(Table(cache));
            // The static data list; table rows and list entries correspond by position.
            var data = ((IList)cache.GetField("data").GetValue(null)).Cast<object>().ToList();
            // The row count check runs before the per-row loop, so the index r below stays within
            // both lists.
            Assert.True(rows.Count == data.Count, cache.Name + ": " + data.Count + " of " + rows.Count + " rows");
            // Every attribute is read into the row's property of that name; the names of items, achievements and
            // abilities are replaced by their localized text.
            bool localized = cache == typeof(Cache.Item) || cache == typeof(Cache.Achievement) || cache == typeof(Cache.AbilityLevel);
            for (int r = 0; r < rows.Count; r++)
                foreach (var attribute in rows[r])
                {
                    // Attributes with no matching property are skipped; only properties named
                    // after a column are checked.
                    PropertyInfo property = data[r].GetType().GetProperty(attribute.Key);
                    if (property == null || localized && (attribute.Key == "name" || attribute.Key == "text")) continue;
                    Assert.True(SameValue(attribute.Value, property.GetValue(data[r])), cache.Name + " row " + r + " " + attribute.Key);
                }

            // GetData(int key): the first row whose key column (named after the parameter) holds it. (Billing items
            // also depend on the store: below.)
            foreach (MethodInfo lookup in cache.GetMethods(BindingFlags.Public | BindingFlags.Static).Where(m => cache != typeof(Cache.BillingItem) && m.Name == "GetData"
                && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(int) && !typeof(IList).IsAssignableFrom(m.ReturnType)))
            {
                // Only public static GetData methods taking one int and returning a single row
                // reach this point; the key column is the parameter's snake-case name, except for
                // CharaterModel, whose column is given outright.
                string column = cache == typeof(Cache.CharaterModel) ? "character_model_index" : Snake(lookup.GetParameters()[0].Name);
                // Each distinct key must return the very object at the first row holding it, so a
                // duplicate key resolves to its first row.
                foreach (string key in rows.Select(row => row[column]).Distinct())
                    Assert.Same(data[rows.FindIndex(row => row[column] == key)], lookup.Invoke(null, new object[] { int.Parse(key) }));
                // A key of -1 must give null.
                Assert.Null(lookup.Invoke(null, new object[] { -1 }));
                lookups++;
            }
        }
        // The number of single-int lookups across all caches, so one dropped or added is noticed.
        Assert.Equal(31, lookups);

        // The list and two-key lookups, against the rows they must give (in table order unless sorted).
        void Expect<T>(IEnumerable<T> got, string file, Func<Dictionary<string, string>, bool> match, IList<T> data, string sortBy = null)
        {
            // Picks the rows matching the predicate, orders them by a numeric column when one is
            // named, maps them to the cache entries at the same positions, and requires the lookup
            // to return exactly that sequence.
            var rows = Rows(file);
            var expected = Enumerable.Range(0, rows.Count).Where(r => match(rows[r]));
            // OrderBy is stable, so rows with equal sort values keep their table order.
            if (sortBy != null) expected = expected.OrderBy(r => double.Parse(rows[r][sortBy], System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal(expected.Select(r => data[r]).ToList(), got.ToList());
        }
        foreach (var row in Rows("Xml_BuildingLevel"))
        {
            int building = int.Parse(row["building_index"]), level = int.Parse(row["level"]);
            Assert.Equal(row["building_level_index"], Cache.BuildingLevel.GetData(building, level).building_level_index.ToString());
            // GetMaxLevel must equal the highest level among the rows of that building.
            Assert.Equal(Rows("Xml_BuildingLevel").Where(o => o["building_index"] == row["building_index"]).Max(o => int.Parse(o["level"])),
                Cache.BuildingLevel.GetMaxLevel(building));
        }
        foreach (var row in Rows("Xml_MapArea"))
        {
            Assert.Equal(row["map_area_index"], Cache.MapArea.GetMapAreaData(int.Parse(row["map_index"]), int.Parse(row["area_index"])).map_area_index.ToString());
            // The areas of one map come back ordered by map_area_index, not in table order.
            Expect(Cache.MapArea.GetMapAreaList(int.Parse(row["map_index"])), "Xml_MapArea", o => o["map_index"] == row["map_index"], Cache.MapArea.data, "map_area_index");
        }
        foreach (var row in Rows("Xml_MapAreaDetail"))
        {
            int area = int.Parse(row["map_area_index"]);
            Expect(Cache.MapAreaDetail.GetDataList(area), "Xml_MapAreaDetail", o => o["map_area_index"] == row["map_area_index"], Cache.MapAreaDetail.data);
            // The mode list narrows the area's details to one mode value, still in table order.
            Expect(Cache.MapAreaDetail.GetDataListForMode(area, int.Parse(row["mode"])), "Xml_MapAreaDetail",
                o => o["map_area_index"] == row["map_area_index"] && o["mode"] == row["mode"], Cache.MapAreaDetail.data);
            // Monsters are listed per area detail, in table order.
            Expect(Cache.AreaMonster.GetList(int.Parse(row["map_area_detail_index"])), "Xml_AreaMonster", o => o["map_area_detail_index"] == row["map_area_detail_index"], Cache.AreaMonster.data);
        }
        foreach (var row in Rows("Xml_RewardSet"))
            Expect(Cache.RewardSet.GetData(int.Parse(row["reward_index"])), "Xml_RewardSet", o => o["reward_index"] == row["reward_index"], Cache.RewardSet.data);
        foreach (var row in Rows("Xml_SystemItem"))
        {
            // SystemItem's single lookup takes a long key, so it is checked here and not in the
            // int lookup loop.
            Assert.Equal(row["system_item_index"], Cache.SystemItem.GetData(long.Parse(row["system_item_index"])).system_item_index.ToString());
            Expect(Cache.SystemItem.GetList(int.Parse(row["team_index"])), "Xml_SystemItem", o => o["team_index"] == row["team_index"], Cache.SystemItem.data);
        }
        foreach (var row in Rows("Xml_Item"))
            Expect(Cache.Item.GetList(int.Parse(row["group_index"])), "Xml_Item", o => o["group_index"] == row["group_index"], Cache.Item.data);
        foreach (var row in Rows("Xml_AttendReward"))
            Expect(Cache.AttendReward.GetList(int.Parse(row["attend_index"])), "Xml_AttendReward", o => o["attend_index"] == row["attend_index"], Cache.AttendReward.data);
        foreach (var row in Rows("Xml_RankingReward"))
            Expect(Cache.RankingReward.GetList(int.Parse(row["rank"])), "Xml_RankingReward", o => o["rank"] == row["rank"], Cache.RankingReward.data);
        foreach (var row in Rows("Xml_SpecialShopReward"))
            Expect(Cache.SpecialShopReward.GetList(int.Parse(row["special_shop_item_index"])), "Xml_SpecialShopReward",
                o => o["special_shop_item_index"] == row["special_shop_item_index"], Cache.SpecialShopReward.data);
        foreach (var row in Rows("Xml_AbilityEffect"))
            Expect(Cache.AbilityEffectId.GetList(int.Parse(row["ability_index"]), int.Parse(row["category_index"])), "Xml_AbilityEffect",
                o => o["ability_index"] == row["ability_index"] && o["category_index"] == row["category_index"], Cache.AbilityEffectId.data, "sequence");
        foreach (var row in Rows("Xml_EffectSetDetail"))
            Expect(Cache.EffectSetDetail.GetList(int.Parse(row["effect_set_index"])), "Xml_EffectSetDetail",
                o => o["effect_set_index"] == row["effect_set_index"], Cache.EffectSetDetail.data, "index");
        // Billing items: those of the store the device has (the store plug-in's type), by product id or item index.
        string store = Torvevan.InappStore.GetStoreType().ToString();
        foreach (var row in Rows("Xml_BillingItem"))
        {
            // A row is available only when its store_type equals the name of the device's store
            // type.
            bool mine = row["store_type"] == store;
            Assert.Equal(mine, Cache.BillingItem.GetData(row["item_id"]) != null);
            Assert.Equal(mine, Cache.BillingItem.GetData(int.Parse(row["item_index"])) != null);
        }
        // GetList with an explicit store returns that store's rows in table order, whatever store
        // the device has.
        Expect(Cache.BillingItem.GetList(Torvevan.InappStoreType.GooglePlay), "Xml_BillingItem", o => o["store_type"] == "GooglePlay", Cache.BillingItem.data);

        // Localized names: a card's from the card strings, an achievement's name and text.
        var card = Rows("Xml_Item").First(o => o["item_type_index"] == "1");
        // The first card (item type 1) takes its name from the card strings row keyed N plus its
        // item index, in the ko column.
        string cardName = Rows("LocalXml_CardString").First(o => o["key"] == "N" + card["item_index"])["ko"];
        Assert.Equal(cardName, Cache.Item.GetData(int.Parse(card["item_index"])).name);
        var achievement = Cache.Achievement.data[0];
        // An achievement's name comes from its own string table under the same N-plus-index key.
        Assert.Equal(Rows("LocalXml_AchievementString").First(o => o["key"] == "N" + achievement.achievement_index)["ko"], achievement.name);
    }

    [Fact]
    public void ElhazDataChangeRecordsCreateUpdateAndDelete()
    {
        // User data: C and U store the given record, D resets it, any other mark (R, a read) changes nothing.
        var created = new Packet2.UserData { u = 'C', user_index = 4, name = "Ranger" };
        // C stores the given object itself, not a copy.
        ElhazData.SetUserData(created);
        Assert.Same(created, ElhazData.userDataRenewal.data);
        var updated = new Packet2.UserData { u = 'U', user_index = 4, name = "Warden" };
        ElhazData.SetUserData(updated);
        Assert.Same(updated, ElhazData.userDataRenewal.data);
        // An R mark with another index leaves the held record untouched.
        ElhazData.SetUserData(new Packet2.UserData { u = 'R', user_index = 9 });
        Assert.Same(updated, ElhazData.userDataRenewal.data);
        ElhazData.SetUserData(new Packet2.UserData { u = 'D', user_index = 4 });
        Assert.NotSame(updated, ElhazData.userDataRenewal.data);
        // D swaps in a fresh record whose fields are at their defaults.
        Assert.Equal(0, ElhazData.userDataRenewal.data.user_index);

        // Buildings, matched by building_index: C appends, U replaces the match, D removes it, R changes nothing.
        ElhazData.userDataRenewal.building = new List<Packet2.BuildingData>();
        // Two creates append in call order.
        var hunterPost = new Packet2.BuildingData { u = 'C', building_index = 1, level = 1 };
        var attackPost = new Packet2.BuildingData { u = 'C', building_index = 2, level = 1 };
        ElhazData.SetBuildingData(hunterPost);
        ElhazData.SetBuildingData(attackPost);
        var attackPostUpgraded = new Packet2.BuildingData { u = 'U', building_index = 2, level = 2 };
        // U replaces in place: the upgraded record takes the old one's position, after building 1.
        ElhazData.SetBuildingData(attackPostUpgraded);
        Assert.Equal(new[] { hunterPost, attackPostUpgraded }, ElhazData.userDataRenewal.building);
        Assert.Same(attackPostUpgraded, ElhazData.GetBuildingData(2));
        // R with a different level changes nothing; D then removes building 1.
        ElhazData.SetBuildingData(new Packet2.BuildingData { u = 'R', building_index = 2, level = 7 });
        ElhazData.SetBuildingData(new Packet2.BuildingData { u = 'D', building_index = 1 });
        Assert.Equal(new[] { attackPostUpgraded }, ElhazData.userDataRenewal.building);
        Assert.Null(ElhazData.GetBuildingData(1));
        // An update or delete of a building the list does not hold throws; a second create of one appends a double.
        Assert.Throws<ArgumentOutOfRangeException>(() => ElhazData.SetBuildingData(new Packet2.BuildingData { u = 'U', building_index = 5 }));
        Assert.Throws<ArgumentOutOfRangeException>(() => ElhazData.SetBuildingData(new Packet2.BuildingData { u = 'D', building_index = 5 }));
        // A create does not look for a match, so building 2 now appears twice.
        ElhazData.SetBuildingData(new Packet2.BuildingData { u = 'C', building_index = 2, level = 3 });
        Assert.Equal(2, ElhazData.userDataRenewal.building.Count(b => b.building_index == 2));
    }

    [Fact]
    public void SetInventoryFilesEachItemByTypeAndCardTotalsAddTheirGear()
    {
        LoadedTables();
        // Table rows keyed by index, used to compute the expected totals from the shipped stats.
        var item = Rows("Xml_Item").ToDictionary(o => int.Parse(o["item_index"]));
        var system = Rows("Xml_SystemItem").ToDictionary(o => long.Parse(o["system_item_index"]));
        int Stat(Dictionary<string, string> row, string name) => int.Parse(row[name]);
        // The first item of type 2, which SetInventory files into inventory.item.
        int potionIndex = item.Values.Where(o => o["item_type_index"] == "2").Select(o => int.Parse(o["item_index"])).First();

        // A fresh state owned by user 5; the items below are matched against that owner.
        ElhazData.userDataRenewal = new Packet2.UserInfo();
        ElhazData.userDataRenewal.data.user_index = 5;
        // Items 30001 to 30004 go into weapon, armor, tabard and elemental by their table types,
        // as the asserts below show.
        var weapon = new Packet2.ItemData { user_item_index = 11, item_index = 30001, user_index = 5, damage = 2, health = 1 };
        var armor = new Packet2.ItemData { user_item_index = 12, item_index = 30002, user_index = 5, health = 5 };
        var tabard = new Packet2.ItemData { user_item_index = 13, item_index = 30003, user_index = 5, damage = 1 };
        var elemental = new Packet2.ItemData { user_item_index = 14, item_index = 30004, user_index = 5 };
        var potion = new Packet2.ItemData { user_item_index = 15, item_index = potionIndex, user_index = 5 };
        // Card 20 equips items 11 to 14 through its four slots, and its own stats add to its table
        // stats.
        var card = new Packet2.ItemData { user_item_index = 20, item_index = 10001, user_index = 5, damage = 3, health = 10, defense = 1, speed = 2,
            equip1 = 11, equip2 = 12, equip3 = 13, equip4 = 14 };
        // Another player's card (a visit, a battle): the same slot keys are not this inventory's gear.
        var othersCard = new Packet2.ItemData { user_item_index = 21, item_index = 10002, user_index = 6, damage = 1, equip1 = 11 };
        ElhazData.userDataRenewal.item = new List<Packet2.ItemData> { card, weapon, armor, tabard, elemental, potion, othersCard };
        // A leftover weapon entry: SetInventory must rebuild the lists rather than add to them.
        ElhazData.inventory.weapon[99] = new Packet2.ItemData { user_item_index = 99 };
        ElhazData.SetInventory();

        Assert.Same(weapon, Assert.Single(ElhazData.inventory.weapon).Value);
        Assert.Same(armor, ElhazData.inventory.armor[12]);
        Assert.Same(tabard, ElhazData.inventory.tabard[13]);
        Assert.Same(elemental, ElhazData.inventory.elemental[14]);
        Assert.Same(potion, Assert.Single(ElhazData.inventory.item).Value);
        // Both cards are filed, including the other player's.
        Assert.Equal(new long[] { 20, 21 }, ElhazData.inventory.card.Keys.OrderBy(k => k));

        CardData mine = ElhazData.inventory.card[20];
        var gear = new[] { weapon, armor, tabard, elemental };
        // Damage is the card's table damage plus its own 3, plus for each gear piece that item's
        // table damage and its own damage; health is summed the same way.
        Assert.Equal(Stat(item[10001], "damage") + 3 + gear.Sum(g => Stat(item[g.item_index], "damage") + g.damage), mine.damage);
        Assert.Equal(Stat(item[10001], "health") + 10 + gear.Sum(g => Stat(item[g.item_index], "health") + g.health), mine.health);
        // Defense and speed get nothing from the gear here, only the card's table value plus its
        // own.
        Assert.Equal(Stat(item[10001], "defense") + 1, mine.defense);
        Assert.Equal(Stat(item[10001], "speed") + 2, mine.speed);
        CardData others = ElhazData.inventory.card[21];
        // The other player's card counts only its own stats: its slot 11 is not resolved against
        // this inventory, so equipDamage stays 0.
        Assert.Equal(Stat(item[10002], "damage") + 1, others.damage);
        Assert.Equal(0, others.equipDamage);

        // A monster card: its gear slots are system items, and its add_ bonuses count too.
        var monster = new CardData(new Packet2.ItemData { item_index = 20003, damage = 10, add_damage = 5, health = 100, add_health = 7, equip1 = 3 }, true);
        // For a monster card (the true argument), slot 3 is a system item row, whose item's table
        // stats and own stats add to the card's.
        var slot = system[3];
        // Worked sum: table damage of 20003, plus 10, plus add_damage 5, plus the table damage of
        // the slot's item, plus the slot row's own damage.
        Assert.Equal(Stat(item[20003], "damage") + 10 + 5 + Stat(item[Stat(slot, "item_index")], "damage") + Stat(slot, "damage"), monster.damage);
        Assert.Equal(Stat(item[20003], "health") + 100 + 7 + Stat(item[Stat(slot, "item_index")], "health") + Stat(slot, "health"), monster.health);
    }


    // The localization as CiScene and PatchScene set it up: Init (fonts and the Resources strings) for the language,
    // then the server-side strings of the patch.
    static LocalizeManager Localization(LocalLanguage language)
    {
        // Each call starts a fresh world on the patched device, so two languages in one fact do
        // not share state.
        Download download = PatchedDevice();
        LocalizeManager.Instance.Language = language;
        LocalizeManager.Instance.Init();
        // Only the LocalXml tables are needed for the server-side strings.
        Run(download, download.FactorLoadData("LocalXml"));
        LocalizeManager.Instance.InitServerXml();
        return LocalizeManager.Instance;
    }

    [Fact]
    public void LocalizeManagerAnswersEveryServerReasonInKoreanAndJapanese()
    {
        // Every reason key the server stand-in sends (its constants in upper case: the names of the table's rows).
        string[] reasons = typeof(ServerHost).Assembly.GetTypes()
            .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
            .Where(f => f.IsLiteral && f.FieldType == typeof(string)).Select(f => (string)f.GetRawConstantValue())
            .Where(v => System.Text.RegularExpressions.Regex.IsMatch(v, "^[A-Z0-9_]+$")).Distinct().ToArray();
        // Guards the reflection: the known NoUser constant must be among the keys found.
        Assert.Contains(Reasons.NoUser, reasons);
        var rows = Rows("LocalXml_ServerSystemString").ToDictionary(o => o["key"]);

        LocalizeManager korean = Localization(LocalLanguage.Korean);
        // The Korean setup selects the Busan font.
        Assert.Equal("Busan", korean.Font.name);
        foreach (string reason in reasons)
        {
            Assert.True(rows.ContainsKey(reason), "no text for reason " + reason);
            // Each reason's Korean text is the ko column of its row.
            Assert.Equal(rows[reason]["ko"], korean.GetServerSystemString(reason));
        }
        // An unknown key comes back as itself.
        Assert.Equal("NO_SUCH_REASON", korean.GetServerSystemString("NO_SUCH_REASON"));
        Assert.True(korean.Contains(Reasons.NoUser));

        LocalizeManager japanese = Localization(LocalLanguage.Japanese);
        // The Japanese setup selects the Mplus2C font and reads the jp column.
        Assert.Equal("Mplus2C", japanese.Font.name);
        foreach (string reason in reasons)
            Assert.Equal(rows[reason]["jp"], japanese.GetServerSystemString(reason));
        // Pins one reason to its literal text as well as comparing it with the table.
        Assert.Equal("ユーザーが見つかりません。", japanese.GetServerSystemString(Reasons.NoUser));
        // The UIString file under Resources, reached from the Patch folder by a relative path.
        var ui = Rows("../Resources/Xml/UIString").First();
        Assert.Equal(ui["jp"], japanese.GetUIString(ui["key"]));
    }

    [Fact]
    public void LocalizerSetsItsLabelFromItsKeyOrItsTextByType()
    {
        LocalizeManager korean = Localization(LocalLanguage.Korean);
        var ui = Rows("../Resources/Xml/UIString").First();
        var race = Rows("LocalXml_RaceString").Last();
        // One label gets its key set later; the other starts with a key as its visible text.
        GameObject labelled = EngineHost.CreateSceneObject("Label", typeof(UILabel), typeof(Localizer));
        GameObject texted = EngineHost.CreateSceneObject("Text", typeof(UILabel), typeof(Localizer));
        Localizer localizer = labelled.GetComponent<Localizer>();
        localizer.textType = Localizer.TEXTTYPE.UI;
        // The outline font type picks the manager's OutlineFont; the default type picks Font.
        localizer.fontType = Localizer.FONTTYPE.OUTLINE;
        Localizer byText = texted.GetComponent<Localizer>();
        byText.textType = Localizer.TEXTTYPE.UI;
        // Set before the first frame, so that Start finds the key in the label's text.
        texted.GetComponent<UILabel>().text = ui["key"];
        // This first frame runs Start on both localizers.
        EngineHost.Frame();

        // Start: a label without a key whose text is a key shows that key's text; the font follows the type.
        Assert.Equal(ui["ko"], texted.GetComponent<UILabel>().text);
        Assert.Same(korean.Font, texted.GetComponent<UILabel>().font);
        Assert.Same(korean.OutlineFont, labelled.GetComponent<UILabel>().font);

        // Setting Key updates the text at once, using the current text type.
        localizer.Key = ui["key"];
        Assert.Equal(ui["ko"], localizer.text);
        // A different text type looks the key up in a different list.
        localizer.textType = Localizer.TEXTTYPE.RACE;
        localizer.Key = race["key"];
        Assert.Equal(race["ko"], localizer.text);
        // A key no list holds is shown as it is, unless the label has no text type.
        localizer.textType = Localizer.TEXTTYPE.SYSTEM;
        localizer.Key = "NO_SUCH_KEY";
        Assert.Equal("NO_SUCH_KEY", localizer.text);
        // With NONE, setting Key leaves the text alone, so the previous value stays.
        localizer.textType = Localizer.TEXTTYPE.NONE;
        localizer.Key = "OTHER_KEY";
        Assert.Equal("NO_SUCH_KEY", localizer.text);
    }


    // Runs one of Trigger's checks on the list its setter stored (the checks are private: no public method of the
    // class evaluates a condition).
    static Packet2.Result Check(Module.Trigger trigger, object command)
    {
        // The command's type name picks both the private check method, which has the same name,
        // and the list: Scenario names read completeList, MapArea names mapAreaList, CityBuilding
        // names cityBuildingList, and all others scoreList.
        string name = command.GetType().Name;
        string list = name.StartsWith("Scenario") ? "completeList" : name.StartsWith("MapArea") ? "mapAreaList"
            : name.StartsWith("CityBuilding") ? "cityBuildingList" : "scoreList";
        object stored = typeof(Module.Trigger).GetField(list, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(trigger);
        // Invoked with the stored list and the command as its two arguments; a list never set is
        // passed as it is.
        return (Packet2.Result)typeof(Module.Trigger).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(trigger, new[] { stored, command });
    }

    [Fact]
    public void TriggerConditionsCheckProgressAndFailOnAListNeverSet()
    {
        var trigger = new Module.Trigger();
        // Index 1 is an ACHIEVEMENT row and so no scenario; 2 has an empty complete time; 3 has
        // one.
        trigger.SetScenario(new List<Packet.CompleteData>
        {
            new Packet.CompleteData { section = "ACHIEVEMENT", index = 1, complete_time = "2015-01-01" },
            new Packet.CompleteData { section = "SCENARIO", index = 2, complete_time = "" },
            new Packet.CompleteData { section = "SCENARIO", index = 3, complete_time = "2015-01-02" },
        });
        trigger.SetMapArea(new List<Packet.MapAreaData> { new Packet.MapAreaData { map_area_index = 101, complete_time = "2015-01-03" } });
        // Building 2 has position 3 and level 4; building 7 has position 0, so it does not count
        // as existing.
        trigger.SetBuilding(new List<Packet.BuildingData>
        {
            new Packet.BuildingData { city_index = 1, building_index = 2, level = 4, position = 3 },
            new Packet.BuildingData { city_index = 1, building_index = 7, level = 1, position = 0 },
        });
        // Score 3 holds the value 7.
        trigger.SetScore(new List<Packet.ScoreData> { new Packet.ScoreData { score_index = 3, score = 7 } });

        // Scenarios count in the SCENARIO section only; complete means a complete time.
        Assert.True(Check(trigger, new Module.ScenarioExists { scenario_index = "2", exists = "true", reason = "NEED_STORY" }).success);
        // Index 1 exists only as an achievement, so a scenario check for it fails.
        Assert.False(Check(trigger, new Module.ScenarioExists { scenario_index = "1", exists = "TRUE" }).success);
        Assert.True(Check(trigger, new Module.ScenarioExists { scenario_index = "1", exists = "false" }).success);
        Assert.False(Check(trigger, new Module.ScenarioComplete { scenario_index = "2", complete = "true" }).success);
        Assert.True(Check(trigger, new Module.ScenarioComplete { scenario_index = "3", complete = "true" }).success);
        // Scenario 9 is absent, so "not complete" holds.
        Assert.True(Check(trigger, new Module.ScenarioComplete { scenario_index = "9", complete = "false" }).success);
        // Map areas: a zero or unreadable index never matches.
        Assert.True(Check(trigger, new Module.MapAreaExists { map_area_index = "101", exists = "true" }).success);
        Assert.True(Check(trigger, new Module.MapAreaComplete { map_area_index = "101", complete = "true" }).success);
        // An index that does not parse, like x, never matches.
        Assert.False(Check(trigger, new Module.MapAreaExists { map_area_index = "x", exists = "true" }).success);
        // A building exists when it has a position.
        Assert.True(Check(trigger, new Module.CityBuildingExists { city_index = "1", building_index = "2", exists = "true" }).success);
        Assert.True(Check(trigger, new Module.CityBuildingExists { city_index = "1", building_index = "7", exists = "false" }).success);

        // Compare modes (any letter case): least = at least the value, most = at most, equal(s) = the same; any other
        // word fails. A score the user lacks counts as 0; a building the user lacks fails every comparison.
        Packet2.Result Score(string compare, int value) => Check(trigger, new Module.ScoreCompare { score_index = "3", compare = compare, score = value.ToString(), reason = "NEED_SCORE" });
        // Score 7: least 7 passes and least 8 fails; most 7 passes and most 6 fails.
        Assert.True(Score("least", 7).success);
        Assert.False(Score("least", 8).success);
        Assert.True(Score("MOST", 7).success);
        Assert.False(Score("most", 6).success);
        Assert.True(Score("equals", 7).success);
        Assert.True(Score("Equal", 7).success);
        Assert.False(Score("equals", 6).success);
        // An unknown word and a null compare both fail.
        Assert.False(Score("over", 1).success);
        Assert.False(Score(null, 7).success);
        Assert.Equal("NEED_SCORE", Score("least", 8).reason);
        // Score 9 is missing and counts as 0: most 10 holds and least 10 fails.
        Assert.True(Check(trigger, new Module.ScoreCompare { score_index = "9", compare = "most", score = "10" }).success);
        Assert.False(Check(trigger, new Module.ScoreCompare { score_index = "9", compare = "least", score = "10" }).success);
        // Level 4: at least 3 holds and at most 3 fails; building 8 is missing and fails even at
        // most 9.
        Assert.True(Check(trigger, new Module.CityBuildingLevelCompare { city_index = "1", building_index = "2", compare = "least", level = "3" }).success);
        Assert.False(Check(trigger, new Module.CityBuildingLevelCompare { city_index = "1", building_index = "2", compare = "most", level = "3" }).success);
        Assert.False(Check(trigger, new Module.CityBuildingLevelCompare { city_index = "1", building_index = "8", compare = "most", level = "9" }).success);
        // Without its own reason a result carries the placeholder.
        Assert.Equal("[STRING_NOT_FOUND]", Check(trigger, new Module.MapAreaExists { map_area_index = "5", exists = "true", reason = "" }).reason);

        // A list never set: every check fails, even one an empty list would pass.
        var unset = new Module.Trigger();
        // Every command passes with an empty list, but this Trigger never had its setters run.
        foreach (object command in new object[]
        {
            new Module.ScenarioExists { scenario_index = "1", exists = "false", reason = "R" },
            new Module.ScenarioComplete { scenario_index = "1", complete = "false", reason = "R" },
            new Module.MapAreaExists { map_area_index = "1", exists = "false", reason = "R" },
            new Module.MapAreaComplete { map_area_index = "1", complete = "false", reason = "R" },
            new Module.CityBuildingExists { city_index = "1", building_index = "1", exists = "false", reason = "R" },
            new Module.CityBuildingLevelCompare { city_index = "1", building_index = "1", compare = "most", level = "1", reason = "R" },
            new Module.ScoreCompare { score_index = "1", compare = "most", score = "1", reason = "R" },
        })
        {
            Packet2.Result result = Check(unset, command);
            Assert.False(result.success, command.GetType().Name);
            // The reason R given by each command is replaced by the placeholder text.
            Assert.Equal("[STRING_NOT_FOUND]", result.reason);
        }
    }

    [Fact]
    public void TimelineAndStatisticsTakeAPvpReplysEntriesAndDamage()
    {
        // A /BattlePvp process reply as the game reads it (JsonFx).
        string reply = "{\"victory\":1,\"timeline\":[{\"d\":1,\"a\":2,\"i\":3,\"c\":true,\"p\":{\"damage\":12}},{\"d\":2,\"a\":5,\"i\":1,\"c\":false,\"p\":{}}],"
            + "\"statistics\":{\"team1\":{\"damage\":[5,6,7]},\"team2\":{\"damage\":[8]}}}";
        // JsonFx maps the reply onto PvpProcessInfo, the type the game's battle reply is read
        // into.
        var pvp = JsonReader.Deserialize<Packet.PvpProcessInfo>(reply);
        var timeline = new Timeline();
        // Timeline takes d, a, i, c and the p dictionary from each entry, keeping their order.
        timeline.SetTimelineDataFromPacket(pvp);
        Assert.Equal(new[] { "1 2 3 True", "2 5 1 False" }, timeline.data.Select(t => t.d + " " + t.a + " " + t.i + " " + t.c));
        // JsonFx gives p's values as plain objects, so the value is converted before comparing.
        Assert.Equal(12, Convert.ToInt32(timeline.data[0].p["damage"]));
        // Each call replaces the timeline: here a travel reply's.
        var travel = JsonReader.Deserialize<Packet.TravelProcess>("{\"timeline\":[{\"d\":9,\"a\":1,\"i\":4,\"c\":false,\"p\":{\"item\":3}}]}");
        timeline.SetTimelineDataFromPacket(travel);
        // The travel reply's single entry replaced both PvP entries.
        Assert.Equal(9, Assert.Single(timeline.data).d);

        var statistics = new Statistics();
        // Statistics copies each team's damage array.
        statistics.SetStatisticsFromPacket(pvp);
        Assert.Equal(new[] { 5, 6, 7 }, statistics.team1.damage);
        Assert.Equal(new[] { 8 }, statistics.team2.damage);
    }


    [Fact]
    public void LogNCrashSendsItsInitItsOfflineQueueAndTheLogsToTheCollector()
    {
        Harness.NewDevice();
        // The previous value is kept for finally, because the variable is shared by the whole
        // process.
        string setting = Environment.GetEnvironmentVariable("GAME_LOGNCRASH_URI");
        Environment.SetEnvironmentVariable("GAME_LOGNCRASH_URI", "http://127.0.0.1:" + Harness.Server.Port);
        try
        {
            int before;
            // The received list is shared with the server's threads, hence the lock; before marks
            // where this fact's logs begin.
            lock (LogNCrashEndpoints.Received) before = LogNCrashEndpoints.Received.Count;
            List<string> Received() { lock (LogNCrashEndpoints.Received) return LogNCrashEndpoints.Received.Skip(before).ToList(); }
            // A log kept while the device was offline.
            Toast.LogNCrash.Implementation.LogNCrashQueue.Instance.Enqueue("ERROR", "offline failure");

            // Initialize must succeed and then deliver two logs: the init record, which names the
            // app key as its project, and the queued offline error.
            Assert.True(Toast.LogNCrash.LogNCrash.Initialize());
            Harness.Until(() => Received().Count >= 2, 300);
            Assert.Contains(Received(), log => log.Contains("\"logType\":\"NeloInit\"") && log.Contains("\"body\":\"LogNCrash Init\"")
                && log.Contains("\"projectName\":\"" + Toast.LogNCrash.LogNCrashSettings.GetterAppKey + "\""));
            Assert.Contains(Received(), log => log.Contains("\"body\":\"offline failure\"") && log.Contains("\"logLevel\":\"ERROR\""));
            // No exception file is left in the persistent data path.
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "exception.txt")));

            // From now on the game's logs are reported: an error, an exception (then a new session is announced).
            Debug.LogError("shown error");
            Debug.LogException(new InvalidOperationException("broken state"));
            Harness.Until(() => Received().Count >= 5, 300);
            Assert.Contains(Received(), log => log.Contains("\"body\":\"shown error\"") && log.Contains("\"logLevel\":\"ERROR\""));
            // An exception is reported at FATAL level and carries its message.
            Assert.Contains(Received(), log => log.Contains("broken state") && log.Contains("\"logLevel\":\"FATAL\""));
            Assert.Contains(Received(), log => log.Contains("LogNCrash Auto Init"));
        }
        finally
        {
            // Restored even when an assertion fails, so that later facts see the earlier setting.
            Environment.SetEnvironmentVariable("GAME_LOGNCRASH_URI", setting);
        }
    }

    [Fact]
    public void AnalyticsRecordsTheStartAndTheUserAtLogin()
    {
        // A returning player: the device has its patch, a user, and has seen the terms and the first story.
        PatchedDevice();
        // PatchedDevice turned real-time frames off, and they are needed again for the network and
        // the scenes.
        EngineHost.RealTimeFrames = true;
        var http = EngineHost.CreateSceneObject("Device", typeof(Module.Http)).GetComponent<Module.Http>();
        EngineHost.Frame();
        Run(http, http.Request("/UserAdd").DoPost(t => Nothing()));
        int user = Harness.Server.Store.ByUdid(PlayerPrefs.GetString("UDID")).data.user_index;
        // Both flags are stored as false, so the terms menu and the first scenario are skipped.
        PlayerPrefs.SetString("accessTermsMenu", false.ToString());
        PlayerPrefs.SetString("FirstScenario", false.ToString());
        int before;
        // The call list is shared and guarded by a lock; before marks where this fact's calls
        // begin.
        lock (Toast.Analytics.GameAnalytics.Calls) before = Toast.Analytics.GameAnalytics.Calls.Count;
        List<string> Calls() { lock (Toast.Analytics.GameAnalytics.Calls) return Toast.Analytics.GameAnalytics.Calls.Skip(before).ToList(); }

        Scenes.Load("CiScene");
        Harness.Until(() => Application.loadedLevelName == "LoginScene" && EngineHost.Find("Manager/LoginManu") is GameObject menu && menu.activeInHierarchy);
        // Reaching the login menu makes exactly one call: SDK initialization with the app and
        // company ids, the client version and true.
        Assert.Equal(new[] { "initializeSdk(TOAST_APP_ID_PLACEHOLDER, TOAST_COMPANY_ID_PLACEHOLDER, " + ClientManager.Instance.clientVersion + ", True)" }, Calls());
        Harness.Send("Manager", "StartLogin");
        Harness.Until(() => Calls().Count >= 3, 300);
        // After StartLogin come the user id with false, then activation, in that order.
        Assert.Equal(new[] { "setUserId(" + user + ", False)", "traceActivation()" }, Calls().Skip(1));
        // The client manager records that analytics is active.
        Assert.True(ClientManager.Instance.isActiveToastAnalytics);
    }
}

// A screen's listener on the observer bus.
public class ObserverProbe : MonoBehaviour
{
    /// <summary>
    /// Values in arrival order; the DataRequest fact reads them by position.
    /// </summary>
    public readonly List<object> received = new List<object>();

    /// <summary>
    /// Private, and reached only by name through the listeners that register it with the observer
    /// bus.
    /// </summary>
    void Refresh(object value)
    {
        received.Add(value);
    }
}
