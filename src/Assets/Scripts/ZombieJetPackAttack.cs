/*
 * Controls a pooled walking enemy that can launch on a jetpack and fly into a building. While on
 * foot, LateUpdate scans for targets every 0.2 s, rolls a chance for each, and starts a flight
 * when one lies inside the field of view. In flight it homes in on the target's centre with rising
 * turn rate and speed, and Arrived then explodes it, raises hit and kill events and despawns it. A
 * ShieldDestroyedEvent for this agent before launch disables the jetpack, and OnSpawned resets all
 * state when the pool reuses the object.
 */
using AgentBehaviour;
using DarkTonic.MasterAudio;
using DG.Tweening;
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;

public class ZombieJetPackAttack : MonoBehaviour
{
    public LayerMask targetMask;
    public UIUnit uiunit;
    public ParticleSystem jet1;
    public ParticleSystem jet2;
    public ParticleSystem jet3;
    public ParticleSystem smokeTrail;
    public ParticleSystem jetpackExplosionSmoke;
    public ParticleSystem jetpackExplosion;
    public ParticleSystem startDust;
    public GameObject engineC;
    public JetEnginesRandomAnimation engineR;
    public JetEnginesRandomAnimation engineL;
    public Transform parentObj;
    public Transform rotateObj;
    public Transform engineParentObj;

    public GameObject target;
    bool doneActive = false;
    private bool isDead = false;

    public Agent agent;
    public AgentFSM agentFSM;
    public AgentCrowd agentCrowd;
    public AgentPath agentPath;
    public AgentAnimations agentAnimations;
    public AgentGravity agentGravity;

    Transform targetCenter;
    Building targetScript;

    Collider collider;
    private Ease easeType = Ease.InSine;
    private float attackTargetChance;

    List<GameObject> noAttackTargets = new List<GameObject>();

    Vector3 rotateObjOriginalPosition;
    Quaternion rotateObjOriginalRotation;
    Transform particleParentTransform;
    Vector3 smokeTrailPosition;
    GameObject parent;

    private bool jetpackActive = false;
    private bool jetpackDestroyed = false;
    private bool targetIsLander = false;

    public float damping = -1f;
    private float minDamping = -1f;
    private float maxDamping = 5f;

    public float speed = 1f;
    private float minSpeed = 1f;
    private float maxSpeed = 12f;
    float dampingTime;

    private float deadCheck;
    private float nextFire;
    private float nextTargetCheck;
    private float targetCheckInterval = 0.2f;

    private float jetpackRange;
    private float jetpackStrength;
    private float jetpackFOV;

    private void OnEnable()
    {
        // Listens for shield destruction only while enabled, so a despawned enemy gets no events.
        EventManager.instance.AddListener<ShieldDestroyedEvent>(JetpackDestroyed);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<ShieldDestroyedEvent>(JetpackDestroyed);
    }

    /// <summary>
    /// Only events for this agent count, and only before launch; after that the enemy walks on,
    /// since jetpackDestroyed blocks scanning and StartJetPack until OnSpawned.
    /// </summary>
    private void JetpackDestroyed(ShieldDestroyedEvent _event) 
    {
        if (_event.id == agent.instanceIDINT && !jetpackActive) 
        {
            jetpackDestroyed = true;
            jet1.Stop();
            jet2.Stop();
            jetpackExplosion.Play();
            agentCrowd.Go();
            agentAnimations.StartWalkAnimation();
            agentGravity.isEnabled = true;
            engineC.SetActive(false);
            engineR.StartEngine();
            engineL.StartEngine();
            // The second range indicator is turned off because the jetpack attack is gone.
            uiunit.secondaryRange = false;

            MasterAudio.PlaySound3DAtTransformAndForget("JetpackExplosion", parentObj.transform);
        }
    }

