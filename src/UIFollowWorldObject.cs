/*
 * Anchors UI at the viewport position of the target collider's bounds centre, which is cached
 * whenever the target changes. When a followed target becomes null, it closes the ring menu once.
 */
using UnityEngine;

public class UIFollowWorldObject : MonoBehaviour {
    public Transform targetGO;
    private Transform lastTarget;
    public Vector3 target;

    public RectTransform rectTransform;

    private Bounds targetBounds;
    private bool active;

    void LateUpdate() {
        if (targetGO != null) {
            if (targetGO != lastTarget) {
                lastTarget = targetGO;
                targetBounds = targetGO.GetComponent<Collider>().bounds;
                target = targetBounds.center;
            } else {
                target = targetBounds.center;
            }

            Vector2 pos = Camera.main.WorldToViewportPoint(target);
            rectTransform.anchorMax = pos;
            rectTransform.anchorMin = pos;
            active = true;
        } else if (targetGO == null && active) {
            active = false;
            UIManager.Instance.CloseRingMenu();
        }
    }
}
