/*
 * Keeps a task marker above a world object and hides it while a ring menu is open. In 3D mode, the
 * point 3 units above the collider's top is projected to viewport anchors. In 2D mode, followPos
 * is used directly as the local position.
 */
using UnityEngine;

public class TaskFollow : MonoBehaviour {
    public RectTransform rectTransform;
    public CanvasGroup group;
    public Collider followCollider;
    public Vector3 followPos;
    public bool use2D;

    private void LateUpdate () {
        // Without a collider, whatever followPos was set to from outside is used as it stands.
        if (followCollider != null && !use2D) {
            followPos = new Vector3(followCollider.bounds.center.x, followCollider.bounds.max.y + 3.0f, followCollider.bounds.center.z);
        }

        if (!use2D) {
            Vector2 viewportPosition = Camera.main.WorldToViewportPoint(followPos);
            rectTransform.anchoredPosition3D = new Vector3(0.0f, 0.0f, 0.0f);
            rectTransform.anchorMax = viewportPosition;
            rectTransform.anchorMin = viewportPosition;
        } else {
            rectTransform.localPosition = followPos;
        }

        if (UIManager.Instance.currentOpenRingMenu != null) {
            // Zero alpha alone would leave it clickable, so interaction and raycast blocking are
            // switched off too.
            group.alpha = 0.0f;
            group.interactable = false;
            group.blocksRaycasts = false;
        } else {
            group.alpha = 1.0f;
            group.interactable = true;
            group.blocksRaycasts = true;
        }
    }
}
