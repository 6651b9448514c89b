/*
 * Skip button shown over an intro or outro video. Releasing the pointer, or releasing Escape or
 * Space while the button is active, runs Skip.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIBtnSkipIntroOutro : MonoBehaviour, 
IPointerEnterHandler,
IPointerExitHandler,
IPointerDownHandler,
IPointerUpHandler {
	public RectTransform rect;
	public UniversalMediaPlayer mp;
	public RawImage videoOverlay;
	public GameObject trailerBG;
	public CutsceneLocalisation cutscene;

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
	}

	public void OnPointerUp( PointerEventData eventData ) {
		rect.DOScale( new Vector3( 1.0f, 1.0f, 1.0f ), 0.1f );

		Skip();
	}

	public void LateUpdate() {
		if( Input.GetKeyUp( KeyCode.Escape ) || Input.GetKeyUp( KeyCode.Space ) ) {
			Skip();
		}
	}

	/// <summary>
	/// Does the same as UIBtnPlayIntroOutro.EndReached and also stops the cutscene. Deactivating
	/// the button last hides it and ends the key polling until a new video shows it again.
	/// </summary>
	private void Skip() {
		trailerBG.SetActive( false );
		mp.Loop = false;
		mp.Stop();
		cutscene.Stop();
		videoOverlay.enabled = false;
		AudioManager.instance.FadeInMixer( "MusicVolume" );
		gameObject.SetActive( false );
	}
}
