/*
 * Turns a turret's base and barrel toward the target TurretAI chose and confirms the shot with a
 * raycast along the barrel. YAxis yaws and XAxis pitches, each slerped with a damping that is
 * higher when the target is near straight ahead. The ray result sets targetValid and writes the
 * hit point and normal back into TurretAI. When the ray meets a different collider, it can also
 * swap in another target. In multi-target mode it only raycasts toward each target and drops those
 * with no hit within range.
 */
using UnityEngine;
using System.Collections.Generic;

namespace calnelio.TurretSystem
{
    [RequireComponent(typeof(TurretAI))]
    public class TurretAim : MonoBehaviour
    {
        /// <summary>
        /// Filled in Start from the same object when not already assigned.
        /// </summary>
        TurretAI turretAI;
        TurretTargetChecker targetChecker;

        public bool isEnabled;
        public Transform YAxis;
        public Transform XAxis;
        /// <summary>
        /// Raises both damping values to 50, for near and far angles alike.
        /// </summary>
        public bool fastRotation;
        /// <summary>
        /// Ray length for the line-of-sight checks, loaded from _MaxRange on enable and crew
        /// upgrade events; it stays 0 until one arrives.
        /// </summary>
        private float maxRange;
        public float rotationDamping = 50f;
        public float yRotationOffset;
        /// <summary>
        /// Read by TurretAI to decide whether to fire; set true only after the barrel ray met a
        /// collider.
        /// </summary>
        public bool targetValid;

        public Collider currentTarget;
        public List<Collider> currentTargets;
        private bool aimMultipleTargets = false;

        public void AimTarget(Collider _target)
        {
            currentTarget = _target;
            aimMultipleTargets = false;
        }

        public void AimMultipleTargets(List<Collider> _targets)
        {
            // A copy is stored, so removals in Update leave the caller's list unchanged.
            currentTargets = new List<Collider>(_targets);
            aimMultipleTargets = true;
        }

        private void OnEnable()
        {
            EventManager.instance.AddListener<CrewUpgradeEvent>(CrewUpgrade);
            EventManager.instance.AddListener<EnableBuildingEvent>(EnableTurretAI);
        }

        private void OnDisable()
        {
            EventManager.instance.RemoveListener<CrewUpgradeEvent>(CrewUpgrade);
            EventManager.instance.RemoveListener<EnableBuildingEvent>(EnableTurretAI);
        }

        private void Start()
        {
            if (turretAI == null)
            {
                turretAI = GetComponent<TurretAI>();
            }
            if (targetChecker == null)
            {
                targetChecker = GetComponent<TurretTargetChecker>();
            }
        }

        private void EnableTurretAI(EnableBuildingEvent _event)
        {
            if (_event.id == turretAI.building.instanceIDINT)
            {
                maxRange = turretAI.building.GetFloat("_MaxRange");
            }
        }

        private void CrewUpgrade(CrewUpgradeEvent _event)
        {
            if (_event.id == turretAI.building.instanceIDINT)
            {
                maxRange = turretAI.building.GetFloat("_MaxRange");
            }
        }        

