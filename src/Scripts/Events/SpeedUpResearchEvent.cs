/*
 * Carries one int speedUpValue, set by the constructor, for listeners of this type.
 */
using Events;

public class SpeedUpResearchEvent : GameEvent
{
	public int speedUpValue;

	public SpeedUpResearchEvent(int _speedUpValue)
	{
		this.speedUpValue = _speedUpValue;
	}
}
