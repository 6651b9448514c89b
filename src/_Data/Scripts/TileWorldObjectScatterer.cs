/*
 * Scatters prefab copies over the tile map of the TileWorldCreator on the same GameObject, and
 * places one start marker and one end marker in chosen ninths of that map. PlaceStartEndObjects
 * asks GetSpawnPosition for a random qualifying cell in a 3×3 region. When it gets the (-1,-1,-1)
 * sentinel back, it falls back to other regions. Random scattering walks every object entry, every
 * layer and every square cluster of tiles, rolls against the entry's weight and calls
 * InstantiateObjects, which then calls SpawnChilds. The public lists are parallel, so entry i of
 * each describes objects[i]. PlaceRandomObjectsIE yields once per cluster and reports progress,
 * while PlaceRandomObjectsEditor does the same work in a single call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace TileWorld
{
    /// <summary>
    /// GetSpawnPosition and mapExist fetch the creator with GetComponent, so the attribute keeps
    /// that lookup from coming back empty.
    /// </summary>
    [RequireComponent(typeof(TileWorldCreator))]
    public class TileWorldObjectScatterer : MonoBehaviour
    {
        /// <summary>
        /// Declaration order gives indices 0–8, read row by row. In GetSpawnPosition, the top row
        /// maps to the highest third of map y and the bottom row to the lowest.
        /// </summary>
        public enum spawnPosition { topLeft, topCenter, topRight, middleLeft, middleCenter, middleRight, bottomLeft, bottomCenter, bottomRight };

        public TileWorldCreator creator;
        /// <summary>
        /// Index 0–8 of the start region, as produced by SelectedPositionToInt; values outside that
        /// range read back as topLeft in the editor path.
        /// </summary>
        public int startPositionSelected;
        /// <summary>
        /// Side lengths of one ninth-region in tiles. GetSpawnPosition recomputes them on every
        /// call.
        /// </summary>
        private float _widthT;
        private float _heightT;
        private int _xOffset;
        /// <summary>
        /// 8 is bottomRight, so by default the end marker targets the corner opposite a topLeft
        /// start.
        /// </summary>
        public int endPositionSelected = 8;
        /// <summary>
        /// Added to the chosen tile coordinates before multiplying by creator.globalScale. The y
        /// component alone sets the marker height.
        /// </summary>
        public Vector3 startPositionOffset = new Vector3(.5f, .5f, .5f);
        public Vector3 endPositionOffset = new Vector3(.5f, .5f, .5f);
        public GameObject startPositionGo;
        public GameObject endPositionGo;
        /// <summary>
        /// The prefabs to scatter. Every list read with index i below must have at least
        /// objects.Count entries, or indexing throws.
        /// </summary>
        public List<GameObject> objects = new List<GameObject>();
        /// <summary>
        /// Spawn chance per qualifying cell, compared with a uniform roll in [0,1]. A weight of
        /// 0.25 places on about a quarter of the cells that pass the neighbour tests.
        /// </summary>
        public List<float> weights = new List<float>();
        public List<bool> showObjects = new List<bool>();
        public List<Vector3> offsets = new List<Vector3>();
        /// <summary>
        /// 0 selects placement on inner cells of the layer named in placeOnLayerSelected. Any other
        /// value selects placement on layer 0 cells with no counted neighbours.
        /// </summary>
        public List<int> placeTileSelect = new List<int>();
        public List<int> placeOnLayerSelected = new List<int>();
        /// <summary>
        /// Upper bound in degrees of the random rotation per axis; the lower bound is 0.
        /// </summary>
        public List<Vector3> rndRotation = new List<Vector3>();
        public List<Vector3> rndScalingMin = new List<Vector3>();
        public List<Vector3> rndScalingMax = new List<Vector3>();
        /// <summary>
        /// When true, the random x factor is used for all three axes and the y and z ranges are
        /// ignored.
        /// </summary>
        public List<bool> uniformScaling = new List<bool>();
        public List<bool> spawnChilds = new List<bool>();
        /// <summary>
        /// Radius of the sphere around the parent position in which children are dropped; only read
        /// when spawnChilds is set for the entry.
        /// </summary>
        public List<float> spawnRadius = new List<float>();
        public List<int> childCount = new List<int>();
        public List<Vector3> rndRotationChilds = new List<Vector3>();
        public List<bool> uniformScalingChilds = new List<bool>();
        public List<Vector3> rndScalingChildsMin = new List<Vector3>();
        public List<Vector3> rndScalingChildsMax = new List<Vector3>();

        /// <summary>
        /// 0 keeps creator.invert as the cell value the spawn search targets, and any other value
        /// flips it.
        /// </summary>
        public int placeTileTypeSelect;
        public GameObject worlContainerObjects;
        public GameObject containerStartEnd;
        /// <summary>
        /// One GameObject per cluster cell of the map. The first object and layer pass creates them
        /// and later passes reuse them by index.
        /// </summary>
        public List<GameObject> clusters = new List<GameObject>();

        /// <summary>
        /// Percentage from 0 to 100, advanced by PlaceRandomObjectsIE once per cluster and forced
        /// to 100 at its end.
        /// </summary>
        public float progress = 0;

        public void Awake()
        {
            progress = 0;
        }

        public void PlaceStartEndObjectsEditor()
        {
            // Round-trips the stored indices through the enum. Any stored value outside 0–8 comes
            // back as topLeft.
            PlaceStartEndObjects(SelectedPositionToEnum(startPositionSelected), SelectedPositionToEnum(endPositionSelected));
        }
        public void PlaceStartEndObjects(spawnPosition _selectedStartPosition, spawnPosition _selectedEndPosition)
        {
            // Stores the chosen regions as indices, since GetSpawnPosition and the fallback
            // arithmetic below work on integers.
            startPositionSelected = SelectedPositionToInt(_selectedStartPosition);
            endPositionSelected = SelectedPositionToInt(_selectedEndPosition);

            // Removing the old container before building a new one makes repeated calls replace
            // the markers instead of stacking them, because both markers are parented to it.
            if (containerStartEnd != null)
            {
                DestroyImmediate(containerStartEnd);
            }
            containerStartEnd = new GameObject();
            containerStartEnd.name = "TWC_StartEnd";

            if (startPositionGo != null)
            {
                GameObject _startPos;
                // The spawn position is relative to the map origin. This component's position is
                // added after any fallback search, so the sentinel comparison below still sees the
                // raw value.
                _startPos = Instantiate(startPositionGo, GetSpawnPosition(startPositionSelected, startPositionOffset), Quaternion.identity);

                // (-1,-1,-1) is the value GetSpawnPosition returns when the requested region had
                // no qualifying cell.
                if (_startPos.transform.position == new Vector3(-1, -1, -1))
                {
                    int _startPosSelected = 0;
                    Vector3 _temp = new Vector3(-1, -1, -1);

                    // Collapses the selection to the first index of its row, so 5 (middleRight)
                    // becomes 3 and 7 (bottomCenter) becomes 6.
                    if (startPositionSelected < 3)
                    {
                        _startPosSelected = 0;
                    }
                    else if (startPositionSelected > 2 && startPositionSelected < 6)
                    {
                        _startPosSelected = 3;
                    }
                    else if (startPositionSelected > 5 && startPositionSelected < 9)
                    {
                        _startPosSelected = 6;
                    }

                    // Tries the three regions of the same row from left to right and keeps the
                    // first position found; the originally requested region is tried again along
                    // the way.
                    for (int i = 0; i < 3; i++)
                    {
                        if ((i - _startPosSelected) < 3)
                        {
                            _temp = GetSpawnPosition(i + _startPosSelected, startPositionOffset);
                            if (_temp != new Vector3(-1, -1, -1))
                            {
                                _startPos.transform.position = _temp;
                                break;
                            }
                        }
                    }

                    // If the whole row failed, the rows are cycled with at most one row per pass.
                    // From the top row the order is middle, bottom, top. From the middle row it is
                    // bottom, top, middle. From the bottom row it is top, middle, bottom. If every
                    // region fails, the marker stays at (-1,-1,-1) before the offset below is
                    // added.
                    if (_temp == new Vector3(-1, -1, -1))
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            if (_startPosSelected == 0 && _temp == new Vector3(-1, -1, -1))
                            {
                                _startPosSelected = 3;
                                for (int j = 0; j < 3; j++)
                                {
                                    if ((j - _startPosSelected) < 3)
                                    {
                                        _temp = GetSpawnPosition(j + _startPosSelected, startPositionOffset);
                                        if (_temp != new Vector3(-1, -1, -1))
                                        {
                                            _startPos.transform.position = _temp;
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (_startPosSelected == 3 && _temp == new Vector3(-1, -1, -1))
                            {
                                _startPosSelected = 6;
                                for (int j = 0; j < 3; j++)
                                {
                                    if ((j - _startPosSelected) < 3)
                                    {
                                        _temp = GetSpawnPosition(j + _startPosSelected, startPositionOffset);
                                        if (_temp != new Vector3(-1, -1, -1))
                                        {
                                            _startPos.transform.position = _temp;
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (_startPosSelected == 6 && _temp == new Vector3(-1, -1, -1))
                            {
                                _startPosSelected = 0;
                                for (int j = 0; j < 3; j++)
                                {
                                    if ((j - _startPosSelected) < 3)
                                    {
                                        _temp = GetSpawnPosition(j + _startPosSelected, startPositionOffset);
                                        if (_temp != new Vector3(-1, -1, -1))
                                        {
                                            _startPos.transform.position = _temp;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Moves the marker from map space into world space by adding only this transform's
                // position; this transform's rotation and scale are not applied.
                _startPos.transform.position += transform.position;
                _startPos.gameObject.transform.parent = containerStartEnd.transform;
            }

            if (endPositionGo != null)
            {
                GameObject _endPos;
                // The end marker follows the same steps as the start marker except for the row
                // fallback order further down.
                _endPos = Instantiate(endPositionGo, GetSpawnPosition(endPositionSelected, endPositionOffset), Quaternion.identity);

                if (_endPos.transform.position == new Vector3(-1, -1, -1))
                {
                    int _endPosSelected = 0;
                    Vector3 _temp = new Vector3(-1, -1, -1);

                    if (endPositionSelected < 3)
                    {
                        _endPosSelected = 0;
                    }
                    else if (endPositionSelected > 2 && endPositionSelected < 6)
                    {
                        _endPosSelected = 3;
                    }
                    else if (endPositionSelected > 5 && endPositionSelected < 9)
                    {
                        _endPosSelected = 6;
                    }

                    for (int i = 0; i < 3; i++)
                    {
                        if ((i - _endPosSelected) < 3)
                        {
                            _temp = GetSpawnPosition(i + _endPosSelected, endPositionOffset);
                            if (_temp != new Vector3(-1, -1, -1))
                            {
                                _endPos.transform.position = _temp;
                                break;
                            }
                        }
                    }

                    // The end marker cycles rows opposite to the start marker. From the top row
                    // the order is bottom, middle, top. From the middle row it is top, bottom,
                    // middle. From the bottom row it is middle, top, bottom.
                    if (_temp == new Vector3(-1, -1, -1))
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            if (_endPosSelected == 0 && _temp == new Vector3(-1, -1, -1))
                            {
                                _endPosSelected = 6;
                                for (int j = 0; j < 3; j++)
                                {
                                    if ((j - _endPosSelected) < 3)
                                    {
                                        _temp = GetSpawnPosition(j + _endPosSelected, endPositionOffset);
                                        if (_temp != new Vector3(-1, -1, -1))
                                        {
                                            _endPos.transform.position = _temp;
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (_endPosSelected == 3 && _temp == new Vector3(-1, -1, -1))
                            {
                                _endPosSelected = 0;
                                for (int j = 0; j < 3; j++)
                                {
                                    if ((j - _endPosSelected) < 3)
                                    {
                                        _temp = GetSpawnPosition(j + _endPosSelected, endPositionOffset);
                                        if (_temp != new Vector3(-1, -1, -1))
                                        {
                                            _endPos.transform.position = _temp;
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (_endPosSelected == 6 && _temp == new Vector3(-1, -1, -1))
                            {
                                _endPosSelected = 3;
                                for (int j = 0; j < 3; j++)
                                {
                                    if ((j - _endPosSelected) < 3)
                                    {
                                        _temp = GetSpawnPosition(j + _endPosSelected, endPositionOffset);
                                        if (_temp != new Vector3(-1, -1, -1))
                                        {
                                            _endPos.transform.position = _temp;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                _endPos.transform.position += transform.position;
                _endPos.gameObject.transform.parent = containerStartEnd.transform;
            }
        }
        /// <summary>
        /// Returns a random map-space position inside one ninth of layer 0, or (-1,-1,-1) when that
        /// region has fewer than four matching cells or no cell passes the neighbour test.
        /// </summary>
        private Vector3 GetSpawnPosition(int _selectedPosition, Vector3 _posOffset)
        {
            // _invert is only used as the target value for the neighbour count below. The
            // suitability count uses creator.invert directly.
            bool _invert = false;
            if (placeTileTypeSelect == 0)
            {
                _invert = creator.invert;
            }
            else
            {
                _invert = !creator.invert;
            }
            creator = GetComponent<TileWorldCreator>();
            // Regions use the ceiling of a third, so a width of 20 gives 7-tile regions starting
            // at x 0, 7 and 14. The last region would reach x 20 and is clipped by the bounds test
            // further down.
            _widthT = Mathf.Ceil(creator.width / 3f);
            _heightT = Mathf.Ceil(creator.height / 3f);

            int _suitableBlocks = 0;

            _xOffset = 0;
            int _yOffset = 0;
            // Turns the index into a region column (_xOffset 0–2, left to right) and row (_yOffset
            // 2 for top, 0 for bottom). Indices outside 0–8 leave both at 0, which is the
            // bottom-left region.
            switch (_selectedPosition)
            {
                case 0:
                    _xOffset = 0;
                    _yOffset = 2;
                    break;
                case 1:
                    _xOffset = 1;
                    _yOffset = 2;
                    break;
                case 2:
                    _xOffset = 2;
                    _yOffset = 2;
                    break;
                case 3:
                    _xOffset = 0;
                    _yOffset = 1;
                    break;
                case 4:
                    _xOffset = 1;
                    _yOffset = 1;
                    break;
                case 5:
                    _xOffset = 2;
                    _yOffset = 1;
                    break;
                case 6:
                    _xOffset = 0;
                    _yOffset = 0;
                    break;
                case 7:
                    _xOffset = 1;
                    _yOffset = 0;
                    break;
                case 8:
                    _xOffset = 2;
                    _yOffset = 0;
                    break;
            }

            // Local copy of the region from layer 0. Cells that fall past the map edge keep the
            // default false.
            bool[,] _mapT = new bool[(int)_widthT, (int)_heightT];
            for (int y = 0; y < _heightT; y++)
            {
                for (int x = 0; x < _widthT; x++)
                {
                    if ((x + ((int)_widthT * _xOffset)) < creator.width && (y + ((int)_heightT * _yOffset)) < creator.height)
                    {
                        _mapT[x, y] = creator.worldMap[0].map[x + ((int)_widthT * _xOffset), y + ((int)_heightT * _yOffset)];
                        // Cells equal to creator.invert count as suitable; at least four are
                        // needed before any position is considered.
                        if (creator.worldMap[0].map[x + ((int)_widthT * _xOffset), y + ((int)_heightT * _yOffset)] == creator.invert)
                        {
                            _suitableBlocks += 1;
                        }
                    }
                }
            }

            List<Vector3> _availablePos = new List<Vector3>();
            int _n = 0;
            if (_suitableBlocks >= 4)
            {
                for (int y = 0; y < _heightT; y++)
                {
                    for (int x = 0; x < _widthT; x++)
                    {
                        // A cell qualifies when TileWorldNeighbourCounter.CountDiagonalNeighbours,
                        // run on the region copy with the value !_invert, reports at least 4.
                        _n = TileWorldNeighbourCounter.CountDiagonalNeighbours(_mapT, x, y, 1, false, !_invert);
                        if (_n >= 4)
                        {
                            // Converts region-local x,y back to map tiles, adds the offset and
                            // scales. With width 20, _xOffset 2, x = 1, offset 0.5 and globalScale
                            // 2, the result is (1 + 14 + 0.5) × 2 = 31. Map y becomes world z.
                            _availablePos.Add(new Vector3((x + ((int)_widthT * _xOffset) + _posOffset.x) * creator.globalScale, _posOffset.y * creator.globalScale, (y + ((int)_heightT * _yOffset) + _posOffset.z) * creator.globalScale));
                        }
                    }
                }
            }

            Vector3 _pos = new Vector3(-1, -1, -1);

            if (_availablePos.Count > 0)
            {
                // Random.Range with int arguments excludes its upper bound, so the pick comes from
                // indices 0 to Count-2. With a single entry, Range(0,0) returns 0.
                _pos = _availablePos[Random.Range(0, _availablePos.Count - 1)];
            }

            return _pos;
        }

        /// <summary>
        /// Resets progress before starting the coroutine, so a caller polling progress sees the new
        /// run from 0.
        /// </summary>
        public void PlaceRandomObjects(bool _merge, bool _addCollider)
        {
            progress = 0;
            StartCoroutine(PlaceRandomObjectsIE(_merge,_addCollider));
        }
        /// <summary>
        /// Coroutine version of the scatter. It yields after each cluster so progress can be shown
        /// between frames, and it reads creator.worldMap without first checking that it has
        /// entries.
        /// </summary>
        public IEnumerator PlaceRandomObjectsIE(bool _merge,bool _addCollider)
        {
            bool _invert = false;
            if (worlContainerObjects != null)
            {
                DestroyImmediate(worlContainerObjects);
            }
            worlContainerObjects = new GameObject();
            worlContainerObjects.name = "TWC_Objects";
            // Old clusters go through Destroy, which defers removal to the end of the frame, while
            // the container above uses DestroyImmediate.
            for (int i = 0; i < clusters.Count; i++)
            {
                Destroy(clusters[i]);
            }
            clusters = new List<GameObject>();

            for (int i = 0; i < objects.Count; i++)
            {
                // Picks the placement mode for this entry. True means inner cells on a chosen
                // layer, and false means open layer-0 cells.
                if (placeTileSelect[i] == 0)
                {
                    _invert = true;
                }
                else
                {
                    _invert = false;
                }

                for (int layer = 0; layer < creator.layerCount; layer++)
                {
                    float _cs = creator.clusterSize;
                    // creator.width / (creator.width / cs) equals the cluster size up to float
                    // rounding. It is floored to whole tiles, so each cluster covers that many
                    // columns and rows.
                    float _c0 = Mathf.Floor(creator.width / (creator.width / _cs));
                    float _r0 = Mathf.Floor(creator.height / (creator.height / _cs));

                    int _cols = (int)_c0;
                    int _rows = (int)_r0;

                    int _colNow = 0;
                    int _rowNow = 0;

                    int _counter2 = 0;

                    GameObject _clusterCon = null;

                    // Progress added per cluster. A 20×20 map with cluster size 5 has 16 clusters,
                    // and with 2 objects each step adds 100 / 16 / 2 = 3.125.
                    float _progessPerLoop = (100f / (Mathf.Ceil(creator.width / _cs) * Mathf.Ceil(creator.height / _cs))) / objects.Count;

                    // The number of clusters is ceil(width/cs) × ceil(height/cs); a 22×20 map with
                    // size 5 gives 5 × 4 = 20.
                    for (int i2 = 0; i2 < Mathf.Ceil(creator.width / _cs) * Mathf.Ceil(creator.height / _cs); i2++)
                    {
                        // Clusters are created only until the list reaches the full count. After
                        // that, clusters[i2] is the same container for every later object and
                        // layer.
                        if (clusters.Count != Mathf.Ceil(creator.width / _cs) * Mathf.Ceil(creator.height / _cs))
                        {
                            _clusterCon = new GameObject();
                            _clusterCon.name = "cluster_" + i2.ToString();
                            clusters.Add(_clusterCon);
                        }

                        // Covers the tile square of the current cluster. When the map size is not
                        // a multiple of the cluster size, the last row or column of clusters runs
                        // past the map edge and the bounds tests below skip those cells.
                        for (int y = _rows * _rowNow; y < _rows + (_rows * _rowNow); y++)
                        {
                            for (int x = _cols * _colNow; x < _cols + (_cols * _colNow); x++)
                            {
                                // One roll per cell, drawn before any test, compared against
                                // weights[i].
                                float _rndCondition = Random.Range(0.0f, 1.0f);

                                // The neighbour count on the current layer. Inner placement
                                // requires 8 and ground placement requires 0.
                                int _idiagneighboursCount = TileWorldNeighbourCounter.CountInnerTerrainBlocks(creator.worldMap[layer].map, x, y, 1, creator.invert);

                                if (_invert)
                                {
                                    if (y < creator.height && y >= 0 && x < creator.width && x >= 0)
                                    {
                                        if (layer == placeOnLayerSelected[i])
                                        {
                                            // The top layer has nothing above it, so only the
                                            // neighbour test applies there. Lower layers also need
                                            // the cell on layer + 1 to differ from creator.invert.
                                            if (layer == (creator.layerCount - 1))
                                            {
                                                if (_idiagneighboursCount == 8 && weights[i] > _rndCondition && objects[i] != null)
                                                {
                                                    InstantiateObjects(x, y, i, layer, clusters[i2], _invert);
                                                }
                                            }
                                            else
                                            {
                                                if (_idiagneighboursCount == 8 && creator.worldMap[layer + 1].map[x, y] != creator.invert && weights[i] > _rndCondition && objects[i] != null)
                                                {
                                                    InstantiateObjects(x, y, i, layer, clusters[i2], _invert);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (y < creator.height && y >= 0 && x < creator.width && x >= 0)
                                    {
                                        // Ground placement only happens during the layer 0 pass,
                                        // and it also requires the layer-0 cell to equal
                                        // !creator.invert.
                                        if (layer == 0)
                                        {
                                            if (_idiagneighboursCount == 0 && creator.worldMap[0].map[x, y] == !creator.invert)
                                            {
                                                if (weights[i] > _rndCondition && objects[i] != null)
                                                {
                                                    InstantiateObjects(x, y, i, 0, clusters[i2], _invert);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Clusters are walked down one column before moving to the next. With
                        // height 22 and size 5, the threshold is 22/5 - 1 = 3.4, so _counter2
                        // reaches 4 after five clusters, matching ceil(4.4) = 5 rows.
                        if (_counter2 >= (creator.height / _cs) - 1)
                        {
                            _colNow += 1;
                            _rowNow = 0;
                            _counter2 = 0;
                        }
                        else
                        {
                            _rowNow += 1;
                            _counter2 += 1;
                        }
                        // Reparents the cluster under the freshly created container on every pass,
                        // so clusters carried over from earlier passes end up under it too.
                        clusters[i2].transform.parent = worlContainerObjects.transform;

                        progress = progress + _progessPerLoop;

                        yield return null;
                    }
                }
            }

            // Merging waits until all entries and layers are placed, since each cluster holds
            // objects from every pass.
            if (_merge)
            {
                for (int i3 = 0; i3 < clusters.Count; i3++)
                {
                    TileWorldCombiner.CombineMesh(clusters[i3], _addCollider);
                }
            }
            // Set explicitly because the per-cluster steps are repeated for each layer and need
            // not add up to exactly 100.
            progress = 100;
        }

        /// <summary>
        /// Does the same placement as PlaceRandomObjectsIE in one synchronous call, without
        /// progress updates. Old clusters are removed with DestroyImmediate, and it returns early
        /// when the creator has no map.
        /// </summary>
        public void PlaceRandomObjectsEditor(bool _merge, bool _addCollider)
        {
            if (creator.worldMap.Count < 1)
            {
                return;
            }
            bool _invert = false;
            if (worlContainerObjects != null)
            {
                DestroyImmediate(worlContainerObjects);
            }
            worlContainerObjects = new GameObject();
            worlContainerObjects.name = "TWC_Objects";
            for (int i = 0; i < clusters.Count; i++)
            {
                DestroyImmediate(clusters[i]);
            }
            clusters = new List<GameObject>();

            for (int i = 0; i < objects.Count; i++)
            {
                if (placeTileSelect[i] == 0)
                {
                    _invert = true;
                }
                else
                {
                    _invert = false;
                }

                for (int layer = 0; layer < creator.layerCount; layer++)
                {
                    float _cs = creator.clusterSize;
                    float _c0 = Mathf.Floor(creator.width / (creator.width / _cs));
                    float _r0 = Mathf.Floor(creator.height / (creator.height / _cs));

                    int _cols = (int)_c0;
                    int _rows = (int)_r0;

                    int _colNow = 0;
                    int _rowNow = 0;

                    int _counter2 = 0;

                    GameObject _clusterCon = null;

                    // Same cluster walk and cell tests as the coroutine. See the comments there
                    // for the counts and the column stepping.
                    for (int i2 = 0; i2 < Mathf.Ceil(creator.width / _cs) * Mathf.Ceil(creator.height / _cs); i2++)
                    {
                        if (clusters.Count != Mathf.Ceil(creator.width / _cs) * Mathf.Ceil(creator.height / _cs))
                        {
                            _clusterCon = new GameObject();
                            _clusterCon.name = "cluster_" + i2.ToString();
                            clusters.Add(_clusterCon);
                        }
                        for (int y = _rows * _rowNow; y < _rows + (_rows * _rowNow); y++)
                        {
                            for (int x = _cols * _colNow; x < _cols + (_cols * _colNow); x++)
                            {
                                float _rndCondition = Random.Range(0.0f, 1.0f);

                                int _idiagneighboursCount = TileWorldNeighbourCounter.CountInnerTerrainBlocks(creator.worldMap[layer].map, x, y, 1, creator.invert);

                                if (_invert)
                                {
                                    if (y < creator.height && y >= 0 && x < creator.width && x >= 0)
                                    {
                                        if (layer == placeOnLayerSelected[i])
                                        {
                                            if (layer == (creator.layerCount - 1))
                                            {
                                                if (_idiagneighboursCount == 8 && weights[i] > _rndCondition && objects[i] != null)
                                                {
                                                    InstantiateObjects(x, y, i, layer, clusters[i2], _invert);
                                                }
                                            }
                                            else
                                            {
                                                if (_idiagneighboursCount == 8 && creator.worldMap[layer + 1].map[x, y] != creator.invert && weights[i] > _rndCondition && objects[i] != null)
                                                {
                                                    InstantiateObjects(x, y, i, layer, clusters[i2], _invert);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (y < creator.height && y >= 0 && x < creator.width && x >= 0)
                                    {
                                        if (layer == 0)
                                        {
                                            if (_idiagneighboursCount == 0 && creator.worldMap[0].map[x, y] == !creator.invert)
                                            {
                                                if (weights[i] > _rndCondition && objects[i] != null)
                                                {
                                                    InstantiateObjects(x, y, i, 0, clusters[i2], _invert);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (_counter2 >= (creator.height / _cs) - 1)
                        {
                            _colNow += 1;
                            _rowNow = 0;
                            _counter2 = 0;
                        }
                        else
                        {
                            _rowNow += 1;
                            _counter2 += 1;
                        }
                        clusters[i2].transform.parent = worlContainerObjects.transform;
                    }
                }
            }
        }

        /// <summary>
        /// Creates one copy of objects[i] at tile (x,y) on _layer, with random rotation and scale
        /// taken from entry i's lists, and then tries its children.
        /// </summary>
        private void InstantiateObjects(int x, int y, int i, int _layer, GameObject _container, bool _invert)
        {
            // Each axis scale is drawn from [min, max] of entry i, and each rotation from [0,
            // rndRotation]. Random.Range with float arguments includes both ends.
            float _rndScale = Random.Range(rndScalingMin[i].x, rndScalingMax[i].x);
            float _rndScaleY = Random.Range(rndScalingMin[i].y, rndScalingMax[i].y);
            float _rndScaleZ = Random.Range(rndScalingMin[i].z, rndScalingMax[i].z);
            float _rndRotX = Random.Range(0f, rndRotation[i].x);
            float _rndRotY = Random.Range(0f, rndRotation[i].y);
            float _rndRotZ = Random.Range(0f, rndRotation[i].z);

            Quaternion _rotation = Quaternion.Euler(new Vector3(_rndRotX, _rndRotY, _rndRotZ));
            // The height is the layer index plus offsets[i].y, so on layer 2 with offset y 0.5 and
            // globalScale 1 the object sits at y 2.5.
            Vector3 _pos = new Vector3((x + offsets[i].x) * creator.globalScale, (offsets[i].y + _layer) * creator.globalScale, (y + offsets[i].z) * creator.globalScale);
            GameObject _tempOb = (GameObject)Instantiate(objects[i].gameObject, _pos, _rotation);
            _tempOb.transform.parent = _container.transform;
            // Adds this component's position to move the copy from map space into world space, the
            // same shift the markers receive.
            _tempOb.transform.position = new Vector3(transform.position.x + _tempOb.transform.position.x, transform.position.y + _tempOb.transform.position.y, transform.position.z + _tempOb.transform.position.z);

            // localScale is overwritten rather than multiplied, so the prefab's own scale is
            // replaced by the random factor times globalScale.
            if (uniformScaling[i])
            {
                _tempOb.transform.localScale = new Vector3((_rndScale * creator.globalScale), (_rndScale * creator.globalScale), (_rndScale * creator.globalScale));
            }
            else
            {
                _tempOb.transform.localScale = new Vector3((_rndScale * creator.globalScale), (_rndScaleY * creator.globalScale), (_rndScaleZ * creator.globalScale));
            }

            // Passes the map-space position, not the shifted world position, because SpawnChilds
            // adds this component's position itself.
            SpawnChilds(x, y, _pos, i, _layer, _invert, _container);
        }

        /// <summary>
        /// Drops childCount[_index] extra copies of the same prefab around a placed object. It
        /// keeps only those whose tile still passes the inner-cell test on the parent's layer.
        /// </summary>
        private void SpawnChilds(int _x, int _y, Vector3 _pos, int _index, int _layer, bool _invert, GameObject _container)
        {
            if (spawnChilds[_index])
            {
                for (int i = 0; i < childCount[_index]; i++)
                {
                    float _rndRotX = Random.Range(0f, rndRotationChilds[_index].x);
                    float _rndRotY = Random.Range(0f, rndRotationChilds[_index].y);
                    float _rndRotZ = Random.Range(0f, rndRotationChilds[_index].z);
                    float _rndChildScaleX = Random.Range(rndScalingChildsMin[_index].x, rndScalingChildsMax[_index].x);
                    float _rndChildScaleY = Random.Range(rndScalingChildsMin[_index].y, rndScalingChildsMax[_index].y);
                    float _rndChildScaleZ = Random.Range(rndScalingChildsMin[_index].z, rndScalingChildsMax[_index].z);

                    Quaternion _rotation = Quaternion.Euler(new Vector3(_rndRotX, _rndRotY, _rndRotZ));

                    // Random.insideUnitSphere scaled by spawnRadius scatters children in a ball
                    // around the parent position, but the next step discards the sphere's y.
                    GameObject _tempOb = (GameObject)Instantiate(objects[_index].gameObject, (Random.insideUnitSphere * spawnRadius[_index]) + _pos, _rotation);

                    // Keeps the parent's height for every child and moves x and z into world
                    // space.
                    _tempOb.transform.position = new Vector3(transform.position.x + _tempOb.transform.position.x, transform.position.y + _pos.y, transform.position.z + _tempOb.transform.position.z);

                    // Children multiply the prefab's own localScale, where the parent overwrites
                    // it. The uniform case reuses the x factor on all axes.
                    if (uniformScalingChilds[_index])
                    {
                        _tempOb.transform.localScale = new Vector3(_tempOb.transform.localScale.x * _rndChildScaleX * creator.globalScale, _tempOb.transform.localScale.y * _rndChildScaleX * creator.globalScale, _tempOb.transform.localScale.z * _rndChildScaleX * creator.globalScale);
                    }
                    else
                    {
                        _tempOb.transform.localScale = new Vector3(_tempOb.transform.localScale.x * _rndChildScaleX * creator.globalScale, _tempOb.transform.localScale.y * _rndChildScaleY * creator.globalScale, _tempOb.transform.localScale.z * _rndChildScaleZ * creator.globalScale);
                    }

                    float _tempX;
                    float _tempY;

                    // Maps the child's world x and z back to tile indices. With globalScale 1 and
                    // a local x of 4.3, ceil(4.3 - 1) gives tile 4.
                    _tempX = Mathf.Ceil(_tempOb.transform.position.x - transform.position.x - 1) / creator.globalScale;
                    _tempY = Mathf.Ceil(_tempOb.transform.position.z - transform.position.z - 1) / creator.globalScale;

                    // Children off the map, or on a tile without 8 counted neighbours on this
                    // layer, are destroyed at once. The same test applies whichever mode placed
                    // the parent.
                    if (_tempX < creator.width && _tempY < creator.height && _tempX >= 0 && _tempY >= 0)
                    {
                        int _idiagneighboursCount = TileWorldNeighbourCounter.CountInnerTerrainBlocks(creator.worldMap[_layer].map, (int)_tempX, (int)_tempY, 1, creator.invert);
                        if (_idiagneighboursCount < 8)
                        {
                            DestroyImmediate(_tempOb.gameObject);
                            continue;
                        }
                    }
                    else
                    {
                        DestroyImmediate(_tempOb.gameObject);
                        continue;
                    }

                    // Parenting happens only after the tile check, so rejected children never join
                    // the cluster.
                    _tempOb.transform.parent = _container.transform;
                }
            }
        }

        /// <summary>
        /// Fetches the creator lazily when unset. It reports true only when worldMap has at least
        /// one entry and that entry's map is not null.
        /// </summary>
        public bool mapExist()
        {
            if (creator == null)
            {
                creator = GetComponent<TileWorldCreator>();
            }
            bool _mapExist = false;

            if (creator.worldMap.Count < 1)
            {
                _mapExist = false;
            }
            else if (creator.worldMap[0].map != null)
            {
                _mapExist = true;
            }
            else
            {
                _mapExist = false;
            }

            return _mapExist;
        }

        /// <summary>
        /// Combines the meshes of already placed clusters, using the creator's own addCollider
        /// setting rather than a parameter.
        /// </summary>
        public void Merge()
        {
            for (int i3 = 0; i3 < clusters.Count; i3++)
            {
                TileWorldCombiner.CombineMesh(clusters[i3], creator.addCollider);
            }
        }

        /// <summary>
        /// Maps each enum member to its declaration index, so the result always lies in 0–8.
        /// </summary>
        private int SelectedPositionToInt(spawnPosition _selectedPosition)
        {
            int _selectedPos = 0;
            switch (_selectedPosition)
            {
                case spawnPosition.topLeft:
                    _selectedPos = 0;
                    break;
                case spawnPosition.topCenter:
                    _selectedPos = 1;
                    break;
                case spawnPosition.topRight:
                    _selectedPos = 2;
                    break;
                case spawnPosition.middleLeft:
                    _selectedPos = 3;
                    break;
                case spawnPosition.middleCenter:
                    _selectedPos = 4;
                    break;
                case spawnPosition.middleRight:
                    _selectedPos = 5;
                    break;
                case spawnPosition.bottomLeft:
                    _selectedPos = 6;
                    break;
                case spawnPosition.bottomCenter:
                    _selectedPos = 7;
                    break;
                case spawnPosition.bottomRight:
                    _selectedPos = 8;
                    break;
            }
            return _selectedPos;
        }
        /// <summary>
        /// Inverse of SelectedPositionToInt; any integer outside 0–8 becomes topLeft.
        /// </summary>
        private spawnPosition SelectedPositionToEnum(int _selectedPosition)
        {
            spawnPosition _selectedPos = spawnPosition.topLeft;
            switch (_selectedPosition)
            {
                case 0:
                    _selectedPos = spawnPosition.topLeft;
                    break;
                case 1:
                    _selectedPos = spawnPosition.topCenter;
                    break;
                case 2:
                    _selectedPos = spawnPosition.topRight;
                    break;
                case 3:
                    _selectedPos = spawnPosition.middleLeft;
                    break;
                case 4:
                    _selectedPos = spawnPosition.middleCenter;
                    break;
                case 5:
                    _selectedPos = spawnPosition.middleRight;
                    break;
                case 6:
                    _selectedPos = spawnPosition.bottomLeft;
                    break;
                case 7:
                    _selectedPos = spawnPosition.bottomCenter;
                    break;
                case 8:
                    _selectedPos = spawnPosition.bottomRight;
                    break;
            }
            return _selectedPos;
        }

        /// <summary>
        /// Builds one label per layer, numbered from 1. Array index i still matches layer index i
        /// as used by placeOnLayerSelected.
        /// </summary>
        public string[] GetLayers()
        {
            string[] _temp = new string[creator.layerCount];
            for (int i = 0; i < creator.layerCount; i++)
            {
                _temp[i] = "layer: " + (i + 1);
            }
            return _temp;
        }
    }
}
