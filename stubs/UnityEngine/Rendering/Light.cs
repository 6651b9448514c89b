// Stand-in for Unity's lights and light-like components (Light, LensFlare, Flare, Projector, ReflectionProbe) (engine not rebuilt): they hold their settings; nothing is lit.
namespace UnityEngine
{
	public enum LightShadows { None, Hard, Soft }

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public Color color = Color.white;
		public LightShadows shadows;
	}

	public class Flare : Object { }

	public class LensFlare : Behaviour
	{
		public float brightness = 1f;
		public Color color = Color.white;
		public Flare flare;
	}

	public class Projector : Behaviour
	{
		public float orthographicSize = 10f;
		public Material material;
	}

	public class ReflectionProbe : Behaviour
	{
		public Vector3 size = new Vector3(10f, 10f, 10f);
		public Rendering.ReflectionProbeRefreshMode refreshMode;
	}
}

namespace UnityEngine.Rendering
{
	public enum ReflectionProbeRefreshMode { OnAwake, EveryFrame, ViaScripting }
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
