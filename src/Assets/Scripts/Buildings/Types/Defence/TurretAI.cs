/*
 * Chooses targets for a turret each frame and passes them to the aim and weapon components on the
 * same object. Building events, matched by the parent Building's instance id, switch the turret on
 * or off and refresh ranges after crew upgrades. The enable event also loads weapon stats, either
 * from the building or from the MINIGUN row of the DBDefence table. A shockwave pauses the turret
 * for the event's duration. Update picks one, several or all targets depending on targetCount and
 * asks TurretAim to turn toward them. In single-target mode it fires only while TurretAim reports
 * a valid line to the target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

namespace calnelio.TurretSystem
{
    [RequireComponent(typeof(TurretTargetChecker))]
    [RequireComponent(typeof(TurretAim))]
    [RequireComponent(typeof(TurretWeapon))]
    public class TurretAI : MonoBehaviour
    {
        /// <summary>
        /// False after Start until an EnableBuildingEvent for this building arrives; Update does
        /// nothing while it is false.
        /// </summary>
        public bool isEnabled;
        [Header("References")]
        public TurretTargetChecker targetChecker;
        public TurretAim turretAim;
        public TurretWeapon turretWeapon;
        public Building building;
        /// <summary>
        /// With lockTarget set, the target is kept until it is lost, deactivated or leaves the
        /// range ring; without it the target is re-queried every frame.
        /// </summary>
        [Header("Target settings")]
        public bool lockTarget;
        /// <summary>
        /// An empty list takes the nearest target; otherwise the checker selects by these tags.
        /// </summary>
        public List<string> targetTags;

        /// <summary>
        /// Point and normal of the last confirming barrel ray, written by TurretAim.
        /// </summary>
        public Vector3 hitPoint;
        public Vector3 hitNormal;

        public Collider currentTarget;
        /// <summary>
        /// Created by EnableTurret; the locked multi-target branch of Update iterates it.
        /// </summary>
        private List<Collider> currentTargets;
        /// <summary>
        /// 1 tracks one target, -1 every target in range, and a value above 1 that many targets;
        /// any other value selects no branch in Update.
        /// </summary>
        public int targetCount = 1;

        /// <summary>
        /// Set while a shockwave pause runs; it blocks Update and further shockwave hits.
        /// </summary>
        private bool isShocked;

        public float maxRange;
        public float minRange;

        /// <summary>
        /// Time of the last radius refresh from _MaxRange, spaced at least radiusCheckInterval (3
        /// seconds) apart.
        /// </summary>
        private float radiusCheckTime;
        private float radiusCheckInterval = 3f;

        private void OnEnable()
        {
            EventManager.instance.AddListener<EnableBuildingEvent>(EnableTurret);
            EventManager.instance.AddListener<DisableBuildingEvent>(DisableTurret);
            EventManager.instance.AddListener<BuildingDestroyedEvent>(BuildingDestroyed);
            EventManager.instance.AddListener<ShockwaveHitEvent>(ShockWaveHit);
            EventManager.instance.AddListener<CrewUpgradeEvent>(CrewUpgrade);
        }

        private void OnDisable()
        {
            EventManager.instance.RemoveListener<EnableBuildingEvent>(EnableTurret);
            EventManager.instance.RemoveListener<DisableBuildingEvent>(DisableTurret);
            EventManager.instance.RemoveListener<BuildingDestroyedEvent>(BuildingDestroyed);
            EventManager.instance.RemoveListener<ShockwaveHitEvent>(ShockWaveHit);
            EventManager.instance.RemoveListener<CrewUpgradeEvent>(CrewUpgrade);
        }

        /// <summary>
        /// Copies both ranges to the checker and resizes its radius from _MaxRange. Only
        /// _FireStrength is reloaded from the building's values, even when a minigun is installed.
        /// </summary>
        private void CrewUpgrade(CrewUpgradeEvent _event)
        {
            if (building == null)
            {
                return;
            }
            if (_event.id == building.instanceIDINT)
            {
                maxRange = building.GetFloat("_MaxRange");
                minRange = building.GetFloat("_MinRange");
                targetChecker.minRange = minRange;
                targetChecker.maxRange = maxRange;
                turretWeapon.fireStrength = building.GetFloat("_FireStrength");
                targetChecker.SetRadius(building.GetFloat("_MaxRange"));
            }
        }

        /// <summary>
        /// Allocates an empty target list, enables aim and weapon, then loads weapon stats. With a
        /// minigun installed the stats come from the MINIGUN row of DBDefence instead of the
        /// building, and the preload and cooldown timers start at their full values.
        /// </summary>
        private void EnableTurret(EnableBuildingEvent _event)
        {
            if (_event.id == building.instanceIDINT)
            {
                currentTargets = new List<Collider>();
                turretAim.isEnabled = true;
                turretWeapon.isEnabled = true;
                isEnabled = true;
                if (!building.isMinigunInstalled)
                {
                    turretWeapon.fireRate = building.GetFloat("_FireRate");
                    turretWeapon.loadTime = building.GetFloat("_LoadTime");
                    turretWeapon.ammunition = building.GetFloat("_Ammunition");
                    turretWeapon.fireStrength = building.GetFloat("_FireStrength");
                    turretWeapon.shieldAttack = building.GetFloat("_ShieldAttack");
                }
                else
                {
                    turretWeapon.fireRate = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_FireRate");
                    turretWeapon.loadTime = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_LoadTime");
                    turretWeapon.ammunition = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_Ammunition");
                    turretWeapon.fireStrength = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_FireStrength");
                    turretWeapon.shieldAttack = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_ShieldAttack");
                    turretWeapon.preload = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_Preload");
                    turretWeapon.cooldown = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_Cooldown");

                    turretWeapon.preloadTime = turretWeapon.preload;
                    turretWeapon.cooldownTime = turretWeapon.cooldown;
                }
                maxRange = building.GetFloat("_MaxRange");
                minRange = building.GetFloat("_MinRange");
                targetChecker.minRange = minRange;
                targetChecker.maxRange = maxRange;
                targetChecker.sc.isTrigger = true;
                targetChecker.SetRadius(building.GetFloat("_MaxRange"));
            }
        }

        /// <summary>
        /// Clears the aim and weapon flags and stops any shooting in progress.
        /// </summary>
        private void DisableTurret(DisableBuildingEvent _event)
        {
            if (building == null)
            {
                return;
            }
            if (_event.id == building.instanceIDINT)
            {
                turretAim.isEnabled = false;
                turretWeapon.isEnabled = false;
                turretWeapon.StopShoot();
                isEnabled = false;
            }
        }

        /// <summary>
        /// References are fetched here, so the parent transform must hold a Building; the turret
        /// starts disabled.
        /// </summary>
        private void Start()
        {
            targetChecker = GetComponent<TurretTargetChecker>();
            turretAim = GetComponent<TurretAim>();
            turretWeapon = GetComponent<TurretWeapon>();
            building = transform.parent.GetComponent<Building>();
            isEnabled = false;
        }

        /// <summary>
        /// Stops aiming and shooting; unlike DisableTurret it leaves turretWeapon.isEnabled
        /// unchanged.
        /// </summary>
        public void BuildingDestroyed(BuildingDestroyedEvent _event)
        {
            if (building.instanceIDINT == _event.id)
            {
                isEnabled = false;
                turretAim.isEnabled = false;
                turretWeapon.StopShoot();
            }
        }

        /// <summary>
        /// The event's colliderID is compared with the building id; a hit while already shocked is
        /// ignored, so pauses neither stack nor extend.
        /// </summary>
        public void ShockWaveHit(ShockwaveHitEvent _event)
        {
            if (_event.colliderID == building.instanceIDINT)
            {
                if (!isShocked)
                {
                    isShocked = true;
                    turretWeapon.StopShoot();
                    StartCoroutine(ShockwaveHitTimer(_event));
                }
            }
        }

        /// <summary>
        /// Spawns the EMP effect from the Particles pool at the building's centre, parented to the
        /// turret, and shows a no-energy icon for the event's duration. It then clears the icon,
        /// ends the pause and despawns the effect. Example: a _Size of 6 gives the particle shape a
        /// radius of 3.
        /// </summary>
        private IEnumerator ShockwaveHitTimer(ShockwaveHitEvent _event)
        {
            Transform _empPrefab = PoolManager.Pools["Particles"].prefabs["shockerEMPBuildingFX"];
            Transform _emp = null;
            if (_empPrefab != null)
            {
                _emp = PoolManager.Pools["Particles"].Spawn(_empPrefab, building.prop.centerObject.transform.position, Quaternion.identity, transform);

                if (_emp != null)
                {
                    ParticleSystem.ShapeModule _shape = _emp.GetComponent<ParticleSystem>().shape;
                    _shape.radius = (building.GetFloat("_Size")) / 2;
                }

                UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.noEnergy, 0f);
                yield return new WaitForSeconds(_event.duration);
                UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.none, 0f);
                isShocked = false;

                if (_emp != null)
                {
                    PoolManager.Pools["Particles"].Despawn(_emp);
                }
            }
        }

        /// <summary>
        /// Disabled or shocked turrets return first; after that, the branch is chosen by
        /// targetCount.
        /// </summary>
        private void Update()
        {
            if (!isEnabled)
            {
                return;
            }

            if (isShocked)
            {
                return;
            }

            // Single-target mode: without a lock the target is re-queried every frame, by tags or
            // nearest.
            if (targetCount == 1)
            {
                //-- get target
                if (!lockTarget)
                {
                    if (targetTags.Count == 0)
                    {
                        currentTarget = targetChecker.ReturnNearestTarget();
                    }
                    else
                    {
                        currentTarget = targetChecker.ReturnTargetWithTags(targetTags);
                    }
                }
                else
                {
                    // A locked target is replaced when it was destroyed, its object is inactive,
                    // or it is tagged deactive.
                    if (!currentTarget || !currentTarget.gameObject.activeSelf || currentTarget.tag == "deactive")
                    {
                        if (targetTags.Count == 0)
                        {
                            currentTarget = targetChecker.ReturnNearestTarget();
                        }
                        else
                        {
                            currentTarget = targetChecker.ReturnTargetWithTags(targetTags);
                        }
                    }

                    if (currentTarget)
                    {
                        // Distance is measured on the ground plane from the building's centre,
                        // using squares. Example: with minRange 2 and maxRange 10, an offset of
                        // (6, 8) gives 100, which is not above 100, so the target stays; an offset
                        // of (6, 9) gives 117, so a new target is fetched.
                        float _distanceTarget = (new Vector2(building.prop.centerObject.transform.position.x, building.prop.centerObject.transform.position.z)
                            - new Vector2(currentTarget.transform.position.x, currentTarget.transform.position.z)).sqrMagnitude;
                        if (_distanceTarget < minRange * minRange || _distanceTarget > maxRange * maxRange)
                        {
                            if (targetTags.Count == 0)
                            {
                                currentTarget = targetChecker.ReturnNearestTarget();
                            }
                            else
                            {
                                currentTarget = targetChecker.ReturnTargetWithTags(targetTags);
                            }
                        }
                    }
                }

                if (!currentTarget)
                {
                    turretWeapon.StopShoot();
                    return;
                }
                // AimTarget only stores the target; targetValid comes from TurretAim's own Update
                // raycast, so firing follows that component's latest check.
                turretAim.AimTarget(currentTarget);
                if (turretAim.targetValid)
                {
                    turretWeapon.ShootTarget(currentTarget);
                }
                else
                {
                    turretWeapon.StopShoot();
                }
            }
            else if (targetCount == -1)
            {
                // All-in-range mode: a null or empty list stops shooting.
                List<Collider> t = targetChecker.ReturnAllTargetsWithinRange();
                if (t != null)
                {
                    if (t.Count > 0)
                    {
                        turretAim.AimMultipleTargets(t);
                        turretWeapon.ShootMultipleTargets(t);
                    }
                    else
                    {
                        turretWeapon.StopShoot();
                    }
                }
                else
                {
                    turretWeapon.StopShoot();
                }
            }
            else if (targetCount > 1)
            {
                //-- get target
                if (!lockTarget)
                {
                    // Without a lock, the checker is asked for targetCount targets every frame.
                    currentTargets = targetChecker.ReturnTargets(targetCount);
                }
                else
                {
                    // Locked mode drops lost or deactivated entries, and any count other than
                    // targetCount triggers a full re-query.
                    for (int i = 0; i < currentTargets.Count; i++)
                    {
                        if (!currentTargets[i] || (!currentTargets[i].gameObject.activeSelf || currentTargets[i].tag == "deactive"))
                        {
                            currentTargets.RemoveAt(i);
                        }
                    }

                    if(currentTargets.Count != targetCount)
                    {
                        currentTargets = targetChecker.ReturnTargets(targetCount);
                    }
                }

                if (currentTargets.Count > 0)
                {
                    turretAim.AimMultipleTargets(currentTargets);
                    turretWeapon.ShootMultipleTargets(currentTargets);
                }
                else
                {
                    turretWeapon.StopShoot();
                }
            }

            // radiusCheckTime advances only when no single target is held, so once 3 seconds have
            // passed the refresh runs on the first frame without a target.
            if (Time.time > radiusCheckTime + radiusCheckInterval)
            {
                if (currentTarget == null)
                {
                    radiusCheckTime = Time.time;
                    targetChecker.SetRadius(building.GetFloat("_MaxRange"));
                }
            }
        }

        /// <summary>
        /// Editor marker: a half-unit sphere two units above the turret, green when enabled and red
        /// otherwise.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (isEnabled)
            {
                Gizmos.color = Color.green;
            }
            else
            {
                Gizmos.color = Color.red;
            }
            Vector3 _lampPos = new Vector3(transform.position.x, transform.position.y + 2, transform.position.z);
            Gizmos.DrawSphere(_lampPos, 0.5f);
        }
    }
}
