/*
 * Carries mass and crew amounts; only massCost is required, and massReturn, crewRemove and crewAdd
 * default to 0 when left out.
 */
using Events;

public class SubtractResourcesEvent : GameEvent
{
	public int massCost;
	public int massReturn;
	public int crewRemove;
	public int crewAdd;

	public SubtractResourcesEvent(int _massCost, int _massReturn = 0, int _crewRemove = 0, int _crewAdd = 0)
	{
		this.massCost = _massCost;
		this.massReturn = _massReturn;
		this.crewRemove = _crewRemove;
		this.crewAdd = _crewAdd;
	}
}
