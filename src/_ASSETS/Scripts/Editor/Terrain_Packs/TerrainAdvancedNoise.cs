/*
 * Builds a fractal Perlin heightmap. Each octave samples Mathf.PerlinNoise at a seeded random
 * offset, multiplies coordinates by a frequency that grows by lacunarity, and adds the result
 * weighted by an amplitude that shrinks by persistance. Example: 3 octaves, persistance 0.5 and
 * lacunarity 2 give amplitudes 1, 0.5, 0.25 and frequencies 1, 2, 4. Each sample is therefore a
 * raw sum within ±1.75. The same seed and settings always give the same map.
 */
using UnityEngine;

public class TerrainAdvancedNoise : TerrainNoise
{
    public int seed;
    public int octaves;
    public Vector2 offset;
    public float persistance;
    public float lacunarity;
    public float scale;


    public override float[,] Generate(Terrain _terrain)
    {
        float[,] noiseMap = new float[_terrain.terrainData.heightmapWidth, _terrain.terrainData.heightmapHeight];

        float halfW = _terrain.terrainData.heightmapWidth;
        float halfH = _terrain.terrainData.heightmapHeight;

        // A seeded System.Random makes the offsets repeatable; Next draws from -100000 to 99999.
        System.Random rand = new System.Random(seed);
        Vector2[] offsets = new Vector2[octaves];

        float maxHeight = 0;
        float amplitude = 1;
        float frequency = 1;

        //calculate octaves
        for (int i = 0; i < octaves; i++)
        {
            float offsetX = rand.Next(-100000, 100000) + offset.x;
            // offset.y is subtracted, so a positive value moves the pattern the opposite way to
            // offset.x.
            float offsetY = rand.Next(-100000, 100000) - offset.y;
            offsets[i] = new Vector2(offsetX, offsetY);

            maxHeight += amplitude;
            amplitude *= persistance;
        }

        // A non-positive scale is replaced by 0.0001 to keep the division below finite; this
        // overwrites the field itself.
        if (scale <= 0)
        {
            scale = 0.0001f;
        }

        float noiseHeight = float.MinValue;
        float minNoiseHeight = float.MaxValue;

        float halfWidth = halfW / 2f;
        float halfHeight = halfH / 2f;

        for (int y = 0; y < halfH; y++)
        {
            for (int x = 0; x < halfW; x++)
            {
                amplitude = 1;
                frequency = 1;
                float height = 0;

                for (int i = 0; i < octaves; i++)
                {
                    // Samples are taken relative to halfWidth and halfHeight, so changing scale
                    // zooms around that point.
                    float sampleX = (x - halfWidth + offsets[i].x) / scale * frequency;
                    float sampleY = (y - halfHeight + offsets[i].y) / scale * frequency;

                    //mathf perl
                    float perlin = Mathf.PerlinNoise(sampleX, sampleY) * 2 - 1;

                    noiseMap[x, y] = perlin;

                    height += perlin * amplitude;

                    amplitude *= persistance;
                    frequency *= lacunarity;
                }

                if (height > noiseHeight)
                {
                    noiseHeight = height;
                }
                else if (height < minNoiseHeight)
                {
                    minNoiseHeight = height;
                }

                // Indexed [x, y], with the first dimension running along heightmap width.
                noiseMap[x, y] = height;
            }
        }
        return noiseMap;
    }
}
