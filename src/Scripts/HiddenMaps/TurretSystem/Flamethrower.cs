/*
 * Plays two flame particle systems next to the base weapon's damage on each Shoot, and stops both
 * on StopShoot without calling the base StopShoot.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using AgentBehaviour;

namespace calnelio.TurretSystem
{
    public class Flamethrower : TurretWeapon
    {

        public ParticleSystem flameThrowerFXL, flameThrowerFXR;

        public override void Shoot()
        {

            base.Shoot();

            flameThrowerFXL.Play();
            flameThrowerFXR.Play();
        }

        public override void StopShoot()
        {

            flameThrowerFXL.Stop();
            flameThrowerFXR.Stop();
        }


    }
}
