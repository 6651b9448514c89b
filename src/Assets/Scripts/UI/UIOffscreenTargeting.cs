/*
 * Points an indicator toward a target each frame by scaling the normalized camera-to-target world
 * direction's x and y by half the screen size, so (0.6, 0, 0.8) gives 0.6 × half width and zero
 * height.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class UIOffscreenTargeting : MonoBehaviour
{
	public GameObject target;
	public Image indicator;
	
	void Update()
	{
		if (target != null) {
			Vector3 dir = target.transform.position - Camera.main.transform.position;

			Vector3 norDirection = dir.normalized;

			Vector3 offset = new Vector3 (norDirection.x * (Screen.width / 2), norDirection.y * (Screen.height / 2), 0);

			indicator.rectTransform.anchoredPosition = offset;
		}
	}
}
