/*
 * Pins a UI element to a world object every frame. Both anchors are set to the target's viewport
 * point from the main camera, and then the fixed offset is applied; with no target the element
 * stays where it is.
 */
using UnityEngine;


public class UILevelFollowIndicator : MonoBehaviour
{
	public Transform target;
	public RectTransform rect;
	public Vector3 offset;

	void Start ()
	{
		
	}
	void LateUpdate ()
	{
		if (target != null) {
			Vector2 screenPoint = Camera.main.WorldToViewportPoint (target.position);

			rect.anchorMax = screenPoint;
			rect.anchorMin = screenPoint;
			rect.anchoredPosition = offset;
		}
	}
}
