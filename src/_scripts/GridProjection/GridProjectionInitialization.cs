/*
 * Sets up a building's footprint grid, sized from the building's _Size value. For example, _Size 3
 * gives gridSize (3,10,3). When building.isBuilding is false the grid deforms in real time;
 * otherwise it is generated static on the GridObstacles layer with the not-OK material. Hub build
 * grids are skipped. Lander grids are generated only when LanderLandedEvent arrives, also static
 * but with the hide flag set.
 */
using UnityEngine;

public class GridProjectionInitialization : MonoBehaviour
{
    public GridProjectionSystem gps;
    public Building building;
    public bool isHubBuildGrid;
    public bool isLander;

	private void OnEnable()
	{
        EventManager.instance.AddListener<LanderLandedEvent>(LanderLanded);
    }
    private void OnDisable()
	{
        EventManager.instance.RemoveListener<LanderLandedEvent>(LanderLanded);
    }

    private void Start()
    {
        if(!isHubBuildGrid && !building.isBuilding && !isLander)
        {
            float _size = building.GetOriginalFloat("_Size");
            gps.gridSize = new Vector3(_size, 10f, _size);
            gps.realtimeDeform = true;
            gps.Generate(false, false, false, string.Empty);
        } else if(!isHubBuildGrid && !isLander)
        {
            float _size = building.GetOriginalFloat("_Size");
            gps.gridSize = new Vector3(_size, 10f, _size);
            gps.realtimeDeform = false;
            gps.Generate(false, false, false, string.Empty);
            gps.grid.gameObject.layer = LayerMask.NameToLayer("GridObstacles");
            gps.gridRenderer.sharedMaterial = gps.gridMaterialNotOK;
        }
    }

    private void LanderLanded(LanderLandedEvent _event)
    {
        if(isLander)
        {
            float _size = building.GetOriginalFloat("_Size");
            gps.gridSize = new Vector3(_size, 10f, _size);
            gps.realtimeDeform = false;
            gps.Generate(true, false, false, string.Empty);
            gps.grid.gameObject.layer = LayerMask.NameToLayer("GridObstacles");
            gps.gridRenderer.sharedMaterial = gps.gridMaterialNotOK;
        }
    }
}
