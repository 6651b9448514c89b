/*
 * Every scanInterval seconds, looks for colliders on layerMask within radius of this object, picks
 * one at random and raises an event that offers this building as a target to that collider's
 * GameObject, identified by its instance ID. The target information uses the bounds centre of the
 * first GameObject of the level the building had at Start.
 */
using System;
using UnityEngine;

public class BuildingTargetSearch : MonoBehaviour
{
    public Building building;
    public LayerMask layerMask;
    public float radius;
    public float scanInterval;
    private float nextScan = 0;
    private Collider buildingCollider;

    private void Start()
    {
        buildingCollider = building.levels[building.currentLevel].go[0].GetComponent<Collider>();
    }

    private void Update()
    {
        // Scan for target
        if (Time.time > nextScan)
        {
            nextScan = Time.time + scanInterval;

            Collider[] hitColliders = Physics.OverlapSphere(transform.position, radius, layerMask);

            if (hitColliders.Length > 0)
            {
                int _randomIndex = UnityEngine.Random.Range(0, hitColliders.Length);
                AgentBehaviour.AgentCrowd.TargetInformation _info = new AgentBehaviour.AgentCrowd.TargetInformation(buildingCollider.bounds.center, buildingCollider.gameObject, buildingCollider, building.GetFloat("_Size"), building);
                int _id = hitColliders[_randomIndex].gameObject.GetInstanceID();
                {
                    EventManager.instance.Raise(new NewTargetForAgentEvent(_info, _id));
                }
            }
        }
    }
}
