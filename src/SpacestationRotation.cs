/*
 * Spins the object forever about local Y: each loop turns rotY degrees over speed seconds,
 * incremental loops continue from the last angle and the linear ease keeps the rate even.
 */
using DG.Tweening;
using UnityEngine;

public class SpacestationRotation : MonoBehaviour {

	public int speed;
	public float rotY;

    void Start() {
		gameObject.transform.DOLocalRotate(new Vector3(0, rotY, 0), speed, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
    }
}
