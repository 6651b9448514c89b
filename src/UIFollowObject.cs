/*
 * Each frame, anchors this UI element at the viewport position of the maximum corner of the target
 * collider's bounds. If the target is null and destroyOnTargetNull is set, the element destroys
 * itself.
 */
using UnityEngine;

public class UIFollowObject : MonoBehaviour {
    public GameObject target;
    private GameObject lastTarget;

    public RectTransform rectTransform;
    public Vector2 offset;
    public bool destroyOnTargetNull = false;

    private Vector3 targetPos;
    
    private void LateUpdate() {
        if (target != null) {
            Vector2 pos = Camera.main.WorldToViewportPoint(target.GetComponent<Collider>().bounds.max);
            rectTransform.anchorMax = pos;
            rectTransform.anchorMin = pos;
            
        } else if (destroyOnTargetNull) {
            Destroy(gameObject);
        }
    }
}
