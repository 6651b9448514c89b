// Stand-in for Unity's UnityEngine.Transform (engine not rebuilt): the hierarchy and local/world position, rotation, scale.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentT;
		Vector3 localPos, localScl = Vector3.one;
		Quaternion localRot = Quaternion.identity;

		public bool hasChanged { get; set; } = true;
		public Vector3 localPosition { get { return this.localPos; } set { this.localPos = value; this.hasChanged = true; } }
		public Quaternion localRotation { get { return this.localRot; } set { this.localRot = value; this.hasChanged = true; } }
		public Vector3 localScale { get { return this.localScl; } set { this.localScl = value; this.hasChanged = true; } }
		public Vector3 localEulerAngles { get { return this.localRot.eulerAngles; } set { this.localRotation = Quaternion.Euler(value); } }
		public Vector3 position
		{
			get { return this.parentT == null ? this.localPos : this.parentT.TransformPoint(this.localPos); }
			set { this.localPosition = this.parentT == null ? value : this.parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return this.parentT == null ? this.localRot : this.parentT.rotation * this.localRot; }
			set { this.localRotation = this.parentT == null ? value : Quaternion.Inverse(this.parentT.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return this.rotation.eulerAngles; } set { this.rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return this.parentT == null ? this.localScl : Vector3.Scale(this.parentT.lossyScale, this.localScl); } }
		public Vector3 forward { get { return this.rotation * Vector3.forward; } set { this.rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return this.rotation * Vector3.right; } set { this.rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return this.rotation * Vector3.up; } set { this.rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = this.localPos + this.localRot * Vector3.Scale(this.localScl, p);
			return this.parentT == null ? v : this.parentT.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(this.localRot) * ((this.parentT == null ? p : this.parentT.InverseTransformPoint(p)) - this.localPos);
			return new Vector3(Div(v.x, this.localScl.x), Div(v.y, this.localScl.y), Div(v.z, this.localScl.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		public Vector3 TransformDirection(Vector3 d) { return this.rotation * d; }

		public void Translate(Vector3 translation, Space relativeTo = Space.Self) { this.position += relativeTo == Space.Self ? this.TransformDirection(translation) : translation; }
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) { this.Translate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) this.localRotation = this.localRot * q;
			else this.rotation = q * this.rotation;
		}
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) { this.Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
		public void LookAt(Vector3 worldPosition) { this.LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - this.position;
			if (d != Vector3.zero) this.rotation = Quaternion.LookRotation(d, worldUp);
		}

		public Transform parent { get { return this.parentT; } set { this.SetParent(value, true); } }
		public Transform root { get { return this.parentT == null ? this : this.parentT.root; } }
		public int childCount { get { return this.children.Count; } }
		public Transform GetChild(int index) { return this.children[index]; }
		public bool IsChildOf(Transform parent) { return this == parent || (this.parentT != null && this.parentT.IsChildOf(parent)); }
		public IEnumerator GetEnumerator() { return this.children.ToList().GetEnumerator(); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p == this.parentT) return;
			bool was = this.gameObject.activeInHierarchy;
			Vector3 pos = this.position, scl = this.lossyScale;
			Quaternion rot = this.rotation;
			this.parentT?.children.Remove(this);
			this.parentT = p;
			p?.children.Add(this);
			if (p != null) Engine.MoveToScene(this.gameObject, p.gameObject.sceneOf);
			if (worldPositionStays)
			{
				this.position = pos;
				this.rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				this.localScale = new Vector3(Div(scl.x, ps.x), Div(scl.y, ps.y), Div(scl.z, ps.z));
			}
			if (was != this.gameObject.activeInHierarchy) Engine.ActivationChanged(this.gameObject, !was);
		}
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
				if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
			return t;
		}
		public int GetSiblingIndex() { return this.parentT == null ? Engine.RootIndex(this) : this.parentT.children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			// A transform with no parent keeps its place in this stub, so SetSiblingIndex,
			// SetAsFirstSibling and SetAsLastSibling do nothing on a root object, unlike Unity,
			// which reorders the scene's root objects.
			if (this.parentT == null) return;
			List<Transform> l = this.parentT.children;
			l.Remove(this);
			l.Insert(Mathf.Clamp(index, 0, l.Count), this);
		}
		public void SetAsFirstSibling() { this.SetSiblingIndex(0); }
		public void SetAsLastSibling() { this.SetSiblingIndex(int.MaxValue); }

		internal void CopyFrom(Transform t) { this.localPos = t.localPos; this.localRot = t.localRot; this.localScl = t.localScl; }
		internal static RectTransform ToRect(Transform t)
		{
			var r = new RectTransform { localPos = t.localPos, localRot = t.localRot, localScl = t.localScl, parentT = t.parentT };
			r.go = t.go;
			r.go.components[r.go.components.IndexOf(t)] = r;
			if (t.parentT != null) t.parentT.children[t.parentT.children.IndexOf(t)] = r;
			r.children.AddRange(t.children);
			foreach (Transform c in r.children) c.parentT = r;
			t.destroyed = true;
			return r;
		}
	}

	public enum Space { World, Self }
}
