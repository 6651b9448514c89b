/*
 * Homing-flight test. A button resets the object to the origin and tilts it by a random pitch and
 * yaw. Update then steers it toward target with a Slerp whose rate grows each frame, while it
 * moves forward at constant speed.
 */
using UnityEngine;

public class FlyRandom02 : MonoBehaviour
{
    public GameObject target;

    public float speed;

    public float minRotX = -40;
    public float maxRotX = 5;

    public float minRotY = -40;
    public float maxRotY = 5;

    private float turn = 2.5f;
    private float lastTurn;

    bool isActive = false;

    void OnGUI()
    {
        if (GUILayout.Button("fly 02"))
        {
            Reset();
            Activate();
        }
    }

    private void Reset()
    {
        isActive = false;
        transform.position = new Vector3(0, 0, 0);
        transform.rotation = Quaternion.identity;
    }

    private void Activate()
    {
        turn = 2.5f;
        lastTurn = 0;

        float xStart = 0;
        float yStart = 0;

        float rand = Random.Range(0, 1);

        if (rand < 0.5f)
        {
            xStart = Random.Range(minRotY, maxRotY);
            yStart = Random.Range(minRotX, maxRotX);
        }
        else
        {
            xStart = Random.Range(minRotY, maxRotY);
            yStart = Random.Range(minRotX, maxRotX);
        }


        // Multiplying applies the tilt on top of the current rotation, which is identity after
        // Reset, so the start pose is just these angles.
        transform.rotation *= Quaternion.Euler(yStart, xStart, 0);
        isActive = true;

    }

    void Update()
    {
        if (!isActive) return;

        var wantedRot = Quaternion.LookRotation(target.transform.position - transform.position, Vector3.up);
        // Time.deltaTime * turn is the fraction of the way turned toward the target each frame. As
        // turn grows, the path tightens from a wide arc toward pointing straight at target.
        transform.rotation = Quaternion.Slerp(transform.rotation, wantedRot, Time.deltaTime * turn);
        transform.Translate(Vector3.forward * Time.deltaTime * speed);
        
        // Example at 60 fps: lastTurn grows by about 0.014 per frame, so turn climbs slowly at
        // first, then faster as lastTurn accumulates, and stops once it reaches 40.
        if (turn < 40)
        {
            lastTurn += Time.deltaTime * Time.deltaTime * 50;
            turn += lastTurn;
        }
    }
}
