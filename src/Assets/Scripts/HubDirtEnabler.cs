/*
 * Turns on the dirt object when a BuildBuildingCompleteEvent carries this building's instance id;
 * events for other buildings are ignored.
 */
using UnityEngine;

public class HubDirtEnabler : MonoBehaviour 
{
	public Building building;

	public GameObject dirt;

	void OnEnable()
	{
		EventManager.instance.AddListener<BuildBuildingCompleteEvent>(Complete);
	}

	void OnDisable()
	{
		EventManager.instance.RemoveListener<BuildBuildingCompleteEvent>(Complete);
	}

	void Complete(BuildBuildingCompleteEvent _event)
	{
		if (_event.id == building.instanceIDINT) {
			dirt.SetActive (true);
		}
	}
}
