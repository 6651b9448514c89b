/*
 * Presses an object's shape into the ground. Modify casts rays down through the paint object's
 * bounds onto layerMask colliders and writes the hit heights into the Unity terrain heightmap.
 * ModifyPlane does the same against a generated grid mesh, snapping any vertex that lies within
 * 0.1 of a hit in XZ. That mesh and its cached terrainVerts come from the "Generate Mesh Terrain"
 * button, so ModifyPlane needs that button pressed first.
 */
using System.Collections.Generic;
using UnityEngine;

public class RuntimeTerrainEditorTest : MonoBehaviour {
	public enum PaintMode {add, modify, subtract}

	public MeshFilter meshFilter;
	public GameObject plane;

	//mesh
	const int chunkSize = 241;

	/// <summary>
	/// Every LOD step in 0..6 divides chunkSize - 1 = 240.
	/// </summary>
	[Range(0,6)]
	public int levelOfDetail;

	//terrain
	public Terrain terrain;
	public GameObject paintObject;
	public Collider paintObjectCollider;

	public LayerMask layerMask;

	public float desiredHeight;

	private int posXInTerrain;
	private int posYInTerrain;

	/// <summary>
	/// Vertex positions in the plane's local space; ModifyPlane updates them in place and assigns
	/// them back to the mesh.
	/// </summary>
	private Vector3[] terrainVerts;

   
	public void OnGUI(){
		if (GUILayout.Button("TEST"))
		{
			Modify();
		}

		if (GUILayout.Button("TEST Plane"))
		{
			ModifyPlane();
		}

		if (GUILayout.Button("Generate Mesh Terrain")){
			MeshData meshterrain = MeshGenerator.GenerateTerrainMesh(chunkSize, chunkSize, levelOfDetail);
			meshFilter.sharedMesh = meshterrain.CreateMesh();

			//store only first vertices
			terrainVerts = meshFilter.sharedMesh.vertices;
		}
	}

	public void Update()
	{
		if (paintObject != null)
		{
			Bounds bounts = paintObjectCollider.bounds;

			int maxX = (int)bounts.size.x;
			int maxZ = (int)bounts.size.z;

			for (int x = 0; x < maxX; x++)
			{
				for (int z = 0; z < maxZ; z++)
				{
				}
			}
		}
	}

	public void Modify()
	{
		Debug.Log(terrain.terrainData.heightmapWidth + " " + terrain.terrainData.heightmapHeight + " " + terrain.terrainData.size);

		//heightmap resolution
		int heightmapWidth = terrain.terrainData.heightmapWidth;
		int heightmapHeight = terrain.terrainData.heightmapHeight;

		//terrain size in world space
		float terrainWidthWS;
		terrainWidthWS = terrain.terrainData.size.x;

		float terrainLengthWS;
		terrainLengthWS = terrain.terrainData.size.z;

		Bounds bounts = paintObjectCollider.bounds;

		//calculate normalized min position in terrain
		Vector3 v = bounts.min - terrain.gameObject.transform.position;
		// Normalized position of the bounds' minimum corner on the terrain. Example: with the
		// terrain at the origin and 500 wide, a min x of 125 gives 0.25, which is sample 128 at
		// width 513.
		Vector3 normalizedPos = new Vector3(v.x/terrain.terrainData.size.x, v.y/terrain.terrainData.size.y, v.z/terrain.terrainData.size.z);

		//get terrain size for paintObject
		int terrainSizeX = (int)(bounts.size.x / terrainWidthWS * heightmapWidth) + 1;
		int terrainSizeZ = (int)(bounts.size.z / terrainLengthWS * heightmapHeight) + 1;

		Debug.Log(terrainSizeX + " " + terrainSizeZ);

		//save cache
		posXInTerrain = (int)(normalizedPos.x * heightmapWidth);
		posYInTerrain = (int)(normalizedPos.z * heightmapHeight);

		// Unity returns this block indexed [z, x], which is why the loop writes heightmap[y, x].
		float[,] heightmap = terrain.terrainData.GetHeights(posXInTerrain, posYInTerrain, terrainSizeX, terrainSizeZ);
		RaycastHit rayCastHit;

		float oneHeightmapUnitX = terrainWidthWS / terrain.terrainData.heightmapResolution;
		float oneHeightmapUnitZ = terrainLengthWS / terrain.terrainData.heightmapResolution;

		for (int x = 0; x < terrainSizeX; x++)
		{
			for (int y = 0; y < terrainSizeZ; y++)
			{
				// Rays start 0.1 above the top of the bounds and point down for up to 1000 units.
				// A sample with no hit keeps its current height.
				if (Physics.Raycast(new Vector3(bounts.min.x + x * oneHeightmapUnitX, bounts.max.y + 0.1f, bounts.min.z + y * oneHeightmapUnitZ), Vector3.down, out rayCastHit, 1000f, layerMask))
				{
					//raycast found the collider
					heightmap[y, x] = rayCastHit.point.y / terrain.terrainData.size.y;
				}

				//draw paintObject mesh positions
				Debug.DrawLine(new Vector3(bounts.min.x + x * oneHeightmapUnitX, bounts.max.y, bounts.min.z + y * oneHeightmapUnitZ), new Vector3(bounts.min.x + x * oneHeightmapUnitX, bounts.min.y, bounts.min.z + y * oneHeightmapUnitZ), Color.grey, 2f);
			}
		}

		//change the heightmap all at once
		terrain.terrainData.SetHeights(posXInTerrain, posYInTerrain, heightmap);
	}

