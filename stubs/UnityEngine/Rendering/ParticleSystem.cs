// Stand-in for Unity's UnityEngine.ParticleSystem (engine not rebuilt): plays and stops (with its child systems) and holds its module settings; no particles are simulated.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		bool playing = true, emitting = true, looping = true;
		float lifetime = 5f, shapeRadius = 1f;
		MinMaxCurve emissionRate = 10f;
		public float startSize = 1f;

		public bool enableEmission { get { return this.emitting; } set { this.emitting = value; } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public MainModule main { get { return new MainModule(this); } }
		public ShapeModule shape { get { return new ShapeModule(this); } }

		public void Play(bool withChildren = true) { foreach (ParticleSystem p in this.Systems(withChildren)) p.playing = true; }
		public void Stop(bool withChildren = true) { foreach (ParticleSystem p in this.Systems(withChildren)) p.playing = false; }
		ParticleSystem[] Systems(bool withChildren) { return withChildren ? this.GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

		/// <summary>
		/// Holds only a constant, unlike Unity's MinMaxCurve, which also has two-constant and curve
		/// modes.
		/// </summary>
		public struct MinMaxCurve
		{
			public float constant;
			public MinMaxCurve(float constant) { this.constant = constant; }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get { return this.ps.emitting; } set { this.ps.emitting = value; } }
			public MinMaxCurve rate { get { return this.ps.emissionRate; } set { this.ps.emissionRate = value; } }
		}

		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public bool loop { get { return this.ps.looping; } set { this.ps.looping = value; } }
			/// <summary>
			/// Only the constant is stored, so a curve's other settings are lost here, unlike
			/// Unity, which keeps them.
			/// </summary>
			public MinMaxCurve startLifetime { get { return this.ps.lifetime; } set { this.ps.lifetime = value.constant; } }
		}

		public struct ShapeModule
		{
			readonly ParticleSystem ps;
			internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
			public float radius { get { return this.ps.shapeRadius; } set { this.ps.shapeRadius = value; } }
		}
	}
}
