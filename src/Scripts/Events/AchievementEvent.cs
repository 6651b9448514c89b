/*
 * A GameEvent naming an achievement by ID; silent stays false unless set afterwards.
 */
using Events;

public class AchievementEvent : GameEvent
{
	public string ID;
	public bool isTemporary;
	public bool silent;

	public AchievementEvent(string _ID, bool _isTemporary = false)
	{
		this.ID = _ID;
		this.isTemporary = _isTemporary;
	}
}
