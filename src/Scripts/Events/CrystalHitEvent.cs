using UnityEngine;
using Events;

public class CrystalHitEvent : GameEvent
{
	public Transform sender;

	public CrystalHitEvent(Transform _sender)
	{
		this.sender = _sender;
	}
}
