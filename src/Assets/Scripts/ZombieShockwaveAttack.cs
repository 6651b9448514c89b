/*
 * Attaches to a GameObject as an IWeaponZombies weapon whose shoot and stop calls have no effect.
 */
using AgentBehaviour;
using UnityEngine;

public class ZombieShockwaveAttack : MonoBehaviour, IWeaponZombies 
{
	float nextFire;

    public void ShootTarget(Agent _agent, AgentCrowd.TargetInformation _target, Transform _sender)
    {
    }

	public void StopShoot()
	{

	}
}
