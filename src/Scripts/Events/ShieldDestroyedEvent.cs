/*
 * Carries one int id, set by the constructor, for listeners of this type.
 */
using Events;

public class ShieldDestroyedEvent : GameEvent
{
	public int id;

	public ShieldDestroyedEvent(int _id)
	{
		this.id = _id;
	}
}
