/*
 * Fills a heightmap with Perlin noise, mapped linearly to B + p*W, where W and B are (high - low)
 * and low, each divided by half the heightmap height. Example: height 513, low 0.2 and high 0.6
 * give a divisor of 256.5, W ≈ 0.00156 and B ≈ 0.00078, so p = 0.5 gives ≈ 0.00156.
 */
using UnityEngine;

public class TerrainPerlinNoise : TerrainNoise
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
                noiseMap[i, j] = (B + Mathf.PerlinNoise((float)i / _terrain.terrainData.heightmapWidth * scale, (float)j / _terrain.terrainData.heightmapHeight * scale) * W);
            }
        }
        return noiseMap;
    }
}
