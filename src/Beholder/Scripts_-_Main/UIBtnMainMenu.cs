/*
 * Main menu button that raises the FlowReactor event named by onClickEvent on a left-button press,
 * or on Escape when enableEscapKey is set and its canvas group is visible. Hovering restores the
 * label scale, moves the lines marker level with this button and invokes OnEnter; pressing shrinks
 * the label until release.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using PathologicalGames;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.EventSystems;

using UnityEngine.Events;

public class UIBtnMainMenu : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {

	public RectTransform textRect;
	public CanvasGroup canvasGrp;
	public string onClickEvent;

	public UnityEvent OnEnter;
	public bool enableEscapKey = false;
	public bool onDemoLocked = false;

	public RectTransform button;
	public RectTransform lines;
	public int lineSpacing;
	public float linesPosition;
	public GameObject continueGame;

	public void OnPointerDown(PointerEventData eventData)
	{

		if(eventData.button == PointerEventData.InputButton.Left)
		{
			// With onDemoLocked set, the demo version ignores the click entirely.
			if(onDemoLocked && DebugManager.Instance.demoVersion)
				return;


			// executed allows one event per press; only OnPointerUp clears it.
			if(!executed)
			{
				executed = true;
				textRect.DOScale(new Vector3(0.7f, 0.7f, 0.7f), 0.1f);
				MasterAudio.PlaySoundAndForget("buttonPress02");

				FlowReactorEvents.DoEvent (onClickEvent);
			}


		}
	}
	private bool executed;
	public void OnPointerUp(PointerEventData eventData)
	{
		executed = false;
			textRect.DOScale(new Vector3(1f, 1f, 1f), 0.1f);

	}
	public void OnPointerEnter(PointerEventData eventData)
	{
		Vector3 _scale = textRect.localScale;
		// Sound and scale reset happen only when the label is not at full size, for example after
		// Scale or a press.
		if(_scale.x != 1f)
		{
			MasterAudio.PlaySoundAndForget("buttonOver02");
			textRect.DOScale(new Vector3(1f, 1f, 1f), 0.2f);
		}

		float _lp = linesPosition;
		if(continueGame.activeSelf && this.gameObject != continueGame)
			 _lp -= lineSpacing;


		// Places the lines at minus (526 + 15 - button y): a button at y -100 puts them at -641.
		lines.DOAnchorPosY(-(526 + -button.anchoredPosition3D.y + 15), 0.2f);

		OnEnter.Invoke();
	}
	public void OnPointerExit(PointerEventData eventData)
	{
	}
	public void Scale()
	{
		textRect.DOScale(new Vector3(0.7f, 0.7f, 0.7f), 0.2f);
	}

	public void LateUpdate () {

		if(!enableEscapKey)
			return;

		// Escape is ignored without a canvas group or while its alpha is exactly 0.
		if(canvasGrp != null)
		{
		if(canvasGrp.alpha == 0)
			return;
		}
		else
			return;

		if(Input.GetKeyUp(KeyCode.Escape))
		{
			MasterAudio.PlaySoundAndForget("buttonPress02");
			FlowReactorEvents.DoEvent (onClickEvent);
		}

	}


}
