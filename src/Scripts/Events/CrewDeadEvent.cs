/*
 * Carries a bool and an int ID, which is -1 when not passed.
 */
using Events;

public class CrewDeadEvent : GameEvent
{
	public bool killedOnTheWay;
	public int ID;

	public CrewDeadEvent(bool _killedOnTheWay, int _ID = -1)
	{
		this.killedOnTheWay = _killedOnTheWay;
		this.ID = _ID;
	}
}
