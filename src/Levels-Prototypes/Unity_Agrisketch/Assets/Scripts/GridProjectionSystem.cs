/*
 * Builds a grid mesh draped over colliders on projectionLayer and, in real-time mode, keeps
 * re-draping it and judging whether the spot is valid. Generate runs VertScanner, which raycasts
 * down at each vertex for positions and normals, and CellScanner, which raycasts each cell to mark
 * ground that is free of obstacles and, with useRadius, within the radius; it then builds
 * vertices, UVs and two triangles per cell. The scanners fill mapVertPoints, mapNormals and
 * mapCells, which Generate reads, so they must run first with the same gridSize and resolution.
 * While realtimeDeform is on, Update calls Deform every scanInterval; Deform re-projects the
 * vertices, rechecks cells, sets projectionOK and swaps the material.
 */
using UnityEngine;

[System.Serializable]
public class GridProjectionSystem : MonoBehaviour {

	[Header ("Projection settings")]
	public LayerMask projectionLayer;
	public LayerMask offProjectionLayer;
	public LayerMask obstacleLayer;

	private bool _realTimeDeform = false;
	/// <summary>
	/// Turning real-time deform on disables gridCollider, and turning it off re-enables it; the
	/// null check allows setting this before Generate has made a collider.
	/// </summary>
	public bool realtimeDeform { 
		get {
			return _realTimeDeform;	
		} 
		set {
			_realTimeDeform = value;
			if (gridCollider) {
				gridCollider.enabled = !value;
			}
		} 
	}
	public bool projectionOK = false;
	public bool useRadius = false;
	public float radius = 1;
	public Material gridMaterialOK;
	public Material gridMaterialNotOK;
	public Material gridMaterialHubNotOK;
	public bool addMeshCollider = false;
	public bool addBoxCollider = false;
	public Vector3 gridSize;

	[Header ("Debug settings")]
	public bool showVertLines = false;
	public bool showCellLines = false;

	public GameObject grid;
	private Mesh mesh;
	public Collider gridCollider;
	private Vector3[] vertices;
	public Renderer gridRenderer;

	public GridProjectionSystem secondaryGridProjectionSystem;


	[Header ("Generation settings")]
	public Vector3 gridOffset = new Vector3(0,0,0);
	public string gridLayer = "Default";
	/// <summary>
	/// World units between vertices. Each axis gets gridSize / resolution cells, truncated to an
	/// int: gridSize.x 9 with resolution 2 gives 4 cells and 5 vertices along x.
	/// </summary>
	public int resolution = 1;
	/// <summary>
	/// Sets texture tiling: the material repeats gridSize / cellSize times on x and z.
	/// </summary>
	public int cellSize = 1;
	public bool generateOffMesh = true;
	/// <summary>
	/// yOffset lifts vertices above the hit surface (along the normal in Generate, straight up in
	/// Deform); yProjectionOffset moves vertices that fall outside the radius or onto
	/// offProjectionLayer, so the default -10 sinks them.
	/// </summary>
	public float yOffset = 0.2f;
	public float yProjectionOffset = -10.0f;
	public string gridName = "01";
	public bool changeMaterial = true;

	/// <summary>
	/// One flag per cell, stored row by row with x varying fastest, matching the loops in Generate.
	/// </summary>
	private bool[] mapCells;
	private Vector3[] mapVertPoints;
	private Vector3[] mapNormals;

	private bool runtimeGeneration;

	// Mesh Deformation
	private float scanInterval = 0.025f;
	private Vector3[] deformVertices;
	private float nextDeform = 0.0f;
	

	/// <summary>
	/// Both entry points switch to radius mode. Only the runtime variant hides the renderer and
	/// raises OnGridGenerationComplete once the grid is built.
	/// </summary>
	public void GenerateMarsform(float _radius) {
		useRadius = true;
		radius = _radius;

		runtimeGeneration = false;

		Generate(false, false, false, string.Empty);
	}

	public void GenerateRuntime(float _radius) {
		useRadius = true;
		radius = _radius;

		runtimeGeneration = true;

		Generate(false, false, false, string.Empty);
	}

