/*
 * Wraps a value with an id and a change event, judging change by comparing JSON serializations.
 * Each instance takes the next id, under a lock, from a counter shared by every instance with the
 * same T.
 */
using System;
using UnityEngine;

namespace Module
{
  public class ObData<T> where T : class
  {
    public delegate void ChangedEventHandler(object obj);
    public event ChangedEventHandler ChangedEvent;

    public static object _IDLock = new object();
    /// <summary>
    /// Static fields of a generic class are separate for each T, so ObData&lt;A&gt; and
    /// ObData&lt;B&gt; each number from 1.
    /// </summary>
    public static long _NextID = 0;

    private T _Data;
    public T Data { get { return _Data; } set { SetData(value); } }

    private long _DataID;
    public long DataID { get { return _DataID; } }

    public ObData()
    {
      lock (ObData<T>._IDLock)
      {
        this._DataID = ++ObData<T>._NextID;
      }
    }

    public ObData(T newValue)
    {
      lock (ObData<T>._IDLock)
      {
        this._DataID = ++ObData<T>._NextID;
      }

      this._Data = newValue;
    }

    /// <summary>
    /// Stores the value and calls PostChangedEvent only when the current value is null or
    /// serializes differently.
    /// </summary>
    public void SetData(T newValue)
    {
      if (Data == null || !Data.ObjEquals(newValue))
      {
        this._Data = newValue;

        PostChangedEvent();
      }
    }

    public void PostChangedEvent()
    {
    }

    private void _ChangedEvent()
    {
      if (ChangedEvent != null)
        ChangedEvent(Data);
    }
  }

  public static class ObjectExtensions
  {
    public static Boolean ObjEquals(this object targetObj, object sourceObj)
    {
      string s = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(targetObj);
      string r = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(sourceObj);

      return s == r;
    }
  }
}
