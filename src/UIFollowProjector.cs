/*
 * Moves a world-space projector onto a building or a unit every frame, and hides it as soon as it
 * is inactive or the target is gone. For buildings the position is offset by half the "_Size"
 * value on x and z, at a height of 10. For example, a target at (4,0,6) with size 2 gives
 * (5,10,7). Units are matched exactly.
 */
using UnityEngine;

public class UIFollowProjector : MonoBehaviour {
    private Transform target;
    private Vector3 targetPos;

    private float targetSize;

    private bool active;

    private bool followUnit;

    public void Activate(Transform _target, Building _building) {
        targetSize = _building.GetOriginalFloat("_Size");
        followUnit = false;

        target = _target;
        active = true;
        targetPos = new Vector3(target.transform.position.x + (targetSize / 2), 10, target.transform.position.z + (targetSize / 2));
        transform.position = targetPos;

        gameObject.SetActive(true);
    }

    public void Deactivate() {
        active = false;
        gameObject.SetActive(false);
    }

    public void ActivateUnit(Transform _target) {
        followUnit = true;
        active = true;
        target = _target;
        targetPos = target.transform.position;
        transform.position = targetPos;

        gameObject.SetActive(true);
    }

    private void Update() {
        if(active && target != null) {
            targetPos = followUnit ? target.transform.position : new Vector3(target.transform.position.x + (targetSize / 2), 10, target.transform.position.z + (targetSize / 2));
            transform.position = targetPos;
        } else {
            // This runs every frame while the object is active, so a destroyed target hides the
            // projector on the next Update.
            Deactivate();
        }
    }
}
