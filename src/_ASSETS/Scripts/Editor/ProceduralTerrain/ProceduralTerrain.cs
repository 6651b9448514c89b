/*
 * Fills a caller-supplied heightmap with single-octave Perlin noise, sampling 0..scale along each
 * axis, and returns the same array. It writes [y, x], so the first dimension must cover
 * heightMapWH.y.
 */
using UnityEngine;

public class ProceduralTerrain : MonoBehaviour {


	public ProceduralTerrain(){

	}

	public float[,] Generate(float[,] heightMap, Vector2 heightMapWH){
		int NoiseMapDIMy = (int)heightMapWH.y;
		int NoiseMapDIMx = (int)heightMapWH.x;
		float scale = 1.0f;
		
		for(int x = 0; x < NoiseMapDIMx; x++)
		{
			for(int y = 0; y < NoiseMapDIMy; y++)
			{
				float a = (float)y / NoiseMapDIMy * scale;
				float b = (float)x / NoiseMapDIMx * scale;
				float c = Mathf.PerlinNoise(a, b);
				heightMap[y, x] = c;
			}
		}

		return heightMap;
	}
}
