/*
 * Carries one int id, set by the constructor, for listeners of this type.
 */
using Events;

public class DestroyManuallyEvent : GameEvent
{
	public int id;

	public DestroyManuallyEvent(int _id)
	{
		this.id = _id;
	}
}
