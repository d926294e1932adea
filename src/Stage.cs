/*
 * Holds three public Hashtables, each created empty, that callers fill and read directly.
 */
using System.Collections;
using UnityEngine;

public class Stage
{
    public Hashtable stageGround = new Hashtable();
    public Hashtable stagePlane = new Hashtable();
	public Hashtable adventure = new Hashtable();
}
