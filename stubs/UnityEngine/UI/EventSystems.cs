// Stand-in for Unity's UnityEngine.EventSystems (engine not rebuilt): handler interfaces, event data, EventSystem, EventTrigger; PointerInput plays the input module's part for the start program.
// UI is not laid out, so UI objects are reached by PointerInput (the start program's click on a named object); the 3D world is reached as
// Unity's input module does it: each frame the enabled EventSystem casts the mouse through every enabled camera's PhysicsRaycaster and sends
// enter/exit, down/up/click (clickCount counts quick clicks) to the first object up from the collider hit that handles them. The raycaster
// does not hit triggers (the game's range volumes would cover the buildings). A handler's exception is logged and the frame goes on.
// Raycast blocking as Unity's: the topmost graphic under the pointer takes it. Nothing is laid out, so only a full-screen panel is known
// to be under the pointer: an active CanvasGroup that blocks raycasts (with every group above it), draws a graphic of its own (its
// background) and is stretched over its canvas (anchors 0..1 up to the canvas) takes the clicks and hovers meant for what it is drawn
// over - the 3D world, UI of a canvas with a lower sortingOrder, UI before it in its own canvas (later in the hierarchy = on top).
// Its own controls are reached; keys are not raycast and always reach the game.
using System;
using System.Collections.Generic;
using System.Linq;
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
		public enum InputButton { Left, Right, Middle }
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

		// The input module's pass over the 3D world, once a frame before Update.
		static GameObject hovered;
		static readonly GameObject[] pressed = new GameObject[3], lastClicked = new GameObject[3];
		static readonly int[] clicks = new int[3];
		static readonly float[] lastClickTime = new float[3];
		static readonly Vector2[] pressPositions = new Vector2[3];
		internal static void Process()
		{
			if (current == null) { hovered = null; return; }
			GameObject hit = null;
			float nearest = float.MaxValue;
			if (PointerInput.Over == null)
				foreach (PhysicsRaycaster r in PhysicsRaycaster.all.ToArray())
				{
					Camera cam = r.isActiveAndEnabled ? r.GetComponent<Camera>() : null;
					if (cam == null || !cam.isActiveAndEnabled) continue;
					if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit h, cam.farClipPlane, r.eventMask, QueryTriggerInteraction.Ignore) && h.distance < nearest)
					{ nearest = h.distance; hit = h.collider.gameObject; }
				}
			if (hit != null && PointerInput.Blocker(hit) != null) hit = null; // UI drawn over the world takes the pointer
			if (hovered != null && !hovered.activeInHierarchy) hovered = null;
			if (hit != hovered)
			{
				PointerInput.Bubble<IPointerExitHandler>(hovered, PointerInput.Data(PointerEventData.InputButton.Left, 0), (x, d) => x.OnPointerExit(d));
				hovered = hit;
				PointerInput.Bubble<IPointerEnterHandler>(hovered, PointerInput.Data(PointerEventData.InputButton.Left, 0), (x, d) => x.OnPointerEnter(d));
			}
			for (int b = 0; b < 3; b++)
			{
				var button = (PointerEventData.InputButton)b;
				if (Input.GetMouseButtonDown(b))
				{
					pressPositions[b] = Input.mousePosition;
					bool again = lastClicked[b] != null && lastClicked[b] == PointerInput.Handler<IPointerClickHandler>(hit) && Time.unscaledTime - lastClickTime[b] < 0.3f;
					clicks[b] = again ? clicks[b] + 1 : 1;
					var data = PointerInput.Data(button, clicks[b]);
					pressed[b] = PointerInput.Bubble<IPointerDownHandler>(hit, data, (x, d) => x.OnPointerDown(d)) ?? PointerInput.Handler<IPointerClickHandler>(hit);
				}
				if (Input.GetMouseButtonUp(b))
				{
					var data = PointerInput.Data(button, clicks[b]);
					data.pressPosition = pressPositions[b];
					GameObject down = pressed[b];
					pressed[b] = null;
					PointerInput.Bubble<IPointerUpHandler>(down, data, (x, d) => x.OnPointerUp(d));
					if (down != null && PointerInput.Handler<IPointerClickHandler>(hit) == down)
					{
						lastClicked[b] = down;
						lastClickTime[b] = Time.unscaledTime;
						PointerInput.Bubble<IPointerClickHandler>(down, data, (x, d) => x.OnPointerClick(d));
					}
				}
			}
		}
		internal static void ResetPointer()
		{
			hovered = null;
			for (int b = 0; b < 3; b++) { pressed[b] = lastClicked[b] = null; clicks[b] = 0; }
		}
	}

	// The camera's raycaster: the 3D objects under the mouse get the pointer events (see EventSystem.Process).
	public class PhysicsRaycaster : UIBehaviour
	{
		internal static readonly List<PhysicsRaycaster> all = new List<PhysicsRaycaster>();
		static PhysicsRaycaster() { Engine.OnReset += all.Clear; }
		public LayerMask eventMask = -1;
		protected override void OnEnable() { all.Add(this); }
		protected override void OnDisable() { all.Remove(this); }
	}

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
		static PointerInput() { Engine.OnReset += () => { Over = null; EventSystem.ResetPointer(); }; }

		internal static PointerEventData Data(PointerEventData.InputButton button, int clickCount)
		{
			Vector2 p = Input.mousePosition;
			return new PointerEventData(EventSystem.current) { button = button, clickCount = clickCount, position = p, pressPosition = p };
		}

		// The panel drawn over go (UI, or an object of the 3D world) that takes a pointer meant for it, by the blocking rule above; null: none.
		public static GameObject Blocker(GameObject go)
		{
			if (go == null) return null;
			Canvas canvas = go.GetComponentInParent<Canvas>();
			CanvasGroup.all.RemoveAll(g => g == null);
			foreach (CanvasGroup g in CanvasGroup.all)
			{
				if (!g.blocksRaycasts || !g.isActiveAndEnabled || g.GetComponent<UI.Graphic>() == null) continue;
				Canvas over = g.GetComponentInParent<Canvas>();
				if (over == null || !over.isActiveAndEnabled || !Stretched(g.transform, over) || g.gameObject.GetComponentsInParent<CanvasGroup>().Any(p => p.enabled && !p.blocksRaycasts)) continue;
				if (canvas == null || over != canvas && over.sortingOrder > canvas.sortingOrder) return g.gameObject;
				string a = Order(g.transform), b = Order(go.transform); // a panel and what is in it (or around it): the click reaches it
				if (over == canvas && !a.StartsWith(b, StringComparison.Ordinal) && !b.StartsWith(a, StringComparison.Ordinal) && string.CompareOrdinal(a, b) > 0) return g.gameObject;
			}
			return null;
		}
		static bool Stretched(Transform t, Canvas canvas)
		{
			for (; t != canvas.transform; t = t.parent)
				if (!(t is RectTransform r) || r.anchorMin != Vector2.zero || r.anchorMax != Vector2.one) return false;
			return true;
		}
		// The drawing order of a canvas's UI: depth first, later siblings over earlier ones.
		static string Order(Transform t)
		{
			string order = "";
			for (; t != null; t = t.parent) order = t.GetSiblingIndex().ToString("D6") + "/" + order;
			return order;
		}

		// Sends to the active and enabled behaviours of go that implement the handler; an exception is logged, as Unity's ExecuteEvents does.
		static bool Send<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : class
		{
			if (go == null || !go.activeInHierarchy) return false;
			bool handled = false;
			foreach (var mb in go.GetComponents<MonoBehaviour>())
				if (mb is T h && mb.isActiveAndEnabled)
				{
					handled = true;
					Run(() => call(h, data));
				}
			return handled;
		}
		// The first object from go up its parents that handles T (null: none).
		internal static GameObject Handler<T>(GameObject go) where T : class
		{
			for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
				foreach (var mb in t.gameObject.GetComponents<MonoBehaviour>())
					if (mb is T && mb.isActiveAndEnabled) return t.gameObject;
			return null;
		}
		// Sends to the first object from go up that handles T; returns it.
		internal static GameObject Bubble<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : class
		{
			GameObject target = Handler<T>(go);
			Send(target, data, call);
			return target;
		}
		// Runs a UI or pointer handler as the input module does: an exception is logged and the frame goes on.
		public static void Run(Action handler)
		{
			try { handler(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		public static void Enter(GameObject go)
		{
			go = Blocker(go) ?? go;
			if (Over != null && Over != go) Exit(Over);
			Over = go;
			Send<IPointerEnterHandler>(go, Data(PointerEventData.InputButton.Left, 0), (h, d) => h.OnPointerEnter(d));
		}

		public static void Exit(GameObject go)
		{
			if (Over == go) Over = null;
			Send<IPointerExitHandler>(go, Data(PointerEventData.InputButton.Left, 0), (h, d) => h.OnPointerExit(d));
		}

		// Enter, down, up, click and exit on go (or the panel drawn over it): a press and release of the button over it (clickCount 2: a double click).
		public static void Click(GameObject go, PointerEventData.InputButton button = PointerEventData.InputButton.Left, int clickCount = 1)
		{
			go = Blocker(go) ?? go;
			Enter(go);
			var data = Data(button, clickCount);
			Send<IPointerDownHandler>(go, data, (h, d) => h.OnPointerDown(d));
			Send<IPointerUpHandler>(go, data, (h, d) => h.OnPointerUp(d));
			Send<IPointerClickHandler>(go, data, (h, d) => h.OnPointerClick(d));
			Exit(go);
		}
	}
}
