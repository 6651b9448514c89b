/*
 * Burns a pooled fire-debris effect for 10 seconds, then stops emission. Two seconds later it
 * returns the object to the Particles pool so live particles can fade first.
 */
using UnityEngine;
using DG.Tweening;
using PathologicalGames;

public class FireDebriDespawn : MonoBehaviour {
    public ParticleSystem psFire;
    private float nextUpdate;
    private float updateInterval = 10f;

    /// <summary>
    /// Calling Start on each enable restarts the burn timer whenever the pool reuses this object.
    /// </summary>
    void OnEnable() {
        Start();
    }

    void Start() {
        var emission = psFire.emission;
        emission.enabled = true;
        psFire.Play();
        //Set the nextUpdate time to now
        nextUpdate = Time.time;
    }

    void LateUpdate() {
        //Attempt an update if the allotted time has passed
        if (Time.time > nextUpdate + updateInterval) {
            var emission = psFire.emission;
            emission.enabled = false;

        }
        if (Time.time > nextUpdate + updateInterval + 2f) {
            PoolManager.Pools["Particles"].Despawn(this.transform);
        }

    }

}
