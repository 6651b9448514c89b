/*
 * Carries the brightness value that OptionsManager.Apply takes from its options, default 50.
 */
using Events;

public class OnSetCameraBrightness : GameEvent
{
	public float brightness;

	public OnSetCameraBrightness(float _brightness)
	{
		this.brightness = _brightness;
	}
}
