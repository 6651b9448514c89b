// Stand-in for Unity's UnityEngine.Object (engine not rebuilt): identity, names, Instantiate/Destroy/Find, destroyed-equals-null.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal int id = ++nextId;
		internal bool destroyed;
		string objName;

		public string name
		{
			get { return this is Component c && c.go != null ? c.go.name : this.objName ?? ""; }
			set { if (this is Component c && c.go != null) c.go.name = value; else this.objName = value; }
		}
		internal Object Copy() { var o = (Object)this.MemberwiseClone(); o.id = ++nextId; return o; }
		public int GetInstanceID() { return this.id; }
		public override int GetHashCode() { return this.id; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && this.destroyed; }
		public override string ToString() { return this.name + " (" + this.GetType().FullName + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, false, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, null, false, t => { t.position = position; t.rotation = rotation; }); }
		public static Object Instantiate(Object original, Transform parent) { return Engine.Clone(original, parent, false, null); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj) Engine.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (obj) Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target) { Engine.KeepOnLoad(target); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return Engine.FindObjects(type, false).FirstOrDefault(); }
		// As in Unity the array is of the asked type, so `as T[]` gives it.
		public static Object[] FindObjectsOfType(Type type)
		{
			Object[] found = Engine.FindObjects(type, false).ToArray(), typed = (Object[])Array.CreateInstance(type, found.Length);
			Array.Copy(found, typed, found.Length);
			return typed;
		}
	}
}
