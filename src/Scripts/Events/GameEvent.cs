namespace Events
{
	// Base of every event sent through EventManager.
	public class GameEvent
	{
	}
}
