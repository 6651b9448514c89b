// Stand-in for the Volumetric Fog & Mist package (renderer, not rebuilt). It holds its settings and
// the fog-of-war alpha map that the Marsform editor paints and saves.
using UnityEngine;

namespace VolumetricFogAndMist
{
	public class VolumetricFog : MonoBehaviour
	{
		public Color color = Color.white;
		public float distance, distanceFallOff, baselineHeight;
		public bool fogOfWarEnabled;
		public Vector3 fogOfWarCenter;
		public Vector3 fogOfWarSize = new Vector3(1024, 0, 1024);
		public int fogOfWarTextureSize = 256;
		Color32[] fogOfWarData;

		public Color32[] fogOfWarTextureData
		{
			get { if (this.fogOfWarData == null) this.ResetFogOfWar(); return this.fogOfWarData; }
			set { this.fogOfWarData = value; }
		}

		public void ResetFogOfWar()
		{
			this.fogOfWarData = new Color32[this.fogOfWarTextureSize * this.fogOfWarTextureSize];
			for (int i = 0; i < this.fogOfWarData.Length; i++) this.fogOfWarData[i] = new Color32(255, 255, 255, 255);
		}

		// Sets the fog alpha of the map cells within radius of a world position.
		public void SetFogOfWarAlpha(Vector3 worldPosition, float radius, float fogNewAlpha)
		{
			Color32[] data = this.fogOfWarTextureData;
			int size = this.fogOfWarTextureSize;
			byte alpha = (byte)(Mathf.Clamp01(fogNewAlpha) * 255f);
			for (int y = 0; y < size; y++)
			{
				for (int x = 0; x < size; x++)
				{
					float wx = this.fogOfWarCenter.x + ((x + 0.5f) / size - 0.5f) * this.fogOfWarSize.x;
					float wz = this.fogOfWarCenter.z + ((y + 0.5f) / size - 0.5f) * this.fogOfWarSize.z;
					float dx = wx - worldPosition.x, dz = wz - worldPosition.z;
					if (dx * dx + dz * dz <= radius * radius) data[y * size + x].a = alpha;
				}
			}
		}
	}
}
