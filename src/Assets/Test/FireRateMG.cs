/*
 * Pressing the GUI button toggles logging on or off and opens a three-second window in which
 * Update logs a numbered shot at most once per fireRate seconds.
 */
using UnityEngine;

public class FireRateMG : MonoBehaviour
{
    private bool lala;
    private float nextFire;
    private int shootCount;
    private float startTime;
    private float endTime;

    private float fireRate = 2f;

    void OnGUI()
    {
        if (GUILayout.Button("start"))
        {
            startTime = Time.time;
            endTime = startTime + 3;

            lala = !lala;
        }
    }

    void Update()
    {
        if (!lala) return;

        // From a fresh start with fireRate 2, shots land at the start time and two seconds later,
        // so one window logs two.
        if (Time.time >= nextFire && Time.time <= endTime)
        {
            nextFire = Time.time + fireRate;
            shootCount++;
            Debug.Log(shootCount + " " + Time.time);
        }
    }
}
