/*
 * Moves one enemy with simple boid steering. Each frame it measures its velocity from the change
 * in position and, on a timer, checks whether it is within stop range of its target. While it is
 * flocking, it adds separation, cohesion and a seek force toward targetInfo.target into a carried
 * velocity, caps that velocity and moves the transform by it. Neighbours come from up to four
 * raycasts kept in a four-slot array. Other components switch movement on and off through Stop,
 * Go, Slowdown, Freeze, Unfreeze and Dead, and Go restores the speed read in OnSpawned.
 */
using System;
using System.Collections.Generic;
using CI.TaskParallel;
using DarkTonic.MasterAudio;
using UnityEngine;

namespace AgentBehaviour
{
    public class AgentCrowdThreaded : MonoBehaviour
    {

        public Agent agent;
        public AgentAnimations agentAnimation;
        public AgentFSM agentFSM;
        public LayerMask agentMask;

        public bool useCohesion;
        public bool useAlignment;
        public bool useSeparation;
        public bool smooth;
        /// <summary>
        /// When set, Update checks every scanInterval whether the agent is within stopRange plus
        /// half the target size, and calls Stop or Go to match.
        /// </summary>
        public bool stopInRange;

        public float speed = 1f;
        public float maxSpeed = 1f;
        /// <summary>
        /// Caps the magnitude of the steering forces from Seak, Separate and Align, so a seek
        /// starting from rest adds at most this much per frame.
        /// </summary>
        public float maxSteer = 0.05f;
        public float turnSpeed = 1f;

        public float separationWeight = 1f;
        public float alignmentWeight = 1f;
        public float cohesionWeight = 1f;
        public float boundsWeight = 1f;

        private bool isDead = false;

        private float nextScan = 0f;
        /// <summary>
        /// Set in OnSpawned to 0, 1 or 2, because Random.Range with int arguments excludes the
        /// upper bound.
        /// </summary>
        private float scanOffset;
        private float nextScanDist = 0f;
        /// <summary>
        /// Kept between frames: Flock adds this frame's forces to the previous value and then caps
        /// it at maxSpeed, so earlier forces keep acting as momentum.
        /// </summary>
        private Vector3 newVelocity = Vector3.zero;

        public float desiredSeparation = 0.6f;
        public float scanRadius = 2f;
        public float scanInterval = 0.5f;

        private Vector2 separation;
        private Vector3 alignment;
        private Vector3 cohesion;
        private Vector3 pursuit;
        private Vector3 _height;

        /// <summary>
        /// Measured rather than commanded: world units per second from the last frame's change in
        /// position. Seak and Separate subtract it to steer.
        /// </summary>
        public Vector3 velocity;
        public Vector3 lerpedVelocity;
        public float velocityMagnitude;
        private Vector3 lastPosition;
        private Vector2 lastSeparationSum;
        private float nextFlock = 0f;
        public float flockInterval = 0f;

        public List<TargetInformation> targetInfos = new List<TargetInformation>();
        public TargetInformation targetInfo;

        public bool slowDown = false;

        private bool isEnabled = true;
        private bool isFlocking = true;

        private bool isSlowdown = false;
        private bool kinematicIsOn = false;
        private float kinematicPause = 0;
        /// <summary>
        /// Neighbour slots written by StarCast: 0 forward, 1 back, 2 right, 3 left. A slot keeps
        /// its last hit until a later ray overwrites it.
        /// </summary>
        public Transform[] agents = new Transform[4];

        public float stopRange;
        public float moveSpeed;

        private void OnSpawned()
        {
            // Go later passes moveSpeed to SetSpeed, and stopRange feeds the stop-in-range test in
            // Update.
            stopRange = agent.GetOriginalFloat("_StopRange");
            moveSpeed = agent.GetOriginalFloat("_MoveSpeed");

            isEnabled = true;
            isFlocking = true;

            isDead = false;
            scanOffset = UnityEngine.Random.Range(0, 3);
            gameObject.layer = LayerMask.NameToLayer("Enemy");

            // A new array empties every neighbour slot found before this spawn.
            agents = new Transform[4];
            if(WaveManager.Instance.totalActiveEnemies > 200)
                flockInterval = 0.2f;
        }

