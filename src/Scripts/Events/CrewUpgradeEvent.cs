/*
 * Carries one int id, set by the constructor, for listeners of this type.
 */
using Events;

public class CrewUpgradeEvent : GameEvent
{
	public int id;

	public CrewUpgradeEvent(int _id)
	{
		this.id = _id;
	}
}
