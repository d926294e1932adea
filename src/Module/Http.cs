/*
 * Sends form requests to a game server and hands each reply to caller-supplied callbacks. Callers
 * chain Request, then AddParam, then yield on DoPost (whose callbacks are coroutines) or
 * DoPostVoidFunction (whose callbacks are plain delegates). Both paths share the same state on
 * this component. That state is the device headers built once per component, the session cookie
 * captured from Set-Cookie replies, and the parameter store, which each reply empties. Replies are
 * parsed as a Packet2.Result and sent to exactly one of the success, failure or error callbacks
 * when that callback is supplied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

namespace Module
{
  public class Http : MonoBehaviour
  {
    /// <summary>
    /// Set by HeaderRefresh. It forces the next request to rebuild the device headers and is reset
    /// once they are rebuilt.
    /// </summary>
    bool headerRefresh;
    /// <summary>
    /// Session ids taken from Set-Cookie replies, with the newest at index 0. Within this class
    /// entries are only inserted, never removed, and GetCookie returns the list itself.
    /// </summary>
    List<KeyValuePair<string, string>> cookie = new List<KeyValuePair<string, string>>();
    /// <summary>
    /// Name/value copy of the device headers for GetHeader callers. It is rebuilt with those
    /// headers and emptied whenever a reply carries Set-Cookie.
    /// </summary>
    List<KeyValuePair<string, string>> header = new List<KeyValuePair<string, string>>();
    /// <summary>
    /// Form fields for the pending request. Request clears them, and they are cleared again once
    /// each reply arrives, so parameters never carry over to the next call.
    /// </summary>
    Dictionary<string, string> p = new Dictionary<string, string>();
    /// <summary>
    /// Headers passed to every WWW request: the device identity, plus COOKIE once a session cookie
    /// has been seen. Hashtable.Add throws on an existing key, which is why each entry is removed
    /// before it is added.
    /// </summary>
    Hashtable requestHeader = new Hashtable();

    string requestUri = string.Empty;
    string servletUrl_loadvalance = "http://game-lb.example/game";
    /// <summary>
    /// The request address is plain concatenation of this and requestUri with no separator added,
    /// so a base ending in "game" and a path "/login" give "…game/login".
    /// </summary>
    public string servletUrl = "http://game-lb.example/game";
    /// <summary>
    /// Matched as a substring of each Set-Cookie segment.
    /// </summary>
    public string sessionName = "JSESSIONID";
    public bool log = true;

    void Awake()
    {
      int type = PlayerPrefs.GetInt("ServerType", 99);
    }

    public List<KeyValuePair<string, string>> GetCookie()
    {
      return this.cookie;
    }

    public List<KeyValuePair<string, string>> GetHeader()
    {
      return this.header;
    }

    public string GetSessionName()
    {
      return this.sessionName;
    }

    /// <summary>
    /// Takes effect on the next DoPost or DoPostVoidFunction call, not on a request already in
    /// flight.
    /// </summary>
    public void HeaderRefresh()
    {
      this.headerRefresh = true;
    }

    /// <summary>
    /// Starts a chain such as Request(path).AddParam(name, value), followed by yielding on DoPost.
    /// It clears earlier parameters but keeps the headers and the cookie.
    /// </summary>
    public Http Request(string url)
    {
      this.requestUri = url;
      this.p.Clear();

      return this;
    }

    /// <summary>
    /// Makes the caller's dictionary itself the parameter store, so that dictionary is emptied when
    /// the reply arrives, and any parameters added earlier are dropped.
    /// </summary>
    public Http AddParam(Dictionary<string, string> parameter)
    {
      this.p = parameter;
      return this;
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException if the same name is added twice for one request.
    /// </summary>
    public Http AddParam(string name, string value)
    {
      this.p.Add(name, value);
      return this;
    }

    /// <summary>
    /// Each value is escaped with Uri.EscapeDataString before it is added, e.g. "a b&amp;c" becomes
    /// "a%20b%26c"; keys go in unchanged.
    /// </summary>
    WWWForm getWWWForm(Dictionary<string, string> param)
    {
      WWWForm form = new WWWForm();

      foreach (var value in param)
        form.AddField(value.Key, Uri.EscapeDataString(value.Value));

      return form;
    }

    /// <summary>
    /// The shorter overloads run the full one as a nested coroutine, with the missing callbacks
    /// passed as null, and finish only when it does.
    /// </summary>
    public IEnumerator DoPost()
    {
      yield return StartCoroutine(DoPost(null, null, null));
    }

    public IEnumerator DoPost(Success success)
    {
      yield return StartCoroutine(DoPost(success, null, null));
    }

    public IEnumerator DoPost(Success success, Failure failure)
    {
      yield return StartCoroutine(DoPost(success, failure, null));
    }

    /// <summary>
    /// Routes the reply to at most one callback. That callback is itself started as a coroutine and
    /// awaited before the WWW object is disposed.
    /// </summary>
    public IEnumerator DoPost(Success success, Failure failure, Error error)
    {
      // Device headers are built on this component's first request, or again after HeaderRefresh.
      if (!this.requestHeader.ContainsKey("UDID") || this.headerRefresh)
      {
        // A previously saved UDID takes precedence; the device's own identifier is only the
        // default when nothing was saved.
        string UDID = PlayerPrefs.GetString("UDID", SystemInfo.deviceUniqueIdentifier);

        // A saved empty string is overwritten with the device identifier and read back.
        if (UDID.Equals(string.Empty))
        {
          PlayerPrefs.SetString("UDID", SystemInfo.deviceUniqueIdentifier);
          UDID = PlayerPrefs.GetString("UDID", SystemInfo.deviceUniqueIdentifier);
        }

        // Writing the value back makes the first-run default persist across sessions.
        PlayerPrefs.SetString("UDID", UDID);

        this.requestHeader.Remove("UDID");
        this.requestHeader.Remove("DeviceToken");
        this.requestHeader.Remove("PlatformType");
        this.requestHeader.Add("UDID", UDID);
        this.requestHeader.Add("DeviceToken", ElhazData.deviceToken);
        this.requestHeader.Add("PlatformType", ElhazData.platformType);
        // Inserting each pair at index 0 leaves the list ordered PlatformType, DeviceToken, UDID,
        // the reverse of insertion order. The list holds PlatformType as a string, while
        // requestHeader holds the value as it is.
        this.header.Clear();
        this.header.Insert(0, new KeyValuePair<string, string>("UDID", UDID));
        this.header.Insert(0, new KeyValuePair<string, string>("DeviceToken", ElhazData.deviceToken));
        this.header.Insert(0, new KeyValuePair<string, string>("PlatformType", ElhazData.platformType.ToString()));
        this.headerRefresh = false;
      }

      WWW www = null;

      if (this.p != null && this.p.Count > 0)
      {
        WWWForm form = this.getWWWForm(this.p);
        www = new WWW(this.servletUrl + this.requestUri, form.data, this.requestHeader);
      }
      else
      {
        www = new WWW(this.servletUrl + this.requestUri, null, this.requestHeader);
      }

      // Polls once per frame until the transfer ends, whether it succeeded or failed.
      while (!www.isDone)
      {
        yield return null;
      }

      if (www != null)
      {
        if (this.log)
        {
          var param = string.Empty;
          var headerParam = string.Empty;

          if (this.p != null && this.p.Count > 0)
          {
            if (this.p.Count > 0) param = "?";

            var i = 0;
            foreach (var value in this.p)
            {
              if (i > 0) param += "&";
              param += value.Key + "=" + Uri.EscapeDataString(value.Value);

              headerParam += value.Key + ": " + value.Value + "\n";
              i++;
            }
          }
        }

        // Parameters are discarded whatever the outcome, so a retry has to add them again.
        this.p.Clear();

        if (www.error == null)
        {
          // The first Set-Cookie segment containing sessionName decides; the whole raw cookie
          // string, not just that segment, becomes the COOKIE header for later requests.
          if (www.responseHeaders.ContainsKey("SET-COOKIE"))
          {
            string cookies = UnityCookies.GetRawCookieString(www);

            char[] splitter = { ';' };
            string[] setCookies = cookies.Split(splitter);
            // Emptied whenever Set-Cookie is present, even if no segment matches sessionName.
            this.header.Clear();

            foreach (var setCookie in setCookies)
            {
              if (string.IsNullOrEmpty(setCookie)) continue;

              if (setCookie.IndexOf(this.sessionName) > -1)
              {
                this.requestHeader.Remove("COOKIE");
                this.requestHeader.Add("COOKIE", cookies);

                try
                {
                  char[] innerSplitter = { '=' };
                  // Element 1 after splitting on '=' is the session value: " JSESSIONID=abc" gives
                  // "abc", "JSESSIONID=a=b" gives only "a", and a segment with no '=' throws and
                  // is caught below.
                  string[] cookieSplit = setCookie.Split(innerSplitter);
                  this.cookie.Insert(0, new KeyValuePair<string, string>(this.sessionName, cookieSplit[1]));
                }
                catch
                {
                  Debug.LogError("Cookie JSESSIONID parser error");
                }

                // Only the first matching segment is used.
                break;
              }
            }
          }

          // A body that fails to parse goes to error as "Invalid response"; a parsed one goes to
          // success or failure according to its success flag.
          Packet2.Result rst = ReadResult(www.text);

          if (rst == null)
          {
            if (error != null)
            {
              yield return StartCoroutine(error("Invalid response"));
            }
          }
          else if (rst.success == true)
          {
            if (success != null)
            {
              // Success receives _d when it is non-empty, otherwise _l when it is non-empty,
              // otherwise the whole body text.
              if (rst._d != null && !rst._d.Equals(string.Empty))
              {
                yield return StartCoroutine(success(rst._d));
              }
              else if (rst._l != null && !rst._l.Equals(string.Empty))
              {
                yield return StartCoroutine(success(rst._l));
              }
              else
              {
                yield return StartCoroutine(success(www.text));
              }
            }
          }
          else
          {
            // On a server-reported failure, the callback receives both the raw body and the parsed
            // result.
            Debug.Log(rst.error);

            if (failure != null)
            {
              yield return StartCoroutine(failure(www.text, rst));
            }
          }
        }
        else
        {
          // When the transfer itself failed, WWW's error string is passed on and the body is not
          // parsed.
          Debug.Log(www.error);

          if (error != null)
          {
            yield return StartCoroutine(error(www.error));
          }
        }
      }
      else
      {
        this.p.Clear();

        if (error != null)
        {
          yield return StartCoroutine(error(www.error));
        }
      }

      // Runs only after the chosen callback coroutine has finished.
      www.Dispose();
    }

    // The reply's envelope; null for a reply that is not JSON.
    static Packet2.Result ReadResult(string text)
    {
      try { return JsonReader.Deserialize<Packet2.Result>(text); }
      catch (Exception e) { Debug.Log(e.Message); return null; }
    }

    /// <summary>
    /// "Hello" gives "hello" and "A" gives "a"; null or empty gives an empty string. Only the first
    /// character changes, and char.ToLower follows the current culture.
    /// </summary>
    public static string LowercaseFirst(string s)
    {
      if (string.IsNullOrEmpty(s))
      {
        return string.Empty;
      }

      return char.ToLower(s[0]) + s.Substring(1);
    }

    /// <summary>
    /// These overloads forward to the full one with null for the missing callbacks.
    /// </summary>
    public IEnumerator DoPostVoidFunction()
    {
      yield return StartCoroutine(DoPostVoidFunction(null, null, null));
    }

    public IEnumerator DoPostVoidFunction(CallbackEvent success)
    {
      yield return StartCoroutine(DoPostVoidFunction(success, null, null));
    }

    public IEnumerator DoPostVoidFunction(CallbackEvent success, FailedEvent failure)
    {
      yield return StartCoroutine(DoPostVoidFunction(success, failure, null));
    }

    /// <summary>
    /// Same steps as DoPost, with two differences: callbacks are plain delegates called
    /// synchronously within this coroutine, and the cookie string is read directly from
    /// responseHeaders instead of through UnityCookies.
    /// </summary>
    public IEnumerator DoPostVoidFunction(CallbackEvent success, FailedEvent failure, ErrorEvent error)
    {
      if (!this.requestHeader.ContainsKey("UDID") || this.headerRefresh)
      {
        string UDID = PlayerPrefs.GetString("UDID", SystemInfo.deviceUniqueIdentifier);

        if (UDID.Equals(string.Empty))
        {
          PlayerPrefs.SetString("UDID", SystemInfo.deviceUniqueIdentifier);
          UDID = PlayerPrefs.GetString("UDID", SystemInfo.deviceUniqueIdentifier);
        }

        PlayerPrefs.SetString("UDID", UDID);

        this.requestHeader.Remove("UDID");
        this.requestHeader.Remove("DeviceToken");
        this.requestHeader.Remove("PlatformType");
        this.requestHeader.Add("UDID", UDID);
        this.requestHeader.Add("DeviceToken", ElhazData.deviceToken);
        this.requestHeader.Add("PlatformType", ElhazData.platformType);
        this.header.Clear();
        this.header.Insert(0, new KeyValuePair<string, string>("UDID", UDID));
        this.header.Insert(0, new KeyValuePair<string, string>("DeviceToken", ElhazData.deviceToken));
        this.header.Insert(0, new KeyValuePair<string, string>("PlatformType", ElhazData.platformType.ToString()));
        this.headerRefresh = false;
      }

      WWW www = null;

      if (this.p != null && this.p.Count > 0)
      {
        WWWForm form = this.getWWWForm(this.p);
        www = new WWW(this.servletUrl + this.requestUri, form.data, this.requestHeader);
      }
      else
      {
        www = new WWW(this.servletUrl + this.requestUri, null, this.requestHeader);
      }

      while (!www.isDone)
      {
        yield return null;
      }

      if (www != null)
      {
        if (this.log)
        {
          var param = string.Empty;
          var headerParam = string.Empty;

          if (this.p != null && this.p.Count > 0)
          {
            if (this.p.Count > 0) param = "?";

            var i = 0;
            foreach (var value in this.p)
            {
              if (i > 0) param += "&";
              param += value.Key + "=" + Uri.EscapeDataString(value.Value);

              headerParam += value.Key + ": " + value.Value + "\n";
              i++;
            }
          }
        }

        this.p.Clear();

        if (www.error == null)
        {
          if (www.responseHeaders.ContainsKey("SET-COOKIE"))
          {
            char[] splitter = { ';' };
            // Here the raw Set-Cookie value comes straight from the response header dictionary.
            string[] setCookies = www.responseHeaders["SET-COOKIE"].Split(splitter);
            this.header.Clear();

            foreach (var setCookie in setCookies)
            {
              if (string.IsNullOrEmpty(setCookie)) continue;

              if (setCookie.IndexOf(this.sessionName) > -1)
              {
                this.requestHeader.Remove("COOKIE");
                this.requestHeader.Add("COOKIE", www.responseHeaders["SET-COOKIE"]);

                try
                {
                  char[] innerSplitter = { '=' };
                  string[] cookieSplit = setCookie.Split(innerSplitter);
                  this.cookie.Insert(0, new KeyValuePair<string, string>(this.sessionName, cookieSplit[1]));
                }
                catch
                {
                  Debug.LogError("Cookie JSESSIONID parser error");
                }

                break;
              }
            }
          }

          Packet2.Result rst = ReadResult(www.text);

          if (rst == null)
          {
            if (error != null)
            {
              error("Invalid response");
            }
          }
          else if (rst.success == true)
          {
            if (success != null)
            {
              if (rst._d != null && !rst._d.Equals(string.Empty))
              {
                success(rst._d);
              }
              else if (rst._l != null && !rst._l.Equals(string.Empty))
              {
                success(rst._l);
              }
              else
              {
                success(www.text);
              }
            }
          }
          else
          {
            Debug.Log(rst.error);

            if (failure != null)
            {
              failure(www.text, rst);
            }
          }
        }
        else
        {
          Debug.Log(www.error);

          if (error != null)
          {
            error(www.error);
          }
        }
      }
      else
      {
        this.p.Clear();

        Debug.Log(www.error);

        if (error != null)
        {
          error(www.error);
        }
      }

      www.Dispose();
    }

    /// <summary>
    /// Plain callbacks for DoPostVoidFunction, called directly.
    /// </summary>
    public delegate void CallbackEvent(string text);
    public delegate void FailedEvent(string text, Packet2.Result result);
    public delegate void ErrorEvent(string error);

    /// <summary>
    /// Coroutine callbacks for DoPost; each is run with StartCoroutine and awaited.
    /// </summary>
    public delegate IEnumerator Success(string text);
    public delegate IEnumerator Failure(string text, Packet2.Result result);
    public delegate IEnumerator Error(string error);
  }
}
