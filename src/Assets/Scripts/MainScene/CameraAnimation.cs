/*
 * Sets the camera's yaw to 260 degrees, then rotates it to 310 over 60 seconds and back, looping
 * forever with sine easing.
 */
using DG.Tweening;
using UnityEngine;

public class CameraAnimation : MonoBehaviour {
    public Camera cam;

    void Start() {        
        this.cam.transform.localEulerAngles = new Vector3(0, 260, 0);
        this.cam.transform.DORotate(new Vector3(0, 310, 0), 60).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);

    }
}
