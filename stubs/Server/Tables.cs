// Game-server stand-in: reads the plain tables of $GAME_DATA/Patch, so its rows use the client's indexes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace GameServer
{
    public class Tables
    {
        readonly string dir;
        readonly Dictionary<string, List<Dictionary<string, string>>> rows = new Dictionary<string, List<Dictionary<string, string>>>();

        public Tables(string patchDir)
        {
            dir = patchDir;
        }

        /// <summary>The file of a logical name (file name without extension), or null.</summary>
        public static string Find(string dir, string name)
        {
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
        }

        /// <summary>The attributes of each Elhaz/data row, as Function.XmlDeserialize reads them.</summary>
        public List<Dictionary<string, string>> Rows(string table)
        {
            if (rows.TryGetValue(table, out var list)) return list;
            list = new List<Dictionary<string, string>>();
            string file = Find(dir, table);
            if (file != null)
            {
                var doc = new XmlDocument();
                doc.LoadXml(File.ReadAllText(file));
                foreach (XmlNode node in doc.SelectNodes("Elhaz/data"))
                    list.Add(node.Attributes.Cast<XmlAttribute>().ToDictionary(a => a.Name, a => a.Value));
            }
            rows[table] = list;
            return list;
        }

        /// <summary>The non-empty lines of a word list (Xml_Filter, Xml_FilterNickname), lower-cased.</summary>
        public List<string> Lines(string table)
        {
            string file = Find(dir, table);
            if (file == null) return new List<string>();
            return File.ReadAllLines(file).Select(l => l.Trim().ToLowerInvariant()).Where(l => l.Length > 0).ToList();
        }

        public static int Int(Dictionary<string, string> row, string key)
        {
            return row != null && row.TryGetValue(key, out var v) && int.TryParse(v.Trim(), out var n) ? n : 0;
        }

        public static string Str(Dictionary<string, string> row, string key)
        {
            return row != null && row.TryGetValue(key, out var v) ? v : null;
        }
    }
}