	public virtual void Generate(bool _hide, bool _saveMesh, bool _dlc, string _dlcName) {
		// The radius is rounded to a whole number, and the footprint becomes 2r - 1: a radius of 3
		// gives a 5 by 5 grid on x and z.
		radius = Mathf.RoundToInt(radius);

		if (useRadius) {
			gridSize.x = (radius * 2) - 1;
			gridSize.z = (radius * 2) - 1;
		}

		if (grid) {
			// The old grid is removed at once. deformVertices is cleared so that Deform reads
			// fresh vertices from the new mesh.
			DestroyImmediate(grid);
		}
		deformVertices = null;

		// Scan the projection layer to get the average position of mini grid cells
		VertScanner();
		CellScanner();

		grid = new GameObject("Grid");
		grid.gameObject.layer = LayerMask.NameToLayer(gridLayer);
		grid.transform.parent = this.transform;
		// The grid sits at the world origin, so the world-space hit points from VertScanner can be
		// used directly as vertex positions.
		grid.transform.position = new Vector3(0, 0, 0);
		grid.AddComponent<MeshFilter>().mesh = mesh = new Mesh();
		grid.AddComponent<MeshRenderer>();
		mesh.name = "Procedural Grid " + grid.GetInstanceID();
		Vector3 newGridSize = new Vector3((gridSize.x / resolution), gridSize.y, (gridSize.z / resolution));
		// (nx + 1) * (nz + 1) vertices at index z * (nx + 1) + x, the same order VertScanner
		// fills; 4 by 4 cells give 25 vertices.
		vertices = new Vector3[((int)newGridSize.x + 1) * ((int)newGridSize.z + 1)];
		Vector2[] uv = new Vector2[vertices.Length];
		int i = 0;
		for (int z = 0; z <= newGridSize.z; z++) {
			for (int x = 0; x <= newGridSize.x; x++) {
				// Move each vertex to the correct height
				vertices[i] = mapVertPoints[i];
				vertices[i] += mapNormals[i] * yOffset;
				// UVs run from 0 to 1 across the whole grid.
				uv[i] = new Vector2((float)x / (int)newGridSize.x, (float)z / (int)newGridSize.z);
				i++;
			}
		}
        mesh.vertices = vertices;
		mesh.uv = uv;
		// Six indices per cell. vi is the cell's lower-left vertex and vi + nx + 1 is the vertex
		// above it; the extra vi++ after each row skips the row's last vertex. With nx 4, cell
		// (0,0) uses vertices 0, 1, 5 and 6.
		int[] triangles = new int[(int)newGridSize.x * (int)newGridSize.z * 6];

		int ti = 0;
		int vi = 0;
		int cellNum = 0;
		for (int z = 0; z < (int)newGridSize.z; z++) {
			for (int x = 0; x < (int)newGridSize.x; x++) {
				// With generateOffMesh every cell gets triangles. Without it only cells flagged in
				// mapCells do; the others keep all-zero indices, which form degenerate triangles
				// that draw nothing.
				if (mapCells[cellNum] && !generateOffMesh) {
					triangles[ti + 0] = vi;
					triangles[ti + 3] = triangles[ti + 2] = vi + 1;
					triangles[ti + 4] = triangles[ti + 1] = vi + (int)newGridSize.x + 1;
					triangles[ti + 5] = vi + (int)newGridSize.x + 2;
				} else {
					if (generateOffMesh) {
						triangles[ti + 0] = vi;
						triangles[ti + 3] = triangles[ti + 2] = vi + 1;
						triangles[ti + 4] = triangles[ti + 1] = vi + (int)newGridSize.x + 1;
						triangles[ti + 5] = vi + (int)newGridSize.x + 2;
					}
				}
				ti += 6;
				vi++;
				cellNum++;
			}
			vi++;
		}
		mesh.triangles = triangles;

		gridRenderer = grid.GetComponent<Renderer>();
		// Real-time mode starts with the material that matches the current projectionOK; other
		// modes always start with the OK material.
		if (realtimeDeform) {
			if (projectionOK) {
				gridRenderer.sharedMaterial = gridMaterialOK;
			} else {
				gridRenderer.sharedMaterial = gridMaterialNotOK;
			}
		} else {
			gridRenderer.sharedMaterial = gridMaterialOK;
		}
		// Changing sharedMaterial's tiling affects every renderer that shares this material.
		gridRenderer.sharedMaterial.mainTextureScale = new Vector2(gridSize.x / cellSize, gridSize.z / cellSize);

		if (addMeshCollider) {
			gridCollider = grid.AddComponent<MeshCollider>();
		}
		// If both collider flags are set, gridCollider ends up pointing at the box collider, which
		// is added last.
		if (addBoxCollider) {
			gridCollider = grid.AddComponent<BoxCollider>();
		}

		grid.gameObject.SetActive(!_hide);
		gridRenderer.castShadows = false;
		gridRenderer.receiveShadows = false;
		gridRenderer.useLightProbes = false;

		if (runtimeGeneration) {
			gridRenderer.enabled = false;
			EventManager.instance.Raise(new OnGridGenerationComplete());
		}

		// Disabling the component when hidden stops Update, and with it the debug scans and
		// real-time deforming.
		this.enabled = !_hide;
	}

