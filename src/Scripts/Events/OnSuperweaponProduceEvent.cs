/*
 * Has no constructor: id stays null until whoever raises it sets it.
 */
using Events;

public class OnSuperweaponProduceEvent : GameEvent
{
	public string id;
}
