/*
 * Carries an int id and a string data id, both set by the constructor.
 */
using Events;

public class BuildingDestroyedEvent : GameEvent
{
	public int id;
	public string dataID;

	public BuildingDestroyedEvent(int _id, string _dataID)
	{
		this.id = _id;
		this.dataID = _dataID;
	}
}
