/*
 * While hovered, the HUD switches to available mass, and on exit back to required crew. Both
 * events are skipped while the game is paused, so a pause leaves the HUD mode unchanged.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIShowAllMass : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!UIManager.Instance.gamePause) EventManager.instance.Raise(new SetHUDAvailableMass());
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!UIManager.Instance.gamePause) EventManager.instance.Raise(new SetHUDRequiredCrew());
    }
}
