/*
 * Carries one int, dismantleID, set by the constructor for listeners of this type.
 */
using Events;

public class BuildModeActiveEvent : GameEvent
{
	public int dismantleID;

	public BuildModeActiveEvent(int _dismantleID)
	{
		this.dismantleID = _dismantleID;
	}
}
