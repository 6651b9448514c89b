using System.Collections.Generic;
using UnityEngine;

// A superweapon on its activator's object: ActivateSuperweaponOnClick fires it at the aimed waypoints.
public interface ISpecialWeapon
{
	void ActivateWeapon(List<Vector3> _waypoints);
}
