/*
 * Carries a string exception and a bool locked, both set by the constructor.
 */
using Events;

public class LockRingMenuButtonsEvent : GameEvent
{
	public string exception;
	public bool locked;

	public LockRingMenuButtonsEvent(string _exception, bool _locked)
	{
		this.exception = _exception;
		this.locked = _locked;
	}
}
