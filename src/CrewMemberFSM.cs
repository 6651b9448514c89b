/*
 * Runs one crew unit as a coroutine state machine. Init maps each CrewStates position to its enum
 * name, and FSM keeps starting the coroutine whose method name matches currentState, so each state
 * method runs one pass before the loop reads the state again. After Init, ChangeState handles
 * every transition: it first undoes the effects of the state being left (building flags, crew
 * availability events, monolith analysis, gunfire and hit effects), then sets the tag, animator
 * trigger and confirmation voice for the new state. Movement goes through the Apex unit facade,
 * and Handle receives the arrival, blocked and stuck results and picks the next state or despawns
 * the unit into a building. Listeners registered in OnEnable react to this crew's death, building
 * upgrades and monolith loss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using Apex;
using Apex.Services;
using Apex.Messages;
using Apex.Units;
using DG.Tweening;

/// <summary>
/// Implementing IHandleMessage lets the Apex message bus deliver UnitNavigationEventMessage to
/// Handle once OnEnable has subscribed this component.
/// </summary>
public class CrewMemberFSM : MonoBehaviour, IHandleMessage<UnitNavigationEventMessage> 
{
	public CrewMember crewMember;
	public CrewHit crewHit;
	public CrewIKHandling crewIKHandling;
	/// <summary>
	/// Idle asks this component for the nearest target.
	/// </summary>
	public CrewMemberTargetSearch crewTargetSearch;
	public Apex.Steering.Components.SteerForPursuitComponent followEnemy;
	public Monolith monolith;
	/// <summary>
	/// Indexed by crewMember.crewRanking.rankingData[0].currentRank, so it needs one effect per
	/// possible rank value.
	/// </summary>
	public ParticleSystem[] gunfireFX;
	/// <summary>
	/// Set by PlaceExplosives. While true, MoveToBuilding keeps the unselectable tag, and arriving
	/// at the lander skips the crew count and ranking transfer. Init clears it, and so does
	/// arriving at the lander with no start building.
	/// </summary>
	bool comingFromBunker;

	/// <summary>
	/// The order and spelling of these names matter. Init maps each position to its name, and FSM
	/// starts a coroutine by that name, so every member needs a coroutine method with exactly the
	/// same name.
	/// </summary>
	public enum CrewStates { Idle, Attack, FollowEnemy, MoveToMonolith, AnalyzeMonolith, MoveToBuilding, MoveToPosition, MoveToBunker, PlaceExplosives, Stunned, MoveToMonolithFence, InstallMonolith}
	public CrewStates currentState;

	/// <summary>
	/// Filled only while empty, so a pooled unit that is spawned again reuses the same entries.
	/// </summary>
	Dictionary<int, string> states = new Dictionary<int, string>();

	public bool fsmActive; //If the FSM are running and receive instructions and input from elsewhere
	public bool followEnemyMode; //If the crew, when attacking, want to follow a target when moving away
	public Animator animator;

	public Transform target; //The Enemy the unit are focusing their attacks on, or the center of the building when moving to it

    /// <summary>
    /// Set by Idle's target search. Attack reads its tag to decide on the hit effect, and
    /// AnalyzeMonolith turns toward its rotation.
    /// </summary>
    public GameObject targetGameObject;
	/// <summary>
	/// Destination handed to MoveTo by the move states.
	/// </summary>
	public Vector3 targetPosition;
	/// <summary>
	/// Building the crew left. It decides which availability and in-action events ChangeState and
	/// Handle raise, and whether the exit offset from the lander applies.
	/// </summary>
	public Building startBuilding;
    public Building targetBuilding;
    /// <summary>
    /// Snapshots taken when entering MoveToBuilding. When that state is left, ChangeState releases
    /// the building that was actually being walked to, even if targetBuilding has been reassigned
    /// since.
    /// </summary>
    Building lastTargetBuilding;
    Building lastStartBuilding;
    Vector3 finalTargetPosition;

    /// <summary>
    /// Makes each move state issue MoveTo only once per entry. ChangeState and SetNewTargetEvent
    /// reset it so the next pass sends a fresh order.
    /// </summary>
    bool isMoving;
	bool isDead;
	/// <summary>
	/// While true, ChangeState returns at once, so nothing can interrupt the stun until the Stunned
	/// coroutine clears it.
	/// </summary>
	bool isStunned;
	/// <summary>
	/// Time of the last shot. Attack fires again once Time.time passes nextFire + _fireRate.
	/// </summary>
	float nextFire;
	float lastTimeChecked;

	/// <summary>
	/// Target position when the last chase order was sent. FollowEnemy sends a new MoveTo only
	/// after the target has moved past minimalMoveDiff.
	/// </summary>
	Vector3 lastRecordedTargetPosition;
	Vector3 lastRecordedCrewPosition;
    /// <summary>
    /// Compared against sqrMagnitude, so this is a squared distance: 0.5 means the target must move
    /// about 0.71 units before a new order is sent.
    /// </summary>
    float minimalMoveDiff = 0.5f;
	/// <summary>
	/// Pooled hit particle placed at the enemy's head. bloodHitSpawned records that it exists, so
	/// StopFSM and ChangeState know to despawn it.
	/// </summary>
	Transform bloodHitFX;
	Transform enemyHeadPosition;
	bool bloodHitSpawned;

    /// <summary>
    /// Attack sets this false before it switches to FollowEnemy, so the automatic chase plays no
    /// Roger line. ChangeState then sets it back to true.
    /// </summary>
    bool playConfirmationAudio = true;

    /// <summary>
    /// When the crew starts inside the lander, FollowEnemy first walks to landerOutsidePos. While
    /// waitForMove is true, arrival is measured to that point with a range of 1 instead of to the
    /// target.
    /// </summary>
    private bool waitForMove;
    private Vector3 landerOutsidePos;

    /// <summary>
    /// Set only by MonolithLost. Once true, it silences the analysis-complete voice.
    /// </summary>
    private bool monolithLost;

    /// <summary>
    /// Cached from the crew's stats on each spawn in Init.
    /// </summary>
    private float _attackRange;
    private float _fireStrength;
    private float _fireRate;

    /// <summary>
    /// Pairs with OnDisable, which removes exactly these subscriptions, so a disabled unit receives
    /// neither navigation messages nor game events.
    /// </summary>
    void OnEnable()
    {
        GameServices.messageBus.Subscribe(this);
        EventManager.instance.AddListener<UpgradeBuildingDoneEvent>(SetNewTargetEvent);
        EventManager.instance.AddListener<CrewDeadEvent>(CrewDead);
        EventManager.instance.AddListener<MonolithLostEvent>(MonolithLost);
    }

    void OnDisable()
    {
        GameServices.messageBus.Unsubscribe(this);
        EventManager.instance.RemoveListener<UpgradeBuildingDoneEvent>(SetNewTargetEvent);
        EventManager.instance.RemoveListener<CrewDeadEvent>(CrewDead);
        EventManager.instance.RemoveListener<MonolithLostEvent>(MonolithLost);
    }

    /// <summary>
    /// Pool spawn and despawn callbacks start and stop the state machine each time a pooled unit is
    /// reused.
    /// </summary>
    void OnSpawned()
	{
		Init();
	}

	void OnDespawned()
	{
		StopFSM();
	}
	
	/// <summary>
	/// Resets per-life flags, reads the combat stats, and starts a new FSM loop in Idle. An earlier
	/// loop stopped by StopFSM ends after its current pass, because the loop checks fsmActive.
	/// </summary>
	void Init()
	{
		comingFromBunker = false;
		gameObject.tag = "crew";
		isDead = false;
        _attackRange = crewHit.crew.GetFloat ("_AttackRange");
        _fireStrength = crewHit.crew.GetFloat ("_FireStrength");
        _fireRate = crewHit.crew.GetFloat ("_FireRate");

		if (states.Count <= 0)
		{
			string[] statesArray = System.Enum.GetNames(typeof(CrewStates));
			for (int i = 0; i < statesArray.Length; i++)
			{
				states.Add(i, statesArray[i]);
			}
		}
		fsmActive = true;
		currentState = CrewStates.Idle;
		StartCoroutine(FSM());
	}

	/// <summary>
	/// Clearing fsmActive ends the FSM loop after its current state pass. The pooled hit effect is
	/// returned and every sound on this transform is stopped.
	/// </summary>
	public void StopFSM()
	{
		if (bloodHitSpawned == true)
		{
			if (bloodHitFX != null)
			{
				PathologicalGames.PoolManager.Pools["Particles"].Despawn(bloodHitFX);
			}
				bloodHitSpawned = false;
		}

		fsmActive = false;
		DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(this.transform);
	}

	public void Dead(){ StopFSM (); }

	/// <summary>
	/// The death event is broadcast to every listener, so it is filtered by instance ID. The isDead
	/// check makes a repeated event do nothing.
	/// </summary>
	public void CrewDead (CrewDeadEvent _event)
	{
		if (isDead == false && _event.ID == gameObject.GetInstanceID())
		{
			gameObject.tag = "crewNotSelectable";
			isDead = true;

            gunfireFX[crewMember.crewRanking.rankingData[0].currentRank].gameObject.SetActive(false);

            // A crew that dies on the way releases the building's incoming flag and shows a
            // no-crew icon on it, except on the lander.
            if (currentState == CrewStates.MoveToBuilding && targetBuilding != null) { 
				targetBuilding.crewIncoming = false; 

				if (targetBuilding.isLander == false) {
					UIManager.Instance.SetInfoIcon (targetBuilding, UIBuildingInfoIcons.CurrentStatus.noCrew, 0f);
				}
			}

			StopFSM();
		}
	}

	/// <summary>
	/// The cleanup below reads currentState as the state being left, so it must run before
	/// currentState is overwritten.
	/// </summary>
	public void ChangeState(CrewStates _state)
	{
		if (isStunned)
		{
			return;
		}

		isMoving = false;

		// Any exception from the monolith access, such as no monolith being assigned, is swallowed
		// here so the transition still goes ahead.
		try {
		if ((monolith != null && _state != CrewStates.MoveToMonolith) || _state != CrewStates.AnalyzeMonolith) {
            monolith.isAnalyzing = false;
        }

		}
		catch
		{}

        // Leaving MoveToBuilding releases the building and decides whether the crew counts as
        // available again. For example, a crew that left an ordinary building is announced; one
        // that left a hub or lander is announced only when target is null; with no start building,
        // it is announced only when the destination was ordinary.
        if (currentState == CrewStates.MoveToBuilding) {
            lastTargetBuilding.crewIncoming = false;

            if (lastTargetBuilding.isLander == false) {
                UIManager.Instance.SetInfoIcon(lastTargetBuilding, UIBuildingInfoIcons.CurrentStatus.noCrew, 0f);
            }

            if (lastStartBuilding != null) {
                if (lastStartBuilding.isHub == false && lastStartBuilding.isLander == false) {
                    EventManager.instance.Raise(new CrewAvailableEvent(1));
                }
				else if(target == null)
				{
					EventManager.instance.Raise(new CrewAvailableEvent(1));
				}
            }
            else if (lastTargetBuilding.isHub == false && lastTargetBuilding.isLander == false) {
                EventManager.instance.Raise(new CrewAvailableEvent(1));
            }
        }

        // Entering MoveToBuilding dereferences targetBuilding without a null check, so callers
        // must set it before this call.
        if (_state == CrewStates.MoveToBuilding) {
			if (startBuilding != null) { 
                //If crew leaves a hub or lander for another building, it is in action
                if (startBuilding.isHub == true || startBuilding.isLander == true){ 
					if (targetBuilding.isHub == false && targetBuilding.isLander == false) { 
						EventManager.instance.Raise (new CrewInActionEvent (1));
					} 
				} 
			} 
			else {
                //If start building is null, entering from monolith fence activation, all subsequent crew leaving Mk1 direct working are then InAction
                if (targetBuilding.isHub == false && targetBuilding.isLander == false) {
					EventManager.instance.Raise(new CrewInActionEvent(1));
				}
			}
		} 

        bool overridePlaySound = false;

		//Limit Analysis Audio to one play if necessary
        if (currentState == CrewStates.AnalyzeMonolith) {
            EventManager.instance.Raise(new CrewAvailableEvent(1));

            if (monolith.analyzeTime <= 0) {
                PlayAudioAnalysisComplete();
                overridePlaySound = true;
            }
            else {
                monolith.PauseAnalyzing();
            }
        }
        

        // The new state is stored even when the FSM is stopped, but the effects and animation
        // below are then skipped.
        currentState = _state;

        if (fsmActive == false)
			return;

        // The muzzle effect for the current rank is turned off on every transition; only the
        // Attack case turns it on again.
        gunfireFX[crewMember.crewRanking.rankingData[0].currentRank].gameObject.SetActive(false);

		if (bloodHitSpawned == true)
		{
			if (bloodHitFX != null)
			{
				PathologicalGames.PoolManager.Pools["Particles"].Despawn(bloodHitFX);
			}
			bloodHitSpawned = false;
		}

		// Each case sets the selection tag (crew or crewNotSelectable) and an animator trigger.
		// Move orders also play the Roger voice.
		switch (_state)
		{
			case CrewMemberFSM.CrewStates.Idle:
				gameObject.tag = "crew";
				animator.SetTrigger("Idle");
				break;
			case CrewMemberFSM.CrewStates.FollowEnemy:
				followEnemyMode = true;
				// Seeding with the crew's own position makes FollowEnemy see a large change on its
				// first pass and send a move order, unless the target is already within about 0.71
				// units.
				lastRecordedTargetPosition = transform.position;
				gameObject.tag = "crew";
				animator.SetTrigger("Run");

                // The voice is skipped after a completed analysis. For an automatic chase started
                // by Attack, the flag is restored instead, so the next player order speaks again.
                if(overridePlaySound == false)
                {
                    if(playConfirmationAudio == true)
                    {
                        PlayAudioRoger();
                    }
                    else
                    {
                        playConfirmationAudio = true;
                    }
                }
				break;
			case CrewMemberFSM.CrewStates.Attack:
				EventManager.instance.Raise(new OnAttackEnemyEvent());
				gameObject.tag = "crew";
				animator.SetTrigger("Shoot");
                gunfireFX[crewMember.crewRanking.rankingData[0].currentRank].gameObject.SetActive(true);
				break;
			case CrewMemberFSM.CrewStates.AnalyzeMonolith:
				followEnemyMode = false;
				gameObject.tag = "crew";
				animator.SetTrigger("Work");
				break;
			case CrewMemberFSM.CrewStates.MoveToBuilding:
				lastTargetBuilding = targetBuilding;
				lastStartBuilding = startBuilding;
				followEnemyMode = false;

				//If coming from bunker, preserve crewnotselectable tag so the player is unable to select and move the crew around
				if (comingFromBunker == false)
				{
					gameObject.tag = "crew";
				}

				animator.SetTrigger("Run");

				if(overridePlaySound == false)
				{
					PlayAudioRoger();
				}
				break;
			case CrewMemberFSM.CrewStates.MoveToMonolith:
				followEnemyMode = false;
				gameObject.tag = "crew";
				animator.SetTrigger("Run");

				if(overridePlaySound == false)
				{
					PlayAudioRoger();
				}
				break;
            case CrewMemberFSM.CrewStates.MoveToMonolithFence:
                followEnemyMode = false;
                gameObject.tag = "crewNotSelectable";
                animator.SetTrigger("Run");

                if(overridePlaySound == false)
                {
                    PlayAudioRoger();
                }
                break;
			case CrewMemberFSM.CrewStates.InstallMonolith:
				followEnemyMode = false;
				gameObject.tag = "crewNotSelectable";
				animator.SetTrigger("Work");
			break;
			case CrewMemberFSM.CrewStates.MoveToPosition:
				followEnemyMode = false;
				gameObject.tag = "crew";
				animator.SetTrigger("Run");

				if(overridePlaySound == false)
				{
					PlayAudioRoger();
				}
				break;
			// Bunker runs get no Roger line; the tag stays unselectable until the crew reaches the
			// hub or lander.
			case CrewMemberFSM.CrewStates.MoveToBunker:
				followEnemyMode = false;
                gameObject.tag = "crewNotSelectable"; //Tag sets to crewnotselectable and stays like that until arrived at hub/lander with the Explosives
                animator.SetTrigger("Run");
				break;
			case CrewMemberFSM.CrewStates.PlaceExplosives:
				followEnemyMode = false;
				gameObject.tag = "crewNotSelectable";
				animator.SetTrigger("Work");
				break;
			// No trigger is set here; the Stunned coroutine plays FlyBack itself.
			case CrewMemberFSM.CrewStates.Stunned:
				followEnemyMode = false;
                gameObject.tag = "crewNotSelectable";
				break;
		}
	}

	/// <summary>
	/// Non-positional voice line chosen by the crew member's gender.
	/// </summary>
	void PlayAudioRoger()
	{
		if (crewMember.female == true)
		{
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Roger_1_Female");
		}
		else
		{
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Roger_1_Male");
		}
	}

	void PlayAudioAnalysisComplete()
	{
        if(monolithLost == true) {
            return;
        }

		if (crewMember.female == true) {
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("Analysis_Complete_1_Female");
		} else {
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("Analysis_Complete_1_Male");
		}
	}

	/// <summary>
	/// StartCoroutine with a string looks up the state method by name, and the loop waits for it to
	/// finish. A state change made during a pass is acted on when the next pass starts, and timed
	/// states such as Stunned hold the loop for their whole wait.
	/// </summary>
	IEnumerator FSM() { while (fsmActive) { yield return StartCoroutine(states[(int)currentState]); } }

	IEnumerator Idle()
	{
		// A new target is searched for only when the current one is missing, inactive or tagged
		// deactive. Finding one switches straight to Attack.
		if (target == null || !target.gameObject.activeSelf == true || target.gameObject.tag == "deactive")
		{
            targetGameObject = crewTargetSearch.ReturnNearestTarget ();

            if (targetGameObject != null) {
                target = targetGameObject.transform;
                ChangeState(CrewStates.Attack);
            }
		}
		yield return null;
	}

	IEnumerator FollowEnemy()
	{
		// A lost target ends the chase: followEnemyMode is cleared, the unit stops, and the crew
		// returns to Idle.
		if (!target || !target.gameObject.activeSelf == true || target.gameObject.tag == "deactive")
		{
			followEnemyMode = false;
            target = null;
            IUnitFacade unit = this.GetUnitFacade(true);
            unit.Stop();
            ChangeState(CrewStates.Idle);
		}

		bool updateMoveOrder = true;

		try
		{
			Vector3 dist = lastRecordedTargetPosition - target.position;
			updateMoveOrder = dist.sqrMagnitude > minimalMoveDiff;

            // On the first pass after leaving a lander, the crew moves to a point pushed out from
            // the lander (checkPositionToLander) and waitForMove is set. Later passes take the
            // branch below whenever the target moves.
            if(startBuilding != null && startBuilding.isLander == true && waitForMove == false)
            {
                IUnitFacade unit = this.GetUnitFacade(true);
                lastRecordedTargetPosition = target.position;
                Vector3 moveToPosition = checkPositionToLander(target.position);
                waitForMove = true;
                landerOutsidePos = moveToPosition;
                unit.MoveTo(moveToPosition);

                if (animator.GetBool("Run") == false)
                {
                    animator.SetTrigger("Run");
                }
            }

            else if (updateMoveOrder == true)
            {
                IUnitFacade unit = this.GetUnitFacade(true);

                lastRecordedTargetPosition = target.position;
                Vector3 targetCenterPos = target.position;
                landerOutsidePos = targetCenterPos;

                // Targets on the Enemy layer drop the lander exit point, so arrival is then
                // measured to the target itself.
                if (target.gameObject.layer == LayerMask.NameToLayer("Enemy"))
                {
                    waitForMove = false;
                }

                unit.MoveTo(targetCenterPos);

                if (animator.GetBool("Run") == false)
                {
                    animator.SetTrigger("Run");
                }
            }

            float targetDistance;
            float fAttackRange;

            // Chasing stops one unit inside the attack range, while Attack resumes the chase only
            // beyond the full range. With a range of 10, the crew stops at under 9 and chases
            // again past 10, which keeps it from switching back and forth.
            if(waitForMove == false)
            {
                fAttackRange = _attackRange -1;
                targetDistance = Vector3.Distance(transform.position, target.position);
            }
            else
            {
                fAttackRange = 1;
                targetDistance = Vector3.Distance(transform.position, landerOutsidePos);
            }

            // Within range: clear the lander wait, halt the unit and start shooting.
            if (targetDistance < fAttackRange)
            {
                IUnitFacade unit = this.GetUnitFacade(true);

                waitForMove = false;

                unit.Stop();
                ChangeState(CrewStates.Attack);
            }
        }
		catch
		{
			followEnemyMode = false;
            target = null;
            IUnitFacade unit = this.GetUnitFacade(true);
            unit.Stop();
            ChangeState(CrewStates.Idle);
		}

		yield return null;
	}

	IEnumerator Attack()
	{
		if (!target || !target.gameObject.activeSelf == true || target.gameObject.tag == "deactive")
		{
			target = null;
			ChangeState(CrewStates.Idle);
		}

		try
		{
			// Zeroing the x and z components keeps the turn to the vertical axis, and the Slerp
			// eases toward it at 4 times deltaTime per frame.
			float turnSpeed = 4f;
			Quaternion look = Quaternion.LookRotation(target.position - transform.position);
			look.x = 0.0f;
			look.z = 0.0f;
			transform.localRotation = Quaternion.Slerp(transform.localRotation, look, Time.deltaTime * turnSpeed);
		    
            float dist = Vector3.Distance(transform.position, target.gameObject.transform.position);
            
            // Beyond range, the crew either chases (followEnemyMode) or drops the target. The fire
            // check below still runs in this same pass.
            if (dist > _attackRange)
			{
				if (followEnemyMode == true)
				{
					crewIKHandling.ikActive = false;
                    playConfirmationAudio = false;
					ChangeState(CrewStates.FollowEnemy);
				}
				else
				{
					target = null;
					crewIKHandling.ikActive = false;
					ChangeState(CrewStates.Idle);
				}
			}

			// With a fire rate of 0.5, a shot goes out once more than 0.5 s have passed since
			// nextFire. The hit is sent as an event carrying strength, the target's instance ID,
			// this transform and the crew's ranking.
			if (Time.time > nextFire + _fireRate)
			{
				nextFire = Time.time;

                EventManager.instance.Raise(new HitEvent(_fireStrength, 0f, target.gameObject.GetInstanceID(), this.transform, HitEvent.SenderID.none, crewMember.crewRanking));

				crewIKHandling.lookObj = target.gameObject.transform;
				crewIKHandling.ikActive = true;

				// One hit effect is spawned per engagement, at the target's child named Head (the
				// last one found), or at the target root if there is none. Later shots only move
				// it. Targets tagged crasher get no effect.
				if (bloodHitSpawned == false && targetGameObject.tag != "crasher")
				{
					Transform prefab = PathologicalGames.PoolManager.Pools["Particles"].prefabs["BulletHit"];
					Transform[] t = target.gameObject.GetComponentsInChildren<Transform>();
					enemyHeadPosition = target.transform;

					foreach (Transform child in t)
					{
						if (child.name == "Head")
						{
							enemyHeadPosition = child;
						}
					}

					bloodHitFX = PathologicalGames.PoolManager.Pools["Particles"].Spawn(prefab, enemyHeadPosition.position, Quaternion.identity);
					bloodHitSpawned = true;
				}
				else if (targetGameObject.tag != "crasher")
				{
					bloodHitFX.position = enemyHeadPosition.position;
				}

				// Beyond 2 units the crew fires with sound and muzzle effect. Closer in, it
				// switches to melee once, turning off IK and the gun effect, unless the Melee
				// animation is already playing.
				if (dist > 2f)
				{
					DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("CrewFire", transform);
                    gunfireFX[crewMember.crewRanking.rankingData[0].currentRank].Play();
                    animator.SetTrigger("Shoot");
                }
				else
				{
					if (animator.GetCurrentAnimatorStateInfo(0).IsName("Melee") == false)
					{
						crewIKHandling.ikActive = false;
						gunfireFX[crewMember.crewRanking.rankingData[0].currentRank].Stop();
						animator.SetTrigger("Melee");
					}
				}
			}
		}
		catch
		{
            target = null;            
            crewIKHandling.ikActive = false;
			ChangeState(CrewStates.Idle);
		}

		yield return null;
	}

	IEnumerator AnalyzeMonolith()
	{
		// Runs every pass: it keeps the monolith marked as being analysed and turns the crew
		// toward targetGameObject. If the monolith object is gone or inactive, the crew is sent
		// back to the lander through CrewDistributionSystem.
		if (monolith != null)
		{
			monolith.isAnalyzing = true;
			transform.rotation = Quaternion.Slerp(transform.rotation, targetGameObject.transform.rotation, Time.deltaTime * 2f);

            if (monolith.monolithGo == null || monolith.monolithGo.activeSelf == false)
            {
                CrewDistributionSystem.Selection _from = new CrewDistributionSystem.Selection(gameObject.transform, true, false, false, false, null);
                CrewDistributionSystem.Target _target = new CrewDistributionSystem.Target(false, false, true, false, false, BuildManager.Instance.landerBuildingInfo.building, BuildManager.Instance.landerBuildingInfo.building.prop.centerObject.transform.position, BuildManager.Instance.landerBuildingInfo.go);
                CrewDistributionSystem.Instance.SendCrewAutomatic(_from, _target);
            }
        }
		            
        yield return null;
	}

	IEnumerator MoveToBuilding()
	{
		// Issues MoveTo once, then checks each pass that the target still exists and the building
		// still has health. Handle reports the arrival.
		if (!isMoving)
		{
            IUnitFacade unit = this.GetUnitFacade(true);
			unit.MoveTo(targetPosition);
			isMoving = true;
		}

		//If building has been destroyed while crew is walking towards it, stop crew
		if (!target || targetBuilding.GetFloat ("_Health") <= 0)
		{
            IUnitFacade unit = this.GetUnitFacade(true);
            ChangeState(CrewStates.Idle);
            unit.Stop();
        }

		yield return null;
	}

	IEnumerator MoveToMonolith()
	{
        // Same single move order as MoveToBuilding. On top of that, it re-checks the monolith each
        // pass and sends the crew to the lander if the monolith has gone.
        if (!isMoving)
        {
            IUnitFacade unit = this.GetUnitFacade(true);
            unit.MoveTo(targetPosition);
            isMoving = true;

            if (monolith != null) { monolith.isAnalyzing = true; }
        }

        if (monolith != null)
        {
            if (monolith.monolithGo == null || monolith.monolithGo.activeSelf == false)
            {
                CrewDistributionSystem.Selection _from = new CrewDistributionSystem.Selection(gameObject.transform, true, false, false, false, null);
                CrewDistributionSystem.Target _target = new CrewDistributionSystem.Target(false, false, true, false, false, BuildManager.Instance.landerBuildingInfo.building, BuildManager.Instance.landerBuildingInfo.building.prop.centerObject.transform.position, BuildManager.Instance.landerBuildingInfo.go);
                CrewDistributionSystem.Instance.SendCrewAutomatic(_from, _target);
            }
        }
        yield return null;
    }

	IEnumerator MoveToPosition()
	{
		// The destination goes through checkPositionToLander, so a point picked right next to the
		// lander is pushed outward.
		if (!isMoving)
        {            
            IUnitFacade unit = this.GetUnitFacade(true);

            Vector3 finalTargetPosition = checkPositionToLander(targetPosition);

            unit.MoveTo (finalTargetPosition);
			isMoving = true;
		}

		yield return null;
	}

	/// <summary>
	/// Arrival is handled in Handle, which switches to PlaceExplosives.
	/// </summary>
	IEnumerator MoveToBunker()
	{
		if (!isMoving)
		{
            IUnitFacade unit = this.GetUnitFacade(true);
            unit.MoveTo(targetPosition);
			isMoving = true;
		}
		yield return null;
	}

	IEnumerator PlaceExplosives()
	{
		// The FSM loop waits through this 5 second delay, so a state change made meanwhile is only
		// acted on after the send below. The crew is marked as returning from the bunker, sent to
		// the lander, and the explosion wave point is raised.
		yield return new WaitForSeconds (5f);
		comingFromBunker = true;
		CrewDistributionSystem.Selection _from = new CrewDistributionSystem.Selection(gameObject.transform, true, false, false, false, null);
		CrewDistributionSystem.Target _target = new CrewDistributionSystem.Target(false, false, true, false, false, BuildManager.Instance.landerBuildingInfo.building, BuildManager.Instance.landerBuildingInfo.building.prop.centerObject.transform.position, BuildManager.Instance.landerBuildingInfo.go);
		CrewDistributionSystem.Instance.SendCrewAutomatic(_from, _target);
		EventManager.instance.Raise(new OnWaveEventPoint("DoExplosion"));

        yield return null;
	}

	/// <summary>
	/// Arrival raises InstallMonolithEvent in Handle and switches to InstallMonolith.
	/// </summary>
	IEnumerator MoveToMonolithFence()
	{
		if (!isMoving)
		{
            IUnitFacade unit = this.GetUnitFacade(true);
            unit.MoveTo(targetPosition);
			isMoving = true;
		}
		yield return null;
	}

	/// <summary>
	/// No work of its own; the crew holds this state until another ChangeState call.
	/// </summary>
	IEnumerator InstallMonolith()
	{
		yield return null;
	}

	/// <summary>
	/// Special crew members ignore stuns. Others take _strength damage (25 by default) and then
	/// enter Stunned.
	/// </summary>
	public void Stun(float _strength = 25f)
	{
		if (crewMember.isSpecial)
		{
			return;
		}

        crewHit.Hit(_strength, 0f, null, HitEvent.SenderID.none);
        ChangeState(CrewStates.Stunned);
	}

	IEnumerator Stunned()
	{
		// A random delay of up to 0.3 s staggers the reaction when several crew members are
		// stunned at once.
		yield return new WaitForSeconds (Random.Range(0f, 0.3f));

        IUnitFacade _unit = this.GetUnitFacade(true);
        _unit.Stop();

		// Knocks the crew 2 units backward over 0.5 s with a tween, then keeps it locked for 6 s
		// before it returns to Idle.
		Vector3 _point = transform.position - transform.forward*2f;
		transform.DOMove (_point, 0.5f);
		animator.SetTrigger ("FlyBack");

		isStunned = true;

		yield return new WaitForSeconds (6f);

		isStunned = false;

		ChangeState(CrewStates.Idle);
	}

	/// <summary>
	/// Only applies when the crew started in the lander and the point is within 5 units of the
	/// lander centre; the point is then pushed 4 units farther out, at its own height. For example,
	/// with the centre at (0,0,0), (3,0,0) becomes (7,0,0). A point exactly at the centre has a
	/// zero direction and stays put.
	/// </summary>
	Vector3 checkPositionToLander(Vector3 _targetPos)
	{
        if (BuildManager.Instance.landerBuildingInfo.building == null) { return _targetPos; }

        float distToLander = Vector3.Distance (_targetPos, BuildManager.Instance.landerBuildingInfo.building.prop.centerObject.transform.position);

		if (startBuilding != null && distToLander < 5f && startBuilding.isLander == true) {
			Vector3 dir = (_targetPos - BuildManager.Instance.landerBuildingInfo.building.prop.centerObject.transform.position).normalized;


			Vector3 newTargetPos = _targetPos + dir*4;
			newTargetPos = new Vector3 (newTargetPos.x, _targetPos.y, newTargetPos.z);
			return newTargetPos;

		} else {
			return _targetPos;
		}
	}

    public void Handle(UnitNavigationEventMessage message)
    {
        // The bus delivers every unit's navigation messages, so only this crew's own are handled.
        if (message.entity != gameObject)
            return;

        var eventCode = message.eventCode;
        switch (eventCode)
        {
            case UnitNavigationEventMessage.Event.DestinationReached:
                    switch (currentState)
                    {
                        case CrewStates.MoveToBuilding:
                            targetBuilding.crewIncoming = false;

                            // A hub that would go over _CrewMax redirects the crew to the lander.
                            // With a maximum of 4, a hub holding 4 sends the crew on, while one
                            // holding 3 takes it in and reaches 4.
                            if (targetBuilding.isHub == true)
                            {
                                //When hub almost filled up, then filled up and crew has to find new building.
                                if (targetBuilding.currentCrewCount + 1 > targetBuilding.GetFloat("_CrewMax"))
                                {
                                    target = BuildManager.Instance.landerBuildingInfo.go.transform;
                                    targetBuilding = BuildManager.Instance.landerBuildingInfo.building;
                                    targetPosition = BuildManager.Instance.landerBuildingInfo.building.prop.centerObject.transform.position;
                                    ChangeState(CrewStates.MoveToBuilding);
                                }
                                //When hub not filled, update crew count and despawn crew
                                else
                                {
                                    targetBuilding.currentCrewCount++;
                                    targetBuilding.Setup();
                                    // Despawning triggers OnDespawned, which stops the FSM.
                                    PoolManager.Pools["CrewMembers"].Despawn(transform);

                                    if (startBuilding != null && startBuilding.isHub == false && startBuilding.isLander == false)
                                    {
                                        Debug.Log("crew available + 1");
                                        EventManager.instance.Raise(new CrewAvailableEvent(1));
                                    }
                                }
                            }
                            else if (targetBuilding.isLander == true)
                            {
                                // Crew returning from the bunker are despawned without being added
                                // to the lander's count or ranking.
                                if (comingFromBunker == false) {
                                    targetBuilding.currentCrewCount++;
                                    targetBuilding.Setup();
                                }

                                PoolManager.Pools["CrewMembers"].Despawn(transform);

                                if (targetBuilding.rankingSystem != null && comingFromBunker == false)
                                {
                                    targetBuilding.rankingSystem.AddRankingDataToBuilding(crewMember.crewRanking.rankingData[0], crewHit.crew.GetFloat("_Health"), crewHit.crew.GetFloat("_MaxHealth"));

                                }
                                //When destination building is lander, free up crew so they can advance to the next building in the row
                                if (startBuilding != null)
                                {
                                    if (startBuilding.isHub == false && startBuilding.isLander == false)
                                    {
                                        EventManager.instance.Raise(new CrewAvailableEvent(1));
                                    }
                                }
                                else
                                {
                                    //If the crew is part of the main build process, having working with the explosives
                                    //This block is for free up the needed DataID Building when arriving back at ship
                                    if (comingFromBunker == true)
                                    {
                                        comingFromBunker = false;
                                    }
                                }
                            }
                            else if (targetBuilding.isSelling == true)
                            {
                                IUnitFacade unit = this.GetUnitFacade(true);
                                ChangeState(CrewStates.Idle);
                                unit.Stop();
                            }
                            else
                            {
                                // The crew joins an ordinary building: its ranking and health are
                                // handed over, the count is raised, the unit is despawned, and the
                                // arrival is announced with the building's first data ID.
                                if (targetBuilding.rankingSystem != null)
                                {
                                    targetBuilding.rankingSystem.AddRankingDataToBuilding(crewMember.crewRanking.rankingData[0], crewHit.crew.GetFloat("_Health"), crewHit.crew.GetFloat("_MaxHealth"));
                                }

                                targetBuilding.currentCrewCount++;
                                targetBuilding.Setup();
                                PoolManager.Pools["CrewMembers"].Despawn(transform);

                                EventManager.instance.Raise(new CrewArrivedAtBuildingEvent(targetBuilding.dataID[0]));
                            }

                            break;
                        case CrewStates.MoveToPosition:
                            ChangeState(CrewStates.Idle);
                            break;
						case CrewStates.MoveToMonolith:
							EventManager.instance.Raise(new AnalyzeMonolithEvent(this));
                            EventManager.instance.Raise(new CrewInActionEvent(1));
                            ChangeState(CrewStates.AnalyzeMonolith);
							break;
                        case CrewStates.MoveToBunker:
                            ChangeState(CrewStates.PlaceExplosives);
                            break;
                        case CrewStates.MoveToMonolithFence:
                            EventManager.instance.Raise(new InstallMonolithEvent(gameObject.GetInstanceID()));
                            ChangeState(CrewStates.InstallMonolith);
                            break;
                    }
                break;
            // In each failure case, Idle is set before Stop so ChangeState's cleanup for the state
            // being left runs first.
            case UnitNavigationEventMessage.Event.StoppedDestinationBlocked:
                Debug.Log("Crew stopped, destination is blocked");
                IUnitFacade unit1 = this.GetUnitFacade(true);
                ChangeState(CrewStates.Idle);
                unit1.Stop();
                break;
            case UnitNavigationEventMessage.Event.Stuck:
                Debug.Log("Crew is stucked");
                IUnitFacade unit2 = this.GetUnitFacade(true);
                ChangeState(CrewStates.Idle);
                unit2.Stop();
                break;
            case UnitNavigationEventMessage.Event.StoppedNoRouteExists:
                Debug.LogError("Theres no route");
                IUnitFacade unit3 = this.GetUnitFacade(true);
                ChangeState(CrewStates.Idle);
                unit3.Stop();
                break;
        }
    }

    /// <summary>
    /// When an upgrade replaces the building the crew is heading for, the target is swapped and
    /// isMoving is cleared so MoveToBuilding sends a fresh move order on its next pass.
    /// </summary>
    void SetNewTargetEvent(UpgradeBuildingDoneEvent _event)
    {
        if (currentState == CrewStates.MoveToBuilding)
        {
            if (target == _event.oldBuilding)
            {
                target = _event.newBuilding;

                isMoving = false;
            }
        }
        
    }

    /// <summary>
    /// Always returns false.
    /// </summary>
    bool CheckIfArrived()
	{
		return false;
	}

    /// <summary>
    /// Marks the monolith as lost so PlayAudioAnalysisComplete stays silent from then on.
    /// </summary>
    void MonolithLost(MonolithLostEvent _event) {
        monolithLost = true;
    }
}
