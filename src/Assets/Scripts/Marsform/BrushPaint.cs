/*
 * Paint needs te's heightmapData to mirror the terrain. Only the square around the brush is
 * written back, so both stay in step.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Marsform
{
	// The terrain brush: changes the editor's heightmap around a heightmap position (x = column, z = row) within the brush
	// radius, weighted by the editor's weight and the selected profile's falloff, then writes the changed block to the terrain.
	public class BrushPaint : MonoBehaviour
	{
		public enum BrushMode
		{
			add,
			subtract,
			grounding,
			flatten,
			terrace,
			smooth
		}

		[System.Serializable]
		public class ProfileCurve
		{
			public string curveName;
			public AnimationCurve curve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
			public Texture2D brushTexture;
		}

		public MarsformTerrainEditor te;
		public BrushMode brushMode;
		public List<ProfileCurve> profileCurves = new List<ProfileCurve>();
		public int selectedProfileCurve;

		// normalised height of the untouched ground (the terrain sits at -50 with a height of 100)
		private const float groundHeight = 0.5f;

		/// <summary>
		/// _heightmapPos is already in heightmap samples; only its x and z are used, truncated to
		/// ints.
		/// </summary>
		public void Paint(Vector3 _heightmapPos)
		{
			float[,] h = te.heightmapData;
			int rows = h.GetLength(0), cols = h.GetLength(1);
			// Turns the brush size into heightmap samples, at least 1. Example: radius 20, 513
			// columns, terrain 1000 wide gives 20·0.5·513/1000 = 5.13.
			float r = Mathf.Max(1f, te.radius * 0.5f * cols / te.terrainData.size.x);
			int cx = (int)_heightmapPos.x, cz = (int)_heightmapPos.z;
			int x0 = Mathf.Max(0, (int)(cx - r)), x1 = Mathf.Min(cols - 1, (int)(cx + r));
			int z0 = Mathf.Max(0, (int)(cz - r)), z1 = Mathf.Min(rows - 1, (int)(cz + r));
			AnimationCurve falloff = profileCurves[selectedProfileCurve].curve;
			// Every mode reads the pre-stroke copy, so smoothing averages untouched neighbours
			// instead of values changed earlier in this loop.
			float[,] old = (float[,])h.Clone();

			for (int z = z0; z <= z1; z++)
			{
				for (int x = x0; x <= x1; x++)
				{
					// d runs from 0 at the centre to 1 at the rim; corners of the square beyond
					// the rim are skipped.
					float d = new Vector2(x - cx, z - cz).magnitude / r;
					if (d > 1f)
					{
						continue;
					}
					float w = te.weight * falloff.Evaluate(d);
					float v = old[z, x];
					switch (brushMode)
					{
						case BrushMode.add:
							v += w;
							break;
						case BrushMode.subtract:
							v -= w;
							break;
						case BrushMode.grounding:
							// MoveTowards never overshoots the target, so repeated strokes settle
							// on it.
							v = Mathf.MoveTowards(v, groundHeight, w);
							break;
						case BrushMode.flatten:
							v = Mathf.MoveTowards(v, te.clickYPos, w);
							break;
						case BrushMode.terrace:
							// Pulls toward the nearest of te.terraces steps. Example: terraces 4,
							// v 0.3 gives round(1.2)/4 = 0.25.
							v = Mathf.MoveTowards(v, Mathf.Round(v * te.terraces) / te.terraces, w);
							break;
						case BrushMode.smooth:
							float sum = 0f;
							int n = 0;
							// Averages the up-to-3×3 neighbourhood, clipped at the edges (n is 4
							// in a corner). The blend uses only the falloff, not te.weight.
							for (int j = Mathf.Max(0, z - 1); j <= Mathf.Min(rows - 1, z + 1); j++)
							{
								for (int i = Mathf.Max(0, x - 1); i <= Mathf.Min(cols - 1, x + 1); i++)
								{
									sum += old[j, i];
									n++;
								}
							}
							v = Mathf.Lerp(v, sum / n, falloff.Evaluate(d));
							break;
					}
					// Heights are normalised, so results are kept in 0..1.
					h[z, x] = Mathf.Clamp01(v);
				}
			}

			// Indexed [row, column] like the heightmap; it covers only the brushed square at
			// offset (x0, z0).
			float[,] block = new float[z1 - z0 + 1, x1 - x0 + 1];
			for (int z = z0; z <= z1; z++)
			{
				for (int x = x0; x <= x1; x++)
				{
					block[z - z0, x - x0] = h[z, x];
				}
			}
			// Unity defers the terrain's LOD rebuild for this call until the delayed heightmap
			// changes are applied.
			te.terrainData.SetHeightsDelayLOD(x0, z0, block);
		}
	}
}
