/*
 * Fades the info text to full opacity on hover and back to transparent on exit, each over 0.2
 * seconds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIPressVersionInfo : MonoBehaviour, 
IPointerEnterHandler, 
IPointerExitHandler {
	public Text txtInfo;

	public void OnPointerEnter( PointerEventData _data ) {
		txtInfo.DOFade( 1.0f, 0.2f );
	}

	public void OnPointerExit( PointerEventData _data ) {
		txtInfo.DOFade( 0.0f, 0.2f );
	}
}
