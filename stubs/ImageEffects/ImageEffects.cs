// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects) (package not rebuilt): the effect components hold their on/off state; no image is processed.
namespace UnityStandardAssets.ImageEffects
{
	public class Blur : UnityEngine.MonoBehaviour { }
}
