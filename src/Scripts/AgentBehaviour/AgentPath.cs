/*
 * Steers a crowd agent along a list of waypoints by setting AgentCrowd's target. UpdateLoop checks
 * every scanInterval seconds while the FSM is active and in MoveToWaypoint, and advances to the
 * next waypoint once the agent is within radius on the XZ plane. MoveToCurrentWaypoint picks which
 * waypoint to resume towards. At the last waypoint it appends one extra point near the level's
 * landing point. On game over, live agents get twenty random nearby points to wander through.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AgentBehaviour
{
    [RequireComponent(typeof(AgentCrowd))]
    public class AgentPath : MonoBehaviour
    {
        public Agent agent;

        public AgentFSM agentFSM;
        public AgentCrowd agentCrowd;
        public AgentHit agentHit;

        public float radius = 5.0f;
        public float scanInterval = 0.2f;
        /// <summary>
        /// Index of the current target in waypoints. Only Wander sets it back to 0; the other code
        /// only advances it.
        /// </summary>
        public int currentWaypoint = 0;
        public List<Vector3> waypoints = new List<Vector3>();

        private float nextScan = 0.0f;

        /// <summary>
        /// Set once the landing-point waypoint has been appended, so it is added only once per
        /// life; OnSpawned clears it.
        /// </summary>
        public bool landerPointReached;

        void Start()
        {
            EventManager.instance.AddListener<GameOverEvent>(Wander);
            EventManager.instance.AddListener<AgentTargetChangeEvent>(ReplaceCurrentWaypoint);
        }

        private void OnSpawned()
        {
            landerPointReached = false;
        }

        /// <summary>
        /// Fills missing references from this object; agentFSM is looked up only when agentCrowd
        /// was also missing.
        /// </summary>
        private void Awake()
        {
            if (agentCrowd == null)
            {
                agentCrowd = GetComponent<AgentCrowd>();
                agentFSM = GetComponent<AgentFSM>();
            }
            if (agent == null)
            {
                agent = GetComponent<Agent>();
            }
            if (agentHit == null)
            {
                agentHit = GetComponent<AgentHit>();
            }
        }


        public void UpdateLoop()
        {
            if (waypoints.Count == 0)
            {
                return;
            }
            if (!agentFSM.fsmActive)
            {
                return;
            }

            // is it time to check 
            if (Time.time > nextScan && agentFSM.currentState == AgentFSM.AgentStates.MoveToWaypoint)
            {
                // Squared XZ distance avoids a square root; with radius 5 the switch happens below
                // 25. The last waypoint is never advanced past.
                nextScan = Time.time + scanInterval;
                Vector2 offset = new Vector2(waypoints[currentWaypoint].x, waypoints[currentWaypoint].z) -
                                 new Vector2(transform.position.x, transform.position.z);

                float sqrLen = offset.sqrMagnitude;


                // switch to the next waypoint
                if (sqrLen < radius * radius && currentWaypoint + 1 < waypoints.Count)
                {
                    currentWaypoint++;
                    agentCrowd.targetInfo = new AgentCrowd.TargetInformation(waypoints[currentWaypoint]);
                    agentCrowd.slowDown = false;
                }
            }
        }

        /// <summary>
        /// Skips ahead if the next waypoint is closer than the current one. It also skips ahead if
        /// the agent is farther from the first waypoint than the current waypoint is, meaning it
        /// has already passed the current one.
        /// </summary>
        public void MoveToCurrentWaypoint()
        {
            // Go to the next waypoint if the assigned waypoint is revealed to come before it
            if (currentWaypoint + 1 < waypoints.Count)
            {

                var distanceToCurrentWayPoint = waypoints[currentWaypoint] - transform.position;
                var distanceToCurrentWayPointsqrMagnitude = distanceToCurrentWayPoint.sqrMagnitude;

                var distanceToNextWayPoint = waypoints[currentWaypoint + 1] - transform.position;
                var distanceToNextWayPointsqrMagnitude = distanceToNextWayPoint.sqrMagnitude;


                if (distanceToNextWayPointsqrMagnitude < distanceToCurrentWayPointsqrMagnitude)
                {
                    currentWaypoint++;
                    agentCrowd.targetInfo = new AgentCrowd.TargetInformation(waypoints[currentWaypoint]);
                }
                else
                {
                    float agentNmyDistance = Vector3.Distance(new Vector3(waypoints[0].x, 0, waypoints[0].z),
                                        new Vector3(transform.position.x, 0, transform.position.z));
                    float CurNmyDistance = Vector3.Distance(new Vector3(waypoints[0].x, 0, waypoints[0].z),
                                        new Vector3(waypoints[currentWaypoint].x, 0, waypoints[currentWaypoint].z));

                    if (agentNmyDistance > CurNmyDistance)
                    {
                        currentWaypoint++;
                        agentCrowd.targetInfo = new AgentCrowd.TargetInformation(waypoints[currentWaypoint]);
                    }
                    else
                    {
                        agentCrowd.targetInfo = new AgentCrowd.TargetInformation(waypoints[currentWaypoint]);
                    }
                }
            }
            else
            {
                if (waypoints.Count > 0)
                {
                    var distanceToCurrentWayPointSqrMagnitude = (new Vector3(waypoints[currentWaypoint].x, 0,
                        waypoints[currentWaypoint].z) - new Vector3(transform.position.x, 0, transform.position.z))
                        .sqrMagnitude;

                    // Within 2 units (squared distance under 4) of the final waypoint, one more
                    // point is appended and targeted. It sits 2.5 units from the landing point,
                    // towards the final waypoint.
                    if (currentWaypoint == waypoints.Count - 1 && distanceToCurrentWayPointSqrMagnitude < 4 &&
                        !landerPointReached)
                    {
                        Vector3 fwdDir = (waypoints[currentWaypoint] - LevelManager.Instance.landingPoint.transform.position).normalized;
                        Vector3 newWaypoint =
                            LevelManager.Instance.landingPoint.transform.position + (2.5f * fwdDir);

                        waypoints.Add(newWaypoint);
                        agentCrowd.targetInfo = new AgentCrowd.TargetInformation(newWaypoint);

                        landerPointReached = true;
                    }
                    else
                    {
                        agentCrowd.targetInfo = new AgentCrowd.TargetInformation(waypoints[currentWaypoint]);
                    }
                }
            }

        }


        void ReplaceCurrentWaypoint(AgentTargetChangeEvent _event)
        {
        }


        /// <summary>
        /// Editor gizmo showing the waypoint-reach radius.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position, radius);
        }

        /// <summary>
        /// Replaces the route with 20 random points within 20 units on XZ, raised 1 unit above the
        /// agent, and retargets to the first; killed agents are left unchanged.
        /// </summary>
        private void Wander(GameOverEvent _event)
        {

            if (agentHit.isKilled)
            {
                return;
            }

            try
            {
                List<Vector3> tmp = new List<Vector3>();

                for (int i = 0; i < 20; i++)
                {
                    Vector2 pos = Random.insideUnitCircle * 20.0f;
                    Vector3 waypoint3d = new Vector3(pos.x, 1.0f, pos.y) + transform.position;

                    tmp.Add(waypoint3d);
                }

                currentWaypoint = 0;
                waypoints = new List<Vector3>(tmp);
                agentCrowd.targetInfo.target = this.waypoints[0];

            }
            catch
            {
            }
        }
    }
}
