/*
 * Takes pointer clicks for a button linked to a RingMenuMonolith, but its click handler does
 * nothing.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButtonAnalyzeMonolith : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
{
	public RingMenuMonolith ringMenuMonolith;

	public void OnPointerClick(PointerEventData eventData)
	{
	}
}
