/*
 * Collects named callbacks posted under a lock and runs each once in Unity's per-frame Update.
 * Post ignores a name already pending; Update drains the shared queue under the lock, then runs
 * callbacks outside it and frees each name afterward.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Module
{
	public class UIEvent : MonoBehaviour
	{
		public object eventLock;
		public Dictionary<string, EventCall> events;
		public Queue<EventCall> eventQueue;
		public Queue<EventCall> eventOutputQueue;

		private void Awake()
		{
			this.eventLock = new object();
			this.events = new Dictionary<string, EventCall>();
			this.eventQueue = new Queue<EventCall>();
			this.eventOutputQueue = new Queue<EventCall>();
		}


		public void Post(string eventName, EventCallback callback)
		{
			lock(this.eventLock)
			{
				if(!this.events.ContainsKey(eventName))
				{
					EventCall e = new EventCall()
					{
						eventName = eventName,
						eventCallback = callback,
					};

					this.events.Add(eventName, e);
					this.eventQueue.Enqueue(e);
				}
			}
		}

		private float accum = 0.0f;
		private int frames = 0;
		private float timeleft;

		public void Update()
		{
			lock(this.eventLock)
			{
				while(this.eventQueue.Count > 0)
				{
					this.eventOutputQueue.Enqueue(this.eventQueue.Dequeue());
				}
			}

			while(this.eventOutputQueue.Count > 0)
			{
				EventCall e = this.eventOutputQueue.Dequeue();

				if(e.eventCallback != null)
				{
					e.eventCallback();
				}

				// Removing the name only after its callback runs means a callback that posts its
				// own name again is ignored; posts of other names made during a callback wait for
				// the next frame.
				lock(this.eventLock)
				{
					this.events.Remove(e.eventName);
				}
			}
		}

		public class EventCall
		{
			public string eventName;
			public int eventHashCode;
			public EventCallback eventCallback;
		}

		public delegate void EventCallback();
	}
}
