// Game-server stand-in: settings, the loopback listeners and the dispatch on host and path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    /// <summary>
    /// Settings: environment variables, overridden by arguments (--port, --data, --state, --patch-port,
    /// --start-scenario, --maintenance-until, --client-version, --notice-pages).
    /// </summary>
    public class Settings
    {
        public int Port = 8080;             // GAME_SERVER_PORT (0 = any free port)
        public string DataDir;              // GAME_DATA
        public string StateFile;            // GAME_SERVER_STATE (empty = in memory)
        public int PatchPort = 80;          // GAME_PATCH_PORT (0 = no second listener)
        public string PatchHost = "127.0.0.1"; // GAME_PATCH_HOST: loopback address named in the patch list
        public int StartScenario = -1;      // GAME_START_SCENARIO (-1 = first row of Xml_Scenario)
        public string MaintenanceUntil;     // GAME_MAINTENANCE_UNTIL: the status check's maintenance end (empty = open)
        public string ClientVersion = "1.0.1"; // GAME_CLIENT_VERSION: the client version the patch server names
        public string[] NoticePages = new string[0]; // GAME_NOTICE_PAGES: the notice pages' addresses, comma-separated

        public static Settings Read(string[] args)
        {
            var v = new Dictionary<string, string>
            {
                ["port"] = Environment.GetEnvironmentVariable("GAME_SERVER_PORT"),
                ["data"] = Environment.GetEnvironmentVariable("GAME_DATA"),
                ["state"] = Environment.GetEnvironmentVariable("GAME_SERVER_STATE"),
                ["patch-port"] = Environment.GetEnvironmentVariable("GAME_PATCH_PORT"),
                ["start-scenario"] = Environment.GetEnvironmentVariable("GAME_START_SCENARIO"),
                ["patch-host"] = Environment.GetEnvironmentVariable("GAME_PATCH_HOST"),
                ["maintenance-until"] = Environment.GetEnvironmentVariable("GAME_MAINTENANCE_UNTIL"),
                ["client-version"] = Environment.GetEnvironmentVariable("GAME_CLIENT_VERSION"),
                ["notice-pages"] = Environment.GetEnvironmentVariable("GAME_NOTICE_PAGES"),
            };
            for (int i = 0; i + 1 < args.Length; i += 2)
                if (args[i].StartsWith("--")) v[args[i].Substring(2)] = args[i + 1];

            var s = new Settings();
            if (!string.IsNullOrEmpty(v["port"])) s.Port = int.Parse(v["port"]);
            if (!string.IsNullOrEmpty(v["patch-port"])) s.PatchPort = int.Parse(v["patch-port"]);
            if (!string.IsNullOrEmpty(v["patch-host"])) s.PatchHost = v["patch-host"];
            if (!string.IsNullOrEmpty(v["start-scenario"])) s.StartScenario = int.Parse(v["start-scenario"]);
            s.StateFile = string.IsNullOrEmpty(v["state"]) ? null : v["state"];
            s.MaintenanceUntil = v["maintenance-until"];
            if (!string.IsNullOrEmpty(v["client-version"])) s.ClientVersion = v["client-version"];
            if (!string.IsNullOrEmpty(v["notice-pages"])) s.NoticePages = v["notice-pages"].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            s.DataDir = string.IsNullOrEmpty(v["data"]) ? FindData() : v["data"];
            return s;
        }

        // As the engine stand-in: the nearest "data" folder up from the current directory, then
        // from the program's folder.
        static string FindData()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "data")))
                        return Path.Combine(d.FullName, "data");
            return Path.Combine(Directory.GetCurrentDirectory(), "data");
        }
    }

    /// <summary>
    /// The running server: tests may start it in-process (Port = 0 picks a free port).
    /// </summary>
    public class ServerHost : IDisposable
    {
        public readonly Settings Settings;
        public readonly Tables Tables;
        public readonly PatchSet Patch;
        public readonly Store Store;
        public int Port { get; private set; }
        WebApplication app;

        // Hosts the client names; loopback names reach every service by path.
        static readonly Dictionary<string, string> services = new Dictionary<string, string>
        {
            ["game-lb.example"] = "/game/",
            ["patch.example"] = "/Patch/",
            ["status.example"] = "/server_condition_check",
            ["notice.example"] = "/notice/",
        };

        public ServerHost(Settings settings)
        {
            Settings = settings;
            Tables = new Tables(Path.Combine(settings.DataDir, "Patch"));
            Patch = new PatchSet(Path.Combine(settings.DataDir, "Patch"), settings);
            Store = Store.Load(settings.StateFile);
        }

        public static ServerHost Start(Settings settings)
        {
            var host = new ServerHost(settings);
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k =>
            {
                k.Listen(IPAddress.Loopback, settings.Port, SocketEndpoints.Tunnel);
                if (settings.PatchPort > 0 && settings.PatchPort != settings.Port)
                    k.Listen(IPAddress.Parse(settings.PatchHost), settings.PatchPort);
            });
            host.app = builder.Build();
            host.app.UseWebSockets();
            host.app.Run(host.Handle);
            host.app.StartAsync().GetAwaiter().GetResult();
            // The first listener's port (the one picked when Port is 0).
            host.Port = new Uri(host.app.Urls.First()).Port;
            Console.WriteLine("[server] game-server stand-in listening on http://127.0.0.1:" + host.Port
                + (settings.PatchPort > 0 && settings.PatchPort != settings.Port ? " and :" + settings.PatchPort : "")
                + ", data " + settings.DataDir + ", " + host.Patch.Count + " patch files, state "
                + (settings.StateFile ?? "in memory"));
            return host;
        }

        /// <summary>Until Ctrl+C or SIGTERM.</summary>
        public void WaitForShutdown()
        {
            app.WaitForShutdown();
        }

        public void Dispose()
        {
            app?.StopAsync().GetAwaiter().GetResult();
            app = null;
        }

        async Task Handle(HttpContext http)
        {
            string host = http.Request.Host.Host.ToLowerInvariant();
            string path = http.Request.Path.Value ?? "/";
            bool loopback = host == "127.0.0.1" || host == "localhost" || host == Settings.PatchHost;

            if (path == SocketEndpoints.Path && (loopback || host == SocketEndpoints.Host))
            {
                await SocketEndpoints.Serve(http, this);
                return;
            }

            if (!loopback && !(services.TryGetValue(host, out var prefix) && path.StartsWith(prefix)))
            {
                Log(http, "404 unknown host or path");
                http.Response.StatusCode = 404;
                return;
            }

            if (path.StartsWith("/game/"))
                await Game(http, path.Substring("/game".Length));
            else if (path.StartsWith("/Patch/"))
                await Patch.Serve(http, path);
            else if (path == "/server_condition_check")
            {
                bool check = !string.IsNullOrEmpty(Settings.MaintenanceUntil);
                Log(http, "server status: " + (check ? "maintenance until " + Settings.MaintenanceUntil : "open"));
                await Text(http, Json.Write(new { is_server_check = check, end_datetime = Settings.MaintenanceUntil ?? "" }), "application/json");
            }
            else if (path == LogNCrashEndpoints.Path)
                await LogNCrashEndpoints.Receive(http);
            else if (path == "/notice/popup.jsp")
            {
                Log(http, "notice list, " + Settings.NoticePages.Length + " pages");
                await Text(http, Json.Write(new { notice_url_list = Settings.NoticePages.Select(url => new { url }) }), "application/json");
            }
            else
            {
                Log(http, "404");
                http.Response.StatusCode = 404;
            }
        }

        async Task Game(HttpContext http, string endpoint)
        {
            string body = await new StreamReader(http.Request.Body, Encoding.UTF8).ReadToEndAsync();
            var form = new Dictionary<string, string>();
            // Module.Http escapes each value before WWWForm encodes the form, so a value is unescaped
            // once more after the form decoding.
            foreach (var kv in QueryHelpers.ParseQuery(body))
                form[kv.Key] = Uri.UnescapeDataString(kv.Value.ToString());

            Reply reply;
            lock (Store)
            {
                var c = new Ctx(this, http, form);
                reply = Routes.Game.TryGetValue(endpoint, out var handler)
                    ? handler(c)
                    : Reply.Fail(Reasons.NotProvided);
                c.Finish();
            }
            Log(http, (reply.success ? "ok" : "fail " + reply.reason)
                + (Routes.Game.ContainsKey(endpoint) ? "" : " (endpoint not in the stand-in)"));
            await Text(http, Json.Write(reply), "application/json");
        }

        public static async Task Text(HttpContext http, string text, string type)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            http.Response.ContentType = type + "; charset=utf-8";
            http.Response.ContentLength = bytes.Length;
            await http.Response.Body.WriteAsync(bytes, 0, bytes.Length);
        }

        public static void Log(HttpContext http, string what)
        {
            string udid = http.Request.Headers["UDID"].ToString();
            Console.WriteLine("[server] " + http.Request.Method + " " + http.Request.Host + http.Request.Path
                + (udid.Length > 0 ? " udid=" + udid : "") + " -> " + what);
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            using (var host = ServerHost.Start(Settings.Read(args)))
                host.WaitForShutdown();
            return 0;
        }
    }
}
