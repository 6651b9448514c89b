/*
 * Carries a Transform and a string data id, both set by the constructor.
 */
using UnityEngine;
using Events;

public class BuildBuildingEvent : GameEvent
{
	public Transform transform;
	public string dataID;

	public BuildBuildingEvent(Transform _transform, string _dataID)
	{
		this.transform = _transform;
		this.dataID = _dataID;
	}
}
