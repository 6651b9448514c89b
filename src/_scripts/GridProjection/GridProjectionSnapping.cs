/*
 * Each frame while the mouse handler is enabled, moves the parent object to follow the mouse in
 * cellSize steps. A hit on snapLayerMask overrides this by aligning the parent with the hit
 * object's parent minus snapOffset.
 */
using UnityEngine;

public class GridProjectionSnapping : MonoBehaviour
{
    public GridProjectionSystem gps;
    public GridProjectionMouseInputHandler gpsMI;
    public LayerMask pointerLayerMask;
    public LayerMask snapLayerMask;
    public Vector3 snapOffset;
    private float x;
    private float z;

    public void Update()
    {
        if(!gpsMI.enabled) return;

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        RaycastHit hit = new RaycastHit();
        if(Physics.Raycast(ray, out hit, 1000f, pointerLayerMask))
        {
            // Truncation rounds toward zero, so the +1 applies only to non-negative coordinates.
            // With cellSize 1, x 2.3 becomes 3 and -2.3 becomes -2; after subtracting cellSize
            // these give 2 and -3.
            if(hit.point.x < 0) x = (int)(hit.point.x / gps.cellSize);
            else x = (int)(hit.point.x / gps.cellSize + 1);
            x = x * gps.cellSize;

            if(hit.point.z < 0) z = (int)(hit.point.z / gps.cellSize);
            else z = (int)(hit.point.z / gps.cellSize + 1);
            z = z * gps.cellSize;

            // Recentres the footprint by half the grid size, truncated. With gridSize.x 3 this
            // subtracts 1, so 2.3 finally maps to 1.
            var correction = new Vector3((int)(gps.gridSize.x / 2), 0f, (int)(gps.gridSize.z / 2));
            transform.parent.position = new Vector3(x - gps.cellSize, hit.point.y, z - gps.cellSize) ;
            transform.parent.position -= correction;
        }

        // Runs after the pointer cast so that a snap target overrides the cell position.
        if(Physics.Raycast(ray, out hit, 1000f, snapLayerMask))
        {
            transform.parent.position = new Vector3(hit.collider.gameObject.transform.parent.position.x - snapOffset.x, hit.collider.gameObject.transform.parent.position.y - snapOffset.y, hit.collider.gameObject.transform.parent.position.z - snapOffset.z);
        }
    }
}
