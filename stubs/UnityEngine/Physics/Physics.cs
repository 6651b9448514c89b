// Stand-in for Unity's UnityEngine.Physics and RaycastHit (engine not rebuilt): no bodies are moved (no forces,
// gravity or solving); queries test the shapes of the enabled colliders in the scene (rays exact, sphere casts
// inflate the shapes) and Simulate finds touching colliders to send Unity's trigger and collision messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public struct RaycastHit
	{
		internal Collider m_Collider;
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider => m_Collider;
		public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
		// The rigidbody's transform when there is one, else the collider's.
		public Transform transform => this.rigidbody != null ? this.rigidbody.transform : m_Collider != null ? m_Collider.transform : null;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5, AllLayers = -1;
		public static bool queriesHitTriggers { get; set; } = true;

		static IEnumerable<Collider> Query(int layerMask, QueryTriggerInteraction q)
		{
			bool triggers = q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
			List<Collider> all = Collider.all;
			if (all.Exists(c => c.destroyed)) all.RemoveAll(c => c.destroyed);
			for (int i = 0; i < all.Count; i++)
			{
				Collider c = all[i];
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.enabled && (triggers || !c.isTrigger) && c.gameObject.activeInHierarchy)
					yield return c;
			}
		}
		static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			if (d == Vector3.zero) return hits;
			foreach (Collider c in Query(layerMask, q))
				if (c.Cast(origin, d, radius, out float t, out Vector3 n) && t <= maxDistance)
					hits.Add(new RaycastHit { m_Collider = c, distance = t, normal = n, point = origin + d * t - n * radius });
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}
		static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
		{
			hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
			return hits.Count > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
			=> Cast(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
			=> First(Cast(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
			=> Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
			=> First(Cast(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
			=> SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Query(layerMask, queryTriggerInteraction))
				if ((c.Closest(position) - position).sqrMagnitude <= radius * radius) found.Add(c);
			return found.ToArray();
		}

		public static bool autoSimulation { get; set; } = true;
		static Physics() { Engine.OnReset += () => touching.Clear(); }
		static Dictionary<(int, int), (Collider a, Collider b, bool trigger)> touching = new Dictionary<(int, int), (Collider, Collider, bool)>();

		// One step of contact finding (the frame loop calls it after FixedUpdate). Unity's rules: a trigger pair
		// needs a rigidbody on either side; a collision pair needs two solid colliders and a non-kinematic rigidbody.
		public static void Simulate(float step)
		{
			// The step argument is not read and no body moves, unlike Unity, where Simulate
			// advances the simulation by that many seconds; here one call only finds contacts and
			// sends their messages.
			Collider[] cols = Query(AllLayers, QueryTriggerInteraction.Collide).ToArray();
			Bounds[] bs = cols.Select(c => c.bounds).ToArray();
			int[] order = Enumerable.Range(0, cols.Length).OrderBy(i => bs[i].min.x).ToArray();
			var now = new Dictionary<(int, int), (Collider a, Collider b, bool trigger)>();
			for (int oi = 0; oi < order.Length; oi++)
				for (int oj = oi + 1; oj < order.Length && bs[order[oj]].min.x <= bs[order[oi]].max.x; oj++)
				{
					Collider a = cols[order[oi]], b = cols[order[oj]];
					if (a.GetInstanceID() > b.GetInstanceID()) { Collider t = a; a = b; b = t; }
					if (!bs[order[oi]].Intersects(bs[order[oj]]) || !Touch(a, b, out Vector3 pa, out Vector3 pb)) continue;
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (ra != null && ra == rb) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (trigger ? ra == null && rb == null : (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
					var key = (a.GetInstanceID(), b.GetInstanceID());
					now[key] = (a, b, trigger);
					string phase = touching.Remove(key) ? "Stay" : "Enter";
					if (trigger) { Send(a, "OnTrigger" + phase, b); Send(b, "OnTrigger" + phase, a); }
					else
					{
						Vector3 n = (pa - pb).normalized, p = (pa + pb) * 0.5f, rel = (rb != null ? rb.velocity : Vector3.zero) - (ra != null ? ra.velocity : Vector3.zero);
						Send(a, "OnCollision" + phase, new Collision { collider = b, relativeVelocity = rel, contacts = new[] { new ContactPoint { point = p, normal = n } } });
						Send(b, "OnCollision" + phase, new Collision { collider = a, relativeVelocity = -rel, contacts = new[] { new ContactPoint { point = p, normal = -n } } });
					}
				}
			foreach (var gone in touching.Values)
				if (gone.a && gone.b && gone.a.enabled && gone.b.enabled && gone.a.gameObject.activeInHierarchy && gone.b.gameObject.activeInHierarchy)
				{
					if (gone.trigger) { Send(gone.a, "OnTriggerExit", gone.b); Send(gone.b, "OnTriggerExit", gone.a); }
					else { Send(gone.a, "OnCollisionExit", new Collision { collider = gone.b }); Send(gone.b, "OnCollisionExit", new Collision { collider = gone.a }); }
				}
			touching = now;
		}
		static void Send(Collider c, string message, object arg)
		{
			if (!c) return;
			c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = c.attachedRigidbody;
			if (rb != null && rb.gameObject != c.gameObject) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
		// Shapes touch when alternating projections between them meet (exact for the convex shapes here).
		static bool Touch(Collider a, Collider b, out Vector3 pa, out Vector3 pb)
		{
			pa = a.Closest(a.bounds.center);
			pb = b.Closest(pa);
			for (int i = 0; i < 24 && (pa - pb).sqrMagnitude > 1E-08f; i++)
			{
				Vector3 next = a.Closest(pb);
				if ((next - pa).sqrMagnitude < 1E-12f) break;
				pa = next;
				pb = b.Closest(pa);
			}
			return (pa - pb).sqrMagnitude <= 1E-06f;
		}
	}
}