        private void Update()
        {
            if (!isEnabled)
            {
                return;
            }

            if (!aimMultipleTargets)
            {
                if (currentTarget)
                {
                    // Angle between the base's forward and the direction to the target centre,
                    // made negative when the target is higher than the base. Example: 15 degrees
                    // gives damping 10 (50 with fastRotation); 40 degrees gives 5.
                    float _angle = (Vector3.Angle(-YAxis.forward, YAxis.position - currentTarget.bounds.center)) * ((YAxis.position.y < currentTarget.bounds.center.y) ? -1 : 1);
                    int _damping = 10;
                    int _damping2 = 5;
                    if (fastRotation)
                    {
                        _damping = 50;
                        _damping2 = 50;
                    }
                    if (_angle < 20 && _angle > -20)
                    {
                        rotationDamping = _damping;
                    }
                    else
                    {
                        rotationDamping = _damping2;
                    }
                    Quaternion rotationL = Quaternion.LookRotation(currentTarget.bounds.center - YAxis.position);
                    Quaternion rotationU = Quaternion.LookRotation(currentTarget.bounds.center - XAxis.position);
                    // Zeroing components leaves rotationL with only y and w and rotationU with
                    // only x and w, so the base turns only about its vertical axis and the barrel
                    // only about its x axis.
                    rotationL.x = 0;
                    rotationL.z = 0;
                    rotationU.y = 0;
                    rotationU.z = 0;
                    // The slerp factor is deltaTime times damping; at 60 frames per second and
                    // damping 10, each frame covers about a sixth of the remaining turn.
                    YAxis.transform.localRotation = Quaternion.Slerp(YAxis.transform.localRotation, rotationL, Time.deltaTime * rotationDamping);                    
                    XAxis.transform.localRotation = Quaternion.Slerp(XAxis.transform.localRotation, rotationU, Time.deltaTime * rotationDamping);
                    Debug.DrawLine(XAxis.transform.position, currentTarget.bounds.center);
                    RaycastHit hit;
                    // Only the checker's first layer mask is used, and the ray reaches one unit
                    // past maxRange.
                    if (Physics.Raycast(XAxis.transform.position, XAxis.transform.forward, out hit, maxRange + 1, targetChecker.targetLayers[0]))
                    {
                        if (hit.collider == currentTarget)
                        {
                            Debug.DrawLine(XAxis.transform.position, hit.point, Color.green);
                            targetValid = true;
                            turretAI.hitPoint = hit.point;
                            turretAI.hitNormal = hit.normal;
                        }
                        else
                        {
                            // The ray met another collider, so a fresh target is requested; if
                            // none exists, the collider that was hit becomes the target. Either
                            // way targetValid is set and TurretAI's target is overwritten.
                            Collider target = null;
                            if (turretAI.targetTags.Count == 0)
                            {
                                target = targetChecker.ReturnNearestTarget();
                            }
                            else
                            {
                                target = targetChecker.ReturnTargetWithTags(turretAI.targetTags);
                            }
                            if (target == null)
                            {
                                Debug.DrawLine(XAxis.transform.position, hit.point, Color.green);
                                currentTarget = hit.collider;
                                targetValid = true;
                                turretAI.hitPoint = hit.point;
                                turretAI.hitNormal = hit.normal;
                                turretAI.currentTarget = currentTarget;
                            }
                            else
                            {
                                currentTarget = target;
                                targetValid = true;
                                turretAI.hitPoint = hit.point;
                                turretAI.hitNormal = hit.normal;
                                turretAI.currentTarget = currentTarget;
                            }
                        }
                    }
                    else
                    {
                        // Nothing was hit, so the shot is invalid and the target is cleared until
                        // TurretAI passes one again.
                        targetValid = false;
                        currentTarget = null;
                    }
                }
                else
                {
                    // Without a target the barrel eases back to level at a factor of deltaTime per
                    // frame.
                    XAxis.transform.localRotation = Quaternion.Slerp(XAxis.transform.localRotation, Quaternion.Euler(0, 0, 0), Time.deltaTime * 1);
                }
            }
            else if (aimMultipleTargets)
            {
                // Each ray toward a target tests all layers; a target is removed only when nothing
                // at all lies within maxRange along that direction.
                for (int i = 0; i < currentTargets.Count; i++)
                {
                    Vector3 targetDir = currentTargets[i].bounds.center - XAxis.transform.position;
                    if (Physics.Raycast(XAxis.transform.position, targetDir, maxRange))
                    {
                        Debug.DrawLine(XAxis.transform.position, currentTargets[i].bounds.center, Color.green);
                    }
                    else
                    {
                        currentTargets.RemoveAt(i);
                    }
                }
            }
        }
    }
}
