/*
 * Collects every Enemy-layer collider within the data's max range of a point offset 1.5 units in x
 * and z, as a turret's multi-target list. It returns their GameObjects and positions in matching
 * order. The single-target query always returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public class TurretMultiTargeting : MonoBehaviour, ITarget
{
    public LayerMask _layerMask;

    private float nextScan;
    private float interval = 0.2f;

    public void GetMultiTargetPlayer(DataDefenceBuildings.DataRow _data, out Vector3[] _targetPos, out List<GameObject> _targets)
    {
        // Rebuilt from the layer name on every call, overwriting any mask set in the inspector.
        _layerMask = 1 << LayerMask.NameToLayer("Enemy");

        //TEMPORARY FOR HITTING THE RIGHT SPOT WITH LASER
        //USING DATA POSITION FOR THIS
        Vector3 position = new Vector3(transform.position.x + 1.5f, transform.position.y, transform.position.z + 1.5f);

        Collider[] _hitColliders = Physics.OverlapSphere(position, _data._MaxRange, _layerMask);
        // _targetPos[i] and _targets[i] describe the same collider, so callers can index both
        // together.
        _targetPos = new Vector3[_hitColliders.Length];
        _targets = new List<GameObject>();
        for (int i = 0; i < _hitColliders.Length; i++)
        {
            _targets.Add(_hitColliders[i].gameObject);
            _targetPos[i] = _hitColliders[i].transform.position;
        }
    }

    public void GetTargetPlayer(DataDefenceBuildings.DataRow _data, out Collider _targetCollider, List<string> _priorityList)
    {
        _targetCollider = null;
    }
}
