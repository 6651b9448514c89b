using UnityEngine;

// A crew member's scan for the nearest enemy in range (CrewMemberFSM asks while idle).
public class CrewMemberTargetSearch : MonoBehaviour
{
	public float radius = 10f;

	public GameObject ReturnNearestTarget()
	{
		Collider[] _hits = Physics.OverlapSphere(this.transform.position, this.radius, 1 << LayerMask.NameToLayer("Enemy"));
		GameObject _nearest = null;
		float _minDist = float.MaxValue;

		for (int i = 0; i < _hits.Length; i++)
		{
			if (!_hits[i].gameObject.activeSelf || _hits[i].tag == "deactive")
			{
				continue;
			}

			float _dist = (_hits[i].transform.position - this.transform.position).sqrMagnitude;
			if (_dist < _minDist)
			{
				_minDist = _dist;
				_nearest = _hits[i].gameObject;
			}
		}

		return _nearest;
	}
}
