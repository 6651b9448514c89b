/*
 * Shows all deactivated wave paths through WaveManager while hovered and hides them again on exit.
 * There is no pause check.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIShowAllPathsButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        WaveManager.Instance.ShowAllDeactivePaths();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        WaveManager.Instance.HideAllDeactivePaths();
    }
}
