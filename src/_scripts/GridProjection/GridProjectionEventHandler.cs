/*
 * Controls one grid projection's visibility, material, layer, projection layer and parenting in
 * response to building events from EventManager. The inspector flags set the grid's role (global,
 * hub build, extractor, lander, barricade), and each handler branches on those flags, on the
 * owning building and on BuildManager's current build state. While a building is being placed, its
 * grid is detached. When the build completes, the grid is frozen at ground height with the not-OK
 * material and reparented. When build mode turns on or off, grids are shown or hidden. Each
 * listener added in OnEnable has a matching removal in OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;
using DG.Tweening;
using UnityEngine.Rendering;

public class GridProjectionEventHandler : MonoBehaviour
{
    [Header("Components")]
    public GridProjectionSystem gps;
    public GridProjectionHubSystem gpsHub;
    public GridProjectionMouseInputHandler gpsMI;
    public Building building;
    public Material matResourcefieldFilled;
    public GameObject extractorGhost;

    [Header("Settings")]
    public bool isGlobalGrid;
    public bool isBuildGrid;
    public bool isExtractorGrid;
    public bool isLanderGrid;
    public bool isBarricadeInbetween;
    public bool gridGenerated;

    public void OnEnable()
    {
        EventManager.instance.AddListener<OnBuildEvent>(BuildEvent);
        EventManager.instance.AddListener<BuildBuildingCompleteEvent>(BuildCompleteEvent);
        EventManager.instance.AddListener<BuildModeActiveEvent>(BuildModeActive);
        EventManager.instance.AddListener<BuildModeDeactiveEvent>(BuildModeDeactive);
        EventManager.instance.AddListener<GlobalBuildGridEvent>(GlobalBuildGridEvent);
        EventManager.instance.AddListener<OnRebuildGridEvent>(RebuildGrid);
        EventManager.instance.AddListener<ShowHubGridEvent>(ShowHubGrid);
    }
    public void OnDisable()
    {
        EventManager.instance.RemoveListener<OnBuildEvent>(BuildEvent);
        EventManager.instance.RemoveListener<BuildBuildingCompleteEvent>(BuildCompleteEvent);
        EventManager.instance.RemoveListener<BuildModeDeactiveEvent>(BuildModeDeactive);
        EventManager.instance.RemoveListener<BuildModeActiveEvent>(BuildModeActive);
        EventManager.instance.RemoveListener<GlobalBuildGridEvent>(GlobalBuildGridEvent);
        EventManager.instance.RemoveListener<OnRebuildGridEvent>(RebuildGrid);
        EventManager.instance.RemoveListener<ShowHubGridEvent>(ShowHubGrid);
    }

    /// <summary>
    /// Only the grid whose building has the event's id reacts. An ordinary footprint grid is
    /// unparented so it stays where the building was placed, gets the OK material and an enabled
    /// collider, and its mouse handler is turned off so later releases no longer issue build
    /// commands from it. A hub build grid instead drops its quad container to height 0.05 and
    /// merges it.
    /// </summary>
    private void BuildEvent(OnBuildEvent _event)
    {
        if(!building) return;

        // BUILD GRID
        if(_event.id == building.instanceIDINT)
        {
            if(!isBuildGrid && !isGlobalGrid)
            {
                transform.parent = null;
                gps.gridRenderer.sharedMaterial = gps.gridMaterialOK;
                gps.gridCollider.enabled = true;
                if(gpsMI)
                {
                    gpsMI.enabled = false; 
                }
            }
            else if(isBuildGrid)
            {
                gpsHub.gridContainer.transform.parent = null;
                gpsHub.gridContainer.transform.position = new Vector3(gpsHub.gridContainer.transform.position.x, 0.05f, gpsHub.gridContainer.transform.position.z);
                gpsHub.Merge();
            }
        }
    }

    private void BuildCompleteEvent(BuildBuildingCompleteEvent _event)
    {
        if(!building) return;

        // The building still being placed ignores completion events, so its grid keeps following
        // the cursor.
        if(BuildManager.Instance.currentBuildingScript == building) return;

        // BUILD GRID
        if(_event.id == building.instanceIDINT && !gridGenerated && isBuildGrid)
        {
            gpsHub.gridContainer.transform.parent = gpsHub.transform;
            gps.grid.gameObject.layer = LayerMask.NameToLayer("GridHub");
        }
        else if(_event.id != building.instanceIDINT && !isBuildGrid && !isBarricadeInbetween && gps.grid) // the lander's grid is made at landing, after a savegame's buildings
        {
            gps.enabled = false;
            gps.grid.transform.position = new Vector3(gps.grid.transform.position.x, 0f, gps.grid.transform.position.z);
            gps.gridRenderer.sharedMaterial = gps.gridMaterialNotOK;
        }
        else if(_event.id == building.instanceIDINT && !isBuildGrid && !isBarricadeInbetween)
        {
            gps.enabled = false;
            gps.grid.transform.position = new Vector3(gps.grid.transform.position.x, 0f, gps.grid.transform.position.z);
            gps.gridRenderer.sharedMaterial = gps.gridMaterialNotOK;
            transform.parent = building.transform;
            if(!BuildManager.Instance.buildMode)
            {
                gps.grid.SetActive(false);
            }
        } 
        else if(isBarricadeInbetween)
        {
            // The barricade grid may not exist yet, so the freeze is deferred to the Wait
            // coroutine.
            if(gps.grid == null)
            {
                StartCoroutine(Wait(_event.id));
            }
        }
    }

    /// <summary>
    /// Polls until 0.2 s of Time.time have passed, which uses scaled time and does not advance
    /// while the time scale is zero. It then applies the same freeze as BuildCompleteEvent and also
    /// enables the collider.
    /// </summary>
    private IEnumerator Wait(int _id)
    {
        float _startTime = Time.time;
        while(Time.time < _startTime + 0.2f)
        {
            yield return null;
        }
        gps.enabled = false;
        gps.grid.transform.position = new Vector3(gps.grid.transform.position.x, 0f, gps.grid.transform.position.z);
        gps.gridRenderer.sharedMaterial = gps.gridMaterialNotOK;
        gps.gridCollider.enabled = true;
        if(_id == building.instanceIDINT)
        {
            transform.parent = building.transform;
            if(!BuildManager.Instance.buildMode)
            {
                gps.grid.SetActive(false);
            }
        }
    }

    private void BuildModeActive(BuildModeActiveEvent _event)
    {
        // Cancels a hide still pending from BuildModeDeactive, so toggling build mode quickly does
        // not hide a grid that has just been shown.
        MovementEffects.Timing.KillCoroutines("hideGridCoroutine");
        if(!isGlobalGrid && !isBuildGrid && !isExtractorGrid && !isLanderGrid)
        {
            // Projection layers are bit masks; for example, 1 << 18 = 262144 selects layer 18
            // alone. Layer 24 is used when the grid override targets the type being placed, 18 for
            // hubs and walls, and 11 otherwise.
            if(BuildManager.Instance.gridOverride && BuildManager.Instance.gridOverrideID == BuildManager.Instance.currentBuildingScript.dataID[0])
            {
                gps.projectionLayer = 1 << 24;
            } 
            else
            {
                if(BuildManager.Instance.currentBuildingScript.isHub || BuildManager.Instance.isWall)
                {
                    gps.projectionLayer = 1 << 18;
                }
                else
                {
                    gps.projectionLayer = 1 << 11;
                }
            }
        }

        // The else-if chain stops at the first matching role, so reordering the branches changes
        // which grids appear. This branch shows the global grid only while a hub or wall is
        // placed, tweening _Radius to 1 over 1.5 s.
        if(isGlobalGrid && (BuildManager.Instance.currentBuildingScript.isHub || BuildManager.Instance.isWall) && !building && !isExtractorGrid)
        {
            if(gps.grid)
            {
                gps.gridRenderer.enabled = true;
                gps.gridCollider.enabled = true;
                gps.gridRenderer.sharedMaterial.DOFloat(1f, "_Radius", 1.5f);
            }
        }
        else if(building && isBuildGrid && building.isHub && BuildManager.Instance.currentBuildingScript.isHub && !isExtractorGrid)
        {
            if(gps.grid)
            {
                // A hub that is being dismantled hides its own grid. Both the
                // GridObstacles/gridObstacle and GridHub settings are read as blocking by
                // GridProjectionHubSystem.UpdateQuads; the material only shows which case applies.
                if(_event.dismantleID != building.instanceIDINT)
                {
                    gps.grid.SetActive(true);
                    gps.gridCollider.enabled = true;
                    if(building.isUpgrading)
                    {
                        gps.gridRenderer.sharedMaterial = gps.gridMaterialHubNotOK;
                        gps.grid.layer = LayerMask.NameToLayer("GridObstacles");
                        gps.grid.gameObject.tag = "gridObstacle";
                    }
                    else
                    {
                        gps.gridRenderer.sharedMaterial = gps.gridMaterialOK;
                        gps.grid.layer = LayerMask.NameToLayer("GridHub");
                        gps.grid.gameObject.tag = "Untagged";
                    }
                }
                else
                {
                    gps.grid.SetActive(false);
                    gps.gridCollider.enabled = false;
                }
            }
        } 
        else if(building && isBuildGrid && building.isHub && building.isBuilded && !isExtractorGrid && !BuildManager.Instance.currentBuildingScript.isExtractor)
        {
            // The grid is shown only if the hub's localEnergy covers the placed building's
            // _EnergyConsumption and the placed object is not a wall. For example, localEnergy 10
            // against a consumption of 12 hides the grid.
            if(building.gameObject.GetComponent<Hub>().localEnergy >= BuildManager.Instance.currentBuildingScript.GetOriginalFloat("_EnergyConsumption")
                && !BuildManager.Instance.isWall)
            {
                if(gps.grid)
                {
                    gps.grid.SetActive(true);
                    gps.gridCollider.enabled = true;
                    gps.gridRenderer.sharedMaterial = gps.gridMaterialOK;
                    if(building.isUpgrading)
                    {
                        gps.gridRenderer.sharedMaterial = gps.gridMaterialHubNotOK;
                        gps.grid.layer = LayerMask.NameToLayer("GridObstacles");
                        gps.grid.gameObject.tag = "gridObstacle";
                    }
                    else
                    {
                        gps.gridRenderer.sharedMaterial = gps.gridMaterialOK;
                        gps.grid.layer = LayerMask.NameToLayer("GridHub");
                        gps.grid.gameObject.tag = "Untagged";
                    }
                }
            }
            else
            {
                if(gps.grid)
                {
                    gps.grid.SetActive(false);
                    gps.gridCollider.enabled = true;
                }
            }
        }
        else if(building && !building.isHub && !isExtractorGrid)
        {
            // A non-hub building's footprint grid is shown in every build mode.
            if(gps.grid)
            {
                gps.grid.SetActive(true);
                gps.gridCollider.enabled = true;
            }
        } 
        else if(building && building.isHub && !isBuildGrid && !isExtractorGrid)
        {
            if(gps.grid)
            {
                if(_event.dismantleID != building.instanceIDINT)
                {
                    gps.grid.SetActive(true);
                    gps.gridCollider.enabled = true;
                }
                else
                {
                    gps.grid.SetActive(false);
                    gps.gridCollider.enabled = false;
                }
            }
        }
        else if(BuildManager.Instance.currentBuildingScript.isExtractor && isExtractorGrid)
        {
            // Shown when any built hub's centre, offset by 1.5 in x and z, lies within HUB_1's
            // _BuildRadius minus 2. For a radius of 10 that means within 8 units. Nothing in this
            // loop hides the grid again for hubs that are farther away.
            float _hubRadius = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "HUB_1", "_BuildRadius");
            for(int i = 0; i < BuildManager.Instance.buildedBuildings.Count; i++)
            {
                if(BuildManager.Instance.buildedBuildings[i].id.Contains("HUB"))
                {
                    Vector2 _worldPos = new Vector2(BuildManager.Instance.buildedBuildings[i].hub.gameObject.transform.position.x + 1.5f, BuildManager.Instance.buildedBuildings[i].hub.gameObject.transform.position.z + 1.5f);
                    float _distance = Vector2.Distance(_worldPos, new Vector2(transform.position.x, transform.position.z));
                    if(_distance <= _hubRadius - 2f)
                    {
                        gps.gridRenderer.sharedMaterial = gps.gridMaterialOK;
                        gps.grid.SetActive(true);
                        gps.gridCollider.enabled = true;
                        extractorGhost.SetActive(true);
                    }
                }
            }
        }
        else if(isBuildGrid && BuildManager.Instance.currentBuildingScript.isExtractor)
        {
            gps.grid.SetActive(false);
        }
        else if(isExtractorGrid && BuildManager.Instance.currentBuildingScript.isHub)
        {
            // While a hub is being placed, the extractor grid follows the moving cursor every
            // frame, not just once per event.
            StartCoroutine(CheckExtractorGrid(BuildManager.Instance.cursor, BuildManager.Instance.currentBuildingScript));
        }
    }

    /// <summary>
    /// Loops each frame for as long as build mode stays on with a hub selected. It shows this grid,
    /// with the filled material, and the extractor ghost while the cursor hub's offset centre is
    /// within that hub's _HubRadius minus 2, and hides them otherwise. Exceptions inside the check
    /// are swallowed and the loop retries on the next frame.
    /// </summary>
    private IEnumerator CheckExtractorGrid(GameObject _hub, Building _hubScript)
    {
        gps.gridRenderer.sharedMaterial = matResourcefieldFilled;
        while(BuildManager.Instance.buildMode && BuildManager.Instance.currentBuildingScript.isHub)
        {
            if(_hub == null)
            {
                yield return null;
            }
            try
            {
                Vector2 _worldPos = new Vector2(_hub.transform.position.x + 1.5f, _hub.transform.position.z + 1.5f);
                float _distance = Vector2.Distance(_worldPos, new Vector2(transform.position.x, transform.position.z));
                if(_distance <= _hubScript.GetOriginalFloat("_HubRadius") - 2f)
                {
                    if(gps.grid)
                    {
                        gps.grid.SetActive(true);
                        gps.gridCollider.enabled = true;
                        extractorGhost.SetActive(true);
                        extractorGhost.transform.rotation = Quaternion.Euler(new Vector3(0, -transform.parent.rotation.y, 0));
                    }
                }
                else
                {
                    if(gps.grid)
                    {
                        gps.grid.SetActive(false);
                        gps.gridCollider.enabled = false;
                        extractorGhost.SetActive(false);
                    }
                }
            } catch
            {

            }
            yield return null;
        }
    }

    private void BuildModeDeactive(BuildModeDeactiveEvent _event)
    {
        if(isGlobalGrid)
        {
            // Resets the radius instantly instead of tweening, and leaves the collider on.
            gps.gridRenderer.sharedMaterial.SetFloat("_Radius", 0f);
            gps.gridRenderer.enabled = false;
            gps.gridCollider.enabled = true;
        }
        else if(building && building.isHub)
        {
            // Hub grids hide after a delay. The coroutine is tagged so BuildModeActive can cancel
            // it if build mode returns first.
            Timing.RunCoroutine(WaitForHideGrid(), "hideGridCoroutine");
        }
        else
        {
            if(gps.grid)
            {
                gps.grid.SetActive(false);
                gps.gridCollider.enabled = true;
            }
            if(extractorGhost)
            {
                extractorGhost.SetActive(false);
            }
        }
    }

    private IEnumerator<float> WaitForHideGrid()
    {
        yield return Timing.WaitForSeconds(0.2f);
        if(gps.grid)
        {
            gps.grid.SetActive(false);
            gps.gridCollider.enabled = true;
        }
    }

    private void GlobalBuildGridEvent(GlobalBuildGridEvent _event)
    {
        if(isGlobalGrid)
        {
            if(gps.grid)
            {
                gps.gridRenderer.enabled = _event.showGrid;
                gps.gridCollider.enabled = _event.showGrid;
            }
        }
    }

    /// <summary>
    /// For a hub build grid, this re-reads the owning building from the parent and repeats
    /// BuildEvent's detach and merge, so the container sits at world height 0.05 regardless of the
    /// parent. It then reattaches the container, puts the grid on the GridHub layer and hides it.
    /// </summary>
    private void RebuildGrid(OnRebuildGridEvent _event)
    {
        if(isBuildGrid)
        {
            building = transform.parent.GetComponent<Building>();
            gpsHub.gridContainer.transform.parent = null;
            gpsHub.gridContainer.transform.position = new Vector3(gpsHub.gridContainer.transform.position.x, 0.05f, gpsHub.gridContainer.transform.position.z);
            gpsHub.Merge();
            gpsHub.gridContainer.transform.parent = gpsHub.transform;
            gps.grid.gameObject.layer = LayerMask.NameToLayer("GridHub");
            gps.grid.SetActive(false);
            gps.gridCollider.enabled = true;
        }
    }

    private void ShowHubGrid(ShowHubGridEvent _event)
    {
        if(building == null) return;

        // Only this hub's build grid responds, and only if it has already been created.
        if(_event.id == building.instanceIDINT && isBuildGrid && gps.grid != null)
        {
            gps.grid.SetActive(_event.visible);
        }
    }
}
