/*
 * Carries one int speedUpValue, set by the constructor, for listeners of this type.
 */
using Events;

public class SpeedUpReinforcementEvent : GameEvent
{
	public int speedUpValue;

	public SpeedUpReinforcementEvent(int _speedUpValue)
	{
		this.speedUpValue = _speedUpValue;
	}
}
