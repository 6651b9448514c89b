// Stand-in for Unity's UnityEngine.EventSystems (engine not rebuilt): handler interfaces, event data, EventSystem, EventTrigger; PointerInput plays the input module's part for the start program.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right }
		public InputButton button;
		public int clickCount;
		public Vector2 position, pressPosition;
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	// Base of the UI components (MonoBehaviour with the Unity callbacks as overridable methods).
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
		public virtual bool IsActive() { return this.isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();
		static EventSystem() { Engine.OnReset += systems.Clear; }
		// The enabled EventSystem (null when the scene has none, as in Unity).
		public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) { this.currentSelectedGameObject = selected; }
		public bool IsPointerOverGameObject() { return PointerInput.Over != null && PointerInput.Over.activeInHierarchy; }
		protected override void OnEnable() { systems.Add(this); }
		protected override void OnDisable() { systems.Remove(this); }
	}

	public class PhysicsRaycaster : UIBehaviour { }

	public enum EventTriggerType { PointerEnter, PointerExit, PointerClick }

	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
	{
		[Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
		[Serializable] public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}
		public List<Entry> triggers = new List<Entry>();

		void Fire(EventTriggerType id, BaseEventData data)
		{
			foreach (var e in this.triggers.ToArray())
				if (e.eventID == id) e.callback.Invoke(data);
		}
		public virtual void OnPointerEnter(PointerEventData eventData) { this.Fire(EventTriggerType.PointerEnter, eventData); }
		public virtual void OnPointerExit(PointerEventData eventData) { this.Fire(EventTriggerType.PointerExit, eventData); }
		public virtual void OnPointerClick(PointerEventData eventData) { this.Fire(EventTriggerType.PointerClick, eventData); }
	}

	// Stand-in extra: what the input module does when the pointer goes over / clicks a UI object, for the start program and tests.
	public static class PointerInput
	{
		// The object the simulated pointer is over (null: none); EventSystem.IsPointerOverGameObject reads it.
		public static GameObject Over;
		static PointerInput() { Engine.OnReset += () => Over = null; }

		static PointerEventData Data(PointerEventData.InputButton button, int clickCount)
		{
			Vector2 p = Input.mousePosition;
			return new PointerEventData(EventSystem.current) { button = button, clickCount = clickCount, position = p, pressPosition = p };
		}

		// Sends to the active and enabled behaviours of go that implement the handler.
		static void Send<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : class
		{
			if (go == null || !go.activeInHierarchy) return;
			foreach (var mb in go.GetComponents<MonoBehaviour>())
				if (mb is T h && mb.isActiveAndEnabled) call(h, data);
		}

		public static void Enter(GameObject go)
		{
			if (Over != null && Over != go) Exit(Over);
			Over = go;
			Send<IPointerEnterHandler>(go, Data(PointerEventData.InputButton.Left, 0), (h, d) => h.OnPointerEnter(d));
		}

		public static void Exit(GameObject go)
		{
			if (Over == go) Over = null;
			Send<IPointerExitHandler>(go, Data(PointerEventData.InputButton.Left, 0), (h, d) => h.OnPointerExit(d));
		}

		// Enter, down, up, click and exit on go: a press and release of the button over it (clickCount 2: a double click).
		public static void Click(GameObject go, PointerEventData.InputButton button = PointerEventData.InputButton.Left, int clickCount = 1)
		{
			Enter(go);
			var data = Data(button, clickCount);
			Send<IPointerDownHandler>(go, data, (h, d) => h.OnPointerDown(d));
			Send<IPointerUpHandler>(go, data, (h, d) => h.OnPointerUp(d));
			Send<IPointerClickHandler>(go, data, (h, d) => h.OnPointerClick(d));
			Exit(go);
		}
	}
}