        private void Update()
        {
            if (!isEnabled)
                return;

            if (isSlowdown)
            {
                // Lerp clamps its factor to 1, so with deltaTime 0.01 or more speed drops to 0 in
                // one frame, while at deltaTime 0.005 it halves each frame.
                speed = Mathf.Lerp(speed, 0, Time.deltaTime * 100);
                // Once speed reaches zero the agent stops flocking, and only Go turns flocking
                // back on.
                if (speed <= 0)
                {
                    isSlowdown = false;
                    isFlocking = false;
                }
            }

            // Velocity
            velocity = (transform.position - lastPosition) / Time.deltaTime;
            lastPosition = transform.position;

            // Stop in Range
            if (Time.time > nextScanDist && stopInRange && !isDead)
            {
                // Without a target collider there is nothing to measure, so the agent goes.
                // nextScanDist is not advanced in that case, so this test runs again every frame
                // until a collider is set.
                if (targetInfo.targetCollider != null)
                {
                    nextScanDist = Time.time + scanInterval;

                    // To target
                    var _targetVector = new Vector2(targetInfo.targetCollider.bounds.center.x, targetInfo.targetCollider.bounds.center.z) - new Vector2(transform.position.x, transform.position.z);
                    // Only x and z are compared, so a height difference does not affect the stop
                    // test.
                    var _disSqr = _targetVector.sqrMagnitude;

                    // Example: stopRange 1 and targetSize 4 give a limit of 3, squared 9. A planar
                    // distance of 2.5 squares to 6.25, which is under 9, so the agent stops.
                    if (_disSqr < (stopRange + (targetInfo.targetSize / 2)) * (stopRange + (targetInfo.targetSize / 2)))
                    {
                        Stop();
                    }
                    else
                        Go();
                }
                else
                    Go();
            }

            // A stopped agent still updates velocity above but neither scans for neighbours nor
            // moves.
            if (!isFlocking)
                return;



            // Find Neighbours
            if ((Time.time + scanOffset) > nextScan)
            {
                // scanOffset is added on both sides of the test, so a scan runs once scanInterval
                // seconds have passed since the last one.
                nextScan = Time.time + scanOffset + scanInterval;

                StarCast();

            }

            // Flocking
            Flock();
        }

        /// <summary>
        /// Refreshes the neighbour slots with raycasts of length scanRadius from the collider
        /// centre. Above 200 active enemies only the two sideways rays are cast, so slots 0 and 1
        /// keep what they held.
        /// </summary>
        private void StarCast()
        {
            var pos = agent.collider.bounds.center;
            if (WaveManager.Instance.totalActiveEnemies > 200)
            {
                if (Physics.Raycast(pos, transform.right, out RaycastHit _hit3, scanRadius, agentMask))
                {
                    agents[2] = _hit3.collider.transform;
                }

                if (Physics.Raycast(pos, -transform.right, out RaycastHit _hit4, scanRadius, agentMask))
                {
                    agents[3] = _hit4.collider.transform;
                }
            }
            else
            {
                if (Physics.Raycast(pos, transform.forward, out RaycastHit _hit, scanRadius, agentMask))
                {
                    agents[0] = _hit.collider.transform;
                }

                if (Physics.Raycast(pos, -transform.forward, out RaycastHit _hit2, scanRadius, agentMask))
                {
                    agents[1] = _hit2.collider.transform;
                }

                if (Physics.Raycast(pos, transform.right, out RaycastHit _hit3, scanRadius, agentMask))
                {
                    agents[2] = _hit3.collider.transform;
                }

                if (Physics.Raycast(pos, -transform.right, out RaycastHit _hit4, scanRadius, agentMask))
                {
                    agents[3] = _hit4.collider.transform;
                }
            }
        }

