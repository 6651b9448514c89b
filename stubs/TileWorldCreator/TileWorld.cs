// Stand-in for TileWorldCreator (TileWorld): the creator component holds its map settings and layers (nothing is generated); the neighbour
// counter and the mesh combiner do their work for real.
using System.Collections.Generic;
using UnityEngine;

namespace TileWorld
{
	public class WorldMap
	{
		public bool[,] map;
	}

	public class TileWorldCreator : MonoBehaviour
	{
		public int width, height, layerCount, clusterSize;
		public float globalScale;
		public bool invert, addCollider;
		public List<WorldMap> worldMap = new List<WorldMap>();
	}

	public interface IMaskBehaviour
	{
		bool[,] ApplyMask(bool[,] map, TileWorldCreator creator);
	}

	public static class TileWorldNeighbourCounter
	{
		// terrain blocks (cells whose value differs from invert) among the cells within range of (x, y), the cell itself not counted
		public static int CountInnerTerrainBlocks(bool[,] map, int x, int y, int range, bool invert) { return Count(map, x, y, range, false, invert); }

		// the same, counting cells outside the map as blocks when countOutside is set
		public static int CountDiagonalNeighbours(bool[,] map, int x, int y, int range, bool countOutside, bool invert) { return Count(map, x, y, range, countOutside, invert); }

		static int Count(bool[,] map, int x, int y, int range, bool outside, bool invert)
		{
			int n = 0;
			for (int i = x - range; i <= x + range; i++)
				for (int j = y - range; j <= y + range; j++)
				{
					if (i == x && j == y) continue;
					if (i < 0 || j < 0 || i >= map.GetLength(0) || j >= map.GetLength(1)) { if (outside) n++; }
					else if (map[i, j] != invert) n++;
				}
			return n;
		}
	}

	public static class TileWorldCombiner
	{
		// merges the meshes of the object's children into one mesh on the object (renderer with the first child's material, and a mesh
		// collider if asked); the merged children are destroyed
		public static GameObject CombineMesh(GameObject go, bool addCollider)
		{
			var verts = new List<Vector3>();
			var tris = new List<int>();
			Material mat = null;
			foreach (MeshFilter f in go.GetComponentsInChildren<MeshFilter>())
			{
				if (f.gameObject == go || f.sharedMesh == null) continue;
				int b = verts.Count;
				foreach (Vector3 v in f.sharedMesh.vertices) verts.Add(go.transform.InverseTransformPoint(f.transform.TransformPoint(v)));
				foreach (int t in f.sharedMesh.triangles) tris.Add(b + t);
				var r = f.GetComponent<Renderer>();
				if (mat == null && r != null) mat = r.sharedMaterial;
				Object.Destroy(f.gameObject);
			}
			var mesh = new Mesh { vertices = verts.ToArray(), triangles = tris.ToArray() };
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
			(go.GetComponent<MeshFilter>() ?? go.AddComponent<MeshFilter>()).sharedMesh = mesh;
			var renderer = go.GetComponent<MeshRenderer>() ?? go.AddComponent<MeshRenderer>();
			if (mat != null) renderer.sharedMaterial = mat;
			if (addCollider) (go.GetComponent<MeshCollider>() ?? go.AddComponent<MeshCollider>()).sharedMesh = mesh;
			return go;
		}
	}
}
