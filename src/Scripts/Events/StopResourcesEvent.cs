/*
 * Carries one int id, set by the constructor, for listeners of this type.
 */
using Events;

public class StopResourcesEvent : GameEvent
{
	public int id;

	public StopResourcesEvent(int _id)
	{
		this.id = _id;
	}
}
