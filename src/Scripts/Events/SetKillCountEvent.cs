/*
 * Carries one int count, set by the constructor, for listeners of this type.
 */
using Events;

public class SetKillCountEvent : GameEvent
{
	public int count;

	public SetKillCountEvent(int _count)
	{
		this.count = _count;
	}
}
