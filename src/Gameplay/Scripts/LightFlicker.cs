/*
 * Makes a light's intensity swing up from min by a random amount between min and max, picking a
 * new amount roughly every 0.2 seconds.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour
{
    public Light go;
    public float min;
    public float max;
    public float speed;
    float maxF;
    float nextTime;

    void LateUpdate()
    {
        // PingPong runs from 0 to maxF, so intensity moves between min and min + maxF, and stays
        // at min until maxF is first rolled.
        float myVal = min + Mathf.PingPong(Time.time * speed, maxF);
        go.intensity = myVal;

        if (Time.time > nextTime + 0.2f)
        {
            nextTime = Time.time;
            maxF = Random.Range(min,max);
        }

    }
}
