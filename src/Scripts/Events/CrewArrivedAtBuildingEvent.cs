/*
 * Carries a string id, set by the constructor, for listeners of this type.
 */
using Events;

public class CrewArrivedAtBuildingEvent : GameEvent
{
	public string id;

	public CrewArrivedAtBuildingEvent(string _id)
	{
		this.id = _id;
	}
}