    public void LateUpdate()
    {
        // Flight phase: turn toward the target centre and move forward along the new heading.
        if (jetpackActive && !jetpackDestroyed)
        {
            if (targetCenter != null)
            {
                var targetRotation = Quaternion.LookRotation(targetCenter.position - parentObj.transform.position, Vector3.up);
                // Slerp clamps its factor to 0 to 1, so while damping is still negative after
                // launch there is no turn toward the target and the launch tilt sets the heading.
                parentObj.transform.rotation = Quaternion.Slerp(parentObj.transform.rotation, targetRotation, Time.deltaTime * damping);
                parentObj.transform.Translate(Vector3.forward * Time.deltaTime * speed);

                // Every 0.2 s the turn rate grows by 0.4 to 0.6 while below 5 and the speed by 1
                // while below 12. From the starting values -1 and 1, turning begins after about
                // three steps and full speed takes eleven steps, about 2.2 s.
                if (Time.time > dampingTime + 0.2F)
                {
                    dampingTime = Time.time;

                    if (damping < maxDamping)
						damping += UnityEngine.Random.Range(0.4f, 0.6f);

                    if (speed < maxSpeed)
						speed = speed + 1;
                }

                if (target != null)
                {
                    var dir = targetCenter.position - parentObj.transform.position;
                    float distanceSquared = dir.sqrMagnitude;

                    // The arrival radius is larger for landers: a squared distance under 6 (about
                    // 2.45 units) for landers, under 3 (about 1.73 units) otherwise.
                    if (distanceSquared < 6.0f && targetIsLander == true)
                    {
                        Arrived();
                    }
                    else if (distanceSquared < 3.0f && targetIsLander == false)
                    {
                        Arrived();
                    }
                }
                else
                {
                    // If the target or its centre is gone, the enemy blows up where it is and does
                    // not keep flying.
                    Arrived();
                }
            }
            else
            {
                Arrived();
            }

        }
        else if (Time.time > nextTargetCheck + targetCheckInterval && !isDead && !jetpackActive && !jetpackDestroyed)
        {
            // On foot, a scan runs every 0.2 s until the enemy dies, launches or loses its
            // jetpack.
            nextTargetCheck = Time.time;

            Collider[] hitColliders = Physics.OverlapSphere(transform.position, jetpackRange, targetMask);
            for (int i = 0; i < hitColliders.Length; i++)
            {
                var localTarget = parentObj.transform.InverseTransformPoint(hitColliders[i].transform.position);
                // The angle is the yaw of the target relative to the enemy's forward direction,
                // from -180 to 180 degrees.
                var angle = Mathf.Atan2(localTarget.x, localTarget.z) * Mathf.Rad2Deg;

                var randChance = Random.Range(0f, 1f);
                bool targetAttack = false;

                // A target that passes the chance roll is attacked unless it failed a roll before;
                // a target that fails is remembered in noAttackTargets and is skipped for the rest
                // of this life.
                if (randChance <= attackTargetChance)
                {
                    targetAttack = true;
                    for (int j = 0; j < noAttackTargets.Count; j++)
                    {
                        if (noAttackTargets[j] == hitColliders[i].gameObject)
                        {
                            targetAttack = false;
                            break;
                        }
                        else
                        {
                            targetAttack = true;
                        }
                    }
                }
                else
                {
                    bool alreadyExists = false;

                    for (int j = 0; j < noAttackTargets.Count; j++)
                    {
                        if (noAttackTargets[j] == hitColliders[i].gameObject)
                        {
                            alreadyExists = true;
                            break;
                        }
                    }

                    if(!alreadyExists)
						noAttackTargets.Add(hitColliders[i].gameObject);
                }

                // Landers are always attacked, whatever the roll or the list says.
                if (hitColliders[i].gameObject.layer == LayerMask.NameToLayer("Lander"))
                {
                    targetAttack = true;
                }

				// jetpackFOV is a half-angle: a value of 30 accepts targets within 30 degrees
				// either side of forward.
				if (Mathf.Abs(angle) < jetpackFOV)
                {
                    if (targetAttack == true)
                    {
                        // The first target that qualifies ends the scan; walking, gravity and the
                        // walk animation give way to the flight.
                        agentCrowd.Stop();
                        agentAnimations.StartAttackAnimationFromIndex(1);
                        agentGravity.isEnabled = false;

                        StartJetPack(hitColliders[i].gameObject);
                        break;
                    }
                }
            }
        }

		if (parentObj.transform.tag == "deactive" && Time.time > deadCheck + 0.1f)
		{
			Dead();
		}
    }

	/// <summary>
	/// Melee hit raised for another component; it is limited to one hit per _fireRate seconds and
	/// doesn't fire during flight.
	/// </summary>
	public void ExternalAttack(float _fireStrength, float _fireRate, int _targetID, Transform _sender)
	{
        if (Time.time > nextFire + _fireRate && !jetpackActive)
        {
		    nextFire = Time.time;
            EventManager.instance.Raise(new HitEvent(_fireStrength, 0f, _targetID, _sender, HitEvent.SenderID.enemy, null));
        }
	}

