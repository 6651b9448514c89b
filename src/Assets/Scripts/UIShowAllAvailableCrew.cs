/*
 * While hovered, the HUD shows all crew; on exit it goes back to required crew. A click starts
 * global crew distribution. Unlike the mass and energy widgets, none of these steps checks for a
 * game pause.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIShowAllAvailableCrew : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        EventManager.instance.Raise(new SetHUDAllCrew());
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        EventManager.instance.Raise(new SetHUDRequiredCrew());
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        CrewDistributionSystem.Instance.ActivateGlobal();
    }
}
