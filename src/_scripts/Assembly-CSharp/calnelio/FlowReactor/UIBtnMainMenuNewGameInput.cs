/*
 * Hover handler for the new-game input row: it clears btnStartGame's focus flag, slides the lines
 * indicator to this row's height, and shows this row at full size with exitRect shrunk to 0.75.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class UIBtnMainMenuNewGameInput : MonoBehaviour,IPointerEnterHandler {

	public RectTransform lines;
	public RectTransform rect;
	public RectTransform exitRect;
	public UIBtnMainMenuStartGame btnStartGame;

	public void OnPointerEnter(PointerEventData eventData)
	{
		btnStartGame.focus = false;

		lines.DOAnchorPosY (rect.anchoredPosition.y, 0.2f);
		rect.DOScale (new Vector3 (1f, 1f, 1f), 0.2f);
		exitRect.DOScale (new Vector3 (0.75f, 0.75f, 0.75f), 0.2f);
	}
}
