using UnityEngine;

namespace Marsform
{
	// Handle of a spawner, waypoint, crystal or the build grid in the editor: the radius it shows (spawn/waypoint radius,
	// grid size / 10), its editor and the axis handles shown while it can be moved. Enabled only while editable.
	public class SphereColliderGizmo : MonoBehaviour
	{
		public MarsformSpawnerEditor spawnerEditor;
		public GameObject axisGroup;
		/// <summary>
		/// Defaults to 1 for a handle whose radius is never set.
		/// </summary>
		public float radius = 1f;
	}
}
