/*
 * Carries one int count, set by the constructor, for listeners of this type.
 */
using Events;

public class CrewInActionEvent : GameEvent
{
	public int count;

	public CrewInActionEvent(int _count)
	{
		this.count = _count;
	}
}
