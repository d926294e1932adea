/*
 * Keeps inactive GameObjects on a stack for reuse. The prefab constructor creates bufferCount
 * inactive clones up front. PopObject returns the most recently pushed live object, skipping
 * destroyed ones, and returns null when empty rather than creating more. PushObject deactivates an
 * object and stores it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool {
    short bufferCount { get; set; }
    short maxBuffer { get; set; }
    private Stack<GameObject> objectStack;
    Object baseObject { get; set; }

    /// <summary>
    /// Starts with an empty stack and no prefab, so only objects later pushed can be popped.
    /// </summary>
    public ObjectPool(short bufferCount)
    {
        this.bufferCount = bufferCount;
        objectStack = new Stack<GameObject>();
    }
    public ObjectPool(short bufferCount, Object prefab)
    {
        this.bufferCount = bufferCount;
        baseObject = prefab;

        Initialize();
    }
    void Initialize()
    {
        objectStack = new Stack<GameObject>();
        for(int i = 0; i < bufferCount; i++)
        {
            // The cast yields null when the prefab is not a GameObject, and the next line then
            // fails.
            GameObject obj = Object.Instantiate(baseObject) as GameObject;
            obj.SetActive(false);
            objectStack.Push(obj);
        }

    }

    public GameObject PopObject()
    {
        if (objectStack.Count > 0)
        {
            GameObject obj = objectStack.Pop();
            // UnityEngine.Object's Equals(null) is true for destroyed objects, so destroyed
            // entries are discarded and the next one is tried.
            if (obj.Equals(null))
            {
                return PopObject();
            }
            return obj;
        }
        return null;
    }
    public void PushObject(GameObject obj)
    {
        // Destroyed objects are not put back on the stack.
        if(!obj.Equals(null))
        {
            obj.SetActive(false);
            objectStack.Push(obj);
        }
    }
}
