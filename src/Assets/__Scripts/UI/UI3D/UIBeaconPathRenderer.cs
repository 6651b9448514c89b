/*
 * Implements pointer enter and exit with empty bodies, so hovering this object has no effect.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIBeaconPathRenderer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    //AVAILABLE METHODS
    public void OnPointerEnter (PointerEventData eventData) {
        
    }

    public void OnPointerExit (PointerEventData eventData) {
        
    }
}
