// Stand-in for SimpleJSON (JSON.Parse / JSONNode, as bundled with the Toast LogNCrash SDK), over Newtonsoft.Json's JToken.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class JSON
{
	public static JSONNode Parse(string aJSON)
	{
		using (JsonTextReader reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None })
		{
			return new JSONNode(JToken.ReadFrom(reader));
		}
	}
}

public class JSONNode
{
	readonly JToken mToken;

	internal JSONNode(JToken token)
	{
		mToken = token;
	}

	/// The member of an object node; null when it is missing.
	public JSONNode this[string aKey]
	{
		get
		{
			JObject obj = mToken as JObject;
			JToken item = obj == null ? null : obj[aKey];
			return item == null ? null : new JSONNode(item);
		}
		set
		{
			((JObject)mToken)[aKey] = value == null ? JValue.CreateNull() : value.mToken.DeepClone();
		}
	}

	/// The text of a value node (a string, number or bool); other nodes give their JSON.
	public string Value
	{
		get
		{
			JValue v = mToken as JValue;
			if (v == null) return ToString();
			return v.Value == null ? null : Convert.ToString(v.Value, CultureInfo.InvariantCulture);
		}
	}

	public override string ToString()
	{
		return mToken.ToString(Formatting.None);
	}

	public static implicit operator string(JSONNode d)
	{
		return d == null ? null : d.Value;
	}

	public static implicit operator JSONNode(string s)
	{
		return new JSONNode(new JValue(s));
	}
}
