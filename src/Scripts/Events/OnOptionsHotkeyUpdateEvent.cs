/*
 * Carries a hotkey id, or "ALL" when OptionsManager has refreshed several at once.
 */
using Events;

public class OnOptionsHotkeyUpdateEvent : GameEvent
{
	public string id;

	public OnOptionsHotkeyUpdateEvent(string _id)
	{
		this.id = _id;
	}
}
