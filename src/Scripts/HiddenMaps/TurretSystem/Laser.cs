/*
 * Drives a beam weapon on top of TurretWeapon. Shoot applies the base damage, creates the beam
 * once under shootPosition, starts audio and muzzle objects, and parents a pooled hit particle to
 * the first target. LateUpdate then stretches the beam to that target every checkRate seconds
 * while isActive is set. StopShoot shrinks the beams rather than destroying them, hides the
 * effects and plays the end sound. InstallPrisma runs a timed build and then sets prismaActive,
 * after which each Shoot also damages colliders near the first target through secondary beams.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using DarkTonic.MasterAudio;
using DG.Tweening;
using AgentBehaviour;

namespace calnelio.TurretSystem {

    public class Laser : TurretWeapon
    {

        /// <summary>
        /// Kept as a float but used as a loop bound for beam and target slots; the prismaActive
        /// setter overwrites it from the database.
        /// </summary>
        public float prismaMaxTargets = 3;
        public float prismaSubStrength = 0.5f;

        /// <summary>
        /// LateUpdate rescales the beams at most once per this many seconds, measured against
        /// lastCheck.
        /// </summary>
        private float checkRate = 0.05f;

        public TurretTargetChecker targetChecker;

        public GameObject xLaser;

        public GameObject xPrisma;

        public GameObject shootPosition;

        //bullets

        public GameObject laserBulletPrefab;

        //Instantiated laser bullet      

        private GameObject laserBullet;

        /// <summary>
        /// Index 0 follows the primary target and indexes from 1 follow prisma targets; entries
        /// come from the Particles pool and are only moved and toggled by this class.
        /// </summary>
        private List<GameObject> laserHitFX = new List<GameObject>();

        private GameObject currentTarget;
        private Collider lastTarget;

        //prisma
        ////////////////////////////

        public GameObject prismaBulletPrefab;

        //Instantiated laser bullets (prisma)

        private List<GameObject> prismaLaserBullets;

        //prisma's targets

        private List<PrismaTargets> prismaTargets = new List<PrismaTargets>();

        /////////////////////////////
 

        public float xLaserScale = 1.0f;

        /// <summary>
        /// Gate for LateUpdate: Shoot sets it true and StopShoot sets it false, so beams are only
        /// rescaled while firing.
        /// </summary>
        private bool isActive;

        private bool _prismaActive;
        /// <summary>
        /// Assigning this property does more than store the flag; any assignment triggers the
        /// setter's reload and visual swap.
        /// </summary>
        public bool prismaActive
        {
            get
            {
                return _prismaActive;
            }
            set
            {
                _prismaActive = value;
                // Runs on every assignment, true or false, reloading three values from
                // DBSystemManager under the DBDefence and PRISMA keys; fireStrength is the base
                // field, so the base Shoot damage changes as well.
                prismaSubStrength = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "PRISMA", "_FireSubStrength");
                fireStrength = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "PRISMA", "_FireStrength");
                prismaMaxTargets = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "PRISMA", "_MaxTargets");
                // Swaps the plain beam visual for the prisma one; this setter has no path that
                // swaps back.
                xLaser.SetActive(false);
                xPrisma.SetActive(true);
                // Relies on turretAI, which the base Start fetches from the same GameObject.
                turretAI.turretAim.fastRotation = false;
            }
        }

        public GameObject gunfire;

        public GameObject prismaGunfire;

        //audio

        private bool audioIsPlaying;

        [SoundGroup]
        public string laserStartSound;
        [SoundGroup]
        public string laserLoopSound;
        [SoundGroup]
        public string laserEndSound;
        [SoundGroup]
        public string prismaStartSound;
        [SoundGroup]
        public string prismaloopSound;
        [SoundGroup]
        public string prismaEndSound;

        private float lastCheck;

        private bool hitFXActive;

        /// <summary>
        /// Returns at once; the build runs over the following frames in InstallPrismaIE.
        /// </summary>
        public void InstallPrisma(float _buildTime, Building _building)
        {

            StartCoroutine(InstallPrismaIE(_buildTime, _building));
        }

        /// <summary>
        /// Marks the building as upgrading, shows a construction site, waits _buildTime seconds,
        /// then enables the building if it qualifies, removes the site and switches this weapon
        /// into prisma mode.
        /// </summary>
        IEnumerator InstallPrismaIE(float _buildTime, Building _building)
        {

            _building.isUpgrading = true;

            // The same bounds are passed to both the create and hide calls so the construction
            // site is built and removed over the same area.
            Bounds _objBounds = _building.levels[_building.currentLevel].go[0].gameObject.GetComponent<Collider>().bounds;

            BuildManager.Instance.CreateConstructionSite(_building.instanceIDINT, _building.dataID[_building.currentLevel], _building.transform, _objBounds, _building);


            float _startTime = Time.time;

            // Yields one frame at a time until the time has passed; with a _buildTime of zero or
            // less the loop is skipped and the rest runs in the same frame.
            while (Time.time < _startTime + _buildTime)
            {
                yield return null;
            }

            // The building is raised as enabled only when its crew count equals _CrewRequired and
            // it has a connected hub; otherwise its isEnabled is left as it was.
            if (_building.currentCrewCount == (int)_building.GetFloat("_CrewRequired") && _building.connectedHub != null)
            {
                EventManager.instance.Raise(new EnableBuildingEvent(_building.instanceIDINT, _building.dataID[_building.currentLevel]));
                _building.isEnabled = true;
            }

            BuildManager.Instance.HideConstructionSite(_building.instanceIDINT, _building.transform, _objBounds, _building);


            _building.isUpgrading = false;

            MasterAudio.PlaySound3DAtTransformAndForget("SpecialUpgradeInstall", transform, 1f, null, 0f, null);

            // Spawns the specialization particle effect from the pool at the building's center
            // object.
            Transform startUpFX = PoolManager.Pools["Particles"].prefabs["TowerSpecializationFX"];

            PoolManager.Pools["Particles"].Spawn(startUpFX, _building.prop.centerObject.transform.position, startUpFX.transform.rotation);

            //set prisma active

            _building.isPrismaInstalled = true;

            // Set last so prisma targeting, values and visuals only take effect once the build has
            // finished.
            prismaActive = true;

        }

        public override void Shoot()
        {
            // The base Shoot hits every collider in targets with fireStrength when
            // independentDamage is set, before any beam visuals are handled here.
            base.Shoot();

            //display a laser bullet
            if (laserBullet == null) //safety check
            {
            
                // The beam is parented to shootPosition so it follows the turret's aim; later
                // shots reuse it because StopShoot only shrinks it.
                if (!prismaActive)
                {
                    //normal laser bullet
                    laserBullet = Instantiate(laserBulletPrefab, shootPosition.transform.position, shootPosition.transform.rotation) as GameObject;
                    laserBullet.transform.parent = shootPosition.transform;
                }
                else
                {
                    //prisma laser bullet
                    laserBullet = Instantiate(prismaBulletPrefab, shootPosition.transform.position, shootPosition.transform.rotation) as GameObject;
                    laserBullet.transform.parent = shootPosition.transform;            
                }


            }

            //play start / loop audio
            if (audioIsPlaying == false)
            {
                // Start and loop sounds play once per firing run; StopShoot clears the flag so the
                // next run plays them again.
                audioIsPlaying = true;
                PlayStartAudio();
            }

            //activate gunfire

            gunfire.gameObject.SetActive(true);

            //activate prisma gunfire if prisma

            if (prismaGunfire != null)

            prismaGunfire.SetActive(prismaActive);

            //place the hit fx on the target position depending on the distance of the target
            if (laserHitFX.Count == 0)
            {
                // First shot only: spawns a hit particle from the pool and attaches it to the
                // target at a local offset of (0, 1, 0.5).
                Transform laserHitFXPrefab = PoolManager.Pools["Particles"].prefabs["laserHitParticles"];

                Transform laserHitFXInstance = PoolManager.Pools["Particles"].Spawn(laserHitFXPrefab, targets[0].gameObject.transform.position, Quaternion.Euler(new Vector3(0, -90, 0)));
                laserHitFXInstance.transform.parent = targets[0].gameObject.transform;
                laserHitFXInstance.transform.localPosition = new Vector3(0, 1.0f, 0.5f);
                laserHitFXInstance.transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 0));
                laserHitFXInstance.gameObject.SetActive(true);

                currentTarget = targets[0].gameObject;

                laserHitFX.Add(laserHitFXInstance.gameObject);
            }
            else
            {
                // Later shots move the existing primary hit particle onto whatever collider is now
                // targets[0].
                laserHitFX[0].transform.parent = targets[0].gameObject.transform;
                laserHitFX[0].transform.localPosition = new Vector3(0, 1.0f, 0.5f);
                laserHitFX[0].transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 0));
                laserHitFX[0].SetActive(true);
                currentTarget = targets[0].gameObject;

            }

            isActive = true;



            //prisma

            if (prismaActive)
            {

                //allow 2 laser targets with half the strenght

                if (targets[0] == null)
                {
                    // Without a first target there is no origin for the secondary beams, so prisma
                    // work is skipped for this shot.
                    return;
                }

                // Halves the beam width, since LateUpdate uses this value as the x scale of the
                // primary beam.
                xLaserScale = 0.5f;

                if (targetChecker == null)
                {
                    // Fetched lazily from the same GameObject when not assigned in the inspector.
                    targetChecker = GetComponent<TurretTargetChecker>();
                }

                //prisma cones
                if (prismaLaserBullets == null)
                {
                    // Runs only on the first prisma shot, because prismaLaserBullets stays
                    // non-null afterwards; the existing beam is replaced with the prisma prefab
                    // and prismaMaxTargets secondary beams are created once.
                    Destroy(laserBullet);

                    laserBullet = Instantiate(prismaBulletPrefab, shootPosition.transform.position, shootPosition.transform.rotation) as GameObject;
                    laserBullet.transform.parent = shootPosition.transform;

                    prismaLaserBullets = new List<GameObject>();

                    //instantiate additional laser cones
                    for (int i = 0; i < prismaMaxTargets; i++)
                    {
                        GameObject _laserBullet = Instantiate(prismaBulletPrefab, shootPosition.transform.position, shootPosition.transform.rotation) as GameObject;
                        _laserBullet.transform.parent = shootPosition.transform;

                        prismaLaserBullets.Add(_laserBullet);

                        // Grows the hit particle list up to prismaMaxTargets entries; with a
                        // maximum of 3 and one primary entry already present, entries 1 and 2 are
                        // added and the third pass adds nothing.
                        if (laserHitFX.Count < prismaMaxTargets)
                        {
                            Transform laserHitFXPrefab = PoolManager.Pools["Particles"].prefabs["laserHitParticles"];

                            Transform laserHitFXInstance = PoolManager.Pools["Particles"].Spawn(laserHitFXPrefab, targets[0].gameObject.transform.position, Quaternion.Euler(new Vector3(0, -90, 0)));
                            // New secondary hit particles wait hidden under the turret until a
                            // prisma target is assigned to them.
                            laserHitFXInstance.transform.parent = transform;

                            laserHitFXInstance.gameObject.SetActive(false);

                            laserHitFX.Add(laserHitFXInstance.gameObject);
                        }
                    }

                }

                //find targets nearby first target
                //attack
                List<Collider> nearbyTargets = targetChecker.ReturnTargetsInRangeFromPoint(targets[0].transform, 10f);
                // Searches a 10 unit XZ radius around the first target. The returned list is the
                // checker's cached returnTargets field, so removing entries here also changes that
                // cached list.
                prismaTargets.Clear();

                if (nearbyTargets != null)
                {

                    if (nearbyTargets.Count > 0)
                    {
                        for (int i = 0; i < nearbyTargets.Count; i++)
                        {
                            // Drops the primary target so secondary beams only go to other
                            // colliders.
                            if (nearbyTargets[i] == targets[0])
                            {
                                nearbyTargets.RemoveAt(i);
                            }

                        }
                        prismaTargets = new List<PrismaTargets>();
                        for (int i = 0; i < prismaMaxTargets; i++)
                        {
                            // Picks a random nearby collider for each slot, so the same collider
                            // can land in more than one slot.
                            int lowesTargetIndex = UnityEngine.Random.Range(0, nearbyTargets.Count);

                            // Only as many slots as there are nearby colliders are filled: with 2
                            // nearby and a maximum of 3, slots 0 and 1 get targets.
                            if (i < nearbyTargets.Count)
                            {
                                // The empty catch discards any exception from this slot, leaving
                                // it without a target or hit particle while the loop continues.
                                try
                                {
                                    
                                    prismaTargets.Add(
                                        new PrismaTargets(nearbyTargets[lowesTargetIndex], nearbyTargets[lowesTargetIndex].GetComponent<AgentHit>())
                                        );

                                    // Offset by one because hit particle 0 belongs to the primary
                                    // target.
                                    laserHitFX[i + 1].transform.parent = nearbyTargets[lowesTargetIndex].gameObject.transform;
                                    laserHitFX[i + 1].transform.localPosition = new Vector3(0, 1.0f, 0.5f);
                                    laserHitFX[i + 1].transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 0));
                                    laserHitFX[i + 1].gameObject.SetActive(true);
                                }
                                catch { }
                            }

                        }


                    } 
                }
                else
                {
                    // When the checker returns null, every secondary hit particle is hidden and
                    // parented back to the turret.
                    for (int i = 1; i < laserHitFX.Count; i++)
                    {
                        laserHitFX[i].transform.parent = transform;
                        laserHitFX[i].gameObject.SetActive(false);
                    }

                }

                //damage prisma targets
                
                for (int i = 0; i < prismaTargets.Count; i++)
                {
                   // Each secondary target takes prismaSubStrength, in addition to the base Shoot
                   // damage dealt to the primary target.
                   prismaTargets[i].target.gameObject.GetComponent<AgentHit>().Hit(prismaSubStrength, 0f, transform, HitEvent.SenderID.laser);
                }
                
                //first target damages with strenght of targets.length (3)
                if (prismaTargets.Count == 0 || prismaTargets == null)
                {
                    // With no secondary targets the primary absorbs the combined share, for
                    // example 0.5 × 3 = 1.5, on top of the base damage.
                    targets[0].gameObject.GetComponent<AgentHit>().Hit(prismaSubStrength * prismaMaxTargets, 0f, transform, HitEvent.SenderID.laser);
                }
            }


        }

        /// <summary>
        /// Beams are scaled down to 0.01 instead of destroyed, so the next Shoot reuses them and
        /// LateUpdate restores their size.
        /// </summary>
        public override void StopShoot()
        {

            if (laserBullet)
                laserBullet.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            if (prismaActive && prismaLaserBullets != null)
            {
                for (int i = 0; i < prismaLaserBullets.Count; i++)
                {
                    prismaLaserBullets[i].transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
                }
            }

            //deactivate gunfire

            gunfire.gameObject.SetActive(false);

            //deactivate prisma gunfire
        

            if (prismaGunfire != null)

                prismaGunfire.SetActive(false);

            // Hit particles are parented back to the turret so they stop following targets that
            // may move or be destroyed.
            for (int i = 0; i < laserHitFX.Count; i++)
            {
                laserHitFX[i].gameObject.SetActive(false);
                laserHitFX[i].transform.parent = transform;
            }
            isActive = false;

            // End sound and loop stop only happen if a start was played, which keeps repeated
            // StopShoot calls quiet.
            if (audioIsPlaying == true)
            {
                PlayStopAudio();
                audioIsPlaying = false;
            }
        }

        /// <summary>
        /// Runs after movement each frame so the beam length matches where the target ended up.
        /// </summary>
        void LateUpdate()
        {
            if (!isActive)
                return;

            if (Time.time > lastCheck + checkRate)
            {
                lastCheck = Time.time;


                // The beam's z scale is this distance minus 0.5: a target 10.5 units away gives a
                // length of 10, with width xLaserScale.
                float laserSize = Vector3.Distance(shootPosition.transform.position, targets[0].bounds.center);

                if (laserBullet)
                {

                    //check the distance of the target and scale the laser visualization accordingly
                    laserBullet.transform.localScale = new Vector3(1f * xLaserScale, 1, laserSize - 0.5f);
                }

                if (prismaActive)
                {

                    if (prismaLaserBullets != null)
                    {

                        //set the prisma laser bullets according to the distance of the targets

                        for (int b = 0; b < prismaLaserBullets.Count; b++)
                        {

                            // Beams beyond the number of chosen prisma targets are left at
                            // whatever scale they last had.
                            if (b < prismaTargets.Count)
                            {

                                // Secondary beams start at the primary target's center, point at
                                // their own target and use 0.3 of xLaserScale as width, 0.15 in
                                // prisma mode; a missing or killed target shrinks its beam to 0.01
                                // instead.
                                if (prismaTargets[b].target != null && targets[0] != null && !prismaTargets[b].agentHit.isKilled)
                                {

                                    prismaLaserBullets[b].transform.position = targets[0].bounds.center;

                                    prismaLaserBullets[b].transform.LookAt(prismaTargets[b].target.bounds.center);

                                    float prismaLaserSize = Vector3.Distance(targets[0].bounds.center, prismaTargets[b].target.transform.position);
                                    prismaLaserBullets[b].transform.localScale = new Vector3(1 * (xLaserScale * 0.3f), 1, prismaLaserSize - 0.5f);
                                }
                                else
                                {

                                    prismaLaserBullets[b].transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
                                }
                            }
                        }
                    }
                }
            }
        }

        #region audio

        /// <summary>
        /// Plays the start sound for the current mode and then the matching loop sound.
        /// </summary>
        void PlayStartAudio()
        {
            //laser
            if (prismaActive == false)
            {
                MasterAudio.PlaySound3DAtTransformAndForget(laserStartSound, transform);
            }//prisma
            else
            {
                MasterAudio.PlaySound3DAtTransformAndForget(prismaStartSound, transform);
            }

            PlayLoopAudio();
        }

        /// <summary>
        /// Loop sounds are fire-and-forget here; PlayStopAudio ends them by stopping the group on
        /// this transform.
        /// </summary>
        void PlayLoopAudio()
        {
            //laser
            if (prismaActive == false)
            {
                MasterAudio.PlaySound3DAtTransformAndForget(laserLoopSound, transform);
            }//prisma
            else
            {
                MasterAudio.PlaySound3DAtTransformAndForget(prismaloopSound, transform);
            }
        }

        /// <summary>
        /// The mode is read at stop time, so the end sound and the loop group stopped follow the
        /// current prismaActive value.
        /// </summary>
        void PlayStopAudio()
        {
            //laser
            if (prismaActive == false)
            {

                MasterAudio.PlaySound3DAtTransformAndForget(laserEndSound, transform);
                MasterAudio.StopSoundGroupOfTransform(transform, laserLoopSound);
            }//prisma
            else
            {
                MasterAudio.PlaySound3DAtTransformAndForget(prismaEndSound, transform);
                MasterAudio.StopSoundGroupOfTransform(transform, prismaloopSound);
            }
        }
        #endregion

        /// <summary>
        /// Pairs a collider with its AgentHit so LateUpdate can test isKilled without a
        /// GetComponent call each frame.
        /// </summary>
        public class PrismaTargets
        {
            //target
            public Collider target;
            //corresponding agentHit script
            public AgentHit agentHit;

            public PrismaTargets(Collider _collider, AgentHit _agentHit)
            {
                target = _collider;
                agentHit = _agentHit;
            }
        }
    }
}
