/*
 * While hovered, the HUD switches to available energy, and on exit back to required crew. Both
 * events are skipped while the game is paused.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIShowAvailableEnergy : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!UIManager.Instance.gamePause) EventManager.instance.Raise(new SetHUDAvailableEnergy());
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!UIManager.Instance.gamePause) EventManager.instance.Raise(new SetHUDRequiredCrew());
    }
}
