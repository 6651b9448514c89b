/*
 * A GameEvent carrying the id of the special weapon to abort.
 */
using Events;

public class AbortSpecialWeaponEvent : GameEvent
{
	public string id;

	public AbortSpecialWeaponEvent(string _id)
	{
		this.id = _id;
	}
}
