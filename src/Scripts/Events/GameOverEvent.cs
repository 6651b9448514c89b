/*
 * Carries one bool, defeat, set by the constructor for listeners of this type.
 */
using Events;

public class GameOverEvent : GameEvent
{
	public bool defeat;

	public GameOverEvent(bool _defeat)
	{
		this.defeat = _defeat;
	}
}
