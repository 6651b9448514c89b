/*
 * Carries an int id and a bool flag, both set by the constructor.
 */
using Events;

public class DisableBuildingEvent : GameEvent
{
	public int id;
	public bool isHubSelled;

	public DisableBuildingEvent(int _id, bool _isHubSelled)
	{
		this.id = _id;
		this.isHubSelled = _isHubSelled;
	}
}
