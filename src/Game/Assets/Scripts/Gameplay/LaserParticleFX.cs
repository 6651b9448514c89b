/*
 * While spawned, casts a ray forward from this transform every 0.2 seconds against enemyLayer and
 * moves the particle system to the hit point, so the effect sits where the beam meets the first
 * enemy.
 */
using UnityEngine;

public class LaserParticleFX : MonoBehaviour {
    public LayerMask enemyLayer;
    public ParticleSystem ps;

    float nextScan;
    float scanInterval = 0.2f;

    bool active;

    int instanceID = -999;

	void Start () {
        instanceID = transform.GetInstanceID();
	}
	
    void OnSpawned()
    {
        active = true;
    }

    void OnDespawned()
    {
        active = false;
    }

	void Update () {
        if (!active)
            return;

        if (Time.time > nextScan)
        {
            nextScan = Time.time + scanInterval;

            RaycastHit hit;
            // On a miss the particles stay at their last position.
            if(Physics.Raycast(transform.position, transform.forward, out hit, 1000, enemyLayer))
                ps.transform.position = hit.point;
        }
	}
}
