/*
 * Carries one int monolithCount, set by the constructor, for listeners of this type.
 */
using Events;

public class Mission20MonolithInstalledEvent : GameEvent
{
	public int monolithCount;

	public Mission20MonolithInstalledEvent(int _monolithCount)
	{
		this.monolithCount = _monolithCount;
	}
}
