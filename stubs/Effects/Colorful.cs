// Stand-in for the Colorful FX image-effect package (renderer, not rebuilt): components that hold their settings.
using UnityEngine;

namespace Colorful
{
	public abstract class BaseEffect : MonoBehaviour { }
	public class AnalogTV : BaseEffect { public float Distortion; }
	public class TVVignette : BaseEffect { }
	public class GaussianBlur : BaseEffect { public float Amount; }
	public class BrightnessContrastGamma : BaseEffect { public float Gamma = 1f; }
	public class SCurveContrast : BaseEffect
	{
		public float RedSteepness = 1f, RedGamma = 0.5f, GreenSteepness = 1f, GreenGamma = 0.5f, BlueSteepness = 1f, BlueGamma = 0.5f;
	}
}
