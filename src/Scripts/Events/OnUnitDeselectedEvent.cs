/*
 * Carries one int id, set by the constructor, for listeners of this type.
 */
using Events;

public class OnUnitDeselectedEvent : GameEvent
{
	public int id;

	public OnUnitDeselectedEvent(int _id)
	{
		this.id = _id;
	}
}
