/*
 * Carries one int speedUpValue, set by the constructor, for listeners of this type.
 */
using Events;

public class SpeedUpAnalyzeEvent : GameEvent
{
	public int speedUpValue;

	public SpeedUpAnalyzeEvent(int _speedUpValue)
	{
		this.speedUpValue = _speedUpValue;
	}
}
