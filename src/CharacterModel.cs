/*
 * Holds six public Hashtables for one character, each created empty, which callers fill and read
 * directly as untyped lookups.
 */
using System.Collections;
using UnityEngine;

//character에 필요한 정보 저장용 class
public class CharacterModel
{
    public Hashtable model = new Hashtable();
    public Hashtable effect = new Hashtable();
    public Hashtable animation = new Hashtable();
    public Hashtable damageRate = new Hashtable();
    public Hashtable addDamageRate = new Hashtable();
	public Hashtable characterSet = new Hashtable();
}