    /// <summary>
    /// Switches to flight: changes layer and tag, stops path-following, saves transforms for
    /// OnSpawned to restore, starts the flight effects and tilts upward.
    /// </summary>
    private void StartJetPack(GameObject _target)
    {
        if (jetpackDestroyed == false)
        {
            jetpackActive = true;

            parentObj.gameObject.layer = LayerMask.NameToLayer("EnemyBomber");
            parentObj.gameObject.tag = "bomberFlying";

            if (_target.layer == LayerMask.NameToLayer("Lander"))
                targetIsLander = true;

            // Each flight starts slow and with a negative turn factor, so the tilt tween sets the
            // first part of the path.
            damping = minDamping;
            speed = minSpeed;

			isDead = false;
			agentFSM.StopFSM();
			agentCrowd.enabled = false;
			agentPath.enabled = false;

            target = _target;
			// The target's parent must hold a Building whose prop has a centerObject; the flight
			// steers toward that point.
			targetScript = _target.transform.parent.GetComponent<Building>();
			targetCenter = targetScript.prop.centerObject.transform;

			if(collider == null)
				collider = parentObj.gameObject.GetComponent<CapsuleCollider>();

			parentObj.gameObject.GetComponent<AgentGravity>().enabled = false;

			// These values are saved so OnSpawned can put the smoke trail back under its parent
			// after a flight.
			rotateObjOriginalPosition = rotateObj.transform.position;
			rotateObjOriginalRotation = rotateObj.transform.localRotation;
			smokeTrailPosition = smokeTrail.transform.localPosition;
			particleParentTransform = jet1.transform.parent;

			var jet3Emission = jet3.emission;
            var smokeEmission = smokeTrail.emission;
            jet3Emission.enabled = true;
            smokeEmission.enabled = true;

			startDust.Play();

            jet1.Stop();
            jet2.Stop();
            jet3.Play();
            smokeTrail.Play();

            MasterAudio.PlaySound3DAtTransformAndForget("BomberStart", transform.parent);

            float xTurn = 0f, yTurn = 0f, zTurn = 0f;

            // Integer ranges leave out the top value: x tilt is -60 to -41 degrees, z is -60 to
            // 59, and y is a float from -60 to 60.
            xTurn = UnityEngine.Random.Range(-60, -40);
            yTurn = UnityEngine.Random.Range(-60f, 60f);
            zTurn = UnityEngine.Random.Range(-60, 60);
            parentObj.transform.DOLocalRotate(new Vector3(xTurn, yTurn, zTurn), .5f);
            rotateObj.transform.DOLocalRotate(new Vector3(-25, 0, 0), 1f);
        }
    }

    /// <summary>
    /// Explodes once, guarded by isDead: stops the jets, spawns effects, damages the target,
    /// reports the kill, despawns and clears target links.
    /// </summary>
    public void Arrived()
    {
        if (isDead == false)
        {
            isDead = true;

            jet1.Stop();
            jet2.Stop();
            jet3.Stop();

            // The smoke trail is unparented so it stays in the scene after the body is despawned.
            smokeTrail.gameObject.transform.parent = null;

            WaveManager.Instance.RemoveFromEnemyList(gameObject);
            EventManager.instance.Raise(new KilledEvent(agent.spawnerMember, agent.dataID));

            agentFSM.Dead();
            // An int range leaves out its upper bound, so one of FleshExplosion1 to
            // FleshExplosion3 is chosen.
            var rand = Random.Range(1, 4);

            Transform bloodPool = PoolManager.Pools["Particles"].prefabs["FleshExplosion" + (rand)];
            PoolManager.Pools["Particles"].Spawn(bloodPool, rotateObj.transform.position, bloodPool.transform.rotation);

            Transform diePool = PoolManager.Pools["Particles"].prefabs["ExplosionG"];
            var explosion = PoolManager.Pools["Particles"].Spawn(diePool, rotateObj.transform.position, rotateObj.transform.localRotation);

			// hit target at death
			int targetID = target != null ? target.GetInstanceID() : 0;

			var randPlay = Random.Range(0f, 1f);

			if(randPlay <= 0.5f)
				MasterAudio.PlaySound3DAtTransformAndForget("ExplosionSmall01", transform);
			else
				MasterAudio.PlaySound3DAtTransformAndForget("ExplosionSmall02", transform);

			// Buildings that are being repaired, upgraded or sold take no damage; a target without
			// a Building still gets the hit event.
			if (targetScript != null)
			{
				if (targetScript.isRepairing == false && targetScript.isUpgrading == false && targetScript.isSelling == false)
                    EventManager.instance.Raise(new HitEvent(jetpackStrength, 0f, targetID, parentObj, HitEvent.SenderID.enemy, null));
            }
			else
			{
                EventManager.instance.Raise(new HitEvent(jetpackStrength, 0f, targetID, parentObj, HitEvent.SenderID.enemy, null));
            }

			// dispawn everything
			PoolManager.Pools["Enemies"].Despawn(parentObj.transform);

			// The model is reset after despawning so the pooled object looks the same when reused.
			rotateObj.transform.parent = parentObj.transform;
			rotateObj.transform.position = new Vector3(0, 1.2F, 0);
			rotateObj.transform.localRotation = Quaternion.Euler(new Vector3(-90, 0, 0));
			rotateObj.transform.localScale = new Vector3(1, 1, 1);

			// this is to cancel melee attack in the turret, so it doesn't attack the spawner after death
			agentCrowd.targetInfo.targetCollider = null;
			agentCrowd.targetInfo.targetScript = null;
			agentCrowd.targetInfo.targetGameObject = null;
			agentCrowd.targetInfo.targetCenterObject = null;

			target = null;
        }
    }

