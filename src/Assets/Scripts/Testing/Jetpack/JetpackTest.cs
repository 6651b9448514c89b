/*
 * Test harness that hops the object along a chain of waypoints with DOTween. Each hop is a
 * three-point Catmull-Rom path: from the current position, over a midpoint raised to maxHeight, to
 * minHeight above the next waypoint. Each tween's completion starts the next hop until the last
 * waypoint is reached.
 */
using UnityEngine;
using DG.Tweening;

public class JetpackTest : MonoBehaviour
{
    public GameObject[] waypoints;
    public Vector3[] wp;
    public int currentWP;
    public float maxHeight = 5;
    public float minHeight = 2;

    void OnGUI()
    {
        if (GUILayout.Button("start"))
        {
            // Resets the position but not currentWP, so after a finished chain another press hops
            // straight to the last waypoint again.
            transform.position = new Vector3(0, 0, 0);
            StartPathJump();
        }
    }

    private void StartPathJump()
    {
        // wp is used only for its length, which bounds the chain in Complete.
        wp = new Vector3[waypoints.Length];

        Vector3 randomPoint = new Vector3(0, 0, 0);
        Debug.Log(currentWP);
        randomPoint = Vector3.Lerp(waypoints[currentWP].transform.position, transform.position, 0.5f);
        // The peak sits horizontally halfway between here and the waypoint, at the absolute height
        // maxHeight rather than relative to either end.
        randomPoint = new Vector3(randomPoint.x, maxHeight, randomPoint.z);

        Vector3[] path = new Vector3[3]
        {
            transform.position,
            randomPoint,
            new Vector3(waypoints[currentWP].transform.position.x, waypoints[currentWP].transform.position.y + minHeight, waypoints[currentWP].transform.position.z)
        };

        transform.DOPath(path, 2, PathType.CatmullRom, PathMode.Full3D, 2, Color.cyan).OnComplete(() =>
        {
            Complete();
        });
    }

    private void Complete()
    {
        if (currentWP + 1 < wp.Length)
        {
            currentWP++;
            StartPathJump();
        }
    }
}
