using UnityEngine;

// Keeps a superweapon's target marker on the ground under the mouse; with smoothFollow it glides there.
public class FollowMouse : MonoBehaviour
{
	public LayerMask layerMask;
	public bool smoothFollow = true;
	public float smoothSpeed = 10f;

	void Update()
	{
		RaycastHit hit;
		if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000, layerMask))
		{
			transform.position = smoothFollow ? Vector3.Lerp(transform.position, hit.point, Mathf.Clamp01(smoothSpeed * Time.unscaledDeltaTime)) : hit.point;
		}
	}
}
