/*
 * Carries a new and an old Transform, an instance id, a string data id and the current level, all
 * set by the constructor, for listeners of this exact type.
 */
using UnityEngine;
using Events;

public class UpgradeBuildingDoneEvent : GameEvent
{
	public Transform newBuilding;
	public Transform oldBuilding;
	public int instanceID;
	public string dataID;
	public int currentLevel;

	public UpgradeBuildingDoneEvent(Transform _newBuilding, Transform _oldBuilding, int _instanceID, string _dataID, int _currentLevel)
	{
		this.newBuilding = _newBuilding;
		this.oldBuilding = _oldBuilding;
		this.instanceID = _instanceID;
		this.dataID = _dataID;
		this.currentLevel = _currentLevel;
	}
}
