/*
 * Carries one string id, set by the constructor, for listeners of this type.
 */
using Events;

public class OnSuperweaponUsed : GameEvent
{
	public string id;

	public OnSuperweaponUsed(string _id)
	{
		this.id = _id;
	}
}
