/*
 * Plain holder for a skill's name, description text and skillType; each constructor fills only the
 * fields it is given, and the others stay null.
 */
using UnityEngine;

public class SkillInfo
{
	public SkillInfo()
	{
		
	}
	
	public SkillInfo(string name, string text)
	{
		this.name = name;
		this.text = text;
	}
	
	public SkillInfo(string name, string text, string skillType)
	{
		this.name = name;
		this.text = text;
		this.skillType = skillType;
	}
	
	public string name
	{
		get;
		set;
	}
	
	public string text
	{
		get;
		set;
	}

	public string skillType
	{
		get;
		set;
	}
}
