/*
 * Outlines the monolith while the pointer is over it by setting the material's outline width and
 * color, and drops the width to zero on exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MonolithPointerEvents : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler{
    public MeshRenderer monolith;
    private bool canBeSelected;

    public void OnPointerEnter (PointerEventData eventData) {
        monolith.material.SetFloat("_ASEOutlineWidth", 0.08f);
        monolith.material.SetColor("_ASEOutlineColor", new Color(0.627451f, 1.0f, 0.92156863f));
    }

    public void OnPointerExit (PointerEventData eventData) {
        // Only the width is reset, so the color set on enter stays on the material until the next
        // hover overwrites it.
        monolith.material.SetFloat("_ASEOutlineWidth", 0f);
    }
}
