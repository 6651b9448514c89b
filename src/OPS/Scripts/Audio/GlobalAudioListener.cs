/*
 * After each frame's movement, keeps this object centred at the camera's height above its minimum
 * zoom.
 */
using UnityEngine;

public class GlobalAudioListener : MonoBehaviour
{
    public Transform cameraTransform;
    public CameraNavigation cameraNavigation;

	private void LateUpdate()
	{
        transform.localPosition = new Vector3(0, cameraTransform.localPosition.y - cameraNavigation.cameraSettings.minZoom, 0);
	}
}
