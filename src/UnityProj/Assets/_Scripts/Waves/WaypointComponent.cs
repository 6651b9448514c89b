using UnityEngine;

// A waypoint of a spawner path: enemies pass within its radius.
public class WaypointComponent : MonoBehaviour
{
	public float radius = 1f;
}
