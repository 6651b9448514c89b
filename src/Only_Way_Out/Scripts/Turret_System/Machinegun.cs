/*
 * Drives a turret's gun visuals, hit effects and sound, with a minigun mode that can be installed
 * on the same turret. Shoot starts the muzzle and bullet particles and a looping recoil tween once
 * per burst, spawns hit and dust effects at the turret AI's hit point, and starts audio; StopShoot
 * undoes this for whichever mode is active. InstallMinigun waits out the build time behind a
 * construction site, then swaps the visible model, the aim X axis and the weapon stats over to the
 * minigun's database values. In minigun mode Preload starts an endless barrel spin that
 * StopMinigun only kills once cooldownTime has counted down to zero.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

namespace calnelio.TurretSystem
{
    public class Machinegun : TurretWeapon
    {
        /// <summary>
        /// Indexed in step with bulletParticles in GunAnimation, so it needs no more entries than
        /// bulletParticles has.
        /// </summary>
        public List<Transform> shootPositions = new List<Transform>();
        /// <summary>
        /// Bullet particle lifetime is distance to the target divided by this value; a target 9
        /// units away gives 9 / 1.8 = 5 seconds.
        /// </summary>
        public float bulletDistanceDivider = 1.8f;
        public GameObject bullet;
        /// <summary>
        /// gunfires, gunfireStart and bulletParticles are read with the same index, so gunfireStart
        /// and bulletParticles need at least as many entries as gunfires.
        /// </summary>
        public List<ParticleSystem> gunfires;
        public List<ParticleSystem> gunfireStart;
        public List<ParticleSystem> bulletParticles;
        private List<Transform> bullets = new List<Transform>();
        /// <summary>
        /// Set on the first Shoot of a burst so particles, tween and lifetimes are set up once, and
        /// cleared by StopGun or StopMinigun.
        /// </summary>
        private bool isShooting;

        [SoundGroup] public string machinegunSound;
        [SoundGroup] public string minigunSoundLoopStart;
        [SoundGroup] public string minigunSoundLoop;
        [SoundGroup] public string minigunSoundLoopEnd;

        /// <summary>
        /// In gun mode this blocks the gun sound from playing again until StopGun clears it; in
        /// minigun mode it also marks that the spin tween still has to be killed.
        /// </summary>
        private bool audioIsPlaying;
        /// <summary>
        /// Keeps Preload from stacking a second spin tween and start sound while one is already
        /// running.
        /// </summary>
        private bool isPreloading;
        public List<string> shootSoundFX = new List<string>();

        private bool minigunLoopSoundPlaying;
        public bool minigunActive;
        public MeshRenderer machinegunYRenderer;

        public GameObject minigun;
        public GameObject minigunRotate;
        public GameObject minigunXRotate;

        public GameObject minigunShootPosition;
        public ParticleSystem minigunFires;
        public ParticleSystem minigunFireStart;
        public ParticleSystem minigunBulletParticles;
        public List<GameObject> guns = new List<GameObject>();
        /// <summary>
        /// Rest positions captured when a burst starts, so StopGun can put the guns back after
        /// killing the recoil tween part way through a move.
        /// </summary>
        private List<Vector3> gunsPosition = new List<Vector3>();
        public PlaySoundResult minigunLoopSoundResult;

        /// <summary>
        /// Overwrites the inherited weapon stats with the minigun database values and refills
        /// preloadTime and cooldownTime to their full values.
        /// </summary>
        private void AssignMinigunValues()
        {
            fireRate = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_FireRate");
            loadTime = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_LoadTime");
            ammunition = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_Ammunition");
            fireStrength = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_FireStrength");
            shieldAttack = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_ShieldAttack");
            preload = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_Preload");
            cooldown = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_Cooldown");
            preloadTime = preload;
            cooldownTime = cooldown;
        }

        public void InstallMinigun(float _buildTime, Building _building)
        {
            StartCoroutine(InstallMinigunIE(_buildTime, _building));
        }

        /// <summary>
        /// Coroutine that holds the building in upgrading state for _buildTime seconds, then turns
        /// the turret into a minigun.
        /// </summary>
        private IEnumerator InstallMinigunIE(float _buildTime, Building _building)
        {
            _building.isUpgrading = true;

            // Bounds come from the first object of the current level and are reused to create and
            // later hide the construction site.
            var _bounds = _building.levels[_building.currentLevel].go[0].gameObject
                .GetComponent<Collider>().bounds;

            BuildManager.Instance.CreateConstructionSite(_building.instanceIDINT,
                _building.dataID[_building.currentLevel],
                _building.transform, _bounds, _building);

            var _startTime = Time.time;
            // Polls once per frame until the build time has passed; a zero or negative _buildTime
            // ends the wait on the first check.
            while (Time.time < _startTime + _buildTime)
                yield return null;

            // The building is only switched on if its crew is exactly the required count and it
            // has a connected hub; otherwise isEnabled is left as it was.
            if (_building.currentCrewCount == (int) _building.GetFloat("_CrewRequired") &&
                _building.connectedHub != null)
            {
                EventManager.instance.Raise(new EnableBuildingEvent(_building.instanceIDINT,
                    _building.dataID[_building.currentLevel]));
                _building.isEnabled = true;
            }

            BuildManager.Instance.HideConstructionSite(_building.instanceIDINT, _building.transform,
                _bounds, _building);

            _building.isUpgrading = false;

            MasterAudio.PlaySound3DAtTransformAndForget("SpecialUpgradeInstall", transform);

            var _installFx = PoolManager.Pools["Particles"].prefabs["TowerSpecializationFX"];
            PoolManager.Pools["Particles"].Spawn(_installFx, _building.prop.centerObject.transform.position,
                _installFx.transform.rotation);

            _building.isMinigunInstalled = true;
            minigunActive = true;
            machinegunYRenderer.enabled = false;
            minigun.SetActive(true);
            // From here TurretAim pitches the minigun's X pivot instead of the old gun's.
            transform.GetComponent<TurretAim>().XAxis = minigunXRotate.transform;
            AssignMinigunValues();

            // Hides the regular guns that GunAnimation's recoil tween moves.
            for (var i = 0; i < guns.Count; i++) guns[i].SetActive(false);
        }

        public override void Shoot()
        {
            base.Shoot();

            // Every shot refills the cooldown, so the minigun only spins down after a full
            // cooldown of StopShoot calls with no shooting.
            cooldownTime = cooldown;

            if (!minigunActive)
                GunAnimation();
            else
                MinigunAnimation();
            if (turretAI != null)
            {
                Transform _hitSpark;
                // Targets tagged crasher get spark effects; every other target gets blood
                // splatter.
                if (turretAI.currentTarget.gameObject.tag != "crasher")
                    _hitSpark = PoolManager.Pools["Particles"].prefabs["BloodSplatterHit"];
                else
                    _hitSpark = PoolManager.Pools["Particles"].prefabs["HitSparks"];
                var _hitSparkInstance = PoolManager.Pools["Particles"].Spawn(_hitSpark,
                    turretAI.hitPoint, Quaternion.LookRotation(turretAI.hitNormal));
                // The effect's forward faces the hit normal, so this moves it 0.3 units from the
                // hit point against that normal.
                if (_hitSparkInstance != null)
                    _hitSparkInstance.transform.position =
                        turretAI.hitPoint - _hitSparkInstance.forward * 0.3f;

                var _dustHit = PoolManager.Pools["Particles"].prefabs["dustHit01"];
                var _dustInstance = PoolManager.Pools["Particles"].Spawn(_dustHit, turretAI.hitPoint,
                    _dustHit.rotation);
                if (_dustInstance != null)
                    _dustInstance.transform.position = turretAI.hitPoint - _dustInstance.forward * 1;
            }

            if (!minigunActive)
            {
                // The gun sound plays once per burst and only if shootSoundFX has at least one
                // entry, even though PlayAudio plays machinegunSound.
                if (shootSoundFX.Count > 0 && !audioIsPlaying)
                {
                    audioIsPlaying = true;
                    PlayAudio();
                }
            }
            else if (!minigunLoopSoundPlaying)
            {
                minigunLoopSoundPlaying = true;
                audioIsPlaying = true;
                PlayAudio();
            }
        }

        public override void StopShoot()
        {
            if (!minigunActive)
                StopGun();
            else
                StopMinigun();
        }

        public override void Preload()
        {
            // Only the minigun spins up; in gun mode Preload does nothing.
            if (minigunActive && !isPreloading)
            {
                isPreloading = true;
                MasterAudio.PlaySound3DAtTransformAndForget(minigunSoundLoopStart, transform);
                // Adds 360 degrees on local Z every 0.1 seconds with no loop limit; the id carries
                // the building's instance id so StopMinigun can kill this building's tween alone.
                minigunRotate.transform.DOLocalRotate(new Vector3(0, 0, 360), 0.1f, RotateMode.LocalAxisAdd)
                    .SetLoops(-1, LoopType.Incremental).SetId("MinigunTween" + turretAI.building.instanceIDSTRING);
            }
        }

        private void StopGun()
        {
            isShooting = false;
            audioIsPlaying = false;

            // Kills the recoil sequence by the id GunAnimation gave it.
            DOTween.Kill("gunanimationsTween" + gameObject.GetInstanceID());

            // Skipped if GunAnimation never ran, since gunsPosition is then still empty.
            if (gunsPosition.Count > 0)
                for (var i = 0; i < guns.Count; i++)
                    guns[i].transform.localPosition = gunsPosition[i];

            for (var i = 0; i < gunfires.Count; i++)
            {
                var _emissionGun = gunfires[i].emission;
                var _emmisionFire = gunfireStart[i].emission;
                var _emissionBullet = bulletParticles[i].emission;
                _emissionGun.enabled = false;
                _emmisionFire.enabled = false;
                _emissionBullet.enabled = false;
            }
        }

        private void StopMinigun()
        {
            isShooting = false;

            var _emissionGun = minigunFires.emission;
            var _emmisionFire = minigunFireStart.emission;
            var _emissionBullet = minigunBulletParticles.emission;
            _emissionGun.enabled = false;
            _emmisionFire.enabled = false;
            _emissionBullet.enabled = false;

            if (minigunLoopSoundPlaying)
            {
                minigunLoopSoundPlaying = false;
                MasterAudio.StopSoundGroupOfTransform(transform, minigunSoundLoop);
                MasterAudio.PlaySound3DAtTransformAndForget(minigunSoundLoopEnd, transform);
            }

            // Stop effects and the loop sound end at once, but the barrel keeps spinning until
            // cooldownTime reaches zero; each call subtracts one frame's deltaTime, so the
            // countdown only advances while StopShoot keeps being called.
            if (cooldownTime <= 0)
            {
                // Resets preload and allows Preload to start a new spin on the next engagement.
                preloadTime = preload;
                isPreloading = false;
                if (audioIsPlaying)
                {
                    audioIsPlaying = false;
                    DOTween.Kill("MinigunTween" + turretAI.building.instanceIDSTRING);
                }
            }
            else
            {
                cooldownTime -= Time.deltaTime;
            }
        }

        private void PlayAudio()
        {
            if (!minigunActive)
            {
                MasterAudio.PlaySound3DAtTransformAndForget(machinegunSound, transform);
            }
            else
            {
                minigunLoopSoundPlaying = true;
                // Keeps the handle of the looping sound.
                minigunLoopSoundResult = MasterAudio.PlaySound3DAtTransform(minigunSoundLoop, transform);
            }
        }

        private void GunAnimation()
        {
            if (!isShooting)
            {
                for (var i = 0; i < gunfires.Count; i++)
                {
                    var _emissionGun = gunfires[i].emission;
                    var _emmisionFire = gunfireStart[i].emission;
                    var _emissionBullet = bulletParticles[i].emission;
                    _emissionGun.enabled = true;
                    _emmisionFire.enabled = true;
                    _emissionBullet.enabled = true;
                }

                // A fresh list each burst, so positions match the current guns and the count in
                // StopGun lines up with guns.
                gunsPosition = new List<Vector3>();
                var _seq = DOTween.Sequence();
                for (var i = 0; i < guns.Count; i++)
                {
                    gunsPosition.Add(guns[i].transform.localPosition);
                    // All moves are inserted at time zero so the guns recoil together; each moves
                    // 0.2 units back on local Z over 0.1 seconds.
                    _seq.Insert(0,
                        guns[i].transform.DOLocalMoveZ(guns[i].transform.localPosition.z - 0.2f, 0.1f));
                }

                // Loops forever, restarting from the rest position each loop, until StopGun kills
                // it by id.
                _seq.SetLoops(-1);
                _seq.SetId("gunanimationsTween" + gameObject.GetInstanceID());
                _seq.Play();

                for (var i = 0; i < shootPositions.Count; i++)
                {
                    // Needs at least one entry in targets; only targets[0] sets the range for
                    // every barrel.
                    var _shootDistance =
                        Vector3.Distance(shootPositions[i].transform.position,
                            targets[0].transform.position);
                    var _particleMainModule = bulletParticles[i].main;
                    // The lifetime is fixed when the burst starts and is not updated if the target
                    // moves during the burst.
                    _particleMainModule.startLifetime = _shootDistance / bulletDistanceDivider;
                }

                isShooting = true;
            }
        }

        private void MinigunAnimation()
        {
            if (!isShooting)
            {
                var _emissionGun = minigunFires.emission;
                var _emmisionFire = minigunFireStart.emission;
                var _emissionBullet = minigunBulletParticles.emission;
                _emissionGun.enabled = true;
                _emmisionFire.enabled = true;
                _emissionBullet.enabled = true;

                // Same lifetime rule as the regular guns, with distance measured from the single
                // minigun muzzle.
                var _shootDistance =
                    Vector3.Distance(minigunShootPosition.transform.position, targets[0].transform.position);
                var _particleMainModule = minigunBulletParticles.main;
                _particleMainModule.startLifetime = _shootDistance / bulletDistanceDivider;

                isShooting = true;
            }
        }
    }
}
