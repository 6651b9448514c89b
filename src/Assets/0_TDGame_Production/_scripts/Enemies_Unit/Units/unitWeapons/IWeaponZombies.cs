using UnityEngine;

// An enemy's attack: AgentFSM shoots its primary (and, close up, its secondary) weapon at the current target.
public interface IWeaponZombies
{
	void ShootTarget(AgentBehaviour.Agent _agent, AgentBehaviour.AgentCrowd.TargetInformation _target, Transform _sender);

	void StopShoot();
}
