/*
 * Has no constructor: all four show flags start false until the raiser sets them.
 */
using Events;

public class SetHUDEvent : GameEvent
{
	public bool showHealthbar;
	public bool showCrew;
	public bool showEnergy;
	public bool showMass;
}
