using System;
using System.Collections.Generic;
using Events;
using UnityEngine;

// Game-wide message hub: listeners are kept per event type and called when an event of that type is raised.
public class EventManager
{
	static EventManager instanceInternal;

	public static EventManager instance
	{
		get { return instanceInternal ?? (instanceInternal = new EventManager()); }
	}

	public delegate void EventDelegate<T>(T e) where T : GameEvent;

	Dictionary<Type, List<Delegate>> listeners = new Dictionary<Type, List<Delegate>>();
	Dictionary<Delegate, Action<GameEvent>> calls = new Dictionary<Delegate, Action<GameEvent>>();

	public void AddListener<T>(EventDelegate<T> del) where T : GameEvent
	{
		if (del == null || this.calls.ContainsKey(del))
			return;
		List<Delegate> list;
		if (!this.listeners.TryGetValue(typeof(T), out list))
			this.listeners[typeof(T)] = list = new List<Delegate>();
		list.Add(del);
		this.calls[del] = e => del((T)e);
	}

	// A new delegate of the same method and object equals the one added, so it takes that one off.
	public void RemoveListener<T>(EventDelegate<T> del) where T : GameEvent
	{
		if (del != null && this.calls.Remove(del))
			this.listeners[typeof(T)].Remove(del);
	}

	// Calls a copy of the listener list, so listeners may add or remove listeners meanwhile;
	// one taken off before its turn is skipped, one that throws is logged and the others still run.
	public void Raise(GameEvent e)
	{
		List<Delegate> list;
		if (e == null || !this.listeners.TryGetValue(e.GetType(), out list))
			return;
		foreach (Delegate del in list.ToArray())
		{
			Action<GameEvent> call;
			if (!this.calls.TryGetValue(del, out call))
				continue;
			try
			{
				call(e);
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
		}
	}
}
