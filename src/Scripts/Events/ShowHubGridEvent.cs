/*
 * Carries an int id and a bool visible, both set by the constructor.
 */
using Events;

public class ShowHubGridEvent : GameEvent
{
	public int id;
	public bool visible;

	public ShowHubGridEvent(int _id, bool _visible)
	{
		this.id = _id;
		this.visible = _visible;
	}
}
