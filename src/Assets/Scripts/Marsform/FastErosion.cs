using System;
using System.Collections;
using UnityEngine;

namespace Marsform
{
	// Thermal erosion of a heightmap: material slides from each sample to its lowest neighbour where the slope is steeper
	// than the talus. Runs as a coroutine (one pass a frame, reporting onProgress 0..1) and yields the eroded heights last.
	public class FastErosion : MonoBehaviour
	{
		public static event Action<float> onProgress;

		public int iterations = 20;
		public float talus = 0.005f;
		public float strength = 0.5f;

		public IEnumerator Erode(float[,] _heights, Vector2 _size)
		{
			int rows = _heights.GetLength(0), cols = _heights.GetLength(1);
			for (int it = 0; it < iterations; it++)
			{
				for (int z = 1; z < rows - 1; z++)
				{
					for (int x = 1; x < cols - 1; x++)
					{
						int lz = z, lx = x;
						float maxDiff = 0f;
						for (int j = -1; j <= 1; j++)
						{
							for (int i = -1; i <= 1; i++)
							{
								float diff = _heights[z, x] - _heights[z + j, x + i];
								if (diff > maxDiff)
								{
									maxDiff = diff;
									lz = z + j;
									lx = x + i;
								}
							}
						}
						if (maxDiff > talus)
						{
							float move = (maxDiff - talus) * strength * 0.5f;
							_heights[z, x] -= move;
							_heights[lz, lx] += move;
						}
					}
				}
				if (onProgress != null)
				{
					onProgress((it + 1) / (float)iterations);
				}
				yield return null;
			}
			yield return _heights;
		}
	}
}
