/*
 * Holds one resident's IDs, speed and XML path node, read-only after construction, plus a settable
 * npc reference.
 */
using UnityEngine;
using System.Xml;

public class CResident{
	
	public ResidentsFSM npc {get;set;}
	
	private string resident_ID;
	private string path_ID;
	private string ai_ID;
	private float ai_Speed;
	
	private XmlNode pathdata;
	
	/// <summary>
	/// The model_ID argument is kept in ai_ID and returned by modelID.
	/// </summary>
	public CResident(string resident_ID, string path_ID, string model_ID, float speed, XmlNode pathNode){
		this.resident_ID = resident_ID;
		this.path_ID = path_ID;
		this.ai_ID = model_ID;
		this.ai_Speed = speed;
		this.pathdata = pathNode;
	}
	
	public string residentID{
		get{
			return resident_ID;
		}
	}
	
	public string pathID{
		get{
			return path_ID;
		}
	}
	
	public string modelID{
		get{
			return ai_ID;
		}
	}
	
	public float speed{
		get{
			return ai_Speed;
		}
	}
	
	public XmlNode pathNode{
		get{
			return pathdata;
		}
	}
	
}
