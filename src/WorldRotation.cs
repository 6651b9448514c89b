/*
 * Turns the world's yaw with horizontal mouse movement, keeping the target within minY..maxY and
 * smoothing the motion.
 */
using UnityEngine;

public class WorldRotation : MonoBehaviour
{
	private void LateUpdate()
	{
		this.rotationY += Input.GetAxis("Mouse X") * this.speed;
		this.rotationY = Mathf.Clamp(this.rotationY, this.minY, this.maxY);
		// The current angle is the world's yaw, unwrapped to lie near rotationY, so the damping
		// takes the short way round. For example, rotationY 10 with yaw 350 gives current -10,
		// which is then damped toward 10.
		this.rotationY = Mathf.SmoothDamp(this.rotationY + Mathf.DeltaAngle(this.rotationY, this.world.transform.localEulerAngles.y), this.rotationY, ref this.yVelocity, this.smoothTime);
		this.world.transform.localEulerAngles = new Vector3(this.world.transform.localEulerAngles.x, this.rotationY, this.world.transform.localEulerAngles.z);
	}

	public GameObject world;

	public float speed = 0.5f;

	public float minY;

	public float maxY;

	public float smoothTime = 0.3f;

	private float rotationY;

	private float yVelocity;
}