    //mesh plane
    public void ModifyPlane()
    {
		// Reading .mesh gives this filter its own mesh instance to edit.
		Mesh modplane = plane.GetComponent<MeshFilter>().mesh;
		Vector3 p = plane.transform.position;

		Bounds bounts = paintObjectCollider.bounds;

		// One ray per world unit across the bounds; the +1 includes the far edge.
		int maxX = (int)bounts.size.x + 1;
		int maxZ = (int)bounts.size.z + 1;

		RaycastHit rayCastHit;

		List<Vector3> terrainHeights = new List<Vector3>();

		for (int x = 0; x < maxX; x++)
		{
			for (int z = 0; z < maxZ; z++)
			{				
				//world space pos for collider
				Vector3 worldPos = new Vector3(bounts.min.x + x, bounts.max.y + 1, bounts.min.z + z);

				//raycast to grab the terrain position intersection
				if (Physics.Raycast(worldPos, Vector3.down, out rayCastHit, 1000f, layerMask))
				{
					terrainHeights.Add(rayCastHit.point);
				}

				//draw paint object ray cast to terrain mesh
				Debug.DrawLine(new Vector3(bounts.min.x + x, bounts.max.y + 30, bounts.min.z + z), new Vector3(bounts.min.x + x, bounts.min.y, bounts.min.z + z), Color.grey, 2f);
			}
		}

		//modify the vertices
		for (int i = 0; i < terrainVerts.Length; i++)
		{
			//convert to world pos
			Vector3 worldVertPos = plane.transform.TransformPoint(terrainVerts[i]);
			
			//find world vert matching terrain pos
			for (int k = 0; k < terrainHeights.Count; k++)
			{
				//get world vert global pos
				if (worldVertPos.x > terrainHeights[k].x - 0.1f && worldVertPos.x < terrainHeights[k].x + 0.1f)
				{
					// Tolerance is ±0.1 in both x and z. When several hits match a vertex, the
					// last one in the list sets its height.
					if (worldVertPos.z < terrainHeights[k].z + 0.1f && worldVertPos.z > terrainHeights[k].z - 0.1f)
					{
						worldVertPos.y = terrainHeights[k].y;
						terrainVerts[i] = plane.transform.InverseTransformPoint(worldVertPos);
						Debug.DrawLine(terrainHeights[k], new Vector3(terrainHeights[k].x, terrainHeights[k].y + 20, terrainHeights[k].z), Color.blue, 10f);
					}
				}
			}
		}
		
		//modify mesh with terrain heights
		modplane.vertices = terrainVerts;
		// Bounds and normals are rebuilt so culling and lighting follow the new heights.
		modplane.RecalculateBounds();
		modplane.RecalculateNormals();
	}
}
