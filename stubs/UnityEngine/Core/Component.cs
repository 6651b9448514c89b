// Stand-in for Unity's UnityEngine.Component and Behaviour (engine not rebuilt): a part of a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return this.go; } }
		public Transform transform { get { return this.go.transform; } }
		public string tag { get { return this.go.tag; } set { this.go.tag = value; } }
		/// <summary>
		/// An undefined tag only compares false in this stub, while Unity also logs an error for
		/// it.
		/// </summary>
		public bool CompareTag(string tag) { return this.go.tag == tag; }

		public Component GetComponent(Type type) { return this.go.GetComponent(type); }
		public T GetComponent<T>() { return this.go.GetComponent<T>(); }
		public Component GetComponent(string type) { return this.go.GetComponent(type); }
		public T GetComponentInChildren<T>() { return this.go.GetComponentInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return this.go.GetComponentsInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return this.go.GetComponentsInChildren<T>(false); }
		public T GetComponentInParent<T>() { return this.go.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { this.go.SendMessage(methodName); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { this.go.BroadcastMessage(methodName, options); }
	}

	public class Behaviour : Component
	{
		internal bool on = true;

		public bool enabled
		{
			get { return this.on; }
			set
			{
				if (this.on == value) return;
				this.on = value;
				Engine.EnabledChanged(this);
			}
		}
		public bool isActiveAndEnabled { get { return this.on && this.go != null && this.go.activeInHierarchy; } }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