    /// <summary>
    /// Resets a pooled enemy for reuse: flags, layer and tag, jetpack settings from the agent's
    /// data, and a new list of declined targets.
    /// </summary>
    public void OnSpawned()
    {
        jetpackActive = false;
        targetIsLander = false;
        isDead = false;
        jetpackDestroyed = false;

        agentGravity.isEnabled = true;

        parentObj.gameObject.layer = LayerMask.NameToLayer("Enemy");
        parentObj.gameObject.tag = "bomber";

        // Range, strength, field of view and attack chance are read anew each spawn from the
        // agent's data.
        jetpackRange = agent.GetFloat("_JetpackRange");
        jetpackStrength = agent.GetFloat("_JetpackStrength");
        jetpackFOV = agent.GetFloat("_JetpackFOV");

        attackTargetChance = agent.GetFloat("_AttackTargetChance");

        noAttackTargets = new List<GameObject>();

		if(rotateObj)
		{
			rotateObj.transform.localPosition = new Vector3(0, 1.2F, 0);
			rotateObj.transform.localRotation = Quaternion.Euler(new Vector3(-90, 0, 0));
			rotateObj.transform.localScale = new Vector3(1, 1, 1);

			// The smoke trail is put back only once a flight has stored its parent; a first spawn
			// leaves it where it is.
			if (particleParentTransform != null && smokeTrail != null)
			{
				var smokeEmission = smokeTrail.emission;
				smokeEmission.enabled = false;

				smokeTrail.transform.parent = particleParentTransform;
				smokeTrail.transform.localPosition = smokeTrailPosition;
			}
		}

		if(parentObj)
		{
			parentObj.gameObject.GetComponent<AgentGravity>().enabled = true;
			agentCrowd.enabled = true;
			agentPath.enabled = true;
		}

		// The idle jets run and the flight jet stays off until StartJetPack.
		jet1.Play();
		jet2.Play();
		jet3.Stop();

		var emissionJetpackExplosionSmoke = jetpackExplosionSmoke.emission;
		emissionJetpackExplosionSmoke.enabled = true;
		jetpackExplosion.Stop();

		engineC.SetActive(true);
		engineR.gameObject.SetActive(true);
		engineL.gameObject.SetActive(true);

		// Both side engines are reset against the engine parent so earlier engine animations don't
		// carry over.
		engineR.ResetEngine(engineParentObj);
		engineL.ResetEngine(engineParentObj);

		uiunit.secondaryRange = true;
	}

    /// <summary>
    /// Stops jets and emissions, marks the enemy dead and not flying, and hides the side engines.
    /// LateUpdate calls it when the parent is tagged "deactive".
    /// </summary>
    public void Dead()
    {
        jet1.Stop();
        jet2.Stop();
        jet3.Stop();

        if (smokeTrail != null)
        {
            var emissionSmokeTrail = smokeTrail.emission;
            emissionSmokeTrail.enabled = false;
        }

        var emissionJetpackExplosionSmoke = jetpackExplosionSmoke.emission;
        emissionJetpackExplosionSmoke.enabled = false;

        jetpackActive = false;
        isDead = true;

        engineR.gameObject.SetActive(false);
        engineL.gameObject.SetActive(false);
    }
}
