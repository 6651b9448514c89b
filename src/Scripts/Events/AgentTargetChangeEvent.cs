/*
 * A GameEvent pairing an agent's id with its new target collider.
 */
using UnityEngine;
using Events;

public class AgentTargetChangeEvent : GameEvent
{
	public Collider target;
	public int id;

	public AgentTargetChangeEvent(Collider _target, int _id)
	{
		this.target = _target;
		this.id = _id;
	}
}
