/*
 * Drives the fire on an enemy's shield. The flame runs at full rate on spawn. Each hit thins the
 * flame in proportion to the remaining shield and throws burning debris up. When the shield is
 * lost, smoke replaces the flame and the agent's fire strength is halved. Both event handlers
 * ignore events whose id is not this agent's.
 */
using UnityEngine;
using DG.Tweening;
using PathologicalGames;
using DarkTonic.MasterAudio;
using AgentBehaviour;

public class FireEnemyShield : MonoBehaviour {

    /*
    listeners:
        - ShieldDestroyed
        - HitShield
     */
    public Agent agent;
    public AgentFSM agentFSM;
    public ParticleSystem psFire;
    public ParticleSystem psSmoke;
    public Transform debrisSpawnPoint;

    private float nextUpdate;
    /// <summary>
    /// Flame emission rate at full shield.
    /// </summary>
    private float maxRate = 25f;
    private float updateInterval = 0.6f;

    void OnEnable() {
        EventManager.instance.AddListener<ShieldDestroyedEvent>(ShieldDestroyed);
        EventManager.instance.AddListener<HitShieldEvent>(HitShield);
    }

    void OnDisable() {
        EventManager.instance.RemoveListener<ShieldDestroyedEvent>(ShieldDestroyed);
        EventManager.instance.RemoveListener<HitShieldEvent>(HitShield);
    }

    public void OnSpawned() {

        var emission = psFire.emission;
        emission.enabled = true;
        emission.rate = maxRate;
        psFire.Play();

    }

    public void ShieldDestroyed(ShieldDestroyedEvent _event) {

        if(_event.id == agent.instanceIDINT) {
            var emission = psFire.emission;
            emission.enabled = false;
            var emission2 = psSmoke.emission;
            emission2.enabled = true;
            psSmoke.Play();
            // Halves on every matching event, so repeated shield-destroyed events keep halving it.
            agentFSM.fireStrength = agentFSM.fireStrength/2f;
			MasterAudio.PlaySound3DAtTransformAndForget("FireOut", transform);
        }
    }

    public void HitShield(HitShieldEvent _event) {

        if (_event.id == agent.instanceIDINT) {
            // Allows at most one debris spawn and rate update per 0.6 seconds; hits in between do
            // nothing.
            if (Time.time > nextUpdate+updateInterval) {
                nextUpdate = Time.time;
                Transform fireDebri = PoolManager.Pools["Particles"].prefabs["fireDebris"];
                Transform parDe = PoolManager.Pools["Particles"].Spawn(fireDebri, debrisSpawnPoint.position, Quaternion.Euler(new Vector3(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f))));
                // The fireDebris prefab needs a Rigidbody, which the impulse throws upward.
                parDe.GetComponent<Rigidbody>().AddForce(Vector3.up * 4f, ForceMode.Impulse);

                var emission = psFire.emission;
                emission.enabled = true;

                var rate = emission.rate.constant;
                // Scales with the remaining shield: 50 of 200 shield gives 25 * 50 / 200 = 6.25.
                rate = maxRate * _event.shieldHealth / agent.agentHit.maxShield;
                emission.rate = rate;
            }
        }
    }

    public void Dead() {
        var emission = psFire.emission;
        emission.enabled = false;

        var emission2 = psSmoke.emission;
        emission2.enabled = false;
    }

}
