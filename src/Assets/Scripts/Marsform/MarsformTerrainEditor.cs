/*
 * Lets the player sculpt a Unity terrain with the mouse, and handles UI requests for brush,
 * material, light, erosion, reset and load. Start caches the terrain, its size and a full copy of
 * its heights. While enabled, Update raycasts the cursor to the terrain at a throttled rate, or at
 * once on a press or release. It turns the hit into heightmap cell coordinates and passes them to
 * the brush. On a press it pushes a heightmap snapshot onto undoStack, and on release it flushes
 * delayed height edits. LoadTerrain ends by re-reading terrain data, so cached sizes and heights
 * match the loaded map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Marsform;
using DarkTonic.MasterAudio;

namespace Marsform
{


	public class MarsformTerrainEditor : MonoBehaviour
	{
		public MarsformEditorUI te;
		public LayerMask terrainLayermask;

		public FastErosion erosion;

		public BrushPaint brushPaint;
		public MeshPaint meshPaint;
		public Projector brushProjector;
		public Terrain terrain;
		public TerrainData terrainData;

		/// <summary>
		/// World-space terrain size, used to normalise hit points; it is refreshed by
		/// GetTerrainData.
		/// </summary>
		Vector3 terrainSize;

		public int heightmapWidth, heightmapHeight;
		/// <summary>
		/// Height samples read from terrainData in GetTerrainData, indexed [row, column] as
		/// GetHeights returns them; undo snapshots copy it and erosion reads it.
		/// </summary>
		public float[,] heightmapData;
		float[,] oldHeightmapData;

		/// <summary>
		/// Minimum seconds between raycasts while the mouse is held; it is also how long the debug
		/// ray line stays visible.
		/// </summary>
		public float rayTimeInterval = 0.1f;

		/// <summary>
		/// The projector size is radius / 2 with integer division, e.g. radius 15 gives
		/// orthographicSize 7.
		/// </summary>
		public int radius;
		public int radiusStep = 1;
		public float weight;
		public float weightStep = 0.1f;
		public float weightAddition = 3f;
		public int terraces = 6;

		[Header("Materials")]
		public List<Material> terrainMaterialPresets = new List<Material>();
		public int selectedMaterialPreset;

		public Material terrainContourMaterial;

		[Header("Lights")]
		public List<GameObject> lightPresets = new List<GameObject>();
		public int selectedLightPreset;

		public GameObject currentLightObject;
		public GameObject[] lightSpots;


		/// <summary>
		/// Accumulates frame time and is zeroed each time Update gets past its throttle check.
		/// </summary>
		float rayTimer = 0f;
		/// <summary>
		/// Vector3.zero is the no-hit value, so Update skips painting and applying whenever the hit
		/// equals zero.
		/// </summary>
		Vector3 rayHitPoint;
		/// <summary>
		/// x and z hold clamped heightmap cell indices; y holds the hit height divided by terrain
		/// height.
		/// </summary>
		Vector3 heightmapPos;

		/// <summary>
		/// Height of the press point remapped from -0.5..0.5 of terrain height to 0..1; e.g. size.y
		/// 100 and hit y -25 give -0.25, then 0.25.
		/// </summary>
		public float clickYPos;


		public int currentBrushIndex;

		bool isEnabled;
		/// <summary>
		/// Setting this also resets the brush profile to 0, so brushPaint.profileCurves must not be
		/// empty.
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				return isEnabled;
			}
			set
			{
				isEnabled = value;
				brushProjector.gameObject.SetActive(value);

				SetProfile(0);
			}
		}
		PlaySoundResult rumbleSound;

		/// <summary>
		/// Each entry is a full heightmap array: one is pushed per qualifying press, and
		/// ResetTerrain pushes its reset heights.
		/// </summary>
		public TerrainUndoStack<float[,]> undoStack = new TerrainUndoStack<float[,]>();
		public TerrainUndoStack<float[,]> redoStack = new TerrainUndoStack<float[,]>();

		/// <summary>
		/// Runs before Update uses heightmapData and terrainSize.
		/// </summary>
		void Start()
		{
			GetTerrainData();
		}

		void Update()
		{
			if (!isEnabled)
				return;


			rayTimer += Time.deltaTime;

			// Raycasts immediately on press so clickYPos reflects the clicked point, not a stale
			// hit.
			if (Input.GetMouseButtonDown(0))
			{
				RaycastToTerrain();

				clickYPos = rayHitPoint.y / terrainSize.y;
				clickYPos = Mathf.Lerp(0f, 1f, Mathf.InverseLerp(-0.5f, 0.5f, clickYPos));
			}

			// Frames inside the interval return early unless they are a press or release, so those
			// events always reach the checks below.
			if (rayTimer < rayTimeInterval && !Input.GetMouseButtonUp(0) && !Input.GetMouseButtonDown(0))
				return;
			rayTimer = 0;

			//raycast to terrain first. only continue if hitpoint vector3.zero exists
			RaycastToTerrain();





			GetHeightmapPosition();


			// Copies into a new array, so later writes to heightmapData leave the stored snapshot
			// unchanged.
			if (Input.GetMouseButtonDown(0) && GUIUtility.hotControl == 0)
			{
				float[,] heights = new float[heightmapData.GetLength(0), heightmapData.GetLength(1)];

				for (int i = 0; i < heightmapData.GetLength(0); i++)
				{
					for (int j = 0; j < heightmapData.GetLength(1); j++)
					{
						heights[i, j] = heightmapData[i, j];
					}
				}

				undoStack.Push(heights);
			}



			// Painting needs the button held, a terrain hit and a pointer over neither IMGUI
			// controls nor EventSystem UI.
			if (Input.GetMouseButton(0) && rayHitPoint != Vector3.zero && GUIUtility.hotControl == 0 && !EventSystem.current.IsPointerOverGameObject())
			{
				brushPaint.Paint(heightmapPos);
			}

			// Pending delayed height edits are finalised into terrain LOD once, on release.
			if (Input.GetMouseButtonUp(0) && rayHitPoint != Vector3.zero && GUIUtility.hotControl == 0 && !EventSystem.current.IsPointerOverGameObject())
			{
				terrain.ApplyDelayedHeightmapModification();
			}







		}



		/// <summary>
		/// Sets a disc of radius 40 samples near the heightmap centre to height 0.5 inside an 80 by
		/// 80 block; e.g. heightmapWidth 513 gives origin 216. It writes through SetHeightsDelayLOD
		/// and does not update heightmapData.
		/// </summary>
		public void CheckSaveZone()
		{
			int _radius = 40;

			float _x = heightmapWidth * 0.5f - _radius;
			float _y = heightmapWidth * 0.5f - _radius;
			int _width = _radius * 2;
			int _height = _radius * 2;


			float[,] _data = terrainData.GetHeights((int)_x, (int)_y, _width, _height);
			for (int i = 0; i < _width; i++)
			{
				for (int j = 0; j < _height; j++)
				{
					// Offset from the block centre; block corners farther than the radius keep
					// their heights.
					Vector2 _point = new Vector2(i - _radius, j - _radius);
					if (_point.magnitude <= _radius)
					{
						_data[i, j] = 0.5f;
					}
				}
			}

			terrainData.SetHeightsDelayLOD((int)_x, (int)_y, _data);
		}


		/// <summary>
		/// Falls back to the active terrain when none is assigned, then replaces heightmapData with
		/// a fresh full read.
		/// </summary>
		public void GetTerrainData()
		{
			if (!terrain)
				terrain = Terrain.activeTerrain;

			terrainData = terrain.terrainData;
			terrainSize = terrain.terrainData.size;

			heightmapWidth = terrain.terrainData.heightmapWidth;
			heightmapHeight = terrain.terrainData.heightmapHeight;

			heightmapData = terrainData.GetHeights(0, 0, heightmapWidth, heightmapHeight);
		}





		/// <summary>
		/// Clears rayHitPoint first so a miss leaves the no-hit value; on a hit, the projector
		/// hovers 30 units above the point and its size follows the radius.
		/// </summary>
		void RaycastToTerrain()
		{
			rayHitPoint = Vector3.zero;
			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, terrainLayermask))
			{
				rayHitPoint = hit.point;
				Debug.DrawLine(Camera.main.transform.position, hit.point, Color.red, rayTimeInterval);
				brushProjector.gameObject.SetActive(true);
				brushProjector.gameObject.transform.position = new Vector3(rayHitPoint.x, rayHitPoint.y + 30, rayHitPoint.z);
				brushProjector.orthographicSize = radius / 2;
			}
			else
			{
				brushProjector.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Assumes the terrain is centred on the origin, as LoadTerrain places it; e.g. size.x
		/// 1000, width 513 and hit x 0 give 256.5, which rounds to 256. Indices are then clamped to
		/// the grid.
		/// </summary>
		void GetHeightmapPosition()
		{
			heightmapPos.x = ((rayHitPoint.x + terrainSize.x / 2) / (terrainSize.x)) * heightmapWidth;
			heightmapPos.z = ((rayHitPoint.z + terrainSize.z / 2) / (terrainSize.z)) * heightmapHeight;
			heightmapPos.y = rayHitPoint.y / terrainSize.y;


			heightmapPos.x = Mathf.RoundToInt(heightmapPos.x);
			heightmapPos.z = Mathf.RoundToInt(heightmapPos.z);
			heightmapPos.x = Mathf.Clamp(heightmapPos.x, 0, heightmapWidth - 1);
			heightmapPos.z = Mathf.Clamp(heightmapPos.z, 0, heightmapHeight - 1);
		}



		//UI functions
		public void ErodeTerrain()
		{
			StartCoroutine(FastErosionIE());
		}

		/// <summary>
		/// Waits for the erosion coroutine's result, then writes every height; heightmapData is not
		/// refreshed and no undo entry is pushed.
		/// </summary>
		IEnumerator FastErosionIE()
		{
			CoroutineWithData cd = new CoroutineWithData(this, erosion.Erode(heightmapData, new Vector2(heightmapWidth, heightmapHeight)));
			yield return cd.coroutine;

			var _h = (float[,])cd.result;
			terrainData.SetHeights(0, 0, _h);
		}

		/// <summary>
		/// Reactivates the terrain, sets every sample to 0.5, replaces both stacks and pushes the
		/// reset heights as the first undo entry.
		/// </summary>
		public void ResetTerrain()
		{
			terrain.gameObject.SetActive(true);

			for (int j = 0; j < heightmapHeight; j++)
			{
				for (int i = 0; i < heightmapWidth; i++)
				{
					heightmapData[j, i] = 0.5f;
				}
			}

			terrainData.SetHeights(0, 0, heightmapData);

			undoStack = new TerrainUndoStack<float[,]>();
			redoStack = new TerrainUndoStack<float[,]>();

			undoStack.Push(heightmapData);
		}

		/// <summary>
		/// The terraces UI is hidden first and shown only for index 4; unlisted indices keep the
		/// current brush mode.
		/// </summary>
		public void SetBrush(int _index)
		{
			currentBrushIndex = _index;
			te.SetTerracesUI(false);

			switch (_index)
			{
				case 0:
					brushPaint.brushMode = BrushPaint.BrushMode.add;
					break;
				case 1:
					brushPaint.brushMode = BrushPaint.BrushMode.subtract;
					break;
				case 2:
					brushPaint.brushMode = BrushPaint.BrushMode.grounding;
					break;
				case 3:
					brushPaint.brushMode = BrushPaint.BrushMode.flatten;
					break;
				case 4:
					brushPaint.brushMode = BrushPaint.BrushMode.terrace;
					te.SetTerracesUI(true);
					break;
				case 5:
					brushPaint.brushMode = BrushPaint.BrushMode.smooth;
					break;
				

			}
		}

		/// <summary>
		/// The index must be valid for profileCurves; its brush texture becomes the projector's
		/// _ShadowTex.
		/// </summary>
		public void SetProfile(int _index)
		{
			List<string> _profileNames = new List<string>();
			for (int i = 0; i < brushPaint.profileCurves.Count; i++)
			{
				_profileNames.Add(brushPaint.profileCurves[i].curveName);
			}
			brushPaint.selectedProfileCurve = _index;
			brushProjector.material.SetTexture("_ShadowTex", brushPaint.profileCurves[brushPaint.selectedProfileCurve].brushTexture);

		}

		public void SetMaterial(int _index)
		{
			// -1 selects the contour material but leaves selectedMaterialPreset unchanged.
			if (_index == -1)
			{
				terrain.materialTemplate = terrainContourMaterial;
			}
			else
			{
				selectedMaterialPreset = _index;
				terrain.materialTemplate = terrainMaterialPresets[_index];
			}
		}

		/// <summary>
		/// Destroys the previous light first; -1 spawns preset 0 without recording it, and
		/// lightSpots are active only for index 2.
		/// </summary>
		public void SetLight(int _index)
		{
			if (currentLightObject != null)
				Object.Destroy(currentLightObject);


			if (_index == -1)
			{
				currentLightObject = Instantiate(lightPresets[0], Vector3.zero, Quaternion.identity);
			}
			else
			{
				selectedLightPreset = _index;
				currentLightObject = Instantiate(lightPresets[_index], Vector3.zero, Quaternion.identity);
			}

			for (int i = 0; i < lightSpots.Length; i++)
			{
				if (_index == 2)
				{
					lightSpots[i].SetActive(true);
				}
				else
				{
					lightSpots[i].SetActive(false);
				}
			}

		}


		public void LoadTerrain(MarsformData.TerrainData _data, MarsformData.MaterialLightData _materialData)
		{
			// The size is set before the heights, and the terrain is moved so its x and z are
			// centred on the origin.
			terrainData.size = _data.terrainSize;
			terrain.gameObject.transform.position = new Vector3(-_data.terrainSize.x / 2, -50, -_data.terrainSize.z / 2);
			terrainData.SetHeights(0, 0, _data.heightData);

			terrain.materialTemplate = terrainMaterialPresets[_materialData.materialPreset];
			selectedMaterialPreset = _materialData.materialPreset;
			SetLight(_materialData.lightPreset);


			// Re-reads sizes and heights so later raycast mapping and undo snapshots use the
			// loaded map.
			GetTerrainData();
		}



	}

}
