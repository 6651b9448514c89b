/*
 * Carries one int id, set by the constructor, for listeners of this type.
 */
using Events;

public class InstallMonolithEvent : GameEvent
{
	public int id;

	public InstallMonolithEvent(int _id)
	{
		this.id = _id;
	}
}
