/*
 * Carries one bool, disabled, set by the constructor for listeners of this type.
 */
using Events;

public class DisableUIEvent : GameEvent
{
	public bool disabled;

	public DisableUIEvent(bool _disabled)
	{
		this.disabled = _disabled;
	}
}
