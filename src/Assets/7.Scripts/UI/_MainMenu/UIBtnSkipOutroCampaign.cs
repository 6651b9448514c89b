/*
 * Skip button for the campaign outro, with the same hover and press sounds and scale tweens as the
 * other skip buttons. Pressing, not releasing, calls the outro manager's OutroEndReached, so the
 * skip happens at pointer down.
 */
using DarkTonic.MasterAudio;
using calnelio.FlowReactor;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIBtnSkipOutroCampaign : MonoBehaviour,
IPointerEnterHandler,
IPointerExitHandler,
IPointerDownHandler,
IPointerUpHandler {
	public RectTransform rect;
	public M20ShowCampaignOutro outroManager;

	public void OnPointerEnter( PointerEventData eventData ) {
		MasterAudio.PlaySoundAndForget( "buttonOver02" );
		rect.DOScale( new Vector3( 1.2f, 1.2f, 1.2f ), 0.2f );
	}

	public void OnPointerExit( PointerEventData eventData ) {
		rect.DOScale( new Vector3( 1.0f, 1.0f, 1.0f ), 0.2f );
	}

	public void OnPointerDown( PointerEventData eventData ) {
		rect.DOScale( new Vector3( 0.8f, 0.8f, 0.8f ), 0.1f );
		MasterAudio.PlaySoundAndForget( "buttonPress02" );

		outroManager.OutroEndReached();
	}

	public void OnPointerUp( PointerEventData eventData ) {
		rect.DOScale( new Vector3( 1.0f, 1.0f, 1.0f ), 0.1f );
	}
}
