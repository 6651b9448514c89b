using UnityEngine;

// Ridged noise layer of the Marsform noise generator: folded Perlin noise (1 - |2n - 1|), sharp crests, between low and high.
public class TerrainRidgedNoise : TerrainNoise
{
	public float scale;
	public float high;
	public float low;

	public override float[,] Generate(Terrain _terrain)
	{
		float W = (high - low) / (_terrain.terrainData.heightmapHeight / 2f);
		float B = low / (_terrain.terrainData.heightmapHeight / 2f);

		float[,] noiseMap = new float[_terrain.terrainData.heightmapWidth, _terrain.terrainData.heightmapHeight];

		for (int i = 0; i < _terrain.terrainData.heightmapWidth; i++)
		{
			for (int j = 0; j < _terrain.terrainData.heightmapHeight; j++)
			{
				float n = Mathf.PerlinNoise((float)i / _terrain.terrainData.heightmapWidth * scale, (float)j / _terrain.terrainData.heightmapHeight * scale);
				noiseMap[i, j] = B + (1f - Mathf.Abs(2f * n - 1f)) * W;
			}
		}
		return noiseMap;
	}
}
