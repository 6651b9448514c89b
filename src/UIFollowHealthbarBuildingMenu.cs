/*
 * Keeps a building's ring menu anchored a set height above the top of the target's collider. It
 * closes the menu once when the target disappears. An upgrade event swaps the target from the old
 * building to its replacement, so the menu keeps following.
 */
using UnityEngine;

public class UIFollowHealthbarBuildingMenu : MonoBehaviour {
    public Transform targetGO;
    private Transform lastTarget;
    public Vector3 target;

    public RectTransform rectTransform;
    public float height;

    private Bounds targetBounds;
    private bool active;
    private int targetID;

    private void OnEnable() {
        EventManager.instance.AddListener<UpgradeBuildingDoneEvent>(NewTarget);
    }

    private void OnDisable() {
        EventManager.instance.RemoveListener<UpgradeBuildingDoneEvent>(NewTarget);
    }

    void LateUpdate() {
        if (targetGO != null) {
            if (targetGO != lastTarget) {
                lastTarget = targetGO;
                // Bounds are read only when the target changes, so later movement or resizing of
                // that collider is not followed.
                targetBounds = targetGO.GetComponent<Collider>().bounds;
                target = new Vector3(targetBounds.center.x, targetBounds.max.y + height, targetBounds.center.z);
            } else {
                target = new Vector3(targetBounds.center.x, targetBounds.max.y + height, targetBounds.center.z);

            }

            Vector2 pos = Camera.main.WorldToViewportPoint(target);
            rectTransform.anchorMax = pos;
            rectTransform.anchorMin = pos;
            active = true;
        } else if(targetGO == null && active) {
            active = false;
            UIManager.Instance.CloseRingMenu();
        }
    }

    private void NewTarget(UpgradeBuildingDoneEvent _event) {
        if(_event.oldBuilding == targetGO) {
            targetGO = _event.newBuilding;

        }
    }
}
