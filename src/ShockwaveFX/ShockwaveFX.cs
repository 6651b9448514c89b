/*
 * Runs a ground shockwave attack for an enemy. Update looks for buildings in range at intervals;
 * when it finds some, it stops the crowd agent and starts attack animation 1. DoShockwave then
 * shocks the buildings that search found, stuns units in range and plays the expanding plane
 * effect. StartWalk resumes movement. Range, duration and interval are loaded from the agent on
 * spawn, and Dead stops further searches.
 */
using UnityEngine;
using DG.Tweening;
using PathologicalGames;
using DarkTonic.MasterAudio;
using AgentBehaviour;

public class ShockwaveFX : MonoBehaviour {

    public Agent agent;
    public AgentCrowd agentCrowd;
    public AgentFSM agentFSM;
    public AgentAnimations agentAnimations;
    public GameObject ps;
    public GameObject shockwavePlane;
    public Material shockwavePlaneMaterial;
    public ParticleSystem hitSparks01;

    
    private float shockwaveRange;
    public float shockDuration;
    public float nextShockwaveTime;
    private float nextFire;
    private float shockwaveTime;
    private float distNear = 3f;
    private float shockwaveCheck;
    private float nextShockwaveCheck = 0.5f;
    private bool attack = true;
    private Collider[] targets;
    private bool isDead;


    public void OnSpawned() {
        isDead = false;
        // Until this runs, range and interval are zero.
        shockwaveRange = agent.GetOriginalFloat("_ShockRange");
        shockDuration = agent.GetOriginalFloat("_ShockDuration");
        nextShockwaveTime = agent.GetOriginalFloat("_ShockInterval");
    }

    public void ExternalAttack(float _fireStrength, float _fireRate, int _targetID, Transform _sender) {

        // nextFire holds the last hit time, so a hit goes out once more than _fireRate seconds
        // have passed; no attack flag gates it.
        if(Time.time > nextFire+_fireRate) {
            nextFire = Time.time;
            EventManager.instance.Raise(new HitEvent(_fireStrength, 0f, _targetID, _sender, HitEvent.SenderID.enemy));
        }

    }

    public void Update() {

        // Checks at most every 0.5 seconds, and only while alive and while the FSM is active.
        if(Time.time > shockwaveCheck+nextShockwaveCheck && !isDead && agentFSM.fsmActive) {

            shockwaveCheck = Time.time;

            // A building search runs only once nextShockwaveTime seconds have passed since the
            // last one; the timer resets whether or not buildings are found.
            if (Time.time > shockwaveTime+nextShockwaveTime) {
                shockwaveTime = Time.time;

                //check for targets
                int buildingLayer = 1 << LayerMask.NameToLayer("Buildings");
                // The result stays in targets for DoShockwave. DoShockwave reads this list rather
                // than a fresh one, so a search must have run before it.
                targets = Physics.OverlapSphere(transform.position, shockwaveRange, buildingLayer);
                // Does not restart the attack while the FSM is already in its Attack state.
                if (targets.Length > 0 && agentFSM.currentState != AgentFSM.AgentStates.Attack) {
                    agentCrowd.Stop();
                    agentAnimations.StartAttackAnimationFromIndex(1);
                }
                
            }
        }

    }

    public void DoShockwave() {
        EventManager.instance.Raise(new CameraShakeEvent(0.3f, 0.2f));
        MasterAudio.PlaySound3DAtTransformAndForget("CrystalGrow", transform);

        //enable building shock
        
            for (int i = 0; i < targets.Length; i++) {
                if (targets[i] != null) {
                    // Each building collider must have a parent that holds a Building component.
                    Building building = targets[i].transform.parent.GetComponent<Building>();
                    int buildingInstanceID = building.instanceIDINT;
                    EventManager.instance.Raise(new ShockwaveHitEvent(shockDuration, buildingInstanceID, agent.transform));
                }
            }
        

        //get humans
        Collider[] humans = Physics.OverlapSphere(transform.position, shockwaveRange, 1 << LayerMask.NameToLayer("Unit"));
        float tmpFireStrength = agent.GetFloat("_FireStrength");
        for (int i = 0; i < humans.Length; i++) {
            // Every collider on the Unit layer must carry a CrewMemberFSM. The stun scales with
            // fire strength, so 30 gives 9.9.
            humans[i].GetComponent<CrewMemberFSM>().Stun(tmpFireStrength*0.33f);
        }

        ActivateFX();

    }

    public void StartWalk() {
        agentAnimations.StartWalkAnimation();
        agentCrowd.Go();
    }

    public void HitSparks() {
        MasterAudio.PlaySound3DAtTransform("CrasherImpact01", transform);
        hitSparks01.Play();
    }

    public void ActivateFX() {
        Reset();
        ps.gameObject.SetActive(true);
        // The plane grows from 0.1 to shockwaveRange on every axis over one second, then snaps
        // back to 0.1, while its colour strength fades from 0.2 to zero.
        shockwavePlane.transform.DOScale(new Vector3(shockwaveRange, shockwaveRange, shockwaveRange), 1f).OnComplete(()=> { shockwavePlane.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f); });
        shockwavePlaneMaterial.DOFloat(0f, "_ColorStrength", 1f);
    }

    /// <summary>
    /// Puts the plane and its colour back at their start values and hides the particles, so
    /// ActivateFX shows them again from the same state each time.
    /// </summary>
    public void Reset() {
        shockwavePlane.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        shockwavePlaneMaterial.SetFloat("_ColorStrength", 0.2f);
        ps.gameObject.SetActive(false);
    }

    public void Dead() {
        isDead = true;
    }
}
