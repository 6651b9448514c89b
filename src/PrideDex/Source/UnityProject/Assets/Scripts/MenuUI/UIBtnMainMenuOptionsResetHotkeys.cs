/*
 * Gives hover and press feedback for a button that resets hotkeys. Entering plays a hover sound
 * and grows the rect to 1.2, while leaving or releasing returns it to 1. A press shrinks it to
 * 0.8, then plays a press sound and calls the options singleton's hotkey reset. SetUpdate(true)
 * runs every tween on unscaled time, so the feedback still plays while time is paused.
 */
using UnityEngine;
using I2.Loc;
using DarkTonic.MasterAudio;
using UnityEngine.EventSystems;
using DG.Tweening;

public class UIBtnMainMenuOptionsResetHotkeys : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public RectTransform rect;

    public UIBtnMainMenuOptionsResetHotkeys()
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        MasterAudio.PlaySoundAndForget("buttonOver02", 1f, null, 0f, null);
        this.rect.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.2f).SetUpdate(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.rect.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetUpdate(true);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            this.rect.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.1f).SetUpdate(true);
        }
        // The sound and the reset run for any mouse button; only the shrink is limited to the left
        // button.
        MasterAudio.PlaySoundAndForget("buttonPress02", 1f, null, 0f, null);
        OptionsManager.Instance.ResetHotkeys();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        this.rect.DOScale(new Vector3(1f, 1f, 1f), 0.1f).SetUpdate(true);
    }
}
