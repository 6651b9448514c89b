/*
 * Declares an empty component with no fields or behaviour.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

public class UIGlobalTime : MonoBehaviour {
}
