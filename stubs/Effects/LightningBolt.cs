// Stand-in for the Lightning Bolts package (DigitalRuby.ThunderAndLightning; a renderer, not rebuilt):
// a bolt holds its source and destination objects.
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
	public class LightningBoltPrefabScript : MonoBehaviour
	{
		public GameObject Source;
		public GameObject Destination;
	}
}
