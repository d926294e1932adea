/*
 * Wraps one server message: the string constructor parses JSON with JsonFx and copies every field,
 * AddParam builds up the p map, and Deserialize turns the d payload into a typed result only when
 * r matches the given request name.
 */
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

public class PacketData
{
	public int i { get; set; }

	public string a { get; set; }

	public string r { get; set; }

	public object d { get; set; }

	public Dictionary<string, string> p = new Dictionary<string, string>();

	public bool e { get; set; }

	public PacketData()
	{
		this.i = 0;
		this.a = null;
		this.r = null;
		this.d = null;
		this.p = new Dictionary<string, string>();
		this.e = false;
	}

	public PacketData(string message)
	{
		PacketData packetData = JsonReader.Deserialize<PacketData>(message);
		this.i = packetData.i;
		this.a = packetData.a;
		this.r = packetData.r;
		this.d = packetData.d;
		this.p = packetData.p;
		this.e = packetData.e;
	}

	public PacketData AddParam(string name, string value)
	{
		// Dictionary.Add throws if the name is already present; returning this lets calls be
		// chained.
		this.p.Add(name, value);
		return this;
	}

	public T Deserialize<T>(string request) where T : class
	{
		// The comparison ignores case by upper-casing both sides.
		if(this.r.ToUpper().Equals(request.ToUpper()))
		{
			try
			{
				// The payload's string form is URL-unescaped before being parsed as JSON into T,
				// and d is replaced by the parsed object.
				string text = System.Uri.UnescapeDataString(this.d.ToString());
				this.d = System.Activator.CreateInstance(typeof(T));
				this.d = JsonReader.Deserialize<T>(text);
				return (T)((object)System.Convert.ChangeType(this.d, typeof(T)));
			}
			catch
			{
				ClientManager.Instance.Log("Deserialize error");
				this.d = null;
				return (T)((object)System.Convert.ChangeType(null, typeof(T)));
			}
		}
		else
		{
			this.d = null;
			return (T)((object)System.Convert.ChangeType(null, typeof(T)));
		}
	}
}
