/*
 * Declares what a tower weapon implements: shots at one target, several targets, from a unit's
 * data or as rockets, each given a data row, projectile, shoot positions and sender, plus a stop
 * call.
 */
using System.Collections.Generic;
using UnityEngine;

// A tower's weapon: shoots one or several targets from its shoot positions.
public interface IWeapon
{
	void ShootTarget(DataDefenceBuildings.DataRow _data, Transform _projectile, GameObject[] _shootPositions, GameObject _target, Transform _sender);

	void ShootMultipleTargets(DataDefenceBuildings.DataRow _data, Transform _projectile, GameObject[] _shootPositions, List<GameObject> _targets, Transform _sender);

	/// <summary>
	/// Same as ShootTarget, but reads its figures from a DataUnits row.
	/// </summary>
	void ShootTargetUnit(DataUnits.DataRow _data, Transform _projectile, GameObject[] _shootPositions, GameObject _target, Transform _sender);

	/// <summary>
	/// Unlike the other shots, it also takes an audio string.
	/// </summary>
	void ShootRockets(DataDefenceBuildings.DataRow _data, Transform _projectile, GameObject[] _shootPositions, string _audio, GameObject _target, Transform _sender);

	void StopShoot();
}
