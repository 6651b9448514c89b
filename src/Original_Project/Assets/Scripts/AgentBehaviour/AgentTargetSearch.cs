/*
 * Chooses attack targets for an enemy agent and hands them to its crowd movement and state
 * machine. UpdateLoop is called from outside and runs at most once per scanInterval. While the
 * current target is active it only checks whether a non-building target has drifted out of reach.
 * Without a target it first raycasts forward, then searches a sphere for tagged targets. A chosen
 * target is written to agentCrowd.targetInfo, with a size from the building's "_Size" or the
 * collider's x extent, and the FSM is switched to Attack. When a target is dropped the FSM returns
 * to MoveToWaypoint.
 */
namespace AgentBehaviour
{
    using System;
    using UnityEngine;

    [RequireComponent(typeof(AgentCrowd))]
    public class AgentTargetSearch : MonoBehaviour
    {
        public Agent agent;
        public AgentCrowd agentCrowd;
        public AgentFSM agentFSM;
        public float scanInterval;
        private float scanOffset;
        private float nextScan;
        public LayerMask targetMask;
        private Collider tmpTarget;
        private bool moveToWaypoint;
        private bool isAttacking;
        private bool isAttackingAttractor;
        private int lastTargetID;
        private float targetSearchRange;
        private float attackRange;

        /// <summary>
        /// Both ranges are cached once per spawn, so stat changes take effect only on the next
        /// spawn. The random offset of up to 3 s is also rolled per spawn.
        /// </summary>
        private void OnSpawned()
        {
            this.tmpTarget = null;
            this.isAttacking = false;
            this.moveToWaypoint = false;
            this.targetSearchRange = this.agent.GetOriginalFloat("_TargetSearchRange");
            this.attackRange = this.agent.GetFloat("_AttackRange");
            this.scanOffset = UnityEngine.Random.Range(0f, 3f);
        }

        /// <summary>
        /// Fills any reference left unset in the inspector from components on the same GameObject.
        /// </summary>
        private void Awake()
        {
            if (this.agentCrowd == null)
            {
                this.agentCrowd = base.GetComponent<AgentCrowd>();
            }
            if (this.agentFSM == null)
            {
                this.agentFSM = base.GetComponent<AgentFSM>();
            }
            if (this.agent == null)
            {
                this.agent = base.GetComponent<Agent>();
            }
        }

        /// <summary>
        /// Forces the target named by an AgentTargetChangeEvent when the ID matches this agent.
        /// While isAttackingAttractor is set, later events are ignored. The target's parent must
        /// carry a Building, because its "_Size" is read without a check.
        /// </summary>
        private void AssignNewTarget(AgentTargetChangeEvent _event)
        {
            if ((_event.id == this.agent.instanceIDINT) && !this.isAttackingAttractor)
            {
                this.isAttackingAttractor = true;
                Building targetBuilding = _event.target.transform.parent.GetComponent<Building>();
                float _size = targetBuilding.GetFloat("_Size");
                this.agentCrowd.targetInfo = new AgentCrowd.TargetInformation(_event.target.bounds.center, _event.target.gameObject, _event.target, _size, targetBuilding);
                this.tmpTarget = _event.target;
                this.moveToWaypoint = true;
                this.agentFSM.ChangeState(AgentFSM.AgentStates.Attack);
            }
        }

