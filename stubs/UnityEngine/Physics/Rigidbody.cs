// Stand-in for Unity's UnityEngine.Rigidbody, ForceMode, Collision and ContactPoint (engine not rebuilt):
// bodies are not simulated; a rigidbody holds its values and forces change only its held velocity.
namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (this.isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: this.velocity += force / this.mass * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: this.velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: this.velocity += force / this.mass; break;
				default: this.velocity += force; break;
			}
		}
		// Unity's rule: the push falls off linearly from the centre to the radius, along the line from the centre.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 p = this.transform.position, dir = p - (explosionPosition - Vector3.up * upwardsModifier);
			float dist = Vector3.Distance(p, explosionPosition);
			if (explosionRadius > 0f && dist > explosionRadius) return;
			float f = explosionRadius > 0f ? explosionForce * (1f - dist / explosionRadius) : explosionForce;
			this.AddForce(dir.normalized * f, mode);
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
		public Vector3 relativeVelocity { get; internal set; }
		public Rigidbody rigidbody => this.collider != null ? this.collider.attachedRigidbody : null;
		// The rigidbody's object when there is one, else the collider's.
		public GameObject gameObject => this.rigidbody != null ? this.rigidbody.gameObject : this.collider != null ? this.collider.gameObject : null;
		public Transform transform => this.gameObject != null ? this.gameObject.transform : null;
	}
}
