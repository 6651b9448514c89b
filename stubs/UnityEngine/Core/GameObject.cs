// Stand-in for Unity's UnityEngine.GameObject (engine not rebuilt): components, activation, tags, Find, messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool selfActive = true;
		internal Scene sceneOf;
		Transform tf;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) this.AddComponent(t);
		}
		internal GameObject(string name, bool rect)
		{
			this.name = name;
			this.tf = rect ? new RectTransform() : new Transform();
			this.Attach(this.tf);
			Engine.Register(this);
		}

		public Transform transform { get { return this.tf; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
		/// not defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get { return this.selfActive; } }
		public bool activeInHierarchy { get { return this.selfActive && (this.tf.parent == null || this.tf.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value)
		{
			if (this.selfActive == value) return;
			bool was = this.activeInHierarchy;
			this.selfActive = value;
			if (was != this.activeInHierarchy) Engine.ActivationChanged(this, !was);
		}
		internal void Attach(Component c) { c.go = this; this.components.Add(c); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(RectTransform) && !(this.tf is RectTransform)) return this.tf = Transform.ToRect(this.tf);
			var c = (Component)Activator.CreateInstance(componentType, true);
			this.Attach(c);
			// Only the first type of each RequireComponent is added here, while Unity adds every
			// type the attribute names, up to three.
			foreach (var r in componentType.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>())
				if (r.m_Type0 != null && this.GetComponent(r.m_Type0) == null) this.AddComponent(r.m_Type0);
			Engine.Added(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)this.AddComponent(typeof(T)); }

		internal IEnumerable<Component> Live { get { return this.components.Where(c => !c.destroyed); } }
		public Component GetComponent(Type type) { return this.Live.FirstOrDefault(type.IsInstanceOfType); }
		public T GetComponent<T>() { return this.Live.OfType<T>().FirstOrDefault(); }
		public Component GetComponent(string type) { return this.Live.FirstOrDefault(c => c.GetType().Name == type); }
		public T[] GetComponents<T>() { return this.Live.OfType<T>().ToArray(); }

		internal IEnumerable<GameObject> Descendants(bool includeInactive)
		{
			if (!includeInactive && !this.activeInHierarchy) yield break;
			yield return this;
			foreach (Transform c in this.tf.children.ToArray())
				foreach (GameObject g in c.gameObject.Descendants(includeInactive)) yield return g;
		}
		internal IEnumerable<GameObject> Ancestors()
		{
			for (Transform t = this.tf; t != null; t = t.parent) yield return t.gameObject;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) { return this.GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T GetComponentInChildren<T>() { return this.GetComponentInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return this.Descendants(includeInactive).SelectMany(g => g.Live).OfType<T>().ToArray(); }
		public T[] GetComponentsInChildren<T>() { return this.GetComponentsInChildren<T>(false); }
		public T GetComponentInParent<T>() { return this.GetComponentsInParent<T>().FirstOrDefault(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return this.Ancestors().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.Live).OfType<T>().ToArray(); }

		public void SendMessage(string methodName) { this.SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { this.SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.Send(new[] { this }, methodName, value, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { this.BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { Engine.Send(this.Descendants(false), methodName, parameter, options); }

		public static GameObject Find(string name) { return Engine.Find(name); }
		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.GameObjects(false).Where(g => g.tag == tag).ToArray(); }
	}
}
