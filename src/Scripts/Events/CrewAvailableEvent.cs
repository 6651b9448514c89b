/*
 * Carries one int count, set by the constructor, for listeners of this type.
 */
using Events;

public class CrewAvailableEvent : GameEvent
{
	public int count;

	public CrewAvailableEvent(int _count)
	{
		this.count = _count;
	}
}
