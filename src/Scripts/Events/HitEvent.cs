/*
 * Carries one hit's strength, shield attack value, collider id, sender Transform and a SenderID
 * tag, all set by the constructor; the ranking system is optional and stays null when it is not
 * passed.
 */
using UnityEngine;
using Events;

public class HitEvent : GameEvent
{
	public enum SenderID { none, enemy, machinegun, rocket, laser, tesla, drones, mines, fire, fps, freezeray, atombomb, orbitlaser }

	public float strength;
	public float shieldAttack;
	public int colliderID;
	public Transform sender;
	public SenderID senderID;
	public RankingSystem rankingSystem;

	public HitEvent(float _strength, float _shieldAttack, int _colliderID, Transform _sender, SenderID _senderID, RankingSystem _rankingSystem = null)
	{
		this.strength = _strength;
		this.shieldAttack = _shieldAttack;
		this.colliderID = _colliderID;
		this.sender = _sender;
		this.senderID = _senderID;
		this.rankingSystem = _rankingSystem;
	}
}
