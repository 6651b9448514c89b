/*
 * Rocket turret weapon with an installable mortar. Shoot spawns a pooled rocket at the next launch
 * point in turn, turns it by a random left or right offset, and raises an event that gives it the
 * first target. InstallMortar waits out a build time, swaps the turret heads, points
 * shootPositions at the mortar launch points and starts MortarLoop. MortarLoop then fires a mortar
 * shell every mortarFireRate seconds at a random enemy in range, for as long as the building is
 * enabled and not being repaired or sold.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using calnelio.TurretSystem;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using Random = UnityEngine.Random;

namespace calnelio.TurretSystem
{
    public class Rocket : TurretWeapon
    {
        public List<GameObject> shootPositions = new List<GameObject>();
        public GameObject mortarShootPosition;
        public List<GameObject> shootPositionsMortar = new List<GameObject>();
        public GameObject bullet;
        public List<ParticleSystem> gunfire;
        private bool firstRocket = true;

        [SoundGroup] public string shootSoundFX;
        [SoundGroup] public string aimSoundFX;
        public bool randomStartRotation = true;
        /// <summary>
        /// Index of the launch point the next rocket spawns from; it cycles through shootPositions.
        /// </summary>
        public int shootPositionSelector;
        public GameObject headX;
        public GameObject headY;
        public GameObject mortarX;
        public GameObject mortarY;
        public GameObject mortarGun;
        public GameObject mortarGunBarrel;
        private Collider mortarTarget;
        /// <summary>
        /// Counts rockets in the current salvo; the aim sound plays on the first one, and the count
        /// wraps to zero on reaching the building's _Ammunition value, so with 4 it plays on shots
        /// 1, 5, 9 and so on.
        /// </summary>
        private int shotsRocketFired;
        private bool mortarActive;
        private bool shootingActive;
        /// <summary>
        /// Holds this default until the install reads the mortar's database fire rate.
        /// </summary>
        private float mortarFireRate = 5f;
        private float mortarFireTime;
        private float mortarRange;

        public void InstallMortar(float _buildTime, Building _building)
        {
            StartCoroutine(InstallMortarIE(_buildTime, _building));
        }

        private IEnumerator InstallMortarIE(float _buildTime, Building _building)
        {
            _building.isUpgrading = true;

            // The construction phase works the same way as the minigun install: upgrading flag,
            // site at the first level object's bounds, then a per-frame wait.
            var _bounds = _building.levels[_building.currentLevel].go[0].gameObject
                .GetComponent<Collider>().bounds;

            BuildManager.Instance.CreateConstructionSite(_building.instanceIDINT,
                _building.dataID[_building.currentLevel],
                _building.transform, _bounds, _building);

            var _startTime = Time.time;
            while (Time.time < _startTime + _buildTime)
                yield return null;

            // The building is enabled only with exactly the required crew and a connected hub.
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

            _building.isMortarInstalled = true;
            // A zero start time lets MortarLoop fire on its first check once Time.time is past
            // mortarFireRate.
            mortarFireTime = 0;
            mortarActive = true;
            headX.SetActive(false);
            headY.SetActive(false);
            mortarX.SetActive(true);
            mortarY.SetActive(true);
            mortarGun.SetActive(true);
            mortarGunBarrel.SetActive(true);

            // From now on rockets spawn from the mortar launch points, and both fields refer to
            // the same list.
            shootPositions = shootPositionsMortar;
            mortarRange =
                DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MORTAR", "_MaxRange");
            mortarFireRate =
                DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MORTAR", "_FireRate");
            StartCoroutine(MortarLoop());
        }

        public override void Shoot()
        {
            base.Shoot();
            var _horAngle = 0f;
            var _verAngle = 0f;
            if (shotsRocketFired == 0)
                MasterAudio.PlaySound3DAtTransformAndForget(aimSoundFX, transform);
            shotsRocketFired++;
            if (shotsRocketFired == turretAI.building.GetFloat("_Ammunition")) shotsRocketFired = 0;

            var _rocket = PoolManager.Pools["Projectiles"].prefabs[bullet.name];
            var _rocketInstance = PoolManager.Pools["Projectiles"].Spawn(_rocket);
            _rocketInstance.transform.position = shootPositions[shootPositionSelector].transform.position;
            _rocketInstance.transform.rotation = shootPositions[shootPositionSelector].transform.rotation;
            if (randomStartRotation)
            {
                // A 50/50 pick between a left swing of 20 to 60 degrees and a right swing of 20 to
                // 60 degrees, each with a pitch between -40 and 5.
                if (Random.Range(0f, 1f) < 0.5f)
                {
                    _horAngle = Random.Range(-60f, -20f);
                    _verAngle = Random.Range(-40f, 5f);
                }
                else
                {
                    _horAngle = Random.Range(20f, 60f);
                    _verAngle = Random.Range(-40, 5);
                }
            }
            else
            {
                _horAngle = _rocketInstance.transform.rotation.y;
                _verAngle = _rocketInstance.transform.rotation.x;
            }

            // Needs at least one entry in targets; the event carries the building, the first
            // target, this turret's transform, fireStrength and the AI's maxRange.
            EventManager.instance.Raise(new AssignTargetToBulletEvent(turretAI.building,
                targets[0].transform, transform, fireStrength, turretAI.maxRange, true));
            // The random angles are applied on top of the launch point's rotation, so the offset
            // is relative to that launch point.
            _rocketInstance.transform.rotation *=
                Quaternion.Euler(_verAngle, _horAngle, _rocketInstance.transform.rotation.z);
            firstRocket = false;

            MasterAudio.PlaySound3DAtTransformAndForget(shootSoundFX, transform);

            // Round-robin over launch points; with three points the order is 0, 1, 2, 0.
            if (shootPositionSelector + 1 < shootPositions.Count)
                shootPositionSelector++;
            else
                shootPositionSelector = 0;
            // Muzzle emission stays on until StopShoot turns it off.
            for (var i = 0; i < gunfire.Count; i++) gunfire[i].enableEmission = true;

            shootingActive = true;
        }

        public override void StopShoot()
        {
            for (var i = 0; i < gunfire.Count; i++) gunfire[i].enableEmission = false;
            shootingActive = false;
        }

        private IEnumerator MortarLoop()
        {
            while (mortarActive)
            {
                // The timer resets on every due check, even when the building is off or no target
                // is found, so the next attempt waits a full interval.
                if (Time.time > mortarFireTime + mortarFireRate)
                {
                    mortarFireTime = Time.time;
                    if (!turretAI.building.isRepairing && !turretAI.building.isSelling &&
                        turretAI.building.isEnabled)
                    {
                        mortarTarget = GetMortarTarget();
                        if (mortarTarget != null)
                        {
                            MasterAudio.PlaySound3DAtTransformAndForget("MortarShoot", transform);

                            // Barrel recoil: it drops to local Y 2.8 in 0.2 seconds, then eases
                            // back to 3.2 over 3 seconds.
                            mortarGunBarrel.transform.DOLocalMoveY(2.8f, 0.2f).OnComplete(() =>
                            {
                                mortarGunBarrel.transform.DOLocalMoveY(3.2f, 3);
                            });

                            var _mortar = PoolManager.Pools["Projectiles"].prefabs["mortarBullet"];
                            var _mortarInstance = PoolManager.Pools["Projectiles"].Spawn(_mortar,
                                mortarShootPosition.transform.position,
                                _mortar.transform.rotation);
                            _mortarInstance.transform.localPosition = mortarShootPosition.transform.position;

                            var _mortarShootFX = PoolManager.Pools["Particles"].prefabs["MortarShootFX"];
                            PoolManager.Pools["Particles"].Spawn(_mortarShootFX,
                                mortarShootPosition.transform.position,
                                _mortarShootFX.transform.rotation);
                            // The loop pauses 0.1 seconds before the shell gets its target, and
                            // the shell starts flying only then.
                            yield return new WaitForSeconds(0.1f);

                            // Passes the muzzle's position at this moment as the shell's launch
                            // point.
                            _mortarInstance.GetComponent<MortarTrajectory>().AssignTarget(mortarTarget,
                                mortarShootPosition.transform.position);
                        }
                    }
                }

                yield return null;
            }
        }

        private Collider GetMortarTarget()
        {
            // Searches only the first of the AI's target layers within mortarRange of the turret.
            var _targets = Physics.OverlapSphere(transform.position, mortarRange,
                turretAI.targetChecker.targetLayers[0]);
            if (_targets.Length > 0)
            {
                // The integer Random.Range excludes its upper bound, so any index from 0 to Length
                // - 1 can be picked, with equal chance.
                var _selector = Random.Range(0, _targets.Length);
                var _target = _targets[_selector];
                return _target;
            }

            return null;
        }
    }
}
