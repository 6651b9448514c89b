// Stand-in for Apex Path's grids (Apex.WorldGeometry): nothing is scanned; a grid keeps its configuration and, one frame after Initialize,
// calls back and posts GridStatusMessage Initialized. A dynamic obstacle only holds its enabled state.
using System;
using System.Collections;
using Apex.DataStructures;
using Apex.Messages;
using Apex.Services;
using UnityEngine;

namespace Apex.DataStructures
{
	public enum HeightLookupType { QuadTree }
}

namespace Apex.WorldGeometry
{
	// The level's navigation volume: its size (sc) bounds the pathfinding grid made for it.
	public class NavigationVolume : MonoBehaviour
	{
		public Vector3 sc;
	}

	public class GridConfig
	{
		public float cellSize;
		public int sizeX, sizeZ;
		public float lowerBoundary, upperBoundary;
		public Vector3 origin;
		public bool generateHeightmap;
		public HeightLookupType heightLookupType;
	}

	public class GridComponent : MonoBehaviour
	{
		public GridConfig config;

		public static GridComponent Create(GameObject host, GridConfig config)
		{
			var grid = host.AddComponent<GridComponent>();
			grid.config = config;
			return grid;
		}

		public void Initialize(int maxMillisecondsUsedPerFrame, Action<GridComponent> callback)
		{
			this.StartCoroutine(this.Ready(callback));
		}

		IEnumerator Ready(Action<GridComponent> callback)
		{
			yield return null;
			if (callback != null) callback(this);
			GameServices.messageBus.Post(new GridStatusMessage(GridStatusMessage.StatusCode.Initialized));
		}
	}

	public class DynamicObstacle : MonoBehaviour { }
}
