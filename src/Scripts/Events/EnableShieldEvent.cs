/*
 * Carries one int id, set by the constructor, for listeners of this type.
 */
using Events;

public class EnableShieldEvent : GameEvent
{
	public int id;

	public EnableShieldEvent(int _id)
	{
		this.id = _id;
	}
}
