// Game-server stand-in: client version, the encrypted patch list and the patch files, built from $GAME_DATA/Patch.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public class PatchSet
    {
        public const string PatchVersion = "1.0.1";
        public const string ListPath = "/Patch/AndroidPatchList/AndroidPatchList.txt";
        /// <summary>NetworkStreamDownloader connects to port 80 of this host whatever the URL says.</summary>
        public const string FileFolder = "Android";
        public const string Extension = "unity3d";
        readonly Settings settings;

        /// <summary>
        /// The key string each loader passes to RijndaelAES.DecryptString (src/Cache/*.cs,
        /// LoginManager.cs, ClientManager.cs, LocalizeManager.cs); other Xml_ tables use "YOUR_DATA_KEY".
        /// </summary>
        public static readonly Dictionary<string, string> Keys = new Dictionary<string, string>
        {
            ["Xml_AbilityLevel"] = "YOUR_32_CHARACTER_DATA_KEY_HERE!",
            ["Xml_AreaTeam"] = "YOUR_32_CHARACTER_DATA_KEY_HERE!",
            ["Xml_Building"] = "YOUR_32_CHARACTER_DATA_KEY_HERE!",
            ["Xml_TravelEvent"] = "YOUR_32_CHARACTER_DATA_KEY_HERE!",
            ["Xml_AttendReward"] = "XML_PASSWORD_PLACEHOLDER",
            ["Xml_BillingItem"] = "XML_PASSWORD_PLACEHOLDER",
            ["Xml_SpecialShopReward"] = "XML_PASSWORD_PLACEHOLDER",
            ["Xml_Variable"] = "YOUR_DATA_DECRYPTION_KEY",
            ["Xml_Stage"] = "YOUR_DATA_DECRYPTION_KEY",
            ["Xml_Filter"] = "BANNED_WORDS_KEY_PLACEHOLDER",
            ["Xml_FilterNickname"] = "BANNED_WORDS_KEY_PLACEHOLDER",
        };

        /// <summary>The key a table is served with; null for a file served as it is.</summary>
        public static string KeyFor(string name)
        {
            if (Keys.TryGetValue(name, out var key)) return key;
            if (name.StartsWith("LocalXml_")) return "YOUR_XML_DECRYPTION_KEY";
            if (name.StartsWith("Xml_")) return "YOUR_DATA_KEY";
            return null;
        }

        class Entry
        {
            public string name;
            public byte[] bytes;
            public string md5;
        }

        readonly Dictionary<string, Entry> files = new Dictionary<string, Entry>();
        readonly string list;

        public int Count { get { return files.Count; } }

        /// <summary>
        /// Every file of the folder under its logical name (file name without extension); tables
        /// encrypted with their key. MD5 and Size are of the bytes served; Version is taken from the
        /// MD5, so a changed file gets a new version.
        /// </summary>
        public PatchSet(string dir, Settings settings)
        {
            this.settings = settings;
            string host = settings.PatchHost;
            if (Directory.Exists(dir))
                foreach (var file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    if (files.ContainsKey(name)) continue;
                    string key = KeyFor(name);
                    byte[] bytes = key == null
                        ? File.ReadAllBytes(file)
                        : Encoding.UTF8.GetBytes(RijndaelAES.EncryptString(File.ReadAllText(file), key));
                    files[name] = new Entry { name = name, bytes = bytes, md5 = Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant() };
                }

            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            var root = doc.CreateElement("PatchDatabase");
            root.SetAttribute("PatchVersion", PatchVersion);
            root.SetAttribute("Extension", Extension);
            root.SetAttribute("Url", "http://" + host + "/Patch/");
            doc.AppendChild(root);
            foreach (var e in files.Values)
            {
                var node = doc.CreateElement("Data");
                node.SetAttribute("Name", e.name);
                node.SetAttribute("Size", e.bytes.Length.ToString());
                node.SetAttribute("Path", FileFolder);
                node.SetAttribute("Version", (BitConverter.ToInt32(Convert.FromHexString(e.md5), 0) & 0x7fffffff).ToString());
                node.SetAttribute("MD5", e.md5);
                root.AppendChild(node);
            }
            // Download.LoadXml decrypts the list with XmlAESHelper.AESLoadXml, whose key is "".
            list = RijndaelAES.EncryptString(doc.OuterXml, "");
        }

        public async Task Serve(HttpContext http, string path)
        {
            if (path == "/Patch/client_version")
            {
                // PatchClient compares the trimmed reply with ClientManager.clientVersion.
                ServerHost.Log(http, "client version " + settings.ClientVersion);
                await ServerHost.Text(http, settings.ClientVersion, "text/plain");
                return;
            }
            if (path == ListPath)
            {
                ServerHost.Log(http, "patch list, " + files.Count + " files");
                await ServerHost.Text(http, list, "text/plain");
                return;
            }

            // /Patch/Android/<escaped name>.unity3d
            string prefix = "/Patch/" + FileFolder + "/";
            string name = path.StartsWith(prefix) ? Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(path.Substring(prefix.Length))) : null;
            if (name == null || !files.TryGetValue(name, out var entry))
            {
                ServerHost.Log(http, "404 no patch file");
                http.Response.StatusCode = 404;
                return;
            }
            ServerHost.Log(http, name + ", " + entry.bytes.Length + " bytes, md5 " + entry.md5);
            // NetworkStreamDownloader then reads 0 bytes, a read that on .NET waits for data or the
            // connection's end: an empty file ends the connection (the downloader reconnects).
            if (entry.bytes.Length == 0) http.Response.Headers["Connection"] = "close";
            http.Response.ContentType = "application/octet-stream";
            http.Response.ContentLength = entry.bytes.Length;
            await http.Response.Body.WriteAsync(entry.bytes, 0, entry.bytes.Length);
        }
    }
}
