/*
 * Runs an enemy's behaviour as a coroutine loop that, once per frame, starts the coroutine named
 * after the current state: Idle, MoveToWaypoint or Attack. Attack measures the distance to the
 * target collider. In range, it stops the crowd, plays the attack animation and fires a weapon or
 * raises an external event. Out of range it walks on, and if the target is gone, busy or
 * unreachable it resets the target and heads to the waypoint. ChangeState applies the look and
 * movement for each state. Freeze pauses the loop for a while and restarts it in the state it
 * left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CI.TaskParallel;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace AgentBehaviour
{
    public class AgentFSM : MonoBehaviour
    {
        public Agent agent;
        public AgentTargetSearch agentTargetSearch;
        public AgentPath agentPath;
        public AgentCrowd agentCrowd;
        public AgentGravity agentGravity;
        public AgentAnimations agentAnimations;

        public bool externalAttack = false;
        public GameObject geoOccluded;
        public bool disableGravityOnAttack = false;

        [Header("WEAPONS")]
        public IWeaponZombies[] iWeaponZombies;
        public WeaponTypesZombies.weaponTypes[] weaponType;
        public bool useSecondaryAttack = false;

        /// <summary>
        /// Names must match the coroutine methods, because Init fills the states map from these
        /// names in declaration order (Idle 0, MoveToWaypoint 1, Attack 2) and FSM starts them by
        /// string.
        /// </summary>
        public enum AgentStates { Idle, MoveToWaypoint, Attack }

        public AgentStates currentState = AgentStates.Idle;

        [Serializable]
        public class ExternalAttackEvent : UnityEvent<float, float, int, Transform>
        {
        }

        /// <summary>
        /// Raised instead of a weapon shot when externalAttack is set. It carries strength, fire
        /// rate, the target's instance ID and this transform.
        /// </summary>
        public ExternalAttackEvent externalAttackEvent = new ExternalAttackEvent();

        private Renderer render;

        public bool fsmActive = false;

        private float nextIdle = 0;
        /// <summary>
        /// Squared distance to the target from the previous Attack step, used to tell when the
        /// agent has stopped closing in.
        /// </summary>
        private float lastDistance;

        /// <summary>
        /// Time of the last growl or attack sound. The next sound needs a fresh random gap of 3 to
        /// 10 seconds.
        /// </summary>
        private float lastZombieSound = 0;

        /// <summary>
        /// Handle to the outer FSM loop, kept so StopFSM and StartFSM can stop it.
        /// </summary>
        private Coroutine fsmCoroutine;
        private Coroutine subroutine;

        //Attack Info
        //Default Range for Attacking (This can be per weapon!)
        public float attackRange = 0;

        //Default Range for Stopping to attack
        public float stopRange = 0;

        public float fireRate = 0;

        public float fireStrength = 0;
        /// <summary>
        /// True from the start of Freeze until its timer ends.
        /// </summary>
        public bool isFreezed = false;

        private void OnSpawned()
        {
            Init();
        }

        private void Init()
        {

            iWeaponZombies = new IWeaponZombies[weaponType.Length];

            // Slot 0 is the primary weapon and slot 1 the secondary weapon used inside stop range.
            iWeaponZombies = WeaponTypesZombies.GetWeaponType(weaponType, gameObject, weaponType.Length);

            // Clears any target left from a previous spawn, so Attack falls through to the
            // waypoint branch until a new target is set.
            agentCrowd.targetInfo = new AgentCrowd.TargetInformation();

            attackRange = agent.GetFloat("_AttackRange");

            stopRange = agent.GetFloat("_StopRange");

            fireRate = agent.GetFloat("_FireRate");

            fireStrength = agent.GetFloat("_FireStrength");

            // The map survives respawns, so it is filled only once.
            if (states.Count <= 0)
            {
                string[] _statesStr = Enum.GetNames(typeof(AgentStates));

                for (int i = 0; i < _statesStr.Length; i++)
                {
                    states.Add(i, _statesStr[i]);
                }
            }

            // Removes the attack outline that ChangeState adds.
            agent.mesh.material.SetFloat("_Outline", 0);

            fsmActive = true;

            currentState = AgentStates.Idle;

            // Every spawn restarts the loop in Idle.
            fsmCoroutine = StartCoroutine(FSM());
        }

        /// <summary>
        /// Stops the outer loop and hides the occlusion object; a running state step is not stopped
        /// here.
        /// </summary>
        public void StopFSM()
        {
            if (fsmCoroutine != null)
            {
                StopCoroutine(fsmCoroutine);
            }

            fsmActive = false;

            if (geoOccluded != null)
                geoOccluded.SetActive(false);
        }

        /// <summary>
        /// Always restarts from Idle. Coroutines cannot start on an inactive object, so an inactive
        /// one only gets its flags set.
        /// </summary>
        public void StartFSM()
        {
            if (fsmCoroutine != null)
                StopCoroutine(fsmCoroutine);

            fsmActive = true;

            currentState = AgentStates.Idle;

            if (gameObject.activeSelf)
                fsmCoroutine = StartCoroutine(FSM());
        }

        /// <summary>
        /// Each state yields once, so the loop advances one state step per frame while fsmActive
        /// holds.
        /// </summary>
        private IEnumerator FSM()
        {
            while (fsmActive)
            {
                yield return StartCoroutine(states[(int)currentState]);
            }
        }

        /// <summary>
        /// Throttled to one pass every 0.2 s. Idle never changes state by itself.
        /// </summary>
        private IEnumerator Idle()
        {
            if (Time.time > nextIdle)
            {
                nextIdle = Time.time + 0.2f;

                // A current waypoint above 0 means the agent has a path, so the move order is sent
                // again.
                if (agentPath != null && agentPath.currentWaypoint > 0)
                {

                    agentPath.MoveToCurrentWaypoint();
                }

                // A new random gap is drawn on every check, and crasher-tagged agents stay silent.
                if (Time.time > lastZombieSound + UnityEngine.Random.Range(3f, 10f))
                {
                    if (gameObject.tag != "crasher")
                    {
                        lastZombieSound = Time.time;
                        MasterAudio.PlaySound3DAtTransformAndForget("ZombieGrowl", transform);
                    }
                }
            }

            yield return null;
        }

        /// <summary>
        /// Sends the agent to its waypoint and falls back to Idle on the next frame.
        /// </summary>
        private IEnumerator MoveToWaypoint()
        {
            agentPath.MoveToCurrentWaypoint();
            ChangeState(AgentStates.Idle);

            yield return null;
        }

        /// <summary>
        /// One attack decision per frame. Repairing or upgrading targets are not attacked, and a
        /// missing or disabled collider sends the agent back to its path.
        /// </summary>
        private IEnumerator Attack()
        {
            bool _targetIsRepairing = false;
            bool _targetIsUpgrading = false;
            if (agentCrowd.targetInfo.targetScript)
            {
                _targetIsRepairing = agentCrowd.targetInfo.targetScript.isRepairing;
                _targetIsUpgrading = agentCrowd.targetInfo.targetScript.isUpgrading;
            }
            // The distance here is full 3D from the agent's pivot to the collider centre, not the
            // planar measure the crowd uses.
            if (agentCrowd.targetInfo.targetCollider != null && agentCrowd.targetInfo.targetCollider.enabled)
            {
                var _targetVector = agentCrowd.targetInfo.targetCollider.bounds.center - transform.position;

                var _disSqr = _targetVector.sqrMagnitude;

                var _previousDistance = lastDistance;
                lastDistance = _disSqr;

                // Example: attackRange 2 and targetSize 2 give a limit of 3, squared 9. A squared
                // distance of 8 is in range.
                if (_disSqr <= (attackRange + (agentCrowd.targetInfo.targetSize / 2)) * (attackRange + (agentCrowd.targetInfo.targetSize / 2)) && !_targetIsRepairing && !_targetIsUpgrading)
                {
                    if (disableGravityOnAttack)
                        agentGravity.isEnabled = false;
                    //Start animation
                    agentAnimations.StartAttackAnimation();
                    // Halts crowd movement while attacking; ChangeState or the out-of-range branch
                    // calls Go again.
                    agentCrowd.Stop();

                    //Change layer to be ignored in crowd

                    gameObject.layer = LayerMask.NameToLayer("EnemyNoCollider");

                    //if in range of stopping, start using secondary attack.

                    var _stopRange = stopRange + (agentCrowd.targetInfo.targetSize / 2);
                    // The secondary weapon is used only inside the tighter stop radius, and only
                    // when useSecondaryAttack is on.
                    if (_disSqr < _stopRange * _stopRange && useSecondaryAttack)
                    {
                        if (!externalAttack)
                            iWeaponZombies[1].ShootTarget(agent, agentCrowd.targetInfo, transform);
                        else
                        {
                            // Without a Building script, the target ID is looked up from the
                            // component that matches the target's layer.
                            var _uID = 0;


                            if (agentCrowd.targetInfo.targetScript == null)
                            {
                                switch ((LayerMask.LayerToName(agentCrowd.targetInfo.targetGameObject.layer)))
                                {
                                    case "Monolith":
                                        _uID = agentCrowd.targetInfo.targetGameObject.GetComponent<Monolith>().instanceIDINT;
                                        break;

                                    case "Buildings":
                                        _uID = agentCrowd.targetInfo.targetGameObject.GetComponent<Building>().instanceIDINT;
                                        break;

                                    // In this branch any other layer is read as a crew member.
                                    default:
                                        _uID = agentCrowd.targetInfo.targetGameObject.GetComponent<CrewMember>().instanceIDINT;
                                        break;
                                }
                            }
                            else
                            {
                                _uID = agentCrowd.targetInfo.targetScript.instanceIDINT;
                            }

                            // The event is raised on every Attack step while in range, so
                            // listeners receive fireRate to pace the damage themselves.
                            externalAttackEvent.Invoke(fireStrength, fireRate, _uID, transform);
                        }
                    }
                    else
                    {
                        if (!externalAttack)
                            iWeaponZombies[0].ShootTarget(agent, agentCrowd.targetInfo, transform);
                        else
                        {
                            var _uID = 0;

                            if (agentCrowd.targetInfo.targetScript == null)
                            {
                                // In this branch a layer other than the three listed leaves _uID
                                // at 0.
                                switch ((LayerMask.LayerToName(agentCrowd.targetInfo.targetGameObject.layer)))
                                {
                                    case "Monolith":
                                        _uID = agentCrowd.targetInfo.targetGameObject.GetComponent<Monolith>().instanceIDINT;
                                        break;

                                    case "Unit":
                                        _uID = agentCrowd.targetInfo.targetGameObject.GetComponent<CrewMember>()
                .instanceIDINT;
                                        break;

                                    case "Buildings":
                                        _uID = agentCrowd.targetInfo.targetGameObject.GetComponent<Building>()
                                            .instanceIDINT;
                                        break;

                                }
                            }
                            else
                            {
                                _uID = agentCrowd.targetInfo.targetScript.instanceIDINT;
                            }

                            externalAttackEvent.Invoke(fireStrength, fireRate, _uID, transform);
                        }
                    }


                }
                else
                {
                    // A busy target is dropped at once, even if it is in range.
                    if (_targetIsRepairing || _targetIsUpgrading)
                    {
                        agentGravity.isEnabled = true;
                        agentTargetSearch.ResetTarget();
                        ChangeState(AgentStates.MoveToWaypoint);
                    }
                    else
                    {
                        agentGravity.isEnabled = true;
                        // The exact same squared distance as last step, with the crowd almost
                        // still, means the agent is stuck, so the target is given up.
                        if (_disSqr == _previousDistance && agentCrowd.velocityMagnitude <= 0.1f)
                        {
                            agentTargetSearch.ResetTarget();
                            ChangeState(AgentStates.MoveToWaypoint);
                        }
                        else if (_disSqr > (attackRange + (agentCrowd.targetInfo.targetSize / 2)) * (attackRange + (agentCrowd.targetInfo.targetSize / 2)))
                        {
                            // Resumes walking only when truly outside the attack radius.
                            agentAnimations
                                .StartWalkAnimation();

                            agentCrowd.Go();
                        }
                    }
                }
            }
            else
            {
                // Gravity turns back on only if the attack turned it off.
                if (disableGravityOnAttack)
                    agentGravity.isEnabled = true;

                agentTargetSearch.ResetTarget();
                ChangeState(AgentStates.MoveToWaypoint);
            }

            // Same growl timing as Idle, but with the attack sound.
            if (Time.time > lastZombieSound + UnityEngine.Random.Range(3f, 10f))
            {
                if (gameObject.tag != "crasher")
                {
                    lastZombieSound = Time.time;
                    MasterAudio.PlaySound3DAtTransformAndForget("ZombieAttack", transform);
                }
            }

            yield return null;
        }

        /// <summary>
        /// Pauses this agent for _time seconds. It stops the loop and crowd movement, applies a
        /// freeze-ray hit, tints the material, and afterwards restarts the loop in the state it was
        /// in.
        /// </summary>
        public IEnumerator Freeze(float _time, float _strength, float _shieldAttack)
        {
            var _lastState = currentState;
            isFreezed = true;

            StopFSM();

            agentCrowd.Freeze();
            agent.agentHit.Hit(_strength, _shieldAttack, null, HitEvent.SenderID.freezeray, null);

            // The animation is stopped after this short wait, giving the hit from the freeze ray
            // 0.2 s before the pose stops.
            yield return new WaitForSeconds(0.2f);

            agent.agentAnimations.StopAnimation();

            var seq = DOTween.Sequence();

            seq.Append(agent.agentHit.agentRenderer.material.DOFloat(1f, "_Freeze", 0.5f));

            // The fade in, hold and fade out add up to _time. Example: _time 4 gives 0.5 + 3 + 0.5
            // = 4 seconds.
            seq.AppendInterval(_time - 1);

            seq.Append(agent.agentHit.agentRenderer.material.DOFloat(0f, "_Freeze", 0.5f));

            seq.Play();

            // Counted from after the 0.2 s wait, so the agent thaws about _time + 0.2 seconds
            // after Freeze starts.
            yield return new WaitForSeconds(_time);

            // Restores the saved state directly rather than using StartFSM, which would reset to
            // Idle.
            currentState = _lastState;
            isFreezed = false;

            agentCrowd.Unfreeze();

            //If agent is not dead
            if (transform.tag != "deactive")
            {
                // A deactive-tagged agent is not restarted.
                fsmActive = true;

                fsmCoroutine = StartCoroutine(FSM());
            }
        }

        /// <summary>
        /// Maps each enum value to its coroutine name for FSM; filled once in Init.
        /// </summary>
        Dictionary<int, string> states = new Dictionary<int, string>();

        /// <summary>
        /// The state is stored and the outline cleared even while the FSM is off. The side effects
        /// below run only while it is active.
        /// </summary>
        public void ChangeState(AgentStates _state)
        {
            currentState = _state;
            agent.mesh.material.SetFloat("_Outline", 0);

            if (!fsmActive)
                return;

            switch (_state)
            {
                // In Attack the agent shows its occlusion object and an outline in the global
                // warning colour.
                case AgentStates.Attack:
                    if (geoOccluded != null)
                        geoOccluded.SetActive(true);

                    agent.mesh.material.SetFloat("_Outline", 0.05f);
                    agent.mesh.material.SetColor("_OutlineColor", UIManager.Instance.globalWarningColor);
                    break;
                // MoveToWaypoint and Idle reset the same things: occlusion hidden, Enemy layer,
                // crowd moving, walk animation and gravity on.
                case AgentStates.MoveToWaypoint:

                    if (geoOccluded != null)
                        geoOccluded.SetActive(false);

                    gameObject.layer = LayerMask.NameToLayer("Enemy");

                    agentCrowd.Go();

                    agentAnimations.StartWalkAnimation();

                    agentGravity.isEnabled = true;

                    break;
                case AgentStates.Idle:
                    if (geoOccluded != null)
                        geoOccluded.SetActive(false);

                    gameObject.layer = LayerMask.NameToLayer("Enemy");

                    agentCrowd.Go();

                    agentAnimations.StartWalkAnimation();

                    agentGravity.isEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// Stops the state loop and halts crowd flocking for a dead agent.
        /// </summary>
        public void Dead()
        {
            StopFSM();
            agentCrowd.Stop();
        }
    }
}
