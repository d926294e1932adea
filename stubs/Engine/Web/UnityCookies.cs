// Stand-in for the UnityCookies helper: the raw Set-Cookie text of a WWW reply (the engine keeps header keys upper-case).
using UnityEngine;

public static class UnityCookies
{
	public static string GetRawCookieString(WWW www)
	{
		string cookies;
		if (www == null || www.responseHeaders == null || !www.responseHeaders.TryGetValue("SET-COOKIE", out cookies)) return string.Empty;
		return cookies;
	}
}
