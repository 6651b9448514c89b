/*
 * Raises a hit event against one target at most once per interval. Fire rate and strength come
 * from the agent's named float values, and the event manager routes damage by instance ID.
 */
using UnityEngine;

public class ZombieCrystalAttack : MonoBehaviour, IWeaponZombies
{
    private float nextFire = 0;

    public void ShootTarget(AgentBehaviour.Agent _agent, AgentBehaviour.AgentCrowd.TargetInformation _target, Transform _sender)
    {
        if (Time.time > nextFire)
        {
            // Unlike the melee zombie, nextFire here stores the next allowed time, not the last
            // shot.
            nextFire = Time.time + _agent.GetFloat("_FireRate");
            int instanceID = _target.targetGameObject.GetInstanceID();

            HitEvent evt = new HitEvent(_agent.GetFloat("_FireStrength"), 0, instanceID, _sender.transform, HitEvent.SenderID.enemy);
            EventManager.instance.Raise(evt);
        }
    }

    public void StopShoot()
    {
    }
}
