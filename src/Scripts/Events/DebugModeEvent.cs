/*
 * Carries the debug flag; DebugManager raises it at Start and on each F11 toggle.
 */
using Events;

public class DebugModeEvent : GameEvent
{
	public bool enabled;

	public DebugModeEvent(bool _enabled)
	{
		this.enabled = _enabled;
	}
}
