/*
 * Carries one int id, set by the constructor, for listeners of this type.
 */
using Events;

public class EnableLightsEvent : GameEvent
{
	public int id;

	public EnableLightsEvent(int _id)
	{
		this.id = _id;
	}
}
