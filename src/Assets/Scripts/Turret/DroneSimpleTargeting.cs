/*
 * Picks one enemy collider for a drone using two overlap-sphere queries on the Enemy layer: an
 * outer one at the data's max range and an inner one at _minRange. The result depends on the last
 * collider of the shuffled outer list. It is null if that collider also appears in the inner list,
 * otherwise it is that collider. With no outer hits, the result is null.
 */
using System.Collections.Generic;
using UnityEngine;

public class DroneSimpleTargeting : MonoBehaviour, ITarget
{
    public LayerMask _layerMask;

    /// <summary>
    /// -1 marks "not loaded yet": the first GetTargetPlayer call copies the max range and builds
    /// the layer mask, once.
    /// </summary>
    private float _maxRange = -1;
    private float _minRange = -1;

    /// <summary>
    /// Returns empty results, because this targeter only supplies single targets.
    /// </summary>
    public void GetMultiTargetPlayer(DataDefenceBuildings.DataRow _data, out Vector3[] _targetPos, out List<GameObject> _target)
    {
        _targetPos = new Vector3[0];
        _target = new List<GameObject>();
    }

    public void GetTargetPlayer(DataDefenceBuildings.DataRow _data, out Collider _targetCollider, List<string> _priorityList)
    {
        if (_maxRange == -1)
        {
            _maxRange = _data._MaxRange;
            _layerMask = 1 << LayerMask.NameToLayer("Enemy");
        }

        Collider[] hitCollidersMax = Physics.OverlapSphere(transform.position, _maxRange, _layerMask);
        Collider[] hitCollidersMin = Physics.OverlapSphere(transform.position, _minRange, _layerMask);

        // Shuffling randomizes which collider ends up last in the outer list, and so which enemy
        // is picked.
        ShuffleArray(hitCollidersMax);
        ShuffleArray(hitCollidersMin);

        bool returnNull = false;
        _targetCollider = null;
        //CHECK IF TARGET IS IN MIN RANGE
        for (int i = 0; i < hitCollidersMax.Length; i++)
        {
            for (int j = 0; j < hitCollidersMin.Length; j++)
            {
                if (hitCollidersMax[i] == hitCollidersMin[j])
                {
                    returnNull = true;
                    break;
                }
                returnNull = false;
            }

            if (returnNull)
            {
                _targetCollider = null;
            }
            else
                _targetCollider = hitCollidersMax[i];
        }
    }


    /// <summary>
    /// In-place Fisher–Yates shuffle: each slot i swaps with a random index from i to the end,
    /// since integer Random.Range excludes its max. Every ordering has equal odds.
    /// </summary>
    public static void ShuffleArray<T>(T[] arr)
    {
        for (int i = 0; i < arr.Length; i++)
        {
            int randomIndex = Random.Range(i, arr.Length);
            T temp = arr[i]; arr[i] = arr[randomIndex]; arr[randomIndex] = temp;
        }
    }
}
