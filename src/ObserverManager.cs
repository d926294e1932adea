/*
 * Routes named messages to GameObjects. Each listener names a message and a method, and
 * ExecuteListner broadcasts the message value to that method on each matching target and its
 * children.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObserverMessage
{
  public GameObject messageSource { get; set; }
  public string messageName { get; set; }
  public object messageValue { get; set; }

  public ObserverMessage(GameObject source, string name, object value)
  {
    this.messageSource = source;
    this.messageName = name;
    this.messageValue = value;
  }
}

public class ObserverListener
{
  public GameObject targetObject;
  public string messageName;
  public string methodName;

  public ObserverListener(GameObject source, string name, string method)
  {
    this.targetObject = source;
    this.messageName = name;
    this.methodName = method;
  }
}


public class ObserverManager : MonoBehaviour
{
  private static ObserverManager instance = null;
  List<ObserverListener> listeners = new List<ObserverListener>();

  public static ObserverManager Instance
  {
    get
    {
      if (null == instance)
      {
        // Null when no ObserverManager exists in the scene; the search repeats on each access
        // until one is found.
        instance = GameObject.FindObjectOfType<ObserverManager>();
      }

      return instance;
    }
  }

  public void AddListner(ObserverListener listener)
  {
    listeners.Add(listener);
  }

  public void RemoveListner(ObserverListener listener)
  {
    listeners.Remove(listener);
  }

  public void ExecuteListner(ObserverMessage message)
  {
    // FindAll takes a snapshot, so adding or removing listeners during dispatch doesn't affect
    // this round. Targets lacking the method are skipped without error.
    List<ObserverListener> listenerList = listeners.FindAll(listener => listener.messageName == message.messageName);

    for (int i = 0; i < listenerList.Count; i++)
    {
      listenerList[i].targetObject.BroadcastMessage(listenerList[i].methodName,
          message.messageValue, SendMessageOptions.DontRequireReceiver);
    }
  }
}