	void OnDrawGizmos() {
		if (!useRadius) {
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireCube(this.transform.position, new Vector3((int)gridSize.x, (int)gridSize.y, (int)gridSize.z));
		} else {
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireCube(this.transform.position, new Vector3(radius * 2, (int)gridSize.y, radius * 2));
		}
	}

	public void Update() {
		if (showCellLines) {
			// The debug flags rescan every frame so their debug lines are redrawn each frame.
			CellScanner();
		}
		if (showVertLines) {
			VertScanner();
		}

		// Runs Deform at most once per scanInterval, about 40 times a second with 0.025.
		if (realtimeDeform && Time.time > nextDeform + scanInterval) {
			nextDeform = Time.time;
			Deform();
		}
	}

	/// <summary>
	/// Cell rays start 1 unit below the top of the gridSize box and 0.5 past each cell's corner,
	/// which is the cell center when resolution is 1; they reach gridSize.y down. A cell counts
	/// only if it hits ground, has no obstacle under a ray from y 1000, and, with useRadius, lies
	/// within the radius on the horizontal plane (squared distance compared with radius squared).
	/// </summary>
	public void CellScanner() {
		Vector3 newGridSize = new Vector3((gridSize.x / resolution), gridSize.y, (gridSize.z / resolution));
		mapCells = new bool[(int)newGridSize.x * (int)newGridSize.z];
		int cellCount = 0;

		for (int z = 0; z < newGridSize.z; z++) {
			for (int x = 0; x < newGridSize.x; x++) {
				RaycastHit hitPos = new RaycastHit();
				RaycastHit hitPosObstacle = new RaycastHit();

				Vector3 startPos = new Vector3(-(gridSize.x / 2), gridSize.y / 2, -(gridSize.z / 2));
				Vector3 cellPos = new Vector3(startPos.x + (x * resolution) + 0.5f, startPos.y - 1, startPos.z + (z * resolution) + 0.5f);
				cellPos += this.transform.position;
				Vector3 obstaclePos = new Vector3(cellPos.x, 1000, cellPos.z);
				
				if (Physics.Raycast(cellPos, -Vector3.up, out hitPos, newGridSize.y, projectionLayer)) {
					if (Physics.Raycast(obstaclePos, -Vector3.up, out hitPosObstacle, 2000, obstacleLayer)) {
						Debug.DrawLine(obstaclePos, hitPosObstacle.point, Color.gray);
						mapCells[cellCount] = false;
					} else {
						if (!useRadius) {
							Debug.DrawLine(cellPos, hitPos.point, Color.green);
							mapCells[cellCount] = true;
						} else {
							Vector3 localPos = (new Vector3(hitPos.point.x, 0, hitPos.point.z)) - (new Vector3(this.transform.position.x, 0, this.transform.position.z));
							float distanceSqr = localPos.sqrMagnitude;
							if (distanceSqr <= radius * radius) {
								Debug.DrawLine(cellPos, hitPos.point, Color.green);
								mapCells[cellCount] = true;
							} else {
								Debug.DrawLine(cellPos, hitPos.point, Color.red);
								mapCells[cellCount] = false;
							}
						}
					}
				} else {
					Debug.DrawLine(cellPos, cellPos + -Vector3.up * (newGridSize.y - 1), Color.red);
					// A miss leaves the cell false, except in real-time deform, where it counts as
					// valid.
					if (realtimeDeform) {
						mapCells[cellCount] = true;
					}
				}
				cellCount++;
			}
		}
	}

