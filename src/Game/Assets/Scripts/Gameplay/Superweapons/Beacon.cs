/*
 * Drops a beacon model to the ground and then keeps pulling enemies within maxRange toward this
 * building. It does this by raising an AgentTargetChangeEvent for each such enemy every 0.3
 * seconds. Until the model lands, a tween pulses the projector size between half and full range,
 * and StartScan kills that tween once scanning begins.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Beacon : MonoBehaviour, ISpecialWeapon {

    public Building building;
    public GameObject model;
    public GameObject indicator;
    public Projector projector;
    public LayerMask enemyLayer;

    float maxRange;
    float health;
    Collider buildingCollider;

    float nextScan;
    float scanInterval = .3f;

    void Start()
    {
        buildingCollider = GetComponent<Collider>();

        maxRange = building.GetFloat("_MaxRange");
        health = building.GetFloat("_Health");

        // The projector size yoyos from half range to full range over one second each way, without
        // end; for a range of 10 it swings between 5 and 10.
        float _size = maxRange * 0.5f;
        DOTween.To(() => { return _size; }, x => _size = x, maxRange, 1).SetLoops(-1, LoopType.Yoyo).OnUpdate(() => UpdateSize(_size)).SetId("projectorAnim");
    }

    void UpdateSize(float _size)
    {
        projector.orthographicSize = _size;
    }

    public void ActivateWeapon(List<Vector3> _waypoints)
    {
        model.SetActive(true);
        model.transform.position = new Vector3(transform.position.x, 10, transform.position.z);

        model.transform.DOMove(new Vector3(transform.position.x, 0, transform.position.z), 1).SetEase(Ease.Linear).OnComplete(() => StartScan());
    }

    void StartScan()
    {
        // The pulse is killed by the id given in Start, so the projector keeps whatever size it
        // had at that moment.
        DOTween.Kill("projectorAnim");
        indicator.SetActive(false);
        StartCoroutine(Scan());
    }

    IEnumerator Scan()
    {
        // This loop has no exit of its own and runs for as long as the coroutine's object lives.
        while(true)
        {
            if(Time.time > nextScan)
            {
                nextScan = Time.time + scanInterval;
                // The sphere centre is offset half a unit on x and z from this object.
                Vector3 position = new Vector3(transform.position.x + 0.5f, transform.position.y, transform.position.z + 0.5f);
                Collider[] cols = Physics.OverlapSphere(position, maxRange, enemyLayer);

                if (cols.Length > 0)
                {
                    for (int i = 0; i < cols.Length; i++)
                    {
                        EventManager.instance.Raise(new AgentTargetChangeEvent(buildingCollider, cols[i].gameObject.GetInstanceID()));
                    }
                }
            }

            yield return null;
        }
    }
}
