/*
 * Hover feedback for a dropdown entry: entering scales the label to 1.4 over 0.2 s and shows the
 * arrow, and leaving scales it back to 1 and hides the arrow.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIDropdownItem : MonoBehaviour,
IPointerEnterHandler,
IPointerExitHandler {
	public Text label;
	public Image arrow;

	public void OnPointerEnter( PointerEventData data ) {
		label.rectTransform.DOScale( new Vector3( 1.4f, 1.4f, 1.4f ), 0.2f );
		arrow.gameObject.SetActive( true );
	}

	public void OnPointerExit( PointerEventData data ) {
		label.rectTransform.DOScale( new Vector3( 1.0f, 1.0f, 1.0f ), 0.2f );
		arrow.gameObject.SetActive( false );
	}
}
