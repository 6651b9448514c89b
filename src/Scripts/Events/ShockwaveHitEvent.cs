/*
 * Carries a float duration, a collider id and a sender Transform, all set by the constructor.
 */
using UnityEngine;
using Events;

public class ShockwaveHitEvent : GameEvent
{
	public float duration;
	public int colliderID;
	public Transform sender;

	public ShockwaveHitEvent(float _duration, int _colliderID, Transform _sender)
	{
		this.duration = _duration;
		this.colliderID = _colliderID;
		this.sender = _sender;
	}
}
