/*
 * Tracks a crew unit's health and its death through the shared event bus. Hits arrive as
 * HitEvents, and the handler keeps only those aimed at this object. Each hit subtracts its
 * strength from the "_Health" value stored through CrewMember's GetFloat/SetFloat. A hit that
 * survives shows the health bar, and LateUpdate hides it again once the timeout has passed and
 * health is back at maximum. A lethal hit disables steering and the collider and raises the
 * crew-lost events. The crew then either turns into a pooled infected enemy that walks to the
 * lander or plays a death animation, sinks and is despawned. Spawning re-enables the unit and may
 * heal it at an infirmary lander.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using MovementEffects;
using Apex.Steering;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class CrewHit : MonoBehaviour {

    public CrewMember crew;
    public float scanInterval = 0.3f;
    public Animator animator;
    public GameObject crewInfected;

    private float nextScan;
    public float radius = 0;

    /// <summary>
    /// Set on the first lethal hit so later hits in the same life are ignored; cleared again in
    /// OnSpawned.
    /// </summary>
    private bool isKilled = false;
    private bool isActive = false;

    /// <summary>
    /// Kept across pool reuse, so only the very first spawn of this instance skips the lander heal.
    /// </summary>
    private bool firstTimeSpawn = true;

    private void OnEnable()
    {
        EventManager.instance.AddListener<HitEvent>(Hit);
        EventManager.instance.AddListener<CrewUpgradeEvent>(CrewUpgrade);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<HitEvent>(Hit);
        EventManager.instance.RemoveListener<CrewUpgradeEvent>(CrewUpgrade);
    }

    void CrewUpgrade(CrewUpgradeEvent _event)
    {
    }

    /// <summary>
    /// Undoes what a lethal hit turned off (collider, steering), so a pooled crew member comes back
    /// fully usable.
    /// </summary>
    private void OnSpawned()
    {
        isKilled = false;
        isActive = true;

        GetComponent<Collider>().enabled = true;
        GetComponent<SteerableUnitComponent>().enabled = true;

        Timing.RunCoroutine(GetHealthIE());
    }

    /// <summary>
    /// The 0.1 s wait gives the FSM time to assign startBuilding before it is read. A lander start
    /// heals to "_MaxHealth" only from the second spawn on, and only if it is also an infirmary.
    /// </summary>
    IEnumerator<float> GetHealthIE()
    {
        yield return Timing.WaitForSeconds(0.1f);

        if(crew.crewFSM.startBuilding != null)
        {
            if(crew.crewFSM.startBuilding.isLander && firstTimeSpawn)
            {
                firstTimeSpawn = false;
            }
            else if(crew.crewFSM.startBuilding.isLander && !firstTimeSpawn && crew.crewFSM.startBuilding.isInfirmary) //krankenstation
            {
                float health = crew.GetFloat("_MaxHealth");
                crew.SetFloat("_Health", health);

                EventManager.instance.Raise(new AchievementEvent("ACH_FIRSTTIMEHEALCREW"));
            }
        }
    }

    /// <summary>
    /// Hides the health bar before the object returns to the pool so it does not linger on screen.
    /// </summary>
    private void OnDespawned()
    {
        isActive = false;

        if (crew.healthbar != null)
        {
            crew.GetHealthbar(false, false);
            crew.healthbarEnabled = false;
        }
    }

    /// <summary>
    /// While a bar is showing, hide it once healthbarTime has passed and health equals max; a
    /// damaged crew keeps its bar visible.
    /// </summary>
    void LateUpdate()
    {
        if (!crew.healthbarEnabled)
        {
            return;
        }

        if (Time.time > crew.healthbarTime && crew.GetFloat("_Health") == crew.GetFloat("_MaxHealth"))
        {
            crew.GetHealthbar(false, false);
            crew.healthbarEnabled = false;
        }
    }

    /// <summary>
    /// Wraps the arguments in a HitEvent whose colliderID is this object's own instance ID, so the
    /// private handler accepts it.
    /// </summary>
    public void Hit(float _strength, float _shieldAttack, Transform _sender, HitEvent.SenderID _senderID, RankingSystem _rankingSystem = null)
    {
        Hit(new HitEvent(_strength, _shieldAttack, gameObject.GetInstanceID(), _sender, _senderID, _rankingSystem));
    }

    /// <summary>
    /// Every listening CrewHit receives every raised HitEvent, so the ID check below decides which
    /// unit takes the damage.
    /// </summary>
    void Hit (HitEvent _event)
    {
        if (_event.colliderID == gameObject.GetInstanceID() && !isKilled)
        {
            float health = crew.GetFloat("_Health");

            // Health can go negative, e.g. 30 health hit by 45 strength leaves -15, which still
            // counts as a kill.
            health -= _event.strength;

            crew.SetFloat("_Health", health);

            if (health <= 0f)
            {
                isKilled = true;
                // Makes CrewMember roll a new random name the next time this pooled object spawns.
                crew.firstTimeBirth = true;

                MasterAudio.PlaySoundAndForget("unitlost");

                if (crew.healthbar != null)
                {
                    crew.GetHealthbar(false, false);
                }

                isActive = false;

                EventManager.instance.Raise(new OnCrewNotOK());
                GetComponent<SteerableUnitComponent>().enabled = false;

                EventManager.instance.Raise(new CrewDeadEvent(true, gameObject.GetInstanceID()));
                

                GetComponent<Collider>().enabled = false;

                // A null sender, a sender without a GameObject, or a "crasher" or "shocker" sender
                // leads to the plain death; any other sender triggers the infection.
                if (_event.sender != null)
                {
                    if (_event.sender.gameObject != null)
                    {
                        if ((_event.sender.gameObject.tag != "crasher") && (_event.sender.gameObject.tag != "shocker"))
                        {
                            MasterAudio.PlaySound3DAtTransformAndForget("CrewInfected", transform);
                            animator.SetTrigger("Scream");

                            StartCoroutine(Transformation());
                        }
                        else
                        {
                            animator.SetTrigger("Death");
                            // Sinks 1 unit over 4 s after a 4 s delay, finishing at 8 s, before
                            // the despawn at 10 s.
                            transform.DOMoveY((transform.position.y - 1f), 4f).SetDelay(4f);
                            Invoke("DespawnCrew", 10f);
                        }
                    }
                    else
                    {
                        animator.SetTrigger("Death");
                        transform.DOMoveY((transform.position.y - 1f), 4f).SetDelay(4f);
                        Invoke("DespawnCrew", 10f);
                    }
                }
                else
                {
                    animator.SetTrigger("Death");
                    transform.DOMoveY((transform.position.y - 1f), 4f).SetDelay(4f);
                    Invoke("DespawnCrew", 10f);
                }
            }
            else
            {
                if (crew.healthbar == null)
                {
                    // CreateHealthbar already enables the bar and starts its timeout, so nothing
                    // else is needed on this path.
                    crew.CreateHealthbar();
                }
                else
                {
                    if (!crew.healthbarEnabled)
                    {
                        crew.GetHealthbar(true, false);
                        crew.healthbarEnabled = true;
                    }
                    // Each further hit pushes the hide time forward by healthbarTimeout seconds.
                    crew.healthbarTime = Time.time + crew.healthbarTimeout;
                }
            }
        }
    }

    /// <summary>
    /// After the 3 s scream, raises the enemy cap, plays a flesh explosion and despawns the crew.
    /// It then spawns an infected enemy in the same place and sends it toward the lander.
    /// </summary>
    IEnumerator Transformation()
    {
        yield return new WaitForSeconds(3f);

        WaveManager.Instance.AddNewEnemyToMaxCount();

        // The integer overload excludes the upper bound, so this picks FleshExplosion1, 2 or 3.
        int randParticle = Random.Range(1, 4);
        Transform p = PoolManager.Pools["Particles"].prefabs["FleshExplosion" + randParticle.ToString()];

        PoolManager.Pools["Particles"].Spawn(p, transform.position, p.rotation);
        MasterAudio.PlaySound3DAtTransformAndForget("Blood1", transform);

        DespawnCrew();

        Transform crewClone = PoolManager.Pools["Enemies"].Spawn(crewInfected, transform.position, transform.rotation);

        AgentBehaviour.AgentPath path = crewClone.GetComponent<AgentBehaviour.AgentPath>();
        AgentBehaviour.AgentCrowd crowd = crewClone.GetComponent<AgentBehaviour.AgentCrowd>();

        // Unit vector from the lander toward the crew's position. The goal is placed 2.5 units
        // from the lander on that side, e.g. lander at (0,0,0) and crew at (10,0,0) give
        // (2.5,0,0).
        Vector3 direction = (transform.position - BuildManager.Instance.landerBuildingInfo.go.transform.position).normalized;
        Vector3 landerPosOffset = BuildManager.Instance.landerBuildingInfo.go.transform.position + (direction * 2.5f);

        path.waypoints = new List<Vector3>();
        path.waypoints.Add(transform.position);
        path.waypoints.Add(landerPosOffset);
        crowd.targetInfo = new AgentBehaviour.AgentCrowd.TargetInformation(landerPosOffset);
        // Waypoint 0 is the spawn spot itself, so starting at index 1 makes the enemy head
        // straight for the lander goal.
        path.currentWaypoint = 1;
    }

    private void DespawnCrew()
    {
        PoolManager.Pools["CrewMembers"].Despawn(this.transform);
    }
}
