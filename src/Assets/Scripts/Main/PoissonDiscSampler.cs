/*
 * Samples() is a lazy iterator, so points appear only as the caller enumerates. Each point goes
 * into a grid of cells small enough to hold one point at most. It also goes into an active list.
 * Each step tries up to k candidates around a random active point and keeps the first that is far
 * enough from its neighbours.
 */
using System.Collections.Generic;
using UnityEngine;

// Poisson disc sampling (Bridson): random points in a width x height rectangle, none closer than radius to another,
// filling the area. Samples() yields them as they are found.
public class PoissonDiscSampler
{
	/// <summary>
	/// Candidates tried around one active point before that point is given up.
	/// </summary>
	private const int k = 30;
	private readonly Rect rect;
	private readonly float radius2;
	private readonly float cellSize;
	private Vector2?[,] grid;
	private List<Vector2> activeSamples = new List<Vector2>();

	public PoissonDiscSampler(float width, float height, float radius)
	{
		rect = new Rect(0, 0, width, height);
		radius2 = radius * radius;
		// A cell's diagonal equals radius, so two points in one cell would be closer than radius;
		// each cell holds at most one. Example: width 10, radius 1 gives cellSize 0.707 and 15
		// columns.
		cellSize = radius / Mathf.Sqrt(2);
		grid = new Vector2?[Mathf.CeilToInt(width / cellSize), Mathf.CeilToInt(height / cellSize)];
	}

	public IEnumerable<Vector2> Samples()
	{
		// The first point is placed anywhere; everything else grows out from it.
		yield return AddSample(new Vector2(Random.value * rect.width, Random.value * rect.height));

		while (activeSamples.Count > 0)
		{
			int i = Random.Range(0, activeSamples.Count);
			Vector2 sample = activeSamples[i];
			bool found = false;
			for (int j = 0; j < k; ++j)
			{
				float angle = 2 * Mathf.PI * Random.value;
				// r² is uniform in [radius², 4·radius²], so candidates spread evenly over the ring
				// between radius and 2·radius.
				float r = Mathf.Sqrt(Random.value * 3 * radius2 + radius2);
				Vector2 candidate = sample + r * new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
				if (rect.Contains(candidate) && IsFarEnough(candidate))
				{
					found = true;
					yield return AddSample(candidate);
					break;
				}
			}
			if (!found)
			{
				// Swapping in the last element makes removal O(1); order does not matter because
				// picks are random.
				activeSamples[i] = activeSamples[activeSamples.Count - 1];
				activeSamples.RemoveAt(activeSamples.Count - 1);
			}
		}
	}

	private bool IsFarEnough(Vector2 sample)
	{
		int gx = Cell(sample.x, 0), gy = Cell(sample.y, 1);
		// At most two cells out in each direction can hold a point within radius, since cells are
		// radius/√2 wide; the window is cut at the grid edges.
		int xmin = Mathf.Max(gx - 2, 0), ymin = Mathf.Max(gy - 2, 0);
		int xmax = Mathf.Min(gx + 2, grid.GetLength(0) - 1), ymax = Mathf.Min(gy + 2, grid.GetLength(1) - 1);
		for (int y = ymin; y <= ymax; y++)
		{
			for (int x = xmin; x <= xmax; x++)
			{
				Vector2? s = grid[x, y];
				if (s.HasValue && (s.Value - sample).sqrMagnitude < radius2)
				{
					return false;
				}
			}
		}
		return true;
	}

	private Vector2 AddSample(Vector2 sample)
	{
		activeSamples.Add(sample);
		grid[Cell(sample.x, 0), Cell(sample.y, 1)] = sample;
		return sample;
	}

	private int Cell(float v, int dimension)
	{
		// Clamps to the last cell when v equals the full width or height, e.g. a first point at
		// Random.value 1.
		return Mathf.Min((int)(v / cellSize), grid.GetLength(dimension) - 1);
	}
}
