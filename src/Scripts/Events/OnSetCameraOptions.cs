/*
 * Carries five graphics toggles; OptionsManager.Apply fills them from its Options in constructor
 * order, passing its volumetricLights setting as volumetricLight.
 */
using Events;

public class OnSetCameraOptions : GameEvent
{
	public bool antialiasing;
	public bool ambientocclusion;
	public bool bloom;
	public bool shadows;
	public bool volumetricLight;

	public OnSetCameraOptions(bool _antialiasing, bool _ambientocclusion, bool _bloom, bool _shadows, bool _volumetricLight)
	{
		this.antialiasing = _antialiasing;
		this.ambientocclusion = _ambientocclusion;
		this.bloom = _bloom;
		this.shadows = _shadows;
		this.volumetricLight = _volumetricLight;
	}
}
