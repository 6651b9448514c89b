/*
 * Grows a line of crystal shards along the ground from this object toward the crowd's target each
 * time a CrystalHitEvent from its own agent arrives. Shoot stores the target position and starts
 * the GrowCrystals coroutine. That coroutine places one shard per step, gives each shard a ring of
 * child pieces and scales the shard up after a wait. Once every piece is placed, they are gathered
 * under one new container, which CrystalTimer sinks and then destroys.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using AgentBehaviour;

public class CrystalFX : MonoBehaviour {

    /*
    listeners:
         - CrystalHitEvent
    */

    public Agent agent;
    public AgentCrowd agentCrowd;
    public GameObject[] crystalshards;
    public GameObject crystalShardChild;
    public LayerMask terrainLayer;

    public float spawnCount = 5f;
    public float childSpawnCount;
    public float childRadius;
    public float minHeight;
    public float maxHeight;

    public Vector3 maxScale;
    public Vector3 animSpeed;
    public float returnAnimSpeed;
    public float returnAnimDelay;
    public float delay;

    public float maxRotX;
    public float maxRotY;
    public float maxRotZ;

    public float minXOffset;
    public float maxXOffset;

    public bool useAnimation;

    private Vector3 target;

    private List<GameObject> tmpObjList = new List<GameObject>();

    void OnEnable() {
        EventManager.instance.AddListener<CrystalHitEvent>(Shoot);
    }

    void OnDisable() {
        EventManager.instance.RemoveListener<CrystalHitEvent>(Shoot);

    }

    private void Shoot(CrystalHitEvent _event) {

        // Every listener receives every event, so only hits sent by this component's own agent
        // start crystals.
        if (_event.sender.gameObject.GetInstanceID() == agent.instanceIDINT) {
            target = agentCrowd.targetInfo.targetCenterObject.transform.position;
            StartCoroutine(GrowCrystals());
        }
    }

    private IEnumerator GrowCrystals() {

        var tmpObjList = new List<GameObject>();

        // The target is read here, before the first yield, so a later event that overwrites it
        // does not bend a line that is already growing.
        var _dir = target - transform.position;

        // The end point lies one unit past the target. For a target 9 units away, _dist is 10, so
        // _endPos is 10 units along the same direction.
        var _dist = _dir.magnitude+1;
        var _finDir = _dir + _dir.normalized * _dist;
        var _endPos = transform.position + _dir.normalized * _dist;

        for(int i = 0; i < spawnCount; i++) {

            // With spawnCount 5 the steps are 0, 0.2, 0.4, 0.6 and 0.8, so the shards stop short
            // of _endPos (8 of 10 units in the example above), and the first shard gets a Y scale
            // of zero.
            var _percentage = (float)i / spawnCount;

            // The start is this object's current position at each step, so if it moves during the
            // waits, later shards lerp from where it is then.
            var _pos = Vector3.Lerp(transform.position, _endPos, _percentage);

            var _newPos = _pos;

            RaycastHit _hit;
            // Casts down from 100 units above, up to 1000 units, against the terrain layers only;
            // on a miss the shard keeps the lerped height.
            if (Physics.Raycast(new Vector3(_pos.x, _pos.y + 100, _pos.z), -Vector3.up, out _hit, 1000, terrainLayer)) {
                _newPos = _hit.point;
            }

            var _rndRot = Quaternion.Euler(new Vector3(Random.Range(-maxRotX, maxRotX), Random.Range(-maxRotY, maxRotY), Random.Range(-maxRotZ, maxRotZ)));

            // Picks a side at random, and the push along world X grows with the step fraction, so
            // the first shard gets none.
            if(Random.Range(0f,1f) > 0.5) {
                _newPos = new Vector3(_newPos.x - minXOffset * _percentage, _newPos.y, _newPos.z);
            } else {
                _newPos = new Vector3(_newPos.x + maxXOffset * _percentage, _newPos.y, _newPos.z);
            }


            GameObject _obj = Instantiate(crystalshards[Random.Range(0, crystalshards.Length)], _newPos, _rndRot) as GameObject;
            
            tmpObjList.Add(_obj.gameObject);
            for (int x = 0; x < childSpawnCount; x++) {
                var _rndVec = (Random.onUnitSphere * childRadius) + _newPos;
                // Children scatter within childRadius in X and Z, but their height is reset to the
                // shard's ground height plus a random rise scaled by the step fraction, so the
                // first shard's children sit flat.
                var _rndPos = new Vector3(_rndVec.x, _newPos.y + Random.Range(minHeight*_percentage, maxHeight*_percentage), _rndVec.z);
                var _rndRando = Quaternion.Euler(new Vector3(Random.Range(-maxRotX, maxRotX), Random.Range(-maxRotY, maxRotY), Random.Range(-maxRotZ, maxRotZ)));
                
                GameObject _newObj = Instantiate(crystalShardChild, _rndPos, _rndRando) as GameObject;
                tmpObjList.Add(_newObj.gameObject);
            }

            // Waiting before each shard's tweens makes the shards grow one after another; children
            // appear at once and are never scaled here.
            yield return new WaitForSeconds(delay);

            _obj.transform.DOScaleX(maxScale.x, animSpeed.x);
            _obj.transform.DOScaleZ(maxScale.z, animSpeed.z);
            _obj.transform.DOScaleY(maxScale.y * _percentage, animSpeed.y);

        }

        // A new GameObject starts at the world origin, so the sink height passed below is Y = -6;
        // setting each parent keeps the pieces' world positions.
        GameObject _cont = new GameObject("crystalShards" + Random.value);

        for(int i = 0; i < tmpObjList.Count; i++) {
            tmpObjList[i].transform.parent = _cont.transform;
        }

        // Hands the whole group to CrystalTimer, which lowers it after returnAnimDelay over
        // returnAnimSpeed seconds and then destroys it with every piece.
        CrystalTimer _timer = _cont.AddComponent<CrystalTimer>();
        _timer.StartTimer(_cont.transform.position.y - 6f, returnAnimSpeed, returnAnimDelay);
    }

}
