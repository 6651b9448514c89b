/*
 * Carries one int count, set by the constructor, for listeners of this type.
 */
using Events;

public class ReinforcementArrivedEvent : GameEvent
{
	public int count;

	public ReinforcementArrivedEvent(int _count)
	{
		this.count = _count;
	}
}
