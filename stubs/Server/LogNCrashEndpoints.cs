// Game-server stand-in: the LogNCrash collector (POST /logncrash/v1/log at LogNCrashSettings.GetterUri): records each log it receives.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public static class LogNCrashEndpoints
    {
        public const string Path = "/logncrash/v1/log";

        /// <summary>Every log body received, in order, as the client sent it.</summary>
        public static readonly List<string> Received = new List<string>();

        public static async Task Receive(HttpContext http)
        {
            string body = await new StreamReader(http.Request.Body, Encoding.UTF8).ReadToEndAsync();
            lock (Received) Received.Add(body);
            ServerHost.Log(http, "log " + Summary(body));
            http.Response.StatusCode = 200;
        }

        /// <summary>"logLevel: body" of a log.</summary>
        static string Summary(string body)
        {
            try
            {
                JsonElement log = JsonDocument.Parse(body).RootElement;
                string level = log.TryGetProperty("logLevel", out var l) ? l.GetString() : "?";
                string text = log.TryGetProperty("body", out var b) ? b.GetString() : "";
                return level + ": " + text;
            }
            catch (JsonException)
            {
                // A body that is not valid JSON: its level and text as far as they can be read.
                string level = Regex.Match(body, "\"logLevel\":\"([^\"]*)\"").Groups[1].Value;
                string text = Regex.Match(body, "\"body\":\"([^\"]*)\"").Groups[1].Value;
                return level + ": " + text + " (not valid JSON)";
            }
        }
    }
}
