using AgentBehaviour;
using UnityEngine;

public class AgentGravity : MonoBehaviour
{

    public float speed = 1f;
    public LayerMask layerMask;
    public Collider colliderObject;
    public float distanceToGround = 0.2f;
    public float scanInterval = 0.2f;

    private float nextScan = 0;
    private float offsetScan = 0;
    public bool isEnabled = true;
    private Vector3 targetPos;

    private void OnSpawned()
    {
        isEnabled = true;
        offsetScan = UnityEngine.Random.Range(0f, 3f);
        nextScan = Time.time + offsetScan;
    }

    public void LateUpdateLoop()
    {
        // The offset is added to both sides, so this fires once more than scanInterval seconds
        // have passed since the last scan.
        if ((Time.time + offsetScan) > nextScan + scanInterval && isEnabled)
        {
            nextScan = Time.time + offsetScan;

            if (Physics.Raycast(colliderObject.bounds.center, -Vector3.up, out RaycastHit _hit, 100, layerMask))
            {
                targetPos = new Vector3(transform.position.x, _hit.point.y + distanceToGround, transform.position.z);

                // This runs only on scan frames. Each one closes t = deltaTime * 20 of the gap,
                // about a third at 60 fps.
                transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * 20f);
            }
            else
            {
                /* Hitting the wall raycast or vertex collision
                 * To solve if the enemies hit the wall their agent collider goes up and gets into the wall.
                 * When returning them to ground, use all space from above avoiding walls.
                 */
                
                Ray _ray = new Ray(colliderObject.bounds.center, Vector3.up);
                // The ray starts 50 units above the collider center and casts down 100, so it
                // covers 50 above to 50 below that center.
                _ray.origin = _ray.GetPoint(50);
                _ray.direction = -_ray.direction;

                if (Physics.Raycast(_ray, out _hit, 100, layerMask))
                {
                    targetPos = new Vector3(transform.position.x, _hit.point.y + distanceToGround, transform.position.z);

                    transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * 20f);
                }
            }
        }
    }

    public void Dead()
    {
        isEnabled = false;
    }
}
