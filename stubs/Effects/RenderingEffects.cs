// Stand-ins for rendering asset packages (renderers, not rebuilt): Amplify Color, Amplify Bloom,
// Volumetric Light, MK Glow, FOW volume, DFVolumetricTextFx, The Vegetation Engine. Components that hold their settings.
using UnityEngine;

public class AmplifyColorBase : MonoBehaviour { }
public class VolumetricLightRenderer : MonoBehaviour { }
public class FOWVolume : MonoBehaviour { }

namespace AmplifyBloom
{
	public class AmplifyBloomBase : MonoBehaviour { }
}

namespace MK.Glow.Legacy
{
	public class MKGlow : MonoBehaviour { }
}

namespace DFVolumetricTextFx { internal static class NamespaceMarker { } }
namespace TheVegetationEngine { internal static class NamespaceMarker { } }
