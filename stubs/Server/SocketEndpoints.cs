// Game-server stand-in: the WebSocket endpoint of Module.WebSocket, and the CONNECT tunnel its socket comes through.
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipelines;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Connections.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Server.Kestrel.Core;

namespace GameServer
{
    /// <summary>
    /// Module.WebSocket connects to ws://game-lb.example:8080/elhaz/e/0 with the subprotocol "elhaz", the JSESSIONID
    /// cookie and the device headers of Module.Http, and sends each request as a PacketData {i, a, r, d, p, e}: r names a
    /// /game endpoint, p holds its parameters and the request id "_UI". Each packet is answered by that endpoint, from
    /// the request and the user's state, as a PacketData with the same i, a, r and _UI, e = true (the reply ends) and
    /// d = the Packet2.Result envelope as escaped JSON text (the client unescapes d, then reads success).
    /// </summary>
    public static class SocketEndpoints
    {
        public const string Host = "game-lb.example";
        public const string Path = "/elhaz/e/0";

        public static async Task Serve(HttpContext http, ServerHost host)
        {
            if (!http.WebSockets.IsWebSocketRequest)
            {
                ServerHost.Log(http, "400 not a WebSocket request");
                http.Response.StatusCode = 400;
                return;
            }

            string protocol = http.WebSockets.WebSocketRequestedProtocols.FirstOrDefault();
            using (WebSocket socket = await http.WebSockets.AcceptWebSocketAsync(protocol))
            {
                ServerHost.Log(http, "WebSocket open, subprotocol " + (protocol ?? "none"));
                var buffer = new byte[8192];
                var message = new MemoryStream();
                while (socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult received;
                    try
                    {
                        received = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    }
                    catch (WebSocketException)
                    {
                        ServerHost.Log(http, "WebSocket dropped");
                        break;
                    }
                    if (received.MessageType == WebSocketMessageType.Close)
                    {
                        ServerHost.Log(http, "WebSocket closed: " + received.CloseStatusDescription);
                        await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, received.CloseStatusDescription, CancellationToken.None);
                        break;
                    }
                    message.Write(buffer, 0, received.Count);
                    if (!received.EndOfMessage) continue;

                    string answer = Answer(http, host, Encoding.UTF8.GetString(message.ToArray()));
                    message.SetLength(0);
                    await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(answer)), WebSocketMessageType.Text, true, CancellationToken.None);
                }
            }
        }

        /// <summary>The reply packet to one request packet.</summary>
        static string Answer(HttpContext http, ServerHost host, string text)
        {
            var form = new Dictionary<string, string>();
            string endpoint = null, ui = null;
            object i = 0, a = null;
            Reply reply;
            try
            {
                JsonElement packet = JsonDocument.Parse(text).RootElement;
                if (packet.TryGetProperty("i", out var iv) && iv.ValueKind == JsonValueKind.Number) i = iv.GetInt32();
                if (packet.TryGetProperty("a", out var av) && av.ValueKind == JsonValueKind.String) a = av.GetString();
                if (packet.TryGetProperty("r", out var rv) && rv.ValueKind == JsonValueKind.String) endpoint = rv.GetString();
                if (packet.TryGetProperty("p", out var p) && p.ValueKind == JsonValueKind.Object)
                    foreach (var kv in p.EnumerateObject())
                    {
                        string value = kv.Value.ValueKind == JsonValueKind.String ? kv.Value.GetString() : kv.Value.GetRawText();
                        if (kv.Name == "_UI") ui = value;
                        else form[kv.Name] = value;
                    }
            }
            catch (JsonException)
            {
            }

            string route = endpoint == null ? null : endpoint.StartsWith("/") ? endpoint : "/" + endpoint;
            lock (host.Store)
            {
                var c = new Ctx(host, http, form);
                reply = route != null && Routes.Game.TryGetValue(route, out var handler)
                    ? handler(c)
                    : Reply.Fail(Reasons.NotProvided);
                c.Finish();
            }
            ServerHost.Log(http, "packet " + (endpoint ?? "(unreadable)") + " #" + ui + " -> "
                + (reply.success ? "ok" : "fail " + reply.reason));

            var answer = new Dictionary<string, object>
            {
                ["i"] = i,
                ["a"] = a,
                ["r"] = endpoint,
                ["d"] = Uri.EscapeDataString(Json.Write(reply)),
                ["p"] = ui == null ? new Dictionary<string, string>() : new Dictionary<string, string> { ["_UI"] = ui },
                ["e"] = true,
            };
            return Json.Write(answer);
        }

        /// <summary>
        /// Connection middleware of the main listener. WebSocket4Net follows no proxy setting of its own; the client
        /// gives its socket the process's proxy (the server stand-in) as an HTTP CONNECT proxy, so it sends the game
        /// host's name here and never resolves it. A CONNECT to the game host is answered 200 and the tunnel leads
        /// into this same server: the rest of the connection is read as HTTP as usual. A CONNECT to any other host is
        /// refused; any other connection passes untouched.
        /// </summary>
        public static void Tunnel(ListenOptions listen)
        {
            listen.Use(next => async connection =>
            {
                PipeReader input = connection.Transport.Input;
                // A connection that sends nothing must not hold up the server's stop.
                CancellationToken stopping = connection.Features.Get<IConnectionLifetimeNotificationFeature>()?.ConnectionClosedRequested ?? CancellationToken.None;
                while (true)
                {
                    ReadResult read;
                    try
                    {
                        read = await input.ReadAsync(stopping);
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                    ReadOnlySequence<byte> buffer = read.Buffer;
                    string head = Encoding.ASCII.GetString(buffer.Slice(0, Math.Min(buffer.Length, 8)).ToArray());
                    if (head.Length == 0 || !"CONNECT ".StartsWith(head, StringComparison.Ordinal))
                    {
                        input.AdvanceTo(buffer.Start);
                        break;
                    }

                    string text = Encoding.ASCII.GetString(buffer.Slice(0, Math.Min(buffer.Length, 4096)).ToArray());
                    int end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    if (end < 0)
                    {
                        input.AdvanceTo(buffer.Start, buffer.End);
                        if (read.IsCompleted || buffer.Length >= 4096) return;
                        continue;
                    }
                    input.AdvanceTo(buffer.GetPosition(end + 4));

                    string target = text.Substring(0, text.IndexOf("\r\n", StringComparison.Ordinal)).Split(' ')[1];
                    string targetHost = target.Split(':')[0];
                    bool known = string.Equals(targetHost, Host, StringComparison.OrdinalIgnoreCase);
                    Console.WriteLine("[server] CONNECT " + target + " -> " + (known ? "tunnel into this server" : "403 unknown host"));
                    await connection.Transport.Output.WriteAsync(Encoding.ASCII.GetBytes(known
                        ? "HTTP/1.1 200 Connection established\r\n\r\n"
                        : "HTTP/1.1 403 Forbidden\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
                    if (!known) return;
                    break;
                }
                await next(connection);
            });
        }
    }
}
