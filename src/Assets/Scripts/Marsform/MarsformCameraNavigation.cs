using UnityEngine;

namespace Marsform
{
	// The editor camera: pans with WASD / arrow keys, zooms with the mouse wheel (unless N or M hold the wheel for the brush);
	// ResetCamera puts it back where the scene placed it.
	public class MarsformCameraNavigation : MonoBehaviour
	{
		public float panSpeed = 60f;
		public float zoomSpeed = 400f;

		private Vector3 startPosition;
		private Quaternion startRotation;

		void Awake()
		{
			startPosition = transform.position;
			startRotation = transform.rotation;
		}

		void Update()
		{
			Vector3 move = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")) * panSpeed * Time.unscaledDeltaTime;
			transform.position += Quaternion.Euler(0, transform.eulerAngles.y, 0) * move;
			if (!Input.GetKey(KeyCode.N) && !Input.GetKey(KeyCode.M))
			{
				transform.position += transform.forward * Input.GetAxis("Mouse ScrollWheel") * zoomSpeed * Time.unscaledDeltaTime;
			}
		}

		public void ResetCamera()
		{
			transform.position = startPosition;
			transform.rotation = startRotation;
		}
	}
}
