/*
 * Builds a hub's placement grid as a disc of separate quads, projects each quad onto the ground
 * every frame and reports the placement as blocked when any quad lands on another hub grid or a
 * grid obstacle. Generate creates the quads once under gridContainer. LateUpdate then runs
 * UpdateQuads until Merge, which GridProjectionEventHandler calls on placement. Merge hands the
 * container to TileWorldCombiner, makes it this system's grid, collider and renderer, and disables
 * the component to stop the per-frame raycasts. The inherited projectionOK flag is the result that
 * GridProjectionMouseInputHandler checks before building.
 */
using System.Collections.Generic;
using UnityEngine;
using TileWorld;

public class GridProjectionHubSystem : GridProjectionSystem
{
    [Header("Hub Grid Generation settings")]
    public GridProjectionSystem gps;
    public GameObject quad;
    public bool generationOK;
    public GameObject gridContainer;
    public Material quadBlockedMaterial;
    public Material quadBlockedOutlineMaterial;
    public List<GameObject> quads = new List<GameObject>();
    public List<bool> quadsNotOK = new List<bool>();
    public List<MeshRenderer> quadsRenderer = new List<MeshRenderer>();

    // Generate (Hub Grid)

    public override void Generate(bool _hide, bool _saveMesh, bool _dlc, string _dlcName)
    {
        // An existing container means the grid was already generated, so later calls keep the
        // first grid.
        if(gridContainer != null)
        {
            return;
        }
        quads = new List<GameObject>();
        quadsRenderer = new List<MeshRenderer>();
        gridContainer = new GameObject("grid");
        gridContainer.transform.parent = transform;
        gridContainer.transform.position = Vector3.zero;
        // Walks a 2r by 2r square of integer offsets centred on the origin and keeps those
        // strictly inside radius. For example, with radius 2, offsets -2..1 are tried: (-2,-2) at
        // distance 2.83 is skipped and (-1,0) is kept.
        for(int x = 0; x < radius * 2f; x++)
        {
            for(int z = 0; z < radius * 2f; z++)
            {
                Vector3 _newPos = new Vector3(x - radius, 0, z - radius);
                float _distance = Vector3.Distance(_newPos, Vector3.zero);
                if(_distance < radius)
                {
                    GameObject _newObj = Instantiate(quad, Vector3.zero, quad.transform.rotation);
                    _newObj.gameObject.SetActive(true);
                    _newObj.transform.parent = gridContainer.transform;
                    _newObj.transform.localPosition = _newPos;
                    MeshRenderer _mR = _newObj.GetComponent<MeshRenderer>();
                    quadsRenderer.Add(_mR);
                    quads.Add(_newObj);
                }
            }
        }
        // The half-unit shift moves each quad from a cell corner to the cell's centre; yOffset
        // lifts the whole disc.
        gridContainer.transform.position = new Vector3(gridContainer.transform.position.x + 0.5f, gridContainer.transform.position.y + yOffset, gridContainer.transform.position.z + 0.5f);
        generationOK = true;
    }

    // LATE UPDATE

    public void LateUpdate()
    {
        if(!generationOK)
        {
            return;
        }

        UpdateQuads();
    }

    // UPDATE QUADS

    private void UpdateQuads()
    {
        bool _anyQuadNotOK = false;

        for(int i = 0; i < quads.Count; i++)
        {
            RaycastHit _hit;
            // Casts straight down from 100 above this object's height, up to 500 units, against
            // projectionLayer, and sits the quad 0.05 above the surface it hits.
            if(Physics.Raycast(new Vector3(quads[i].transform.position.x, transform.position.y + 100f, quads[i].transform.position.z), -Vector3.up, out _hit, 500, projectionLayer))
            {
                quads[i].transform.position = new Vector3(_hit.point.x, _hit.point.y + 0.05f, _hit.point.z);
                // A quad is blocked by a GridHub surface or a GridObstacles object tagged
                // gridObstacle, but not by its own collider.
                if((_hit.collider.gameObject.layer == LayerMask.NameToLayer("GridHub") || (_hit.collider.gameObject.tag == "gridObstacle" && _hit.collider.gameObject.layer == LayerMask.NameToLayer("GridObstacles")))
                    && _hit.collider.gameObject != quads[i].gameObject)
                {
                    quadsRenderer[i].material = quadBlockedMaterial;
                    quadsNotOK[i] = true;
                    _anyQuadNotOK = true;
                }
                else
                {
                    quadsRenderer[i].sharedMaterial = gridMaterialOK;
                    quadsNotOK[i] = false;
                }
            }
            else
            {
                // With no ground below, the quad is parked at y -1000 out of sight and does not
                // count as blocked.
                quads[i].transform.position = new Vector3(quads[i].transform.position.x, -1000f, quads[i].transform.position.z);
                quadsNotOK[i] = false;
            }
        }
        
        // If any quad is blocked, every unblocked quad switches to the outline material so the
        // whole footprint reads as rejected.
        for(int i = 0; i < quadsNotOK.Count; i++)
        {
            if(_anyQuadNotOK && !quadsNotOK[i])
            {
                quadsRenderer[i].sharedMaterial = quadBlockedOutlineMaterial;
            }
        }

        if(!_anyQuadNotOK)
        {
            projectionOK = true;
        }else
        {
            projectionOK = false;
        }
    }

    public void Merge()
    {
        // Resets every quad to the OK material before combining, so no red or outline quads carry
        // over into the merged grid.
        for(int i = 0; i < quadsRenderer.Count; i++)
        {
            if(quadsRenderer[i] != null)
            {
                quadsRenderer[i].sharedMaterial = gridMaterialOK;
            }
        }

        GameObject newGrid = TileWorldCombiner.CombineMesh(gridContainer.gameObject, true);
        grid = gridContainer.gameObject;
        gridCollider = gridContainer.GetComponent<Collider>();
        gridRenderer = gridContainer.GetComponent<Renderer>();

        RaycastHit _hit;
        // The object returned by the combiner is dropped onto the surface beneath it and lifted
        // 0.02. It is put on GridHub, which later hubs' UpdateQuads treat as blocking.
        if(Physics.Raycast(new Vector3(newGrid.transform.position.x, newGrid.transform.position.y + 100f, newGrid.transform.position.z), -Vector3.up, out _hit, 500f, projectionLayer))
        {
            newGrid.transform.position = _hit.point;
        }

        newGrid.transform.position = new Vector3(newGrid.transform.position.x, newGrid.transform.position.y + 0.02f, newGrid.transform.position.z);
        newGrid.gameObject.layer = LayerMask.NameToLayer("GridHub");

        enabled = false;
    }
}
