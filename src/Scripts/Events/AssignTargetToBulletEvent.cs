/*
 * A GameEvent giving a bullet its target, the firing transform and building, strength and maximum
 * range.
 */
using UnityEngine;
using Events;

public class AssignTargetToBulletEvent : GameEvent
{
	public Building senderBuilding;
	public Transform target;
	public Transform sender;
	public float strength;
	public float maxRange;
	/// <summary>
	/// Carried as given, so a bullet can reach its target without dealing damage.
	/// </summary>
	public bool doDamage;

	public AssignTargetToBulletEvent(Building _senderBuilding, Transform _target, Transform _sender, float _strength, float _maxRange, bool _doDamage)
	{
		this.senderBuilding = _senderBuilding;
		this.target = _target;
		this.sender = _sender;
		this.strength = _strength;
		this.maxRange = _maxRange;
		this.doDamage = _doDamage;
	}
}