        private void Flock()
        {
            // An empty slot uses the agent's own position, which gives a zero distance that
            // Separate and Cohesion skip.
            var _boids = new[] { agents[0] != null ? agents[0].position : transform.position, agents[1] != null ? agents[1].position : transform.position, agents[2] != null ? agents[2].position : transform.position, agents[3] != null ? agents[3].position : transform.position };
            var _position = transform.position;

            var taskSeparate = UnityTask.Run(() => Separate(_boids, _position));

            // The task is awaited before Result is read, so separation is ready before the forces
            // are added.
            UnityTask.WaitAll(taskSeparate);
            // Keeping only x and z means separation never pushes the agent up or down.
            separation = new Vector2(taskSeparate.Result.x, taskSeparate.Result.z);

            var taskCohesion = UnityTask.Run(() => Cohesion(_boids, _position));

            UnityTask.WaitAll(taskCohesion);
            cohesion = taskCohesion.Result;

            // The seek toward the target is always added, whatever the use flags say.
            pursuit = Seak(targetInfo.target, transform.position);

            if (useSeparation)
                newVelocity += new Vector3(separation.x, 0, separation.y) * separationWeight;
            if (useAlignment)
                newVelocity += alignment * alignmentWeight;
            if (useCohesion)
                newVelocity += cohesion * cohesionWeight;

            newVelocity += pursuit;

            var _forwardVector = transform.forward * speed;
            // A small push along the facing direction, scaled by speed, so Slowdown bringing speed
            // to 0 removes it.
            newVelocity += _forwardVector * Time.deltaTime;
            // The cap on the combined velocity comes before the move, so the agent never goes
            // faster than maxSpeed units per second.
            newVelocity = Limit(newVelocity, maxSpeed);
            transform.position += newVelocity * Time.deltaTime;
        }

        /// <summary>
        /// Steers toward a point at full speed. Example: a target 10 units along x, maxSpeed 2 and
        /// velocity zero give a desired velocity of (2,0,0), which is limited to (0.05,0,0) when
        /// maxSteer is 0.05.
        /// </summary>
        private Vector3 Seak(Vector3 _target, Vector3 _position)
        {
            var _desired = _target - _position;
            _desired.Normalize();
            _desired *= maxSpeed;

            var _steer = _desired - velocity;
            _steer = Limit(_steer, maxSteer);

            return _steer;
        }

        /// <summary>
        /// Only points closer than separationWeight count as neighbours. Each one adds its offset
        /// divided by the squared distance, so a neighbour 0.5 away on x adds (2,0,0), and nearer
        /// ones push harder.
        /// </summary>
        public Vector3 Separate(Vector3[] _boids, Vector3 _position)
        {

            var _sum = new Vector3(0.0f, 0.0f, 0.0f);

            var _i = 0;

            for (var _j = 0; _j < _boids.Length; _j++)
            {

                var _diff = _position - _boids[_j];
                var _diffSqr = Vector3.SqrMagnitude(_diff);

                if (_diffSqr > 0 && _diffSqr < separationWeight * separationWeight)
                {
                    _diff = _diff / _diffSqr;
                    _sum += _diff;
                    _i++;
                }
            }

            if (_i > 0)
            {
                // Averages the pushes over the neighbours that counted.
                _sum = _sum / _i;
            }

            // A zero sum is returned as is. Otherwise the average is turned into a steer at
            // maxSpeed against the current velocity and capped at maxSteer.
            if (_sum.sqrMagnitude > 0)
            {
                _sum.Normalize();
                _sum *= maxSpeed;
                _sum -= velocity;
                _sum = Limit(_sum, maxSteer);
            }

            return _sum;
        }

        /// <summary>
        /// Averages the velocities of list entries between 0 and 50 units away and steers toward
        /// that heading at maxSpeed. Returns zero when no entry qualifies.
        /// </summary>
        private Vector2 Align(
            List<Vector3> _boids,
            List<Vector3> _velocities,
            Vector3 _position)
        {

            float _neighbourDist = 50f;
            var _sum = new Vector3(0.0f, 0.0f, 0.0f);
            var _count = 0;
            for (var _i = 0; _i < _boids.Count; _i++)
            {
                var _dist = Vector2.Distance(_position, _boids[_i]);
                if (_dist > 0 && _dist < _neighbourDist)
                {
                    _sum += _velocities[_i];
                    _count++;
                }
            }

            if (_count > 0)
            {
                _sum /= _count;
                _sum.Normalize();
                _sum *= maxSpeed;
                var _steer = _sum - velocity;
                _steer = Limit(_steer, maxSteer);
                return _steer;
            }

            return new Vector2(0, 0);
        }

