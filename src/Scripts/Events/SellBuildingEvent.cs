/*
 * Carries an int id, a string data id and a reference to a Hub, all set by the constructor.
 */
using Events;

public class SellBuildingEvent : GameEvent
{
	public int id;
	public string dataID;
	public Hub connectedHub;

	public SellBuildingEvent(int _id, string _dataID, Hub _connectedHub)
	{
		this.id = _id;
		this.dataID = _dataID;
		this.connectedHub = _connectedHub;
	}
}
