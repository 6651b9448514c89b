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
		public bool CompareTag(string tag) { return this.go.tag == tag; }

		public Component GetComponent(Type type) { return this.go.GetComponent(type); }
		public T GetComponent<T>() { return this.go.GetComponent<T>(); }
		public Component GetComponent(string type) { return this.go.GetComponent(type); }
		public Component[] GetComponents(Type type) { return this.go.GetComponents(type); }
		public T[] GetComponents<T>() { return this.go.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { this.go.GetComponents(results); }
		public Component GetComponentInChildren(Type t, bool includeInactive = false) { return this.go.GetComponentInChildren(t, includeInactive); }
		public T GetComponentInChildren<T>(bool includeInactive) { return this.go.GetComponentInChildren<T>(includeInactive); }
		public T GetComponentInChildren<T>() { return this.go.GetComponentInChildren<T>(false); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return this.go.GetComponentsInChildren(t, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return this.go.GetComponentsInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return this.go.GetComponentsInChildren<T>(false); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { this.go.GetComponentsInChildren(includeInactive, result); }
		public void GetComponentsInChildren<T>(List<T> results) { this.go.GetComponentsInChildren(false, results); }
		public Component GetComponentInParent(Type t) { return this.go.GetComponentInParent(t); }
		public T GetComponentInParent<T>() { return this.go.GetComponentInParent<T>(); }
		public Component[] GetComponentsInParent(Type t, bool includeInactive = false) { return this.go.GetComponentsInParent(t, includeInactive); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return this.go.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { this.go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { this.go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { this.go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { this.go.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { this.go.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { this.go.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { this.go.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { this.go.BroadcastMessage(methodName, parameter, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { this.go.SendMessageUpwards(methodName, value, options); }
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

	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
}
