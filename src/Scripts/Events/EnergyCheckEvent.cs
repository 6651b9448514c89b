/*
 * Has no constructor: hasEnergy starts false and exceptId 0 until the raiser sets them.
 */
using Events;

public class EnergyCheckEvent : GameEvent
{
	public bool hasEnergy;
	public int exceptId;
}
