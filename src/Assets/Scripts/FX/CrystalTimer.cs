/*
 * Sinks its object to a given height after a delay, then destroys it and its children once the
 * move completes.
 */
using UnityEngine;
using DG.Tweening;

public class CrystalTimer : MonoBehaviour {

    public void StartTimer(float _height, float _time, float _delay) {
        transform.DOMoveY(_height, _time).SetDelay(_delay).OnComplete(()=> {Complete();});
    }

    private void Complete() {
        Destroy(gameObject);
    }
}
