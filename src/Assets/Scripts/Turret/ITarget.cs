using System.Collections.Generic;
using UnityEngine;

// A tower's way of picking its targets within the range of its data row.
public interface ITarget
{
	/// <summary>
	/// Gives several targets at once, returned through out parameters as positions and objects.
	/// </summary>
	void GetMultiTargetPlayer(DataDefenceBuildings.DataRow _data, out Vector3[] _targetPos, out List<GameObject> _targets);

	void GetTargetPlayer(DataDefenceBuildings.DataRow _data, out Collider _target, List<string> _priorityList);
}
