/*
 * Serializable group of three GameObject references that Unity stores and edits together.
 */
using UnityEngine;

/// <summary>
/// Adventure object.
/// </summary>
[System.Serializable]
public class AdventureObject
{
    public GameObject adventureObject;
    public GameObject waitEffect;
    public GameObject actionEffect;
}