        /// <summary>
        /// Averages the positions of points between 0 and 50 units away and seeks that centre. With
        /// no such point it returns a zero vector.
        /// </summary>
        private Vector3 Cohesion(Vector3[] _boids, Vector3 _position)
        {
            float _neighbourDist = 50f;
            var _sum = new Vector3(0.0f, 0.0f, 0.0f);
            var _count = 0;
            for (var _i = 0; _i < _boids.Length; _i++)
            {
                var _dist = Vector2.Distance(_position, _boids[_i]);
                if (_dist > 0 && _dist < _neighbourDist)
                {
                    _sum += _boids[_i];
                    _count++;
                }
            }

            if (_count > 0)
            {
                _sum /= _count;

                return Seak(_sum, _position);
            }

            return new Vector2(0, 0);
        }

        /// <summary>
        /// Example: (3,4,0) with max 1 has a squared magnitude of 25, which is over 1, so it is
        /// clamped to (0.6,0.8,0). Shorter vectors are returned unchanged.
        /// </summary>
        protected virtual Vector3 Limit(Vector3 v, float max)
        {
            if (v.sqrMagnitude > max * max)
            {
                return Vector3.ClampMagnitude(v, max);
            }

            return v;
        }

        /// <summary>
        /// Guarded so repeated calls stop the animation only once. While disabled, Update returns
        /// at its first check.
        /// </summary>
        public void Freeze()
        {
            if (isEnabled)
            {
                isEnabled = false;
                agentAnimation.StopAnimation();
            }

        }

        public void Unfreeze()
        {
            // An agent tagged deactive stays frozen.
            if (!isEnabled && transform.tag != "deactive")
            {
                isEnabled = true;
                agentAnimation.StartWalkAnimation();
            }

        }

        /// <summary>
        /// Only halts flocking. Speed, layer and animation are left for Go to restore.
        /// </summary>
        public void Stop()
        {
            if (isFlocking)
            {
                isFlocking = false;
            }
        }

        /// <summary>
        /// Acts only if flocking was off. It clears any slowdown and resets speed and maxSpeed to
        /// the spawn value.
        /// </summary>
        public void Go()
        {
            if (!isFlocking)
            {
                isSlowdown = false;
                isFlocking = true;

                SetSpeed(moveSpeed);

                gameObject.layer = LayerMask.NameToLayer("Enemy");

                agentAnimation.StartWalkAnimation();
            }
        }

        /// <summary>
        /// Update then lowers speed toward zero and ends flocking when it gets there.
        /// </summary>
        public void Slowdown()
        {
            if (isFlocking)
            {
                isSlowdown = true;
            }
        }

        /// <summary>
        /// Turns off only the stop-in-range test; flocking goes on until Stop or a finished
        /// slowdown ends it.
        /// </summary>
        public void Dead()
        {
            isDead = true;
        }


        /// <summary>
        /// Sets both values, so the cap in Flock and Seak matches the new speed.
        /// </summary>
        public void SetSpeed(float _speed)
        {
            speed = _speed;
            maxSpeed = _speed;
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, scanRadius);
        }

        private void OnDrawGizmos()
        {
            Debug.DrawLine(transform.position, targetInfo.target, Color.green);
        }

        /// <summary>
        /// Target data read by the crowd and the state machine. targetSize is halved and added to
        /// the stop and attack ranges as a radius.
        /// </summary>
        [Serializable]
        public class TargetInformation
        {
            public Vector3 target;
            public GameObject targetGameObject;
            public Collider targetCollider;
            public float targetSize;
            public Building targetScript;
            public GameObject targetCenterObject;


            public TargetInformation()
            {

            }
            /// <summary>
            /// A point target with no collider, so the stop-in-range test always calls Go.
            /// </summary>
            public TargetInformation(Vector3 _target)
            {
                target = _target;
                targetGameObject = null;
                targetCollider = null;
                targetSize = 0;
                targetCenterObject = null;
            }

            /// <summary>
            /// For a building target, the building's centre object is stored as the target's centre
            /// of mass.
            /// </summary>
            public TargetInformation(Vector3 _target, GameObject _targetGameObject, Collider _targetCollider, float _targetSize, Building _targetScript)
            {
                target = _target;
                targetGameObject = _targetGameObject;
                targetCollider = _targetCollider;
                targetSize = _targetSize;
                targetScript = _targetScript;


                //Get the center mass of the building
                if (targetScript != null)
                    targetCenterObject = targetScript.prop.centerObject;
            }
        }


    }
}
