/*
 * Carries one string id, set by the constructor, for listeners of this type.
 */
using Events;

public class LockSpecialWeaponsEvent : GameEvent
{
	public string id;

	public LockSpecialWeaponsEvent(string _id)
	{
		this.id = _id;
	}
}
