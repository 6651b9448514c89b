/*
 * Carries one string id, set by the constructor, for listeners of this type.
 */
using Events;

public class UnlockSpecialWeaponsEvent : GameEvent
{
	public string id;

	public UnlockSpecialWeaponsEvent(string _id)
	{
		this.id = _id;
	}
}
