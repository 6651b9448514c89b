/*
 * Carries one string eventID, set by the constructor, for listeners of this type.
 */
using Events;

public class OnWaveEventPoint : GameEvent
{
	public string eventID;

	public OnWaveEventPoint(string _eventID)
	{
		this.eventID = _eventID;
	}
}
