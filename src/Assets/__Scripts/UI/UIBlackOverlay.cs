/*
 * Closes the general menu when the overlay is clicked with the left button while the options
 * window is open.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIBlackOverlay : MonoBehaviour, IPointerClickHandler {
    public void OnPointerClick (PointerEventData eventData) {
        if (Input.GetMouseButtonUp(0) && UIManager.Instance.isOptionsWindowOpen) {
            UIManager.Instance.HideMenuGeneral();
        }
    }
}
