/*
 * Pans a target object across the ground plane with a right-mouse drag and keeps it inside a
 * rectangular bound every frame. Start and the F key reset the view through Focus. OrbitCamera,
 * ClampAngle and DeltaTimeIndependent compute a damped rotation of this component's own transform
 * from the mouse axes, using the xDeg and yDeg angles that Focus zeroes.
 */
using UnityEngine;

public class CameraMayaNavigation : MonoBehaviour
{
    public Camera mainCam;

    public GameObject target;
    public float mouseSensitivity;

    /// <summary>
    /// Bounds are asymmetric: x is clamped to [-minDistanceX, maxDistanceX], so minDistanceX 20 and
    /// maxDistanceX 30 allow -20 to 30, and z works the same way.
    /// </summary>
    public float minDistanceX;
    public float maxDistanceX;

    public float minDistanceZ;
    public float maxDistanceZ;

    public float scrollSpeed;
    public float minZoom;
    public float maxZoom;

    public float aP;
    public float aR;
    public float orbitDampening;
    public float orbitSpeed;
    public float orbitYMaxLimit;
    public float orbitYMinLimit;
    Quaternion currentRotation;
    Quaternion desiredRotation;
    Quaternion rotation;

    float xDeg = 0.0f;
    float yDeg = 0.0f;

    private bool screenPanning;
    private Vector3 lastPosition;
    private float distance;

    private void Start()
    {
        Focus();
    }

    private void LateUpdate()
    {
        if (Input.GetMouseButtonDown(1))
        {
            screenPanning = true;
            lastPosition = Input.mousePosition;
        }
        if (screenPanning)
        {
            if (Input.GetMouseButtonUp(1))
                screenPanning = false;

            // The delta is measured from the press position or the previous frame's position. It
            // is scaled by half the sensitivity and negated, so the target moves opposite to the
            // drag.
            var delta = Input.mousePosition - lastPosition;
            target.transform.Translate(-delta.x * (mouseSensitivity/2), 0, -delta.y * (mouseSensitivity/2));
            target.transform.position = new Vector3(Mathf.Clamp(target.transform.position.x, -minDistanceX, maxDistanceX), target.transform.position.y, Mathf.Clamp(target.transform.position.z, -minDistanceZ, maxDistanceZ));
            // Panning also flattens the target to y 0.
            target.transform.position = new Vector3(target.transform.position.x, 0, target.transform.position.z);
            lastPosition = Input.mousePosition;
        }

        // Clamps every frame, even without panning, so a target moved by other means is pulled
        // back inside the bounds.
        target.transform.position = new Vector3(Mathf.Clamp(target.transform.position.x, -minDistanceX, maxDistanceX), target.transform.position.y, Mathf.Clamp(target.transform.position.z, -minDistanceZ, maxDistanceZ));

        if (Input.GetKeyUp("f"))
            Focus();
    }

    private void OrbitCamera()
    {
        xDeg += Input.GetAxis("Mouse X") * orbitSpeed * 0.02f;
        yDeg -= Input.GetAxis("Mouse Y") * orbitSpeed * 0.02f;
        yDeg = ClampAngle(yDeg, orbitYMinLimit, orbitYMaxLimit);
        desiredRotation = Quaternion.Euler(yDeg, xDeg, 0);
        currentRotation = transform.rotation;
        // Lerps by unscaled frame time times orbitDampening, so a larger dampening turns faster
        // toward the desired angle.
        rotation = Quaternion.Lerp(currentRotation, desiredRotation, DeltaTimeIndependent * orbitDampening);
        transform.rotation = rotation;
    }

    private void Focus()
    {
        mainCam.fieldOfView = 30;
        // The target's y is -4.5 here and stays there until the next pan sets it to 0.
        target.transform.position = new Vector3(4f, -4.5f, 5f);
        xDeg = 0;
        yDeg = 0;
    }

    private float ClampAngle(float angle, float min, float max)
    {
        // Wraps only once by 360 before clamping: -370 becomes -10, then is clamped to the min and
        // max limits.
        if (angle < -360)
            angle += 360;
        if (angle > 360)
            angle -= 360;
        return Mathf.Clamp(angle, min, max);
    }

    private float prevRealTime;
    public float DeltaTimeIndependent
    {
        get
        {
            // Divides out timeScale to get unscaled frame time: deltaTime 0.01 at timeScale 0.5
            // gives 0.02.
            if (Time.timeScale > 0f)
                return Time.deltaTime / Time.timeScale;
            return Time.realtimeSinceStartup - prevRealTime;
        }
    }
}
