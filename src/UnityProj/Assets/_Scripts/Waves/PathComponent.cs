using UnityEngine;

// Marks a path of a spawner; its WaypointComponent children are the path's waypoints in order.
public class PathComponent : MonoBehaviour
{
}
