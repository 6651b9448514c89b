/*
 * Arrow button that moves a UIScrollSnap one item forward or back on click, depending on
 * direction, with the usual hover and press sounds and scale tweens. It also caches the profile's
 * level entry for the level id held by LevelName.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIBtnDifficultySelect : MonoBehaviour, 
IPointerClickHandler, 
IPointerEnterHandler, 
IPointerExitHandler, 
IPointerDownHandler, 
IPointerUpHandler {
	public enum Direction {
		next,
		previous,
	}

	// Successor and predecessors
	public UIScrollSnap scrollSnap;
	public RectTransform rect;
	public CanvasGroup group;
	public UIBtnDifficultySelect btnNext;
	public UIBtnDifficultySelect btnPrevious;

	/// <summary>
	/// Read on enable and read again after each forward click.
	/// </summary>
	private Profile.Levels profileInformation;
	public Direction direction = Direction.next;
	public bool changeDifficulty = true;

	private void OnEnable() {
		profileInformation = ProfileManager.Instance.GetLevelInformation( LevelName.Instance.levelID );
	}

	/// <summary>
	/// The target index is itemCount plus or minus one: with itemCount 3, next requests item 4 and
	/// previous requests item 2.
	/// </summary>
	public void OnPointerClick( PointerEventData _data ) {
		switch( direction ) {
			case Direction.next:
				int _nextItem = scrollSnap.itemCount + 1;
				scrollSnap.GoToItem( _nextItem );
				profileInformation = ProfileManager.Instance.GetLevelInformation( LevelName.Instance.levelID );
				break;
			case Direction.previous:
				int _prevItem = scrollSnap.itemCount - 1;
				scrollSnap.GoToItem( _prevItem );
				break;
		}
	}

	public void OnPointerEnter( PointerEventData eventData ) {
		MasterAudio.PlaySoundAndForget( "buttonOver02" );
		rect.DOScale( new Vector3( 1.2f, 1.2f, 1.2f ), 0.2f );
	}

	public void OnPointerExit( PointerEventData eventData ) {
		rect.DOScale( new Vector3( 1.0f, 1.0f, 1.0f ), 0.2f );
	}

	public void OnPointerDown( PointerEventData eventData ) {
		MasterAudio.PlaySoundAndForget( "buttonPress02" );
		rect.DOScale( new Vector3( 0.8f, 0.8f, 0.8f ), 0.1f );
	}

	public void OnPointerUp( PointerEventData eventData ) {
		rect.DOScale( new Vector3( 1.0f, 1.0f, 1.0f ), 0.1f );
	}
}
