// Game-server stand-in: the Packet2.Result envelope, the reason keys, JSON and the request context.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    /// <summary>
    /// Packet2.Result as Module.Http reads it: on success the handler gets _d (one object as JSON
    /// text), else _l (a list as JSON text), else the whole reply; on failure reason goes through
    /// LocalizeManager.GetServerSystemString.
    /// </summary>
    public class Reply
    {
        public bool success;
        public string reason;
        public int error;
        public long identity;
        public int rowcount;
        public string _d;
        public string _l;

        public static Reply Ok(object data = null, long identity = 0)
        {
            return new Reply { success = true, identity = identity, _d = data == null ? null : Json.Write(data) };
        }

        public static Reply List(IEnumerable rows)
        {
            var list = rows.Cast<object>().ToList();
            return new Reply { success = true, rowcount = list.Count, _l = Json.Write(list) };
        }

        public static Reply Fail(string reason)
        {
            int code;
            return new Reply { success = false, reason = reason, error = int.TryParse(reason, out code) ? code : 1 };
        }
    }

    /// <summary>
    /// Reason keys sent on failure: keys of the LocalXml_ServerSystemString table.
    /// </summary>
    public static class Reasons
    {
        public const string NoDevice = "INVALID_PARAMETER";     // no UDID header
        public const string NoUser = "NOT_FOUND_USER";          // no user for this device
        public const string WrongCode = "INVALID_AUTH_CODE";    // wrong user id or transfer code
        public const string NotLinked = "NOT_LINKED_ACCOUNT";   // no account linked to this profile
        public const string NoAccountCheck = "INVALID_PARAMETER"; // /AccountProcess without an /AccountCheck
        public const string NameEmpty = "EMPTY_NICKNAME";
        public const string NameBanned = "BANNED_NICKNAME";
        public const string NameTaken = "EXIST_NICKNAME";
        public const string NotPaid = "PURCHASE_NOT_PAID";      // /RequestCashItem: no purchase is paid here
        public const string UnknownProduct = "NOT_FOUND_ITEM";  // /RequestCashItem: item_id not in Xml_BillingItem
        public const string NotProvided = "UNKNOWN_ERROR";       // endpoint the stand-in does not answer yet
    }

    public static class Json
    {
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        public static string Write(object value)
        {
            return JsonSerializer.Serialize(value, value.GetType(), Options);
        }
    }

    /// <summary>
    /// One /game request: its form fields, the UDID header, the JSESSIONID session and the state.
    /// </summary>
    public class Ctx
    {
        public readonly ServerHost Host;
        public readonly HttpContext Http;
        public readonly Dictionary<string, string> Form;
        public readonly string Udid;
        public readonly Session Session;
        bool dirty;

        public Store Store { get { return Host.Store; } }
        public Tables Tables { get { return Host.Tables; } }

        public Ctx(ServerHost host, HttpContext http, Dictionary<string, string> form)
        {
            Host = host;
            Http = http;
            Form = form;
            Udid = http.Request.Headers["UDID"].ToString();

            // The client sends back the whole Set-Cookie text in its COOKIE header.
            string id = null;
            foreach (var part in http.Request.Headers["Cookie"].ToString().Split(';'))
            {
                var p = part.Trim();
                if (p.StartsWith("JSESSIONID=")) { id = p.Substring("JSESSIONID=".Length); break; }
            }
            Session = id == null ? null : Store.GetSession(id);
            if (Session == null)
            {
                Session = Store.NewSession();
                // A WebSocket packet comes after the handshake's reply: no header can be set then.
                if (!http.Response.HasStarted)
                    http.Response.Headers["Set-Cookie"] = "JSESSIONID=" + Session.id + "; Path=/game";
            }
            // The user's points refill with the time passed before the request reads or checks them.
            if (User != null) Store.Refill(User);
        }

        public string Param(string name)
        {
            return Form.TryGetValue(name, out var v) ? v : null;
        }

        /// <summary>The logged-in user of the session, else the device's user (null if none).</summary>
        public UserState User
        {
            get { return Store.ByIndex(Session.user_index) ?? DeviceUser; }
        }

        public UserState DeviceUser
        {
            get { return string.IsNullOrEmpty(Udid) ? null : Store.ByUdid(Udid); }
        }

        /// <summary>The user's rows changed: a later /Pong from another session reports a reload.</summary>
        public void Changed(UserState u)
        {
            u.revision++;
            dirty = true;
        }

        public void Touched()
        {
            dirty = true;
        }

        public void Finish()
        {
            var u = Store.ByIndex(Session.user_index);
            if (u != null) Session.seen_revision = u.revision;
            if (dirty) Store.Save();
        }
    }

    /// <summary>/game endpoints by path; each group file adds its own.</summary>
    public static class Routes
    {
        public static readonly Dictionary<string, Func<Ctx, Reply>> Game = new Dictionary<string, Func<Ctx, Reply>>();

        static Routes()
        {
            LoginEndpoints.Map(Game);
            EnterEndpoints.Map(Game);
            SessionEndpoints.Map(Game);
            ShopEndpoints.Map(Game);
            CityEndpoints.Map(Game);
            TrainingShopEndpoints.Map(Game);
            AdventureEndpoints.Map(Game);
            StoryEndpoints.Map(Game);
            PvpEndpoints.Map(Game);
            FriendEndpoints.Map(Game);
            MessageEndpoints.Map(Game);
            ItemEndpoints.Map(Game);
            CardEndpoints.Map(Game);
            AchievementEndpoints.Map(Game);
            OptionEndpoints.Map(Game);
        }
    }
}
