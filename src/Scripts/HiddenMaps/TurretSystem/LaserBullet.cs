using UnityEngine;

namespace calnelio.TurretSystem{
	/// <summary>
	/// No behaviour of its own; Laser.LateUpdate sets the scale of the instantiated bullet.
	/// </summary>
	public class LaserBullet : MonoBehaviour {

		//laser bullet gets a paraent with a certain scale, so that its height (length what is seen in game) is scaled according to its distance to the target
	}
}
