/*
 * A lightning turret built on TurretWeapon. Shoot marks it active, slows each current target
 * through a SlowdownEvent and plays throttled sounds, while LateUpdate, every tenth of a second,
 * points pooled lightning bolts from shootPosition at the targets and hides bolts whose endpoints
 * are gone. An optional teleport upgrade, installed by a timed coroutine, makes LateUpdate also
 * move one target at a time backward along its facing at a fixed interval. StopShoot hides the
 * bolts but keeps them in the bolts list, and a BuildingDestroyedEvent for this turret's own
 * building marks them deactive and returns them to the Projectiles pool.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using DigitalRuby.ThunderAndLightning;
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace calnelio.TurretSystem
{
    public class Tesla : TurretWeapon
    {
        #region Variables
        public GameObject shootPosition;
        public GameObject boltPrefab;
        public GameObject idleBolt;
        /// <summary>
        /// These are inspector defaults; once the teleport is active, every Shoot replaces both
        /// with values from the defence database.
        /// </summary>
        public float teleportDistance = 10;
        public float teleportInterval = 2f;
        public GameObject teleportHead;
        public GameObject teslaHead;
        bool _teleportActive;
        float nextTeleport;
        /// <summary>
        /// Index into targets of the next enemy to teleport; it is advanced before use and wraps to
        /// zero.
        /// </summary>
        int teleportTargetIndex;

        /// <summary>
        /// Size of the bolt pool created on the first active LateUpdate.
        /// </summary>
        int maxLightningBolts = 6;
        public int targetStartCount;
        float boltCheckInterval = 0.1f;
        public List<LightningBoltPrefabScript> bolts = new List<LightningBoltPrefabScript>();
        /// <summary>
        /// Setting true swaps the visible head to the teleport model; setting false only clears the
        /// flag and leaves both heads as they are.
        /// </summary>
        public bool teleportActive
        {
            get
            {
                return _teleportActive;
            }

            set
            {
                _teleportActive = value;
                if (value)
                {
                    teleportHead.SetActive(true);
                    teslaHead.SetActive(false);
                }
            }
        }
        bool isActive;
        /// <summary>
        /// startSoundFirstTime and endSoundFirstTime make the start and end sounds play once per
        /// shooting run: Shoot clears the end flag when it plays the start sound, and StopShoot
        /// clears the start flag.
        /// </summary>
        bool startSoundFirstTime;
        bool endSoundFirstTime;
        [SoundGroup]
        public string teslaStartSound;
        [SoundGroup]
        public string teslaSingleSound;
        [SoundGroup]
        public string teslaEndSound;
        float lastPlayedTime;
        float boltCheck;
        #endregion

        #region General Methods
        private void OnEnable()
        {
            EventManager.instance.AddListener<BuildingDestroyedEvent>(BuildingDestroyed);
        }
        private void OnDisable()
        {
            EventManager.instance.RemoveListener<BuildingDestroyedEvent>(BuildingDestroyed);
        }

        public void InstallTeleport(float _buildTime, Building _building)
        {
            StartCoroutine(InstallTeleportIE(_buildTime, _building));
        }

        /// <summary>
        /// Marks the building as upgrading and shows a construction site sized by the collider
        /// bounds of the current level's first object. It waits _buildTime seconds by yielding one
        /// frame at a time, then re-enables the building only if its crew equals _CrewRequired and
        /// it has a connected hub. In either case the site is hidden, effects play and the teleport
        /// turns on, with target selection starting from index zero.
        /// </summary>
        IEnumerator InstallTeleportIE(float _buildTime, Building _building)
        {
            _building.isUpgrading = true;
            Bounds _bounds = _building.levels[_building.currentLevel].go[0].gameObject.GetComponent<Collider>().bounds;
            BuildManager.Instance.CreateConstructionSite(_building.instanceIDINT, _building.dataID[_building.currentLevel],
                                                        _building.transform, _bounds, _building);

            float _startTime = Time.time;

            while (Time.time < _startTime + _buildTime)
            {
                yield return null;
            }
            if (_building.currentCrewCount == (int)_building.GetFloat("_CrewRequired") && _building.connectedHub != null)
            {
                EventManager.instance.Raise(new EnableBuildingEvent(_building.instanceIDINT, _building.dataID[_building.currentLevel]));
                _building.isEnabled = true;
            }

            BuildManager.Instance.HideConstructionSite(_building.instanceIDINT, _building.transform, _bounds, _building);
            _building.isUpgrading = false;

            MasterAudio.PlaySound3DAtTransformAndForget("SpecialUpgradeInstall", transform);

            Transform _installFx = PoolManager.Pools["Particles"].prefabs["TowerSpecializationFX"];
            Transform _installFXDeploy = PoolManager.Pools["Particles"].Spawn(_installFx, _building.prop.centerObject.transform.position, _installFx.transform.rotation);
            teleportTargetIndex = 0;
            _building.isTeleportInstalled = true;
            teleportActive = true;
        }

        public override void Shoot()
        {
            base.Shoot();
            isActive = true;
            if (!startSoundFirstTime)
            {
                MasterAudio.PlaySound3DAtTransformAndForget(teslaStartSound, transform);
                startSoundFirstTime = true;
                endSoundFirstTime = false;
            }

            for (int i = 0; i < targets.Count; i++)
            {
                // Single zaps are throttled by a fresh random gap of 0.1 to 1 second on each
                // check, so several targets in one call usually give at most one sound.
                if (Time.time > lastPlayedTime + Random.Range(0.1f, 1.0f))
                {
                    MasterAudio.PlaySound3DAtTransformAndForget(teslaSingleSound, transform);
                    lastPlayedTime = Time.time;
                }
                // Raised for every target on every Shoot call, with the slowdown amount read from
                // the building each time.
                EventManager.instance.Raise(new SlowdownEvent(targets[i].gameObject.GetInstanceID(), turretAI.building.GetFloat("_Slowdown")));
            }
            if (teleportActive)
            {
                teleportDistance = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "TELEPORT", "_TeleportDistance");
                teleportInterval = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "TELEPORT", "_TeleportInterval");
            }
        }

        public override void StopShoot()
        {
            isActive = false;
            startSoundFirstTime = false;
            // Bolts are only deactivated here; the list keeps them, so the next LateUpdate reuses
            // them instead of spawning more.
            idleBolt.gameObject.SetActive(false);
            for (int i = 0; i < bolts.Count; i++)
            {
                bolts[i].gameObject.SetActive(false);
            }
            if (!endSoundFirstTime)
            {
                MasterAudio.PlaySound3DAtTransformAndForget(teslaEndSound, transform);
                endSoundFirstTime = true;
            }
        }

        public void LateUpdate()
        {
            if (!isActive)
                return;
            // Any exception in the bolt block is swallowed. That skips the rest of that bolt
            // update but still lets the teleport step below run.
            try
            {
                // Bolt work runs at most once per boltCheckInterval, while the teleport timing
                // below is checked every frame.
                if (Time.time > boltCheck + boltCheckInterval)
                {
                    boltCheck = Time.time;
                    idleBolt.gameObject.SetActive(true);
                    //spawning bolt pool
                    if (bolts.Count == 0)
                    {
                        // Bolts are spawned only when the list is empty, up to maxLightningBolts;
                        // a failed spawn is skipped, so the list may hold fewer.
                        for (int i = 0; i < maxLightningBolts; i++)
                        {
                            Transform _bolt = PoolManager.Pools["Projectiles"].prefabs[boltPrefab.name];
                            Transform newBolt = PoolManager.Pools["Projectiles"].Spawn(_bolt, transform.position, Quaternion.identity);
                            if (newBolt == null)
                            {
                                continue;
                            }
                            newBolt.transform.tag = "Untagged";

                            LightningBoltPrefabScript scr = newBolt.GetComponent<LightningBoltPrefabScript>();
                            bolts.Add(scr);
                        }
                    }

                    //assign targets to bolts
                    for (int i = 0; i < targets.Count; i++)
                    {
                        // Target i drives bolt i, and targets beyond the bolt count get no bolt.
                        // Bolts tagged deactive by BuildingDestroyed are left alone.
                        if (i < bolts.Count)
                        {
                            if (bolts[i].transform.tag == "deactive")
                                continue;

                            if (targets[i] == null)
                                continue;

                            if (i < maxLightningBolts)
                            {
                                bolts[i].gameObject.SetActive(true);
                                bolts[i].Source = shootPosition;
                                bolts[i].Destination = targets[i].gameObject;
                            }
                            else
                            {
                                if (targetStartCount >= maxLightningBolts)
                                {
                                    targetStartCount = 0;
                                }
                                bolts[targetStartCount].gameObject.SetActive(true);
                                bolts[targetStartCount].Source = shootPosition;
                                bolts[targetStartCount].Destination = targets[i].gameObject;
                                targetStartCount++;
                            }
                        }
                    }

                    //disable bolts
                    for (int i = 0; i < bolts.Count; i++)
                    {
                        if (bolts[i].transform.tag == "deactive")
                            continue;

                        // Hides a bolt whose destination is deactive, inactive or gone, or whose
                        // source is gone, so it doesn't stay drawn to a dead enemy.
                        if (bolts[i].Destination.gameObject == null || bolts[i].Destination.gameObject.tag == "deactive" ||
                            !bolts[i].Destination.gameObject.activeSelf || bolts[i].Source.gameObject == null)
                        {
                            bolts[i].gameObject.SetActive(false);
                        }
                    }
                }
            }
            catch
            {
            }

            if (teleportActive)
            {
                // nextTeleport holds the time of the last teleport, so one happens every
                // teleportInterval seconds while the turret is active.
                if (Time.time > nextTeleport + teleportInterval)
                {
                    nextTeleport = Time.time;
                    // The index is advanced before selection. Right after install, with two or
                    // more targets the first one teleported is index 1; with one target it wraps
                    // back to 0.
                    teleportTargetIndex++;
                    if (teleportTargetIndex >= targets.Count)
                    {
                        teleportTargetIndex = 0;
                    }

                    Collider _teleportTarget = targets.Count > 0 ? targets[teleportTargetIndex] : null;
                    
                    // Targets whose tag contains crasher, mutated or shocker are never moved, and
                    // that interval passes without a teleport.
                    if (_teleportTarget != null && !_teleportTarget.tag.Contains("crasher") && !_teleportTarget.tag.Contains("mutated") && !_teleportTarget.tag.Contains("shocker"))
                    {
                        // Moves the enemy back along its own facing: an enemy at (0,0,50) facing
                        // +z with a distance of 10 lands at (0,0,40).
                        Vector3 preTarget = _teleportTarget.transform.position - _teleportTarget.transform.forward * teleportDistance;
                        //particle at start and end
                        Transform teleportstartFX = PoolManager.Pools["Particles"].prefabs["TeleportStartFX"];
                        Transform teleportEndFX = PoolManager.Pools["Particles"].prefabs["TeleportEndFX"];
                        Transform teleportStart = PoolManager.Pools["Particles"].Spawn(teleportstartFX, _teleportTarget.transform.position, teleportstartFX.transform.rotation);
                        // The end effect starts at the old position and DOTween slides it to the
                        // new one over 0.3 seconds, while the enemy itself jumps there at once.
                        Transform teleportEnd = PoolManager.Pools["Particles"].Spawn(teleportEndFX, _teleportTarget.transform.position, teleportEndFX.transform.rotation);
                        teleportEnd.transform.DOMove(preTarget, 0.3f);
                        _teleportTarget.transform.position = preTarget;
                    }
                }
            }
        }

        /// <summary>
        /// Responds only to the event for this turret's own building. The deactive tag makes
        /// LateUpdate skip these bolts after they go back to the pool.
        /// </summary>
        private void BuildingDestroyed(BuildingDestroyedEvent _event)
        {
            if (_event.id != turretAI.building.instanceIDINT)
                return;
            
            isActive = false;
            foreach (var bolt in bolts)
            {
                bolt.transform.tag = "deactive";
                PoolManager.Pools["Projectiles"].Despawn(bolt.transform);
            }
        }
        #endregion
    }
}
