/*
 * Carries one int speedUpValue, set by the constructor, for listeners of this type.
 */
using Events;

public class SpeedUpSuperweaponProduceEvent : GameEvent
{
	public int speedUpValue;

	public SpeedUpSuperweaponProduceEvent(int _speedUpValue)
	{
		this.speedUpValue = _speedUpValue;
	}
}
