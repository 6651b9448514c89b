/*
 * Starts a fire emitter when spawned, and on death stops new particles while existing ones fade.
 */
using UnityEngine;
using DG.Tweening;

public class FireEnableDisable : MonoBehaviour {
    public ParticleSystem ps;

    public void OnSpawned() {
        var emission = ps.emission;
        emission.enabled = true;
        ps.Play();
    }

    public void Dead() {
        var emission = ps.emission;
        emission.enabled = false;
    }

}
