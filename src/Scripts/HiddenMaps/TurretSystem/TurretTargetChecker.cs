/*
 * Keeps a list of colliders that enter this object's trigger sphere and chooses targets from it.
 * OnTriggerEnter adds colliders on listed layers together with their AgentHit, and OnTriggerExit
 * removes them. The query methods run validity checks that remove stale entries from the list as
 * they go, then rank targets by priority: an agent in its attack state, a tag match, the highest
 * _FireStrength, the lowest damaged health, and finally any valid entry. All public queries share
 * one updateCheck timestamp, so a query made within updateInterval of any other returns null or
 * the previously built list.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

namespace calnelio.TurretSystem
{
    //recognizes the allowed target objects which can come in the range
    //and stores them into a list from which the turret can retrieve them

    [RequireComponent(typeof(SphereCollider))]
    public class TurretTargetChecker : MonoBehaviour
    {
        /// <summary>
        /// A collider qualifies when its layer bit is set in any of these masks.
        /// </summary>
        public List<LayerMask> targetLayers;

        /// <summary>
        /// When false, entries tagged bomberFlying are removed from the list as soon as a check
        /// reaches them.
        /// </summary>
        public bool attackFlyingBomber;


        /// <summary>
        /// Snapshot taken on entry: the collider plus the AgentHit found on it at that moment.
        /// </summary>
        [System.Serializable]
        public class TargetInformation
        {
            public Collider targetCollider;
            public AgentBehaviour.AgentHit agentHit;

            public TargetInformation(Collider _collider, AgentBehaviour.AgentHit _agentHit)
            {
                targetCollider = _collider;
                agentHit = _agentHit;
            }
        }

        /// <summary>
        /// Made a trigger in Start; its radius is the detection range and is animated by SetRadius.
        /// </summary>
        public SphereCollider sc;

        /// <summary>
        /// Kept in entry order; the indexes returned by the selection methods point into this list
        /// and only hold until the next entry is removed.
        /// </summary>
        public List<TargetInformation> targetsInformation = new List<TargetInformation>();

        private TurretAI turretAI;

        public float maxRange;
        public float minRange;

        /// <summary>
        /// Minimum seconds between refreshes, shared across every public query through updateCheck.
        /// </summary>
        private float updateInterval = 0.1f;
        private float updateCheck;

        /// <summary>
        /// Rebuilt on each refresh and returned by reference, so callers holding an earlier list
        /// can see it change.
        /// </summary>
        private List<Collider> returnTargets;

        public Transform attackingEnemy;

        public void Start()
        {
            turretAI = GetComponent<TurretAI>();
            //get the attached sphere collider
            sc = GetComponent<SphereCollider>();
            // As a trigger the sphere reports overlaps through OnTriggerEnter and OnTriggerExit
            // instead of colliding physically.
            sc.isTrigger = true;
        }

        //for animated turret deploying

        public void SetRadius(float _maxRange)
        {
            // Snaps the radius to zero and tweens it to _maxRange over 0.2 seconds with DOTween;
            // sc must already be set by Start or in the inspector.
            sc.radius = 0f;
            DOTween.To(() => sc.radius, x => sc.radius = x, _maxRange, 0.2f);
        }

        /// <summary>
        /// Each enter adds a new entry without checking whether the collider is already listed.
        /// </summary>
        public void OnTriggerEnter(Collider _collider)
        {
            //check for allowed layers to add in list
            bool isAllowdLayer = true;
            for (int i = 0; i < targetLayers.Count; i++)
            {
                // Layer test by bitmask: a collider on layer 8 has bit 256, which matches a mask
                // whose value includes 256.
                if (((1 << _collider.gameObject.layer) & targetLayers[i].value) != 0)
                {
                    // isAllowdLayer starts true and becomes false on a match, so true after the
                    // loop means no mask matched and the collider is ignored.
                    isAllowdLayer = false;
                    break;
                }
            }


            if (isAllowdLayer == true)
            {

                return;


            }

            targetsInformation.Add(new TargetInformation(_collider, _collider.GetComponent<AgentBehaviour.AgentHit>()));
        }

        //when the target collider moves out of range, we remove it form the list
        //and delete it from the targets information
        void OnTriggerExit(Collider _collider)
        {
            // Removes only the first entry whose GameObject matches the leaving collider, then
            // stops.
            for (int i = 0; i < targetsInformation.Count; i++)
            {
                if (_collider.gameObject == targetsInformation[i].targetCollider.gameObject)
                {
                    targetsInformation.RemoveAt(i);
                    return;
                }
            }
        }

        //strategys how to find target

        //based on the strongest / lowest health / attacking target

        //check first if myself is in attack state ( special point for def tower )

        int ReturnAttackingTarget()
        {
            // Returns the index of the first entry whose agent is in the Attack state and passes
            // the active, range and bomber checks, or -1. A check that removes entry i shifts the
            // next entry into i, and that entry is not examined in this pass.
            int target = -1;
            bool isTarget = true;
            for (int i = 0; i < targetsInformation.Count; i++)
            {
                if (targetsInformation[i].agentHit.agentFSM.currentState == AgentBehaviour.AgentFSM.AgentStates.Attack)
                {
                    isTarget = CheckTargetActive(i);
                    if (isTarget == true)
                    {
                        isTarget = CheckDistance(i);
                        if (isTarget == true)
                        {
                            isTarget = CheckBomberAttack(i);
                        }
                    }

                    if (isTarget == true)
                    {
                        target = i;
                        break;
                    }
                }
            }
            return target;
        }

        //return the strongest target based on fire rate or something

        private int ReturnStrongestTarget()
        {
            // Tracks both the highest and lowest _FireStrength among valid entries and only
            // returns the highest when it is strictly greater than the lowest. Rates 2, 5, 5
            // return the first 5; equal rates, or a single valid target, give -1 so the caller
            // moves on to health.
            int strongesTarget = -1;

            // Starting at zero means only a positive rate can ever be chosen.
            float strongestRate = 0;

            float weakestTarget = float.PositiveInfinity;

            bool isTarget = true;

            for (int i = 0; i < targetsInformation.Count; i++)
            {

                isTarget = CheckTargetActive(i);
                if (isTarget == true)
                {
                    isTarget = CheckDistance(i);
                    if (isTarget == true)
                    {
                        isTarget = CheckBomberAttack(i);
                    }
                }

                if (isTarget == true)
                {
                    float newStrongestRate = targetsInformation[i].agentHit.agent.GetFloat("_FireStrength");

                    if (newStrongestRate > strongestRate)
                    {
                        strongestRate = newStrongestRate;
                        strongesTarget = i;
                    }

                    if (newStrongestRate < weakestTarget)
                    {
                        weakestTarget = newStrongestRate;
                    }

                }
            }

            //"compare" the targets

            if (strongestRate > weakestTarget)
            {
                return strongesTarget;
            }
            else
            {
                return -1;
            }


        }

        //return the unit with the lowest health from the list

        private int ReturnLowestHealthTarget()
        {
            // Picks the lowest current _Health among valid entries whose health differs from their
            // original value. With 100 of 100, 40 of 100 and 70 of 80, the entry at 40 is
            // returned; if no valid entry is damaged the result is -1.
            float lowestHealth = float.PositiveInfinity;

            int lowestTarget = -1;

            bool isTarget = true;

            for (int i = 0; i < targetsInformation.Count; i++)
            {
                isTarget = CheckTargetActive(i);
                if (isTarget == true)
                {
                    isTarget = CheckDistance(i);
                    if (isTarget == true)
                    {
                        isTarget = CheckBomberAttack(i);
                    }
                }

                if (isTarget == true)
                {
                    float newTargetHealth = targetsInformation[i].agentHit.agent.GetFloat("_Health");
                    float originalHealth = targetsInformation[i].agentHit.agent.GetOriginalFloat("_Health");

                    //filter out the "non destroyable" targets (wie daecken and other stuff thats "bound" to the other aget

                    if (newTargetHealth != originalHealth)
                    {

                        if (newTargetHealth < lowestHealth)
                        {
                            lowestHealth = newTargetHealth;
                            lowestTarget = i;
                        }
                    }
                }
            }

            return lowestTarget;

        }

        //priority targets 

        private int ReturnTargetBasedOnTags(List<string> _tags)
        {

            // Entries are scanned in list order and, for each, the tags in _tags order; the first
            // entry that matches any tag and passes the checks wins, so list order beats tag
            // order. Any exception makes the result -1.
            int _target = -1;
            bool isTarget = false;
            try
            {


                for (int i = 0; i < targetsInformation.Count; i++)
                {
                    //just temporaly fixing individual tower udnerneath a headquarter issue
                    if (i >= targetsInformation.Count)
                    {
                        break;
                    }
                    for (int e = 0; e < _tags.Count; e++)
                    {
                        if (targetsInformation[i].targetCollider.transform.tag == _tags[e])
                        {
                            isTarget = CheckTargetActive(i);
                            if (isTarget == true)
                            {
                                isTarget = CheckDistance(i);
                                if (isTarget == true)
                                {
                                    isTarget = CheckBomberAttack(i);
                                }
                            }

                            if (isTarget == true)
                            {
                                _target = i;
                                break;
                            }
                        }
                    }

                    if (isTarget == true)
                    {
                        break;
                    }



                }
            }
            catch
            {
                _target = -1;
            }
            return _target;
        }


        //other checks

        private bool CheckDistance(int _index)
        {
            // Measures distance on the XZ plane from the building's center object, with both
            // bounds inclusive and compared squared. With minRange 2 and maxRange 10, a target 1
            // unit away gives 1 < 4 and is rejected, while one 10 units away gives 100 ≤ 100 and
            // is accepted. It never removes entries.
            bool isTarget = false;

            if (_index >= targetsInformation.Count)
            {
                return false;
            }

            Vector2 pos1 = new Vector2(targetsInformation[_index].targetCollider.gameObject.transform.position.x, targetsInformation[_index].targetCollider.gameObject.transform.position.z);
            Vector2 pos2 = new Vector2(turretAI.building.prop.centerObject.transform.position.x, turretAI.building.prop.centerObject.transform.position.z);

            Vector2 direction = pos1 - pos2;

            float distanceTarget = direction.sqrMagnitude;

            if (distanceTarget >= (minRange * minRange) && distanceTarget <= (maxRange * maxRange))
            {
                isTarget = true;
            }
            else
            {
                isTarget = false;
            }

            return isTarget;
        }

        //check if target is still active

        private bool CheckTargetActive(int _index)
        {
            // Entries whose GameObject is inactive or whose collider is tagged deactive are
            // removed from the list, and false is returned.
            bool ret = false;
            if (_index >= targetsInformation.Count)
            {
                return false;
            }


            if (targetsInformation[_index].targetCollider.gameObject.activeSelf == false || targetsInformation[_index].targetCollider.tag == "deactive")
            {
                targetsInformation.RemoveAt(_index);
                ret = false;
            }
            else
            {
                ret = true;
            }

            return ret;

        }

        //check if bomber is flying and attack is setup accordingly

        private bool CheckBomberAttack(int _index)
        {
            // An entry tagged bomberFlying is kept only if attackFlyingBomber is set; otherwise it
            // is removed and false returned. Entries with any other tag pass.
            bool ret = false;

            if (_index >= targetsInformation.Count)
            {
                return false;
            }



            if (targetsInformation[_index].targetCollider.tag == "bomberFlying")
            {

                if (attackFlyingBomber == false)
                {
                    targetsInformation.RemoveAt(_index);
                    ret = false;
                }
                else
                {
                    ret = true;
                }
            }
            else
            {
                ret = true;
            }

            return ret;
        }

        //first target that is active, in range and allowed

        private int ReturnAnyTarget()
        {
            // The && chain short-circuits, so range and bomber checks only run on entries that are
            // still active.
            for (int i = 0; i < targetsInformation.Count; i++)
            {
                if (CheckTargetActive(i) && CheckDistance(i) && CheckBomberAttack(i))
                {
                    return i;
                }
            }
            return -1;
        }

        //which target should be attacked (from the TurretAI)

        //Dropship Search

        public Collider ReturnNearestTarget()
        {

            // The name aside, no distance ordering is applied: the priority chain is attacking,
            // strongest, lowest health, then any valid entry. It returns null when throttled, when
            // the list is empty, when no entry qualifies, or when removals left the chosen index
            // past the end of the list.
            if (Time.time > (updateCheck + updateInterval))
            {
                updateCheck = Time.time;

                int _target = 0;

                if (targetsInformation.Count > 0)
                {

                    //check if other target is in attack-state

                    int _foundTarget = ReturnAttackingTarget();

                    if (_foundTarget == -1)
                    {

                        //check if other target is of higher priority

                        int _strongestTarget = ReturnStrongestTarget();

                        if (_strongestTarget == -1)
                        {

                            //just attack the weakest target

                            int _lowestHealth = ReturnLowestHealthTarget();

                            if (_lowestHealth == -1)
                            {
                                _target = ReturnAnyTarget();
                            }
                            else
                            {
                                _target = _lowestHealth;
                            }


                        }
                        else
                        {

                            _target = _strongestTarget;
                        }

                    }
                    else
                    {

                        _target = _foundTarget;
                    }

                    if (_target != -1)
                    {
                        if (_target < targetsInformation.Count)
                        {
                            return targetsInformation[_target].targetCollider;

                        }
                        else
                        {
                            return null;
                        }

                    }
                    else
                    {
                        return null;
                    }
                }

            }
            return null;
        }

        //returns all targets in range of the turret

        //Drone Turret Search

        public List<Collider> ReturnAllTargets()
        {
            // Builds a fresh list of entries that pass the bomber and active checks, with no range
            // check, so anything inside the trigger sphere counts. It returns null when throttled.
            if (Time.time > (updateCheck + updateInterval))
            {
                updateCheck = Time.time;

                returnTargets = new List<Collider>();

                for (int i = 0; i < targetsInformation.Count; i++)
                {

                    bool result = CheckBomberAttack(i);

                    if (result == true)
                    {
                        result = CheckTargetActive(i);
                    }

                    if (result == true)
                    {
                        returnTargets.Add(targetsInformation[i].targetCollider);
                    }
                }
                return returnTargets;
            }

            return null;
        }

        //returns all targets in range of the turret

        public List<Collider> ReturnAllTargetsWithinRange()
        {
            // Same as ReturnAllTargets plus the min/max range check. When throttled it returns the
            // last built list instead, which is null until the first refresh.
            if (Time.time > (updateCheck + updateInterval))
            {
                updateCheck = Time.time;

                returnTargets = new List<Collider>();

                for (int i = 0; i < targetsInformation.Count; i++)
                {
                    bool result = CheckBomberAttack(i);

                    if (result == true)
                    {
                        result = CheckTargetActive(i);

                        if (result == true)
                        {
                            result = CheckDistance(i);
                        }
                    }

                    if (result == true)
                    {
                        returnTargets.Add(targetsInformation[i].targetCollider);
                    }
                }
                return returnTargets;
            }

            return returnTargets;
        }

        //returns all targets in range from a point

        public List<Collider> ReturnTargetsInRangeFromPoint(Transform _fromPoint, float _radius)
        {
            // Includes every entry within _radius of _fromPoint on the XZ plane, strictly less
            // than, so with radius 10 a target exactly 10 units away is left out. No active,
            // bomber or range check is applied, and throttled calls return the previous list.
            if (Time.time > (updateCheck + updateInterval))
            {
                updateCheck = Time.time;

                returnTargets = new List<Collider>();

                for (int j = 0; j < targetsInformation.Count; j++)
                {
                    Vector2 pos1 = new Vector2(targetsInformation[j].targetCollider.gameObject.transform.position.x, targetsInformation[j].targetCollider.gameObject.transform.position.z);
                    Vector2 pos2 = new Vector2(_fromPoint.position.x, _fromPoint.position.z);

                    Vector2 direction = pos1 - pos2;

                    float distanceTarget = direction.sqrMagnitude;

                    if (distanceTarget < (_radius * _radius))
                    {
                        returnTargets.Add(targetsInformation[j].targetCollider);
                    }

                }
                return returnTargets;
            }

            return returnTargets;
        }

        /// <summary>
        /// For each of _count slots, takes the first entry that passes all checks and is not
        /// already chosen. With a count of 3 and 2 valid entries the list has 2 colliders. It uses
        /// a local list that hides the field, returns null when throttled, and a count of 0 still
        /// uses up the throttle window.
        /// </summary>
        public List<Collider> ReturnTargets(int _count)
        {

            if (Time.time > (updateCheck + updateInterval))
            {
                updateCheck = Time.time;

                List<Collider> returnTargets = new List<Collider>();
                Collider target = null;

                //search for any target

                for (int i = 0; i < _count; i++)
                {

                    for (int e = 0; e < targetsInformation.Count; e++)
                    {

                        bool result = CheckBomberAttack(e);

                        if (result == true)
                        {
                            result = CheckTargetActive(e);

                            if (result == true)
                            {
                                result = CheckDistance(e);
                            }
                        }

                        if (result == true && !returnTargets.Contains(targetsInformation[e].targetCollider))
                        {

                            target = targetsInformation[e].targetCollider;
                            break;


                        }
                    }




                    if (target)
                    {
                        returnTargets.Add(target);
                    }
                    target = null;

                }
                return returnTargets;
            }

            return null;

        }

        /// <summary>
        /// Same priority chain as ReturnNearestTarget with a tag match inserted after the attacking
        /// check; an entry in its attack state still wins over a tagged one.
        /// </summary>
        public Collider ReturnTargetWithTags(List<string> _tags)
        {
            if (Time.time > (updateCheck + updateInterval))
            {
                updateCheck = Time.time;

                int _target = 0;

                if (targetsInformation.Count > 0)
                {

                    //check if other target is in attack-state

                    int _foundTarget = ReturnAttackingTarget();

                    if (_foundTarget == -1)
                    {

                        //check if other target is of higher priority

                        int _foundPriorityTarget = ReturnTargetBasedOnTags(_tags);

                        if (_foundPriorityTarget == -1)
                        {

                            int _strongestTarget = ReturnStrongestTarget();

                            if (_strongestTarget == -1)
                            {

                                //just attack the weakest target

                                int _lowestHealth = ReturnLowestHealthTarget();

                                if (_lowestHealth == -1)
                                {
                                    _target = ReturnAnyTarget();
                                }
                                else
                                {
                                    _target = _lowestHealth;
                                }


                            }
                            else
                            {

                                _target = _strongestTarget;
                            }


                        }
                        else
                        {
                            _target = _foundPriorityTarget;

                        }
                    }
                    else
                    {

                        _target = _foundTarget;
                    }



                    if (_target != -1)
                    {
                        if (_target < targetsInformation.Count)
                        {
                            return targetsInformation[_target].targetCollider;

                        }
                        else
                        {
                            return null;
                        }

                    }
                    else
                    {
                        return null;
                    }
                }

            }
            return null;
        }
    }
}
