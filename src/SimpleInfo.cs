/*
 * Plain holder for two UI text strings and a texName; each constructor fills only the fields it
 * takes, and the rest stay null.
 */
using UnityEngine;

public class SimpleInfo
{
	public SimpleInfo()
	{

	}

	public SimpleInfo(string text1, string text2)
	{
		this.text1 = text1;
		this.text2 = text2;
	}

	public SimpleInfo(string text1, string text2, string texName)
	{
		this.text1 = text1;
		this.text2 = text2;
		this.texName = texName;
	}

	public string text1
	{
		get;
		set;
	}

	public string text2
	{
		get;
		set;
	}

	public string texName
	{
		get;
		set;
	}
}
