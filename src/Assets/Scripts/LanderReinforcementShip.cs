/*
 * Only holds a reinforcement ship object reference, with no behaviour of its own.
 */
using UnityEngine;
using DG.Tweening;

public class LanderReinforcementShip : MonoBehaviour 
{
    public GameObject reinforcementShip;
}
