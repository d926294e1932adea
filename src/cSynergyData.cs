/*
 * Holds a synergy's name and text plus a list of effect objects, which the two-argument
 * constructor leaves empty.
 */
using System.Collections.Generic;
using UnityEngine;


public class CSynergyData {

	public CSynergyData(string name, string text) {
		this.name = name;
		this.text = text;
	}
	
	public CSynergyData(string name, string text, List<GameObject> effectList) {
		this.name = name;
		this.text = text;
		this.effect = effectList;
	}
	

	public string name {
		get;
		set;
	}
	
	
	public string text {
		get;
		set;
	}
	
	public List<GameObject> effect = new List<GameObject>();
	
}
