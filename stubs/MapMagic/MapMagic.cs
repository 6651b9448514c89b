// Stand-in for the MapMagic terrain generator: no terrain is generated; the generator component only takes the call to load the skirmish settings.
using UnityEngine;

namespace MapMagic
{
	public class ProceduralTerrainGenerator : MonoBehaviour
	{
		public void LoadSkirmishSettings() { }
	}
}
