// Stand-in for Unity's UnityEngine.Material and Shader (engine not rebuilt): a material keeps the values set on it by property name; no shader runs.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { this.shader = source.shader; this.name = source.name; this.CopyPropertiesFromMaterial(source); }

		/// <summary>
		/// A property never set reads as the fallback given here; Unity returns the shader's
		/// default for it.
		/// </summary>
		T Get<T>(string name, T fallback) { return this.props.TryGetValue(name, out object v) && v is T t ? t : fallback; }
		public void CopyPropertiesFromMaterial(Material mat) { foreach (var p in mat.props) this.props[p.Key] = p.Value; }
		public void SetFloat(string name, float value) { this.props[name] = value; }
		public float GetFloat(string name) { return this.Get(name, 0f); }
		public void SetColor(string name, Color value) { this.props[name] = value; }
		public Color GetColor(string name) { return this.Get(name, Color.white); }
		public void SetTexture(string name, Texture value) { this.props[name] = value; }
		public void SetTextureOffset(string name, Vector2 value) { this.props[name + "_ST.offset"] = value; }
		public void SetTextureScale(string name, Vector2 value) { this.props[name + "_ST.scale"] = value; }
		public Vector2 GetTextureScale(string name) { return this.Get(name + "_ST.scale", Vector2.one); }

		public Color color { get { return this.GetColor("_Color"); } set { this.SetColor("_Color", value); } }
		public Vector2 mainTextureScale { get { return this.GetTextureScale("_MainTex"); } set { this.SetTextureScale("_MainTex", value); } }
	}

	public sealed class Shader : Object { }
}
