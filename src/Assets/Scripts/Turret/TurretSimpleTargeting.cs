/*
 * Chooses one target for a turret. It gathers colliders on the Enemy and EnemyNoCollider layers
 * within max range of an offset point and keeps only those beyond the minimum range. From those it
 * takes the first priority-tag match, else the nearest, else a random one.
 */
using System.Collections.Generic;
using UnityEngine;

public class TurretSimpleTargeting : MonoBehaviour, ITarget
{
    public LayerMask _layerMask;

    public void GetMultiTargetPlayer(DataDefenceBuildings.DataRow _data, out Vector3[] _targetPos, out List<GameObject> _target)
    {
        _targetPos = new Vector3[0];
        _target = new List<GameObject>();
    }

    public void GetTargetPlayer(DataDefenceBuildings.DataRow _data, out Collider _target, List<string> _priorityList)
    {
        _layerMask = 1 << LayerMask.NameToLayer("Enemy");
        // Adding the two single-bit masks combines both layers; this equals a bitwise OR as long
        // as the layers differ.
        _layerMask += 1 << LayerMask.NameToLayer("EnemyNoCollider");

        //TEMPORARY FOR HITTING THE RIGHT SPOT WITH LASER
        //USING DATA POSITION FOR THIS
        Vector3 position = new Vector3(transform.position.x + 1.5f, transform.position.y, transform.position.z + 1.5f);
        Collider[] _hitColliders = Physics.OverlapSphere(position, _data._MaxRange, _layerMask);

        _target = null;
        List<Collider> hitInRange = new List<Collider>();
        for (int i = 0; i < _hitColliders.Length; i++)
        {
            float dist = Vector3.Distance(position, _hitColliders[i].transform.position);
            // Strictly greater, so an enemy exactly at _MinRange is left out.
            if (dist > _data._MinRange)
            {
                hitInRange.Add(_hitColliders[i]);
            }
        }

        bool hasTarget = false;
        if (hitInRange.Count > 0)
        {
            bool hasPriorityTarget = false;
            // Priorities form the outer loop, so list order decides precedence. The first tag
            // carried by any in-range enemy wins, and among enemies with that tag the earliest in
            // hitInRange is taken.
            for (int i = 0; i < _priorityList.Count; i++)
            {
                for (int j = 0; j < hitInRange.Count; j++)
                {
                    if (hitInRange[j].transform.tag == _priorityList[i])
                    {
                        _target = hitInRange[j];
                        hasPriorityTarget = true;
                        hasTarget = true;
                        break;
                    }
                }

                if (hasTarget)
                    break;
            }

            if (!hasPriorityTarget)
            {
                // The starting threshold is the squared max range, while the distances below are
                // plain. Example: with _MaxRange 10 the threshold is 100, so the first collider
                // nearer than 100 units becomes the initial pick.
                float minDist = _data._MaxRange * _data._MaxRange;

                for (int i = 0; i < hitInRange.Count; i++)
                {
                    float dist = Vector3.Distance(position, hitInRange[i].transform.position);
                    if (dist < minDist)
                    {
                        minDist = dist;
                        _target = hitInRange[i];
                    }
                }
            }

            // Reached only when no priority match exists and no collider beat the starting
            // threshold.
            if (_target == null)
            {
                _target = hitInRange[Random.Range(0, hitInRange.Count - 1)];
            }
        }
    }
}
