/*
 * Has no constructor: sender stays null until whoever raises it sets it.
 */
using UnityEngine;
using Events;

public class CrystalHitEvent : GameEvent
{
	public Transform sender;
}
