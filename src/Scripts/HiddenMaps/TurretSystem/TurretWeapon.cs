using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using PathologicalGames;
using AgentBehaviour;

namespace calnelio.TurretSystem
{
    /// <summary>
    /// Base turret weapon. ShootTarget and ShootMultipleTargets enforce fire rate and magazine;
    /// subclasses override Shoot, PauseShoot, StopShoot and Preload.
    /// </summary>
    public class TurretWeapon : MonoBehaviour
    {

        //initial handler for the weapon status

        public bool isEnabled;

        public float ammunition;

        public float fireRate;
        private float nextFire;

        //target to fire on
        public List<Collider> targets;

        //delay until the next shots are fired
        private int shotsFired;
        public float loadTime;
        private float startLoadTime;

        //preload

        public float preloadTime;
        public float cooldownTime;
        public float preload;
        public float cooldown;
        public bool independentDamage = true;

        public TurretAI turretAI;

        public float fireStrength;
        public float shieldAttack;

        private void Start()
        {
            turretAI = GetComponent<TurretAI>();
        }

        //normal single target shooting function

        public void ShootTarget(Collider _target)
        {
            //check if turret is set up before shooting (buildup in animation)

            if (isEnabled == false)
            {
                return;
            }

            //add the target to the targets array to be accessed by virtual functions

            if (targets.Count == 0)
            {
                targets.Add(_target);
            }
            else
            {
                targets[0] = _target;
            }


            // An ammunition of -1 means unlimited. Otherwise, once ammunition shots are fired,
            // StopShoot runs until loadTime has passed since the last shot. For example, ammo 5
            // and loadTime 2 gives a 2 second pause after the fifth shot.
            if (shotsFired < ammunition || ammunition == -1)
            {
                // A shot needs more than fireRate seconds since the previous one.
                if (Time.time > nextFire + fireRate)
                {
                    //render preload phase only if preloadtime > 0
                    if (preloadTime <= 0)
                    {
                        nextFire = Time.time;

                        Shoot();

                        shotsFired++;
                        startLoadTime = Time.time;
                    }
                    else
                    {
                        // preloadTime is consumed by frame time and never restored here, so the
                        // preload phase only precedes the first shot.
                        preloadTime -= Time.deltaTime;
                        Preload();
                    }
                }
                else
                {

                    PauseShoot();
                }
            }
            else
            {
                if (Time.time < startLoadTime + loadTime)
                {
                    StopShoot();
                }
                else
                {

                    // The magazine refills on the first call after the load time; no shot is fired
                    // on that call.
                    shotsFired = 0;


                }
            }
        }

        public void ShootMultipleTargets(List<Collider> _targets)
        {
            //check if turret is set up before shooting (buildup in animation)

            if (isEnabled == false)
            {
                return;
            }


            // Copies the list so later changes by the caller do not affect targets.
            targets = new List<Collider>(_targets);



            if (shotsFired < ammunition || ammunition == -1)
            {
                if (Time.time > nextFire + fireRate)
                {
                    nextFire = Time.time;

                    Shoot();

                    shotsFired++;
                    startLoadTime = Time.time;

                }
                else
                {

                    PauseShoot();
                }
            }
            else
            {
                if (Time.time < startLoadTime + loadTime)
                {
                    StopShoot();
                }
                else
                {

                    shotsFired = 0;


                }
            }
        }

        //shooting function


        public virtual void Shoot()
        {
            // When false, the base deals no damage and the subclass must apply it.
            if (!independentDamage) return;

            for (int i = 0; i < targets.Count; i++)
            {
                // Every target must carry an AgentHit component.
                targets[i].gameObject.GetComponent<AgentHit>().Hit(fireStrength, shieldAttack, transform, turretAI.building.senderID, turretAI.building.rankingSystem);

            }

        }

        //called when the target is out of range

        public virtual void PauseShoot()
        {

        }

        //called when maximum ammo number is reached, but load time is not finished
        public virtual void StopShoot()
        {

        }

        public virtual void Preload()
        {

        }

        public virtual void PreloadReady()
        {

        }

    }


}
