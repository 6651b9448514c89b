/*
 * Carries a Transform, a string data id and an int id, all set by the constructor, for listeners
 * of this exact type.
 */
using UnityEngine;
using Events;

public class BuildBuildingCompleteEvent : GameEvent
{
	public Transform transform;
	public string dataID;
	public int id;

	public BuildBuildingCompleteEvent(Transform _transform, string _dataID, int _id)
	{
		this.transform = _transform;
		this.dataID = _dataID;
		this.id = _id;
	}
}
