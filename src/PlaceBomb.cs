/*
 * Shows the bomb mesh when a wave event point with id DoExplosion is raised; other ids are
 * ignored, and the listener exists only while the component is enabled.
 */
using UnityEngine;

public class PlaceBomb : MonoBehaviour {
	
	public MeshRenderer bomb;

	public void OnEnable() {
		EventManager.instance.AddListener<OnWaveEventPoint>(Place);
	}

	public void OnDisable() {
		EventManager.instance.RemoveListener<OnWaveEventPoint>(Place);
	}

	private void Place(OnWaveEventPoint _event) {
		if(_event.eventID == "DoExplosion") {
			bomb.enabled = true;
		}
	}

}