	/// <summary>
	/// Vertex rays start at the top of the gridSize box, shifted by gridOffset on x and z. A miss
	/// keeps the vertex's x and z, takes a height averaged from nearby entries of mapVertPoints
	/// chosen by the index checks below, and gets an upward normal.
	/// </summary>
	public void VertScanner() {
		Vector3 newGridSize = new Vector3((gridSize.x / resolution), gridSize.y, (gridSize.z / resolution));
		mapVertPoints = new Vector3[((int)newGridSize.x + 1) * ((int)newGridSize.z + 1)];
		mapNormals = new Vector3[((int)newGridSize.x + 1) * ((int)newGridSize.z + 1)];
		int vertCount = 0;

		for (int z = 0; z <= newGridSize.z; z++) {
			for (int x = 0; x <= newGridSize.x; x++) {
				RaycastHit pos = new RaycastHit();

				Vector3 startPos = new Vector3(-(gridSize.x / 2), gridSize.y / 2, -(gridSize.z / 2));
				Vector3 vertPos = new Vector3(startPos.x + (x*resolution) + gridOffset.x, startPos.y, startPos.z + (z*resolution) + gridOffset.z);
				vertPos += this.transform.position;

				if (Physics.Raycast(vertPos, -Vector3.up, out pos, newGridSize.y, projectionLayer)) {
					Debug.DrawLine(vertPos, pos.point, Color.blue);
					mapVertPoints[vertCount] = pos.point;
					mapNormals[vertCount] = pos.normal;
				} else {
					float _averageHeight = 0;
					int amountToAverage = 0;

					if (vertCount - 1 >= 0) {
						_averageHeight += mapVertPoints[vertCount - 1].y;
						amountToAverage++;
					}
					if (vertCount + 1 < newGridSize.x) {
						_averageHeight += mapVertPoints[vertCount + 1].y;
						amountToAverage++;
					}
					if (vertCount + (newGridSize.x - 1) <= newGridSize.x) {
						_averageHeight += mapVertPoints[vertCount + ((int)newGridSize.x - 1)].y;
						amountToAverage++;
					}
					if (vertCount + (newGridSize.x - 1) + 1 <= newGridSize.x) {
						_averageHeight += mapVertPoints[vertCount + ((int)newGridSize.x - 1) + 1].y;
						amountToAverage++;
					}
					if (vertCount + (newGridSize.x - 1) + 2 <= newGridSize.x) {
						_averageHeight += mapVertPoints[vertCount + ((int)newGridSize.x - 1) + 2].y;
						amountToAverage++;
					}
					if (vertCount - (newGridSize.x - 1) >= 0) {
						_averageHeight += mapVertPoints[vertCount - (int)(newGridSize.x - 1)].y;
						amountToAverage++;
					}
					if (vertCount - (newGridSize.x - 1) - 1 >= 0) {
						_averageHeight += mapVertPoints[vertCount - ((int)newGridSize.x - 1) - 1].y;
						amountToAverage++;
					}
					if (vertCount - (newGridSize.x - 1) - 2 >= 0) {
						_averageHeight += mapVertPoints[vertCount - ((int)newGridSize.x - 1) - 2].y;
						amountToAverage++;
					}

					_averageHeight /= amountToAverage;

					mapVertPoints[vertCount] = new Vector3(vertPos.x, _averageHeight, vertPos.z);
					mapNormals[vertCount] = Vector3.up;
					Debug.DrawLine(vertPos, new Vector3(vertPos.x, _averageHeight, vertPos.z), Color.yellow);
				}
				vertCount++;
			}
		}
	}

