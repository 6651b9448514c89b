using UnityEngine;
	
/// <summary>
/// Snaps an object to a position.
/// </summary>
public class SnapToPosition : MonoBehaviour {

	/// <summary>
	/// The collision tag.
	/// </summary>
	public string tag;

	/// <summary>
	/// The position to snap to.
	/// </summary>
	public Vector3 snapToPosition;

	/// <summary>
	/// The offset position relative to the snap position.
	/// </summary>
	public Vector3 offset;

	/// <summary>
	/// Do we have an active gamemode?
	/// </summary>
	private bool isActive = false;

	/// <summary>
	/// Listeners exist only while enabled. isActive is not reset on disable, so re-enabling keeps
	/// the last build-mode state.
	/// </summary>
	private void OnEnable() {
		EventManager.instance.AddListener<BuildModeActiveEvent>(ActivateSnapping);
		EventManager.instance.AddListener<BuildModeDeactiveEvent>(DeactivateSnapping);
	}

	private void OnDisable() {
		EventManager.instance.RemoveListener<BuildModeActiveEvent>(ActivateSnapping);
		EventManager.instance.RemoveListener<BuildModeDeactiveEvent>(DeactivateSnapping);
	}

	private void ActivateSnapping(BuildModeActiveEvent _event) {
		isActive = true;
	}

	private void DeactivateSnapping(BuildModeDeactiveEvent _event) {
		isActive = false;
	}


	private void OnTriggerEnter(Collider col) {
		// This compares against the tag field declared here, which hides Component.tag, not
		// against this object's own tag.
		if (isActive && col.transform.tag == tag) {
			// Moves the entering object itself, once per entry, to snapToPosition plus offset in
			// world space.
			col.transform.position = new Vector3(snapToPosition.x + offset.x, snapToPosition.y + offset.y, snapToPosition.z + offset.z);
		}
	}

}
