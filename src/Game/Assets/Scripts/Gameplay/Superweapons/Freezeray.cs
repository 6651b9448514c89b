/*
 * Spawns a freeze particle effect and sound on activation. Half a second later, it freezes every
 * collider within maxRange on layerMask by starting Freeze on its AgentFSM with the building's
 * active time, strength and shield attack. It then leaves a ground decal and destroys itself one
 * second after that. Start reads the stats and scales the range decal to the diameter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class Freezeray : MonoBehaviour, ISpecialWeapon {

    public Building building;
    public LayerMask layerMask;
    public ParticleSystem ps;
    public GameObject decal;
    public GameObject freezeGroundDecal;

    float countdown;
    float maxRange;

    float strength;
    float shieldAttack;

    /// <summary>
    /// Holds the colliders found by the latest DoFreezeray run.
    /// </summary>
    public Collider[] cols;

    void Start()
    {
        countdown = building.GetOriginalFloat("_ActiveTime");
        maxRange = building.GetOriginalFloat("_MaxRange");
        strength = building.GetOriginalFloat("_Strength");
        shieldAttack = building.GetOriginalFloat("_ShieldAttack");

        decal.transform.localScale = new Vector3(maxRange * 2, decal.transform.localScale.y, maxRange * 2);
    }

    public void ActivateWeapon(List<Vector3> _waypoints)
    {
        ParticleSystem spawned = Instantiate(ps, transform.position, Quaternion.identity) as ParticleSystem;
        spawned.transform.parent = transform;

        MasterAudio.PlaySound3DAtTransformAndForget("Freezeray", this.transform);

        StartCoroutine(DoFreezeray());
    }

    IEnumerator DoFreezeray()
    {
        yield return new WaitForSeconds(0.5f);

        cols = Physics.OverlapSphere(transform.position, maxRange, layerMask);
        for (int i = 0; i<cols.Length; i++)
        {
            AgentBehaviour.AgentFSM agentFSM = cols[i].transform.GetComponent<AgentBehaviour.AgentFSM>();
            // The coroutine runs on the agent's component, so the freeze keeps running after this
            // object is destroyed.
            agentFSM.StartCoroutine(agentFSM.Freeze(countdown, strength, shieldAttack));

            // Each frozen collider tagged runner raises one achievement event.
            if (cols[i].transform.tag == "runner")
                EventManager.instance.Raise(new AchievementEvent("ACH_30RUNNERSSTOPPEDBYFREEZE", true));
        }

        Instantiate(freezeGroundDecal, new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z), freezeGroundDecal.transform.rotation);

        StartCoroutine(Delay());
    }

    IEnumerator Delay()
    {
        yield return new WaitForSeconds(1);
        Destroy(gameObject);
    }
}