	/// <summary>
	/// Returns before Generate has built a mesh. Each vertex is raycast from 1000 units above down
	/// onto projectionLayer. A hit within radius of this object's local position is lifted by
	/// yOffset, and a hit beyond it is shifted by yProjectionOffset. A hit only on
	/// offProjectionLayer is also shifted by yProjectionOffset, and a vertex with no hit keeps its
	/// position.
	/// </summary>
	void Deform () {
		if (mesh == null) {
			return;
		}
		if (deformVertices == null) {
			// Mesh.vertices returns a copy, which is read once and then reused between calls until
			// Generate resets it.
			deformVertices = mesh.vertices;
		}
		bool bOverlapping = true;

		// Needs gridCollider to exist, so a collider flag must have been set when the grid was
		// generated.
		gridCollider.enabled = false;

		// Move each vertex on the Y axis depending on what's underneath it
		for (int i = 0; i < deformVertices.Length; i++)
		{
			Vector3 v = deformVertices[i];
			Vector3 _ray = v;
			_ray = new Vector3(_ray.x, _ray.y + 1000, _ray.z) + grid.transform.position;

			RaycastHit hit = new RaycastHit();
			RaycastHit hitObstacle = new RaycastHit();

			if(Physics.Raycast(_ray, -Vector3.up, out hit, 2000, projectionLayer)) {

				Vector3 _projectionPoint = hit.point - grid.transform.position;

				if (useRadius) {
					float _distance = Vector3.Distance (this.transform.localPosition, _projectionPoint);

					if (_distance <= radius) {
						v.Set (_projectionPoint.x, _projectionPoint.y + yOffset, _projectionPoint.z);
						deformVertices [i] = v;
					} else {
						v.Set (_projectionPoint.x, _projectionPoint.y + yProjectionOffset, _projectionPoint.z);
						deformVertices [i] = v;
					}
				} else {
					v.Set(_projectionPoint.x, _projectionPoint.y + yOffset, _projectionPoint.z);
					deformVertices[i] = v;
				}
			} else if (Physics.Raycast(_ray, -Vector3.up, out hitObstacle, 2000, offProjectionLayer)) {
				Debug.DrawLine(_ray, hitObstacle.point, Color.black);
				Vector3 _projectionPoint = hitObstacle.point - grid.transform.position;
				v.Set(_projectionPoint.x, _projectionPoint.y + yProjectionOffset, _projectionPoint.z);
				deformVertices[i] = v;
			}

		}

		// change material at the end
		if (bOverlapping && changeMaterial) {
			Vector3 newGridSize = new Vector3((gridSize.x / resolution), gridSize.y, (gridSize.z / resolution));
			bool[] checkCells = new bool[(int)newGridSize.x * (int)newGridSize.z];
			int cellCount = 0;
			for (int z = 0; z < newGridSize.z; z++) {
				for (int x = 0; x < newGridSize.x; x++) {
					RaycastHit hitPos = new RaycastHit();

					Vector3 startPos = new Vector3(-(gridSize.x / 2), gridSize.y / 2, -(gridSize.z / 2));
					Vector3 cellPos = new Vector3(startPos.x + (x * resolution) + 0.5f, startPos.y - 1, startPos.z + (z * resolution) + 0.5f);
					cellPos += this.transform.position;

					// A cell is valid when its ray reaches ground and not an obstacle within the
					// same length. A single invalid cell makes the whole placement invalid.
					if(Physics.Raycast(cellPos, -Vector3.up, out hitPos, newGridSize.y, projectionLayer)) {
						checkCells[cellCount] = true;
					} 
					if(Physics.Raycast(cellPos, -Vector3.up, out hitPos, newGridSize.y, obstacleLayer)) {
						checkCells[cellCount] = false;
					}
					cellCount++;
				}
			}

			for(int i = 0; i < checkCells.Length; i++) {
				if (checkCells[i] == false) {
					bOverlapping = false;
					break;
				}
			}
		}

		if (bOverlapping) {
			UIManager.Instance.SetFollowRadiusColor(new Color(160/255.0f,1,235/255.0f,1));
		} else {
			UIManager.Instance.SetFollowRadiusColor(new Color(170/255.0f,60/255.0f,50/255.0f,180/255.0f));
		}

		projectionOK = bOverlapping;

		// The secondary grid can only veto: it can turn projectionOK false but never true.
		if (secondaryGridProjectionSystem && !secondaryGridProjectionSystem.projectionOK) {
			projectionOK = secondaryGridProjectionSystem.projectionOK;
		}

		if (projectionOK && gridRenderer.sharedMaterial != gridMaterialOK) {
			gridRenderer.sharedMaterial = gridMaterialOK;
		} else if (!projectionOK && gridRenderer.sharedMaterial != gridMaterialNotOK) {
			gridRenderer.sharedMaterial = gridMaterialNotOK;
		}
		gridRenderer.sharedMaterial.mainTextureScale = new Vector2(gridSize.x / cellSize, gridSize.z / cellSize);

		// The moved vertices are applied to the mesh only at the end, after all checks.
		mesh.vertices = deformVertices;
	}
}
