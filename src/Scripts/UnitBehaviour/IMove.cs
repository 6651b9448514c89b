using UnityEngine;

// A unit's movement.
public interface IMove
{
	void Move(DataUnits.DataRow _data, Vector3 _targetPos);

	void Stop();

	void DeactivateMove();
}