        public void UpdateLoop()
        {
            // The offset cancels after the first scan, so scans come about every scanInterval. For
            // example, with an interval of 0.3, a scan at t=10.0 with offset 1.2 sets nextScan to
            // 11.2, and the next scan needs t+1.2 > 11.5, i.e. t > 10.3.
            if (Time.time + this.scanOffset > (this.nextScan + this.scanInterval))
            {
                this.nextScan = Time.time + this.scanOffset;
                if ((this.tmpTarget != null) && this.tmpTarget.gameObject.activeSelf)
                {
                    bool hasTargetScript = false;
                    if (this.agentCrowd.targetInfo.targetScript != null)
                    {
                        hasTargetScript = true;
                    }
                    // Only targets without a Building script can be dropped for distance; building
                    // targets are kept while active.
                    if (this.moveToWaypoint && !hasTargetScript)
                    {
                        float sqrMagnitude = (this.tmpTarget.transform.position - base.transform.position).sqrMagnitude;
                        // The drop distance is 2*attackRange+1, compared squared. An attackRange
                        // of 2 gives 5 units, so a squared distance over 25 drops the target.
                        if (sqrMagnitude > (((this.attackRange + (1f * this.attackRange)) + 1f) * ((this.attackRange + (1f * this.attackRange)) + 1f)))
                        {
                            this.tmpTarget = null;
                            this.moveToWaypoint = false;
                            this.agentFSM.ChangeState(AgentFSM.AgentStates.MoveToWaypoint);
                        }
                    }
                }
                else
                {
                    RaycastHit hit;
                    Vector3 direction = base.transform.TransformDirection(Vector3.forward);
                    Vector3 position = this.agent.transform.position;
                    // The ray starts 0.2 above the agent's pivot and reaches attackRange+1
                    // straight ahead, against targetMask only.
                    if (Physics.Raycast(new Vector3(position.x, this.agent.transform.position.y + 0.2f, this.agent.transform.position.z), direction, out hit, this.attackRange + 1f, this.targetMask))
                    {
                        // A ray hit is taken only when tmpTarget is null. A deactivated but
                        // non-null target does not pass here and waits for the sphere search on a
                        // later miss.
                        if ((this.tmpTarget == null) && (hit.transform.parent != null))
                        {
                            Building hitBuilding = hit.transform.parent.GetComponent<Building>();
                            if (hitBuilding != null)
                            {
                                // Buildings report their footprint via "_Size"; other colliders
                                // use their bounds width on x.
                                float hitSize = hitBuilding.GetFloat("_Size");
                                this.agentCrowd.targetInfo = new AgentCrowd.TargetInformation(hit.collider.bounds.center, hit.transform.gameObject, hit.collider, hitSize, hitBuilding);
                                this.tmpTarget = hit.collider;
                                this.moveToWaypoint = true;
                                this.agentFSM.ChangeState(AgentFSM.AgentStates.Attack);
                            }
                            else
                            {
                                this.agentCrowd.targetInfo = new AgentCrowd.TargetInformation(hit.collider.bounds.center, hit.transform.gameObject, hit.collider, hit.collider.bounds.size.x, null);
                                this.tmpTarget = hit.collider;
                                this.moveToWaypoint = true;
                                this.agentFSM.ChangeState(AgentFSM.AgentStates.Attack);
                            }
                        }
                        else if ((this.tmpTarget == null) && (hit.transform.parent == null))
                        {
                            this.agentCrowd.targetInfo = new AgentCrowd.TargetInformation(hit.collider.bounds.center, hit.transform.gameObject, hit.collider, hit.collider.bounds.size.x, null);
                            this.tmpTarget = hit.collider;
                            this.moveToWaypoint = true;
                            this.agentFSM.ChangeState(AgentFSM.AgentStates.Attack);
                        }
                    }
                    else
                    {
                        // The sphere search runs only when the forward ray finds nothing.
                        Collider[] colliderArray = Physics.OverlapSphere(base.transform.position, this.targetSearchRange, this.targetMask);
                        if (colliderArray.Length > 0)
                        {
                            int index = -1;
                            for (int i = 0; i < colliderArray.Length; i++)
                            {
                                // Only colliders tagged "extractor", "crew" or "monolith" are
                                // considered. The loop stops at the first one that is not skipped,
                                // so at most one candidate is judged per scan.
                                if (((colliderArray[i].transform.tag == "extractor") || (colliderArray[i].transform.tag == "crew")) || (colliderArray[i].transform.tag == "monolith"))
                                {
                                    float chance = UnityEngine.Random.Range(0f, 1f);
                                    // This tests the current target, not the candidate: while the
                                    // current target is the lander, every candidate is skipped and
                                    // no new target is chosen.
                                    if ((this.agentCrowd.targetInfo.targetScript != null) && this.agentCrowd.targetInfo.targetScript.isLander)
                                    {
                                        continue;
                                    }
                                    if (!colliderArray[i].enabled)
                                    {
                                        continue;
                                    }
                                    // With 70% chance the candidate is taken, unless it was the
                                    // last one passed over and is not crew. Otherwise its ID is
                                    // remembered and the scan ends with no pick, so the same
                                    // non-crew candidate is not passed over twice in a row.
                                    if (chance < 0.7f)
                                    {
                                        if ((this.lastTargetID != colliderArray[i].gameObject.GetInstanceID()) || (colliderArray[i].transform.tag == "crew"))
                                        {
                                            index = i;
                                            break;
                                        }
                                    }
                                    this.lastTargetID = colliderArray[i].gameObject.GetInstanceID();
                                    break;
                                }
                            }
                            if (index > -1)
                            {
                                this.moveToWaypoint = true;
                                if (colliderArray[index].transform.parent != null)
                                {
                                    Building foundBuilding = colliderArray[index].transform.parent.GetComponent<Building>();
                                    if (foundBuilding != null)
                                    {
                                        float foundSize = foundBuilding.GetFloat("_Size");
                                        this.agentCrowd.targetInfo = new AgentCrowd.TargetInformation(colliderArray[index].bounds.center, colliderArray[index].gameObject, colliderArray[index], foundSize, foundBuilding);
                                        this.tmpTarget = colliderArray[index];
                                        this.agentFSM.ChangeState(AgentFSM.AgentStates.Attack);
                                    }
                                    else
                                    {
                                        this.agentCrowd.targetInfo = new AgentCrowd.TargetInformation(colliderArray[index].bounds.center, colliderArray[index].gameObject, colliderArray[index], colliderArray[index].bounds.size.x, null);
                                        this.tmpTarget = colliderArray[index];
                                        this.moveToWaypoint = true;
                                        this.agentFSM.ChangeState(AgentFSM.AgentStates.Attack);
                                    }
                                }
                                else
                                {
                                    this.agentCrowd.targetInfo = new AgentCrowd.TargetInformation(colliderArray[index].bounds.center, colliderArray[index].gameObject, colliderArray[index], colliderArray[index].bounds.size.x, null);
                                    this.tmpTarget = colliderArray[index];
                                    this.moveToWaypoint = true;
                                    this.agentFSM.ChangeState(AgentFSM.AgentStates.Attack);
                                }
                            }
                            else if (this.moveToWaypoint)
                            {
                                this.tmpTarget = null;
                                this.moveToWaypoint = false;
                                this.agentFSM.ChangeState(AgentFSM.AgentStates.MoveToWaypoint);
                            }
                        }
                        else if (this.moveToWaypoint)
                        {
                            this.tmpTarget = null;
                            this.moveToWaypoint = false;
                            this.agentFSM.ChangeState(AgentFSM.AgentStates.MoveToWaypoint);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the current target so the next UpdateLoop scan searches again.
        /// </summary>
        public void ResetTarget()
        {
            this.tmpTarget = null;
            this.isAttacking = false;
        }

        /// <summary>
        /// Shows the search radius in the editor; it stays zero until OnSpawned has filled
        /// targetSearchRange.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(base.transform.position, this.targetSearchRange);
        }
    }
}
