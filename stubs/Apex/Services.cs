// Stand-in for Apex Path's services and messages (Apex.Services, Apex.Messages): a message bus that hands each posted message to the subscribers of its type at once.
using System.Collections.Generic;
using UnityEngine;

namespace Apex.Services
{
	public interface IHandleMessage<T>
	{
		void Handle(T message);
	}

	public class BasicMessageBus
	{
		readonly Dictionary<System.Type, List<object>> subscribers = new Dictionary<System.Type, List<object>>();

		public void Subscribe<T>(IHandleMessage<T> subscriber)
		{
			if (!this.subscribers.TryGetValue(typeof(T), out var list)) this.subscribers[typeof(T)] = list = new List<object>();
			if (!list.Contains(subscriber)) list.Add(subscriber);
		}

		public void Unsubscribe<T>(IHandleMessage<T> subscriber)
		{
			if (this.subscribers.TryGetValue(typeof(T), out var list)) list.Remove(subscriber);
		}

		public void Post<T>(T message)
		{
			if (!this.subscribers.TryGetValue(typeof(T), out var list)) return;
			foreach (IHandleMessage<T> s in list.ToArray())
				if (list.Contains(s)) s.Handle(message);
		}
	}

	public static class GameServices
	{
		static GameServices() { Engine.OnReset += () => messageBus = new BasicMessageBus(); }
		public static BasicMessageBus messageBus { get; private set; } = new BasicMessageBus();
	}
}

namespace Apex.Messages
{
	public class UnitNavigationEventMessage
	{
		public enum Event { DestinationReached, StoppedDestinationBlocked, Stuck, StoppedNoRouteExists }

		public UnitNavigationEventMessage(GameObject entity, Event eventCode) { this.entity = entity; this.eventCode = eventCode; }
		public GameObject entity;
		public Event eventCode;
	}

	public class GridStatusMessage
	{
		public enum StatusCode { Initialized }

		public GridStatusMessage(StatusCode status) { this.status = status; }
		public StatusCode status;
	}
}
