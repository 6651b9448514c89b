/*
 * Lets a zombie agent deal direct damage to one target, at most once per fire-rate interval. It
 * picks the hit component from the target's layer. The only state is the time of the last hit,
 * kept per component.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZombieAttack : MonoBehaviour, IWeaponZombies
{
    private float nextFire = 0;

    public void ShootTarget(AgentBehaviour.Agent _agent, AgentBehaviour.AgentCrowd.TargetInformation _target, Transform _sender)
    {
        // nextFire holds the time of the last hit, so a hit goes through only once more than
        // fireRate seconds have passed. For example, with nextFire 10 and fireRate 1.5, the next
        // hit lands after time 11.5.
        if (Time.time > nextFire + _agent.agentHit.agentFSM.fireRate)
        {
            float fireStrength = _agent.agentHit.agentFSM.fireStrength;

            // The cooldown restarts before the layer checks, so a target on any other layer still
            // uses up the interval.
            nextFire = Time.time;
            int instanceID = _target.targetGameObject.GetInstanceID();

            //Hit Building
            if (_target.targetGameObject.layer == LayerMask.NameToLayer("Buildings") || _target.targetGameObject.layer == LayerMask.NameToLayer("Lander"))
            {
                // Buildings and Lander targets both take damage through BuildingHit.
                _target.targetGameObject.GetComponent<BuildingHit>().Hit(fireStrength, _sender, null);
            }
            //Hit Monolith
            else if (_target.targetGameObject.layer == LayerMask.NameToLayer("Monolith"))
            {
                _target.targetGameObject.GetComponent<MonolithHit>().Hit(fireStrength, _sender, null);
            }
            //Hit Unit
            else if (_target.targetGameObject.layer == LayerMask.NameToLayer("Unit"))
            {
                _target.targetGameObject.GetComponent<CrewHit>().Hit(fireStrength, 0f, _sender, HitEvent.SenderID.enemy, null);
            }
        }
    }

    public void ShootMultipleTargets(DataUnits.DataRow _data, List<AgentBehaviour.AgentCrowd.TargetInformation> _targets, Transform _sender)
    {
    }

    public void StopShoot()
    {
    }
}
