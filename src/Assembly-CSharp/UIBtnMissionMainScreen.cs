/*
 * Drives a mission-screen button from pointer and keyboard input. Hovering plays a sound, may show
 * a line indicator and tweens the assigned rect up to 1.2 scale; leaving the button restores 1.0.
 * Pressing shrinks the rect to 0.8 and raises a FlowReactor event named by clickEventID, and
 * releasing restores 1.0. LateUpdate raises the same event from a keyboard shortcut, which is
 * either Escape or a configurable keyCode.
 */
using calnelio.FlowReactor;
using DarkTonic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIBtnMissionMainScreen : MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerUpHandler, UnityEngine.EventSystems.IEventSystemHandler
{
	public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
	{
		MasterAudio.PlaySoundAndForget("buttonOver02", 1f, null, 0f, null);
		if (this.lineIndicator)
		{
			this.lineIndicator.SetActive(!this.hideIndicator);
		}
		if (this.rect != null)
		{
			this.rect.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.2f);
		}
	}

	public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (this.rect != null)
		{
			this.rect.DOScale(new Vector3(1f, 1f, 1f), 0.2f);
		}
	}

	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
	{
		// Only the left button shrinks the rect, but the click event below is raised for any
		// pointer button, and on press rather than on release.
		if (eventData.button == UnityEngine.EventSystems.PointerEventData.InputButton.Left)
		{
			this.rect.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.1f);
		}
		FlowReactorEvents.DoEvent(this.clickEventID);
	}

	public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
	{
		this.rect.DOScale(new Vector3(1f, 1f, 1f), 0.1f);
	}

	public void LateUpdate()
	{
		if (this.enableEscapKey)
		{
			// Escape is ignored unless parentRect is unassigned or sits at y = 0.
			if (this.parentRect != null && this.parentRect.anchoredPosition3D.y != 0f)
			{
				return;
			}
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				// When escapeKeyEventID is empty, Escape raises the normal click event instead.
				if (this.escapeKeyEventID == string.Empty)
				{
					FlowReactorEvents.DoEvent(this.clickEventID);
				}
				else
				{
					FlowReactorEvents.DoEvent(this.escapeKeyEventID);
				}
			}
		}
		else if (Input.GetKeyUp(this.keyCode))
		{
			// The custom key is checked only when Escape handling is off, and unlike Escape it
			// also plays the press sound.
			MasterAudio.PlaySoundAndForget("buttonPress02", 1f, null, 0f, null);
			FlowReactorEvents.DoEvent(this.clickEventID);
		}
	}

	public UnityEngine.RectTransform parentRect;

	public UnityEngine.RectTransform rect;

	public string clickEventID;

	public bool enableEscapKey;

	public string escapeKeyEventID = string.Empty;

	public UnityEngine.KeyCode keyCode;

	public bool hideIndicator;

	public UnityEngine.GameObject lineIndicator;
}
