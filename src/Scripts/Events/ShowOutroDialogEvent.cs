/*
 * Carries a string key and a calnelio.FlowReactor.Dialog.Character, both set by the constructor.
 */
using Events;

public class ShowOutroDialogEvent : GameEvent
{
	public string key;
	public calnelio.FlowReactor.Dialog.Character character;

	public ShowOutroDialogEvent(string _key, calnelio.FlowReactor.Dialog.Character _character)
	{
		this.key = _key;
		this.character = _character;
	}
}
